using System.Collections.Generic;
using System.Linq;

namespace SpaceMiner.GameObjects.Actions
{
	public class TankRefillAction : ActionItem
	{
		private readonly Items.GasType _gasType;
		public float RefillAmount { get; private set; }
		
		public TankRefillAction(string name, Items.GasType gasType)
			: base(name)
		{
			RefillAmount = 4;
			_gasType = gasType;
		}

		public override void Action(Player player, int count)
		{
			// Example: count 3 at 4 per unit gives 12 to spread across matching tanks in storage
			// order.
			float amt = RefillAmount * count;
			int filled = 0;
			foreach (var tank in GetTanks(player, _gasType))
			{
				var oldAmt = amt;
				tank.Fill(ref amt);
				// A tank counts as filled only when it took more than 0.01, so tanks that were
				// already full are not counted.
				if (oldAmt - amt > 0.01)
					filled++;

				if (amt < 0.001)
					break;
			}
			// Zero filled tanks produce the message "0 Tanks filled".
			var m = (filled == 1) ? "Tank filled" : string.Format("{0} Tanks filled", filled);
			Screens.Hud.HudMessageBox.AddMessage(m, 30);
			Prilerel.Audio.AudioManager.PlaySound(Prilerel.Audio.SoundType.TankRecharge);
			player.UpdateWarnings();
		}

		protected override BaseItem Clone()
		{
			//Because of the way this works, there's no need to return a new one
			return this;
		}

		public IEnumerable<Items.Tank> GetTanks(Player player, Items.GasType gasType)
		{
			List<Items.Tank> tanks = new List<Items.Tank>();

			foreach (var storage in player.StorageList)
				tanks.AddRange(storage.GetType(typeof(Items.Tank)).OfType<Items.Tank>().Where(x => x.Contents == gasType));

			return tanks;
		}

		public override int AdjustMax(Player player, int max)
		{
			// Looks only at tanks of the gas this action refills. Example: 10 missing at
			// 4 per unit caps the count at 3.
			float ammount = GetTanks(player, _gasType).Sum(x => x.Capacity - x.Time);
			return System.Math.Min(max,(int)System.Math.Ceiling(ammount / RefillAmount));
		}

		public TankRefillAction()
		{
		}
	}
}

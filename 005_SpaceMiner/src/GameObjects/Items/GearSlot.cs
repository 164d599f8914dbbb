using System;
using System.Collections.Generic;
using System.Linq;
using Prilerel.IO;
 
namespace SpaceMiner.GameObjects.Items
{
	/// <summary>
	/// Slot 0 holds the equipped tank, slot 1 the equipped battery, and slots from FreeSlot on hold
	/// ordinary stored items.
	/// </summary>
	public class GearSlot : Storage
	{
		#region Fields
		//The indexes used for the main gear slots
		private const int TankSlot = 0;
		private const int BatterySlot = 1;
		private const int FreeSlot = 2;
		#endregion

		#region Properties
		/// <summary>
		/// Returns the total ammount of oxygen working tanks have left
		/// </summary>
		public float TotalAir
		{
			get
			{
				// Sums every tank in the cached list, so it stays stale until UpdateItems runs
				// again after a change to StoreItems.
				float air = 0;
				foreach (Tank t in _tanks)
				{
					air += t.Time;
				}
				return air;
			}
		}

		/// <summary>
		/// Returns the total power working batteries have stored
		/// </summary>
		public float TotalPower
		{
			get
			{
				float power = 0;
				foreach (Battery item in _batteries)
				{
					power += item.PowerAmount;
				}
				return power;
			}
		}
		#endregion
 
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="slots">The amount of slots this container has</param>
		public GearSlot(int slots)
			: base("Gear Slots", slots)
		{

		}
		#endregion
 
		#region Methods
		/// <summary>
		/// Sets the bags owner to the provided player
		/// </summary>
		/// <param name="player"></param>
		public override void SetOwner(Player player)
		{
			base.SetOwner(player);
			// Setup must follow base.SetOwner so Owner is set before the equipped gear is placed
			// in slots 0 and 1.
			Setup();
		}

		/// <summary>
		/// Sets up the main slot to hold player equiped items
		/// </summary>
		internal void Setup()
		{
			if (Owner != null)
			{
				// Goes through the indexed Add override, so the tank and battery caches are
				// rebuilt after each placement.
				Add(Owner.GetEquipedItem(GearType.Tank), TankSlot);
				Add(Owner.GetEquipedItem(GearType.Battery), BatterySlot);
			}
			else
			{
				// With no owner, both equipped slots are cleared so no gear from a previous owner
				// stays behind.
				StoreItems[TankSlot] = StoreItems[BatterySlot] = null;
			}
 
			UpdateCount();
		}

		/// <summary>
		/// Updated the counted items in the gearslot
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public override bool Add(BaseItem item)
		{
			bool added = base.Add(item);
			UpdateItems();
			return added;
		}

		/// <summary>
		/// Updates the added items in the gearslot
		/// </summary>
		/// <param name="item"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		public override BaseItem Add(BaseItem item, int index)
		{
			BaseItem added = base.Add(item, index);
			UpdateItems();
			return added;
		}

		/// <summary>
		/// Removes the item from the gearslot
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public override bool Remove(BaseItem item)
		{
			bool removed = base.Remove(item);
			UpdateItems();
			return removed;
		}

		//Updates the list of active items
		private void UpdateItems()
		{
			// Builds fresh lists and swaps them in at the end, so lists handed out earlier by
			// GetTanks or GetBatteries are not changed in place.
			List<Battery> batteries = new List<Battery>(10);
			List<Tank> tanks = new List<Tank>(10);
 
			foreach (BaseItem item in StoreItems)
			{
				Tank t = item as Tank;
				Battery b;
 				// Null slots match neither cast and are skipped, and an item is counted as a tank
 				// or a battery, never both.
 				if (t != null)
					tanks.Add(t);
				else if((b = item as Battery) != null)
					batteries.Add(b);
			}

			_batteries = batteries;
			_tanks = tanks;
		}
 
		//The batteries currently stored in this gearslot
		List<Battery> _batteries = new List<Battery>(10);
		//The tanks currently stored in this gearslot
		List<Tank> _tanks = new List<Tank>(10);
		#endregion

		#region OxygenTank
		/// <summary>
		/// Returns a collection of all the tanks in this gearSlot
		/// </summary>
		/// <returns></returns>
		public List<Tank> GetTanks()
		{
			return _tanks;
		} 
 
		//Switches the current active tank with the tank containing the mots air.
		private bool SwitchTank()
		{
			// Sorting on the negated Amount puts the fullest tank first. First throws when there
			// are no tanks, so callers need at least one.
			var tank = GetTanks().OrderBy(x => -x.Amount).First();
			var index = Array.IndexOf(StoreItems, tank);

			// The fullest tank is already the equipped one, so there is nothing better to switch
			// to.
			if (index == TankSlot)
				return false;

			Gear last = Owner.GetEquipedItem(GearType.Tank);
			
			Owner.Equip(tank,false);
			// Writes StoreItems directly and does not call UpdateItems; the cached lists stay
			// valid because the same items only change slots.
			StoreItems[TankSlot] = tank;
			// The tank that was equipped takes the emptied slot, so no item is lost in the swap.
			StoreItems[index] = last;
 
			return true;
		}

		/// <summary>
		/// Switches the current active battery with the battery holding the most power.
		/// Returns false if the active battery already holds the most power.
		/// </summary>
		/// <returns></returns>
		private bool SwitchBattery()
		{
			// Ranks by absolute stored power, so the battery holding the most power comes first.
			var battery = GetBatteries().OrderBy(x => -x.PowerAmount).First();
			var index = Array.IndexOf(StoreItems, battery);

			if (index == BatterySlot)
				return false;

			Gear last = Owner.GetEquipedItem(GearType.Battery);

			Owner.Equip(battery, false);
			StoreItems[BatterySlot] = battery;
			StoreItems[index] = last;
 
			return true;
		}
		 
		/// <summary>
		/// Performs a base turn action, returns true if acceptable turn is completed
		/// </summary>
		/// <param name="hours"></param>
		public bool Thrust(ref float hours)
		{
			return Breathe(ref hours);
		}

		/// <summary>
		/// Performs a base turn action, returns true if acceptable turn is completed
		/// </summary>
		/// <param name="hours"></param>
		public bool Breathe(ref float hours)
		{
			// Exact float comparison: any tiny leftover air still lets the turn go ahead.
			if (TotalAir == 0)
				return false;

			Tank current = StoreItems[TankSlot] as Tank;
			// With no tank in slot 0, the fullest stored tank is equipped first.
			if (current == null)
			{
				SwitchTank();
				current = StoreItems[TankSlot] as Tank;
			}
 
			// Keeps switching to the fullest tank until one covers the hours or no better tank is
			// left. hours is passed by reference, so Use can reduce it on each pass.
			while (!current.Use(ref hours))
			{
				if (!SwitchTank())
					return false;

				current = StoreItems[TankSlot] as Tank;
			}
 
			return true;
		}

		/// <summary>
		/// Allows the player to use the power stored in their batteries
		/// </summary>
		/// <param name="power"></param>
		/// <returns></returns>
		public bool UsePower(float power)
		{
			Battery current = StoreItems[BatterySlot] as Battery;
			// Unlike Breathe, an empty battery slot fails the request.
			if (current == null)
				return false;
 
			while (!current.Discharge(power))
			{
				if (!SwitchBattery())
					return false;

				current = StoreItems[BatterySlot] as Battery;
			}
 
			return true;
		}
		#endregion

		#region Battery

		/// <summary>
		/// Returns a collection of batteries
		/// </summary>
		/// <returns></returns>
		public List<Battery> GetBatteries()
		{
			return _batteries;
		}
		#endregion

		//FreeSlot
		#region OtherItems
		/// <summary>
		/// Returns a collection of stored items contained in this slot
		/// </summary>
		/// <returns></returns>
		public IEnumerable<BaseItem> GetStoredItems()
		{
			// Returns a copy, so callers can change the result without touching the slots.
			return Items.Skip(FreeSlot).ToList();
		}

		/// <summary>
		/// Clears the storage of all items in the storage
		/// </summary>
		/// <returns></returns>
		public override IEnumerable<BaseItem> RemoveAll()
		{
			var itemList = GetStoredItems();
			for (int i = FreeSlot; i < Size; i++)
				StoreItems[i] = null;

			// The two gear slots still count as occupied after the free slots are cleared.
			Count = FreeSlot;
			UpdateItems();
			return itemList;
		}
		#endregion

		# region OtherThings
		//Required
		public GearSlot()
		{ }

		/// <summary>
		/// Serializes the gearslot to the buffer
		/// </summary>
		/// <param name="buffer"></param>
		public override void Pack(DynamicCustomBinaryBuffer buffer)
		{
			// Only slots from FreeSlot on are written. The equipped tank and battery are restored
			// through SetOwner and Setup instead.
			ItemFactory.PackItems(buffer, StoreItems, FreeSlot);
		}

		/// <summary>
		/// Unpacks the gearslot from the buffer
		/// </summary>
		/// <param name="buffer"></param>
		public override void UnPack(DynamicCustomBinaryBuffer buffer)
		{
			// Reads slots in the same order Pack wrote them. Each Add rebuilds the caches, so cost
			// grows with slot count.
			for (int i = FreeSlot; i < StoreItems.Length; i++)
				Add(ItemFactory.Unpack(buffer), i);
		}
		#endregion
	}
}

/*
 * A signal gear that holds an incoming switch signal for a set time before passing it on.
 * ActivateSwitch only starts the timer. Update, called once per frame, adds up the elapsed
 * milliseconds and forwards the signal through Switch.CentralDoSwitchWork once the delay is
 * reached. Each player interaction steps the delay through multiples of 333 ms.
 */
using Microsoft.Xna.Framework;

using SpaceMiner.GameObjects.GridItems.Signals;
using SpaceMiner.GameObjects.Items;

using Prilerel;
using Prilerel.Primitive;

using ZalbeTo;

namespace SpaceMiner.GameObjects.GridItems
{
	public class Delay : VoxelTypeGear, ISwitchable, IInteractive
	{
		protected const int DELAY = 333;
		protected const int MAX_DELAYS = 5;

		protected float _activatedMS;
		protected float _setDelay;
		protected bool _isActivated;
		/// <summary>
		/// _setDelay stays 0 until the first interaction, so a fresh delay forwards on the next
		/// Update after activation.
		/// </summary>
		protected int _numDelays = 1;

		public Delay() : base("Signal Delay", VoxelType.SIGNAL_DELAY)
		{
		}

		public void ActivateSwitch(Vector3i v3i)
		{
			_isActivated = true;
		}

		public void DoSwitchWork(Vector3i position)
		{
			Switch.CentralDoSwitchWork(position, this);
		}

		public override void Initialize()
		{
			Scale = 0.4f;
			HotbarItem = CanStack = StackableRendering = true;
		}

		protected override BaseItem Clone()
		{
			return new Delay();
		}

		public override BaseModel Model
		{
			get { return null; }
		}

		public void Update(GameTime gameTime)
		{
			if (_isActivated)
			{
				_activatedMS += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
				if (_activatedMS >= _setDelay)
				{
					_isActivated = false;
					// The timer restarts at zero; time beyond the delay is not carried over.
					_activatedMS = 0f;
					// The delay has elapsed, so the signal is forwarded.
					DoSwitchWork(Position);
				}
			}
		}

		public void PlayerInteract(Player player, bool interact)
		{
			if (!interact)
				return;

			_numDelays++;
			if (_numDelays > MAX_DELAYS)
				_numDelays = 1;

			// Example: _numDelays 2 gives 666 ms; stepping from 5 to 6 wraps to 1, giving 333 ms.
			_setDelay = (DELAY * _numDelays);
		}

		public bool IsInteractType(InteractionType type)
		{
			return (type == InteractionType.XInteract);
		}
	}
}

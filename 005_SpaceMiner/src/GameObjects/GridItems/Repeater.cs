/*
 * A placeable gear that re-sends a switch signal. An X interaction cycles its repeat count. Each
 * activation adds that count to a queue, and Update fires one signal per 333 ms until the queue is
 * used up, then clears all timing state.
 */
using Microsoft.Xna.Framework;
using Prilerel.Audio;
using Prilerel.GameObjects.Blocks;
using static Prilerel.GlobalHelpers;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.Util;
using SpaceMiner.GameObjects.GridItems.Signals;
using Prilerel.ParticleSystems;
using SpaceMiner.GameObjects.Items;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner.GameObjects.GridItems
{
    public class Repeater : VoxelTypeGear, ISwitchable, IInteractive
    {
		/// <summary>
		/// (1/3)·1000 = 333.33, truncated to 333 milliseconds between firings.
		/// </summary>
		protected const int REPEAT_TIME = (int)((1f/3f) * 1000);
		protected const int MAX_REPEATS = 5;

		protected float _activatedMS = 0;
		protected int _setRepeats = 0;
		protected int _curRepeats = 0;
		protected int _queuedRepeats = 0;
		protected bool _isActivated = false;

        public Repeater() : base() { }

		public override void Initialize()
		{
			Scale = 0.4f;
			HotbarItem = CanStack = true;
			StackableRendering = true;
		}

		protected override BaseItem Clone()
		{
			return new Repeater();
		}

		public override BaseModel Model
		{
			get
			{
				return null;
			}
		}

		public void ActivateSwitch(Vector3i v3i)
		{
			_isActivated = true;
			// Activations add up: two activations with a count of 3 queue 6 firings. With the
			// count still at 0, nothing fires and the next Update resets the state.
			_queuedRepeats += _setRepeats;
		}

		public void DoSwitchWork(Vector3i position)
		{
			Switch.CentralDoSwitchWork(position, this);
		}

		public void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			if (_isActivated)
			{
				_activatedMS += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
				if (_activatedMS >= REPEAT_TIME && _curRepeats < _queuedRepeats) 
				{ 
					_curRepeats++;
					// Firing forwards the signal from this position.
					DoSwitchWork(Position);
					// Subtracting keeps leftover time instead of dropping it. Only one firing can
					// happen per Update, so after a long frame the next one follows on the next
					// Update.
					_activatedMS -= REPEAT_TIME;
				}
				if (_curRepeats >= _queuedRepeats)
				{
					_isActivated = false;
					_activatedMS = 0;
					_curRepeats = 0;
					_queuedRepeats = 0;
				}
			}
		}

		public void PlayerInteract(Player player, bool interact)
		{
			if (!interact) return;
			_setRepeats++;
			// The count cycles 1, 2, 3, 4, 5 and back to 1; a new repeater starts at 0.
			if (_setRepeats > MAX_REPEATS) _setRepeats = 1;
		}

		public bool IsInteractType(InteractionType type)
		{
			return type == InteractionType.XInteract;
		}
    }
}

/*
 * Boots that bind the four D-pad directions to gravity shifts on their owner. Initialize registers
 * one interaction per direction, and each handler calls Owner.ApplyGravity. Unequipping calls
 * ResetInteraction, which restores normal gravity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Prilerel;
using Prilerel.GameObjects;

namespace SpaceMiner.GameObjects.Items
{
	public class GravityBoots : Boots
	{
		public GravityBoots()
		{
		}

		public GravityBoots(string name, float radResistance, float damageResistance) : base(name, radResistance, damageResistance)
		{
		}

		public override void Initialize()
		{
			AddInteraction(Buttons.DPadUp, GameActions.GravityUp, GravityUp);
			AddInteraction(Buttons.DPadDown, GameActions.GravityDown, GravityDown);
			AddInteraction(Buttons.DPadLeft, GameActions.GravityLeft, GravityLeft);
			AddInteraction(Buttons.DPadRight, GameActions.GravityRight, GravityRight);
		}

		protected override BaseItem Clone()
		{
			// The clone keeps the name and both resistances, so the copy behaves like the
			// original.
			return new GravityBoots(Name, RadResistance, DamageResistance);
		}

		public override void Equip(bool equip)
		{
			// Equipping does nothing here; only unequipping acts, by restoring gravity.
			if (!equip)
			{
				ResetInteraction();
			}
		}

		private void GravityUp(PlayerIndex playerIndex, GameTime gameTime)
		{
			Owner.ApplyGravity(GravityShift.Up);
		}

		private void GravityLeft(PlayerIndex playerIndex, GameTime gameTime)
		{
			Owner.ApplyGravity(GravityShift.Left);
		}

		private void GravityRight(PlayerIndex playerIndex, GameTime gameTime)
		{
			Owner.ApplyGravity(GravityShift.Right);
		}

		private void GravityDown(PlayerIndex playerIndex, GameTime gameTime)
		{
			Owner.ApplyGravity(GravityShift.Down);
		}

		/// <summary>
		/// Requires Owner to be set, because the gravity change is applied to the owner.
		/// </summary>
		public override void ResetInteraction()
		{
			Owner.ApplyGravity(GravityShift.Normal);
		}
	}
}

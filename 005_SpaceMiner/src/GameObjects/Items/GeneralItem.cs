/*
 * A plain stackable item known only by its name. The name constructor chains to the parameterless
 * one, so stacking is enabled either way, and cloning builds a new item with the same name.
 */
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects.GridItems;
using Prilerel.Network;
using Prilerel.GameObjects.Blocks;
using static Prilerel.GlobalHelpers;
using Prilerel.GameObjects;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;

namespace SpaceMiner.GameObjects.Items
{
	public class GeneralItem : BaseItem
	{
		public GeneralItem(string name) : this()
		{
			Name = name;
		}

		protected override BaseItem Clone()
		{
			return new GeneralItem(Name);
		}

		public GeneralItem() : base()
		{
			CanStack = true;
		}
	}
}

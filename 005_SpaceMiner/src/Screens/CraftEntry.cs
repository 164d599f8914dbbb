/*
 * A craft-menu line that is either an unselectable heading built from plain text or a selectable
 * entry tied to an item, using the item's name as its text. It draws at three-quarter scale: white
 * for headings, yellow when focused, HUD blue otherwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel.Screens.Menu;
using Prilerel.Screens;
using SpaceMiner.InventoryDisplay;
using GlobalHelpers = Prilerel.GlobalHelpers;

namespace SpaceMiner.Screens
{
	public class CraftEntry : MenuEntry
	{
		public BaseItem Item { get; protected set; }

		public CraftEntry(SpriteFont font, string text)
			: base(font, text)
		{
			CanSelect = false;
		}

		public CraftEntry(SpriteFont font, BaseItem item)
			: this(font, item.Name)
		{
			Item = item;
			CanSelect = true;
		}

		public string ItemName
		{
			get { return Item == null ? string.Empty : Item.Name; }
		}

		public override void Draw(MenuScreen screen, GameTime gameTime)
		{
			var canvas = screen.SpriteBatch;
			canvas.DrawShadowString(Font, Text, Position, Scale * 0.75f, TextColor, screen.TransitionAlpha);
		}

		protected override Color TextColor
		{
			get
			{
				if (Item == null) return Color.White;
				if (!HasFocus)  return GlobalHelpers.HudBlueColor;
				return Color.Yellow;
			}
		}
	}
}

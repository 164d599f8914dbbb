/*
 * HUD element that shows a subsystem's current item, with the previous and next items above and
 * below it. Draw asks the subsystem for the current item and whether it is online. An offline item
 * gets a red backdrop and is drawn at 0.75. Nothing is drawn when there is no current item.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;

namespace SpaceMiner
{
    public class SubSystemsItem : HudItem
    {
		public SubSystemsItem(SubSystem subSystem)
        {
            _subSystem = subSystem;
			OffWhenFocusLost = true;
		}

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _items = new InventoryDisplay.InventoryItems(font);

            // These bounds are static, so all instances share them and each LoadContent call
            // overwrites them.
            _imageBounds = new Rectangle(315, 590, 60, 39);
            _prevBounds = new Rectangle(304, 556, 40, 27);
            _nextBounds = new Rectangle(304, 635, 41, 27);
        }

        InventoryDisplay.InventoryItems _items;

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            bool online;
            Gear item = _subSystem.GetItem(out online);

            // With no current item, even the previous and next slots are left empty.
            if (item == null)
                return;

            // The backdrop uses the HUD colour when online and red when offline.
            spriteBatch.Draw(StaticResources.ItemScan, _imageBounds, online ? HudColor : Color.Red);
            _items.Draw(spriteBatch, item, _imageBounds, online ? 1f : 0.75f);

            Gear prevItem = _subSystem.GetPrevItem();
            _items.Draw(spriteBatch, prevItem, _prevBounds, 1f);

            Gear nextItem = _subSystem.GetNextItem();
            _items.Draw(spriteBatch, nextItem, _nextBounds, 1f);
        }

        static Rectangle _imageBounds;
        static Rectangle _prevBounds;
        static Rectangle _nextBounds;

        readonly SubSystem _subSystem;

		#region Public Properties

		public override Vector2 Position
		{
			get { return base.Position; }
			set { base.Position = value; }
		}

        #endregion

    }

}

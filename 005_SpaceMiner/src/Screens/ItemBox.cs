/*
 * Draws one item slot: a light background filling the scaled bounds, with the item image drawn by
 * an InventoryItems helper into a sub-rectangle. Setting Bounds computes both rectangles together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.InventoryDisplay;
using Prilerel;
using Prilerel.Screens;
using Microsoft.Xna.Framework.Net;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.GridItems;

namespace SpaceMiner.Screens
{
    public class ItemBox
    {
        private float _scale;
        private Rectangle _bounds;
        private Rectangle _imageBounds;
        private readonly InventoryItems _inventoryItems;

        public BaseItem Item { get; set; }

        public Rectangle Bounds
        {
            get { return _bounds; }
            set
            {
                _bounds = value.Scale(_scale);
                // The image area is offset 18 right and 36 down, sized 108 by 72 in unscaled
                // units, then passed through the same Scale call as the box so it stays in step
                // with it.
                _imageBounds = new Rectangle(value.X + 18, value.Y + 36, 108, 72).Scale(_scale);
            }
        }

        public ItemBox(float scale)
        {
            _scale = scale;
            _inventoryItems = new InventoryItems(GameFonts.SmallFont);
        }

        public void Draw(SpriteBatch spriteBatch, float transitionAlpha, GameTime gameTime)
        {
            spriteBatch.Draw(StaticResources.ItemLightBackground, _bounds, Color.White * transitionAlpha);
            _inventoryItems.Draw(spriteBatch, Item, _imageBounds, transitionAlpha, false, 200, gameTime);
        }

    }
}

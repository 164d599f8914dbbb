/*
 * Shows the player's hot items as an inventory grid that accepts only hotbar items or null. It
 * marks the hotbar's current slot with a blue frame unless the cursor is already on that slot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.InventoryDisplay;
using Prilerel.Screens;

namespace SpaceMiner.Screens.Inventory
{
    public class HotbarStorage : InventoryBlock
    {
        private readonly int _currentIndex;
        private Rectangle _currentRect;

        public HotbarStorage(Player player, InventoryItems inventoryItems)
            : base(player, player.HotItems, inventoryItems)
        {
            var currentIndex = player.HotItems.CurrentIndex;
            // An out-of-range current slot becomes -1, which skips the rectangle lookup and makes
            // DrawCurrent draw nothing.
            _currentIndex = (currentIndex < player.HotItems.Size) ? currentIndex : -1;
        }

        public override void Initialize(Rectangle bounds)
        {
            base.Initialize(bounds);
            if (_currentIndex < 0)
            {
                return;
            }
            // Boxes is filled only by base.Initialize, so this must come after it; the copied
            // rectangle is then moved into screen coordinates.
            _currentRect = Boxes[_currentIndex];
            _currentRect.Offset((int)Location.X, (int)Location.Y);
        }

        public override bool CanAdd(BaseItem item)
        {
            return (item == null || item.HotbarItem);
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime)
        {
            base.Draw(spriteBatch, font, transitionAlpha, gameTime);
            if (ScanIndex == _currentIndex)
            {
                return;
            }
            DrawCurrent(spriteBatch, _currentIndex, transitionAlpha);
        }
    }
}

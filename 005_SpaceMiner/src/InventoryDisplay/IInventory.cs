/*
 * Contract for an on-screen inventory panel that draws itself, moves and scrolls a selection by
 * Direction, and adds, removes or selects items.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;

namespace SpaceMiner.InventoryDisplay {
    public interface IInventory {
        bool Visible { get; }
        Rectangle Bounds { get; }

        void Draw( SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime );
        void DrawSelected( SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime );
        void DrawSelected( SpriteBatch spriteBatch, float transitionAlpha );

        /// <summary>
        /// Every implementation must assign the out bounds before returning, even when the move is
        /// refused.
        /// </summary>
        bool Move( Direction direction, out Rectangle bounds );
        void Scroll( Direction direction );
        bool CanScroll { get; }
        BaseItem CurrentScan { get; }

        bool CanSelect();
        BaseItem Select();

        bool CanAdd( BaseItem item );
        void Add( BaseItem item );
        BaseItem Remove( );

        bool Reset( Rectangle rect, BaseItem item, Direction direction );
        void ResetSelection( BaseItem item );
        bool CanScanTo { get; }
    }
}

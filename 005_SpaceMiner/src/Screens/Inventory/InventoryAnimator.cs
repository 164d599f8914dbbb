/*
 * Animates an inventory block between its starting bounds and a target rectangle, moving it and
 * scaling its size by progress. The constructor records both rectangles and a per-millisecond
 * horizontal speed, and starts in the expanding state. Animate picks a direction, or snaps a
 * hidden block into place. Update must then be called each frame while IsAnimating is true.
 * SetPosition moves x and derives progress and y from it, and Expand and Shrink turn that progress
 * into bounds.
 */
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using Prilerel.GameObjects.Grid;

namespace SpaceMiner.Screens.Inventory
{
    public class InventoryAnimator
    {
        public InventoryDisplay.InventoryBlock Inventory { get; private set; }

        private readonly Rectangle _toBounds;
        private readonly Rectangle _fromBounds;
        private readonly float _xDelta;
        private Point _position;
        private float _positionX;
        private readonly float _length;

        private bool _animating;
        private bool _expand;

        public InventoryAnimator(InventoryDisplay.InventoryBlock inventory, Rectangle bounds, int msSpeed)
        {
            Inventory = inventory;

            _toBounds = bounds;
            _toBounds.Height = (int)inventory.ActualSize.Y;
            _fromBounds = inventory.Bounds;
            // Speed comes from the horizontal distance: moving from x 800 to x 200 with msSpeed
            // 300 gives _length 600 and _xDelta 2 pixels per millisecond.
            _length = _fromBounds.X - _toBounds.X;
            _xDelta = _length / msSpeed;
            _position = _fromBounds.Location;
            _positionX = _position.X;

            _animating = _expand = true;
        }

        public bool IsAnimating()
        {
            return _animating;
        }

        public void Animate(bool expand)
        {
            // A hidden block gets its final bounds at once and no animation runs.
            if(!Inventory.Visible)
            {
                Inventory.Bounds = expand ? _toBounds : _fromBounds;
                _animating = false;
                return;
            }
            _expand = expand;
            _animating = true;
        }

        public void Update(GameTime gameTime)
        {
            // Visibility is forced on at every update, even while shrinking; Shrink hides the
            // block only when progress reaches zero.
            Inventory.Visible = true;
            if(_expand)
            {
                Expand(gameTime);
                return;
            }
            Shrink(gameTime);
        }

        private void Expand(GameTime gameTime)
        {
            int ms = gameTime.ElapsedGameTime.Milliseconds;

            // Progress doubles as the size fraction. With the numbers above, after 150 ms x is 500
            // and progress is 0.5, so the block is half the target width and height.
            float percentWidthDrawn = SetPosition(ms, false);

            Rectangle bounds = percentWidthDrawn < 1 ? new Rectangle(_position.X, _position.Y,
                (int)(_toBounds.Width*percentWidthDrawn),
                (int)(_toBounds.Height*percentWidthDrawn)) : _toBounds;

            Inventory.Bounds = bounds;


            // Progress is not clamped, so completion is tested with >= 1, and the exact target
            // bounds are used once it is reached.
            if (percentWidthDrawn >= 1)
            {
                _animating = false;
                Inventory.CanScanTo = true;
            }
        }

        private float SetPosition(int ms, bool shrink)
        {
            float xMove = _xDelta*ms;
            if (shrink) xMove = -xMove;
            // Fractional movement is accumulated in a float, and the drawn position is truncated
            // to an int. Progress is measured from the real position.
            _positionX -= xMove;
            _position.X = (int)_positionX;

            // Progress is the fraction of _length covered from the starting x; y is interpolated
            // with the same fraction.
            float percent = (_fromBounds.X - _positionX)/_length;

            _position.Y = (int)(_fromBounds.Y + (_toBounds.Y - _fromBounds.Y)*percent);

            return percent;
        }

        private void Shrink(GameTime gameTime)
        {
            int ms = gameTime.ElapsedGameTime.Milliseconds;
            float percentWidthDrawn = SetPosition(ms, true);

            // Shrinking still scales the target size by progress. At zero or below, the starting
            // bounds are restored and the block is hidden.
            Rectangle bounds = percentWidthDrawn > 0 ? new Rectangle(_position.X, _position.Y,
                (int)(_toBounds.Width * percentWidthDrawn),
                (int)(_toBounds.Height * percentWidthDrawn)) : _fromBounds;

            Inventory.Bounds = bounds;

            if (percentWidthDrawn <= 0)
            {
                Inventory.Visible = _animating = false;
            }
        }
    }
}

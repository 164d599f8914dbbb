/*
 * A pop-up menu screen draws a centered panel holding a grid of voxel-type inventory boxes and
 * moves a scan cursor over them by keyboard, gamepad, scroll or mouse. Choosing a non-empty box
 * hands that item to the owning BotScreen through SetVoxelType and closes this screen. All drawing
 * fades with the owner's TransitionAlpha. LoadContent must run before any drawing or input,
 * because it creates _voxelInventory.
 */
#region Using Statements

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects;
using SpaceMiner.InventoryDisplay;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

#endregion

namespace SpaceMiner.Screens
{
    public class VoxelSelectionScreen : MenuScreen
    {
        private Texture2D _background;
        private Rectangle _bounds;

        private SpriteFont _font = NorriRaFonts.SmallDigitalFont;

        private InventoryItems _inventoryItems;
        private InventoryBlock _voxelInventory;
        /// <summary>
        /// The owner supplies the alpha used for every draw call and receives the chosen voxel
        /// type.
        /// </summary>
        private readonly BotScreen _owner;
        /// <summary>
        /// Starts as the item given to the constructor and is marked in the grid when content
        /// loads.
        /// </summary>
        private BaseItem _selection;

        public VoxelSelectionScreen(BotScreen screen, VoxelTypeItem selection)
        {
            _owner = screen;
            _selection = selection;
        }

        public bool Visible { get; set; }


        public override void LoadContent()
        {
            base.LoadContent();

            _background = Content.Load<Texture2D>("BotScreen/VoxelSelectionItem");
            // Centers the panel on a 1280x720 screen; a 500-pixel-wide background gets X = (1280 -
            // 500) / 2 = 390.
            _bounds = new Rectangle((1280 - _background.Width) / 2, (720 - _background.Height) / 2,
                                    _background.Width, _background.Height);

            _inventoryItems = new InventoryItems(_font);

            var block = new Rectangle(395, 305, 488, 126);

            _voxelInventory = VoxelTypeInventory.CreateInventory(block, _inventoryItems);
            // Reset comes before Set, so the constructor's selection is marked on a freshly reset
            // grid.
            _voxelInventory.Reset();
            _voxelInventory.Set(_selection);

            // The close button sits 40 pixels left of the panel's right edge and 10 below its top.
            BotCloseButton.Load(this, Content, new Vector2(_bounds.Right - 40, _bounds.Top + 10));
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            SpriteBatch.Draw(_background, _bounds, GlobalHelpers.GameScale, Color.White * _owner.TransitionAlpha);

            _voxelInventory.Draw(SpriteBatch, _font, _owner.TransitionAlpha, gameTime);
            _voxelInventory.DrawSelected(SpriteBatch, _font, _owner.TransitionAlpha, gameTime);

            // DrawCurrent for the set selection is called only when the scan cursor rests on a
            // different box.
            if (_voxelInventory.ScanIndex != _voxelInventory.SetSelection)
                _voxelInventory.DrawCurrent(SpriteBatch, _voxelInventory.SetSelection, _owner.TransitionAlpha);
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // The mouse is processed first on every update, and then only the first matching input
            // in the else-if chain acts.
            base.HandleMouse(gameTime, input);

            PlayerIndex playerIndex;
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
            else if (input.IsMenuRight(ControllingPlayer))
            {
                Move(Direction.Right);
                // Each keyboard or pad move sets IgnoreMouse; the two scroll branches do not.
                IgnoreMouse = true;
            }
            else if (input.IsMenuLeft(ControllingPlayer))
            {
                Move(Direction.Left);
                IgnoreMouse = true;
            }
            else if (input.IsMenuDown(ControllingPlayer))
            {
                Move(Direction.Down);
                IgnoreMouse = true;
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                Move(Direction.Up);
                IgnoreMouse = true;
            }
            else if (input.IsScrollUp(ControllingPlayer))
            {
                Scroll(Direction.Up);
            }
            else if (input.IsScrollDown(ControllingPlayer))
            {
                Scroll(Direction.Down);
            }
            else if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                SelectCurrent();
            }
        }

        protected override bool HandleMouseMenu(GameTime gameTime, bool clicked)
        {
            var invBounds = _voxelInventory.Bounds.Scale(Scale);
            // Converts the mouse position to unscaled coordinates relative to the grid origin;
            // with Scale 1.5, mouse X 700 and grid X 600 give (700 - 600) / 1.5 = 66.
            var mouseRel = new Point((int)((MousePos.X - invBounds.X)/Scale),
                                     (int)((MousePos.Y - invBounds.Y)/Scale));
            // A value of -1 means no box was hit; otherwise the first box that contains the point
            // wins.
            var scanIndex = -1;
            for (int i = 0; i < _voxelInventory.Boxes.Length; ++i)
            {
                if (!_voxelInventory.Boxes[i].Contains(mouseRel))
                    continue;

                scanIndex = i;
                break;
            }

            _voxelInventory.ScanIndex = scanIndex;

            // A point outside every box falls back to the base class's menu entries.
            if (scanIndex == -1)
                return base.HandleMouseEntries(gameTime, clicked);

            // Hovering an empty box clears the cursor and still reports the mouse as handled.
            if (_voxelInventory.CurrentScan == null)
            {
                _voxelInventory.ScanIndex = -1;
                return true;
            }

            if (clicked)
                SelectCurrent();
            else
                base.HandleMouseEntries(gameTime, clicked);

            return true;
        }

        private void Move(Direction direction)
        {
            // With no cursor shown, the first move only places it on box 0.
            if (_voxelInventory.ScanIndex == -1)
            {
                _voxelInventory.ScanIndex = 0;
                return;
            }

            Rectangle bounds;
            // A true result means the cursor moved within the grid; on false, bounds is passed on
            // to Reset below.
            if (_voxelInventory.Move(direction, out bounds))
                return;

            // Before Reset is called with the same direction, bounds is moved to the opposite edge
            // of this screen's panel; moving Up sets its Y to the panel's bottom.
            switch (direction)
            {
                case Direction.Up:
                    bounds.Y = _bounds.Bottom;
                    break;
                case Direction.Down:
                    bounds.Y = _bounds.Top;
                    break;
                case Direction.Left:
                    bounds.X = _bounds.Right;
                    break;
                default:
                    bounds.X = _bounds.Left;
                    break;
            }

            _voxelInventory.Reset(bounds, null, direction);
        }

        public void Scroll(Direction direction)
        {
            _voxelInventory.Scroll(direction);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            base.OnCancel(playerIndex);
        }

        private void SelectCurrent()
        {
            var item = _voxelInventory.CurrentScan;

            // An empty scan slot selects nothing, so no sound plays and the screen stays open.
            if (item == null)
                return;

            PlaySelectedSound();

            // The "as" cast passes null to the owner if the scanned item is not a VoxelTypeItem.
            _owner.SetVoxelType(item as VoxelTypeItem);
            ExitScreen();
        }
    }
}

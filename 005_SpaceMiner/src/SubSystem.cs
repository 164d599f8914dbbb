/*
 * Shows a HUD element that cycles through the player's equipment with an interaction and lets one
 * piece be switched into an active state that receives input. _selectionIndex picks the gear and
 * _selected records whether it is active. While a gear is active, HandleInput passes input to it
 * and up/down no longer change the choice. UpdateItems rebuilds the list, first switching off any
 * active gear.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using Prilerel;

namespace SpaceMiner
{
    public class SubSystem : HudItem
    {
        private readonly Player _player;
        private Texture2D _backgroundTex;
        private readonly List<Gear> _subSystems = new List<Gear>(10);
        private int _selectionIndex;
        private bool _selected;

        public SubSystem(Player player)
        {
            _player = player;
            Position = new Vector2(300, 550);
            OffWhenFocusLost = true;
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _backgroundTex = contentManager.Load("Item_Dock");
        }

        public void UpdateItems()
        {
            // This must run before Clear, because switching off calls ResetInteraction on the gear
            // that is still in the list.
            ResetSelected();
            _subSystems.Clear();
            var item = _player.GetEquipment();
            _subSystems.AddRange(item.Where(g => g.HasInteraction));
            // The choice starts on the last gear, or on 0 for an empty list.
            _selectionIndex = MathHelper.Max(0, _subSystems.Count - 1);
        }

        public Gear GetItem(out bool selected)
        {
            selected = _selected;
            return SelectedItem;
        }

        /// <summary>
        /// Returns the neighbour of the current gear, wrapping around, without changing the choice;
        /// returns null for an empty list. From index 0 of three, the previous gear is at 2.
        /// </summary>
        public Gear GetPrevItem()
        {
            var next = _selectionIndex - 1;
            if (next < 0)
            {
                next = _subSystems.Count() - 1;
            }
            if (next >= _subSystems.Count())
            {
                next = 0;
            }

            if (next >= _subSystems.Count())
            {
                return null;
            }
            return _subSystems[next];
        }

        /// <summary>
        /// From the last index, the next gear wraps to index 0.
        /// </summary>
        public Gear GetNextItem()
        {
            var next = _selectionIndex + 1;
            if (next < 0)
            {
                next = _subSystems.Count() - 1;
            }
            if (next >= _subSystems.Count())
            {
                next = 0;
            }

            if (next >= _subSystems.Count())
            {
                return null;
            }
            return _subSystems[next];
        }

        private Gear SelectedItem
        {
            get
            {
                // An index out of range, including any index on an empty list, gives null.
                if (_selectionIndex >= _subSystems.Count())
                {
                    return null;
                }
                return _subSystems[_selectionIndex];
            }
        }

        public bool HandleInput(InputState inputState, PlayerIndex playerIndex, GameTime gameTime)
        {
            // B or Enter only toggles activation and returns false. Input reaches the gear, and
            // its result is returned, only while the gear is active.
            if (inputState.IsNewButtonPress(Buttons.B, playerIndex) || inputState.IsNewKeyPress(Keys.Enter, playerIndex))
            {
                SwitchSelected();
                return false;
            }
            if (!_selected)
            {
                if (inputState.IsNewButtonPress(Buttons.DPadUp, playerIndex) || inputState.IsNewKeyPress(Keys.Up, playerIndex))
                {
                    ShowNext(false);
                } else if (inputState.IsNewButtonPress(Buttons.DPadDown, playerIndex) || inputState.IsNewKeyPress(Keys.Down, playerIndex))
                {
                    ShowNext(true);
                }
                return false;
            }
            var item = SelectedItem;
            return (item != null && item.HandleInteraction(gameTime, inputState, playerIndex));
        }

        private void ResetSelected()
        {
            if (!_selected)
            {
                return;
            }
            SwitchSelected();
        }

        /// <summary>
        /// With no gear, activation is forced off. Deactivating calls ResetInteraction and
        /// activating calls SelectInteraction. Activating body armor with a positive Jetpack value
        /// also shows the jetpack tutorial.
        /// </summary>
        private void SwitchSelected()
        {
            if (SelectedItem == null)
            {
                _selected = false;
                return;
            }
            _selected = !_selected;
            if (!_selected)
            {
                // SelectedItem is present here; an empty list returns earlier.
                SelectedItem.ResetInteraction();
            }
            else
            {
                SelectedItem.SelectInteraction();
                var armor = SelectedItem as BodyArmor;
                if (armor != null && armor.Jetpack > 0.0f)
                {
                    GameWorld.ShowTutorial(TutorialTypes.Jetpack);
                }
            }
        }

        /// <summary>
        /// Ignored while a gear is active. Up picks the previous gear and down the next, and both
        /// wrap around.
        /// </summary>
        private void ShowNext(bool next)
        {
            if (_selected)
            {
                return;
            }
            if (next)
            {
                if ((_selectionIndex = _selectionIndex + 1) == _subSystems.Count)
                {
                    _selectionIndex = 0;
                }
            }
            else if ((_selectionIndex = _selectionIndex - 1) < 0)
            {
                _selectionIndex = MathHelper.Max(0, _subSystems.Count - 1);
            }
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Draw(_backgroundTex, Position, GlobalHelpers.HudBlueColor);
        }
    }
}

/*
 * A popup inventory screen that gathers the player's inventories (backpack block, hotbar, avatar,
 * gear slots, external storage and its containment blocks) into one list, which it draws and
 * navigates by pad or mouse. Moving the cursor is done first inside the current inventory; at an
 * edge it jumps to the nearest visible inventory in that direction. Moving items takes two
 * selects: the first picks up an item and remembers where it came from, and the second swaps,
 * joins stacks or hands the item to external storage. Dropped items are queued and only handed to
 * the player for dropping when the screen exits.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.InventoryDisplay;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens.Inventory
{
    public class InventoryScreen : MenuScreen, IExtStorageHandler
    {
        readonly SpriteFont _font = GameFonts.SmallFont;
        readonly SpriteFont _itemFont = GameFonts.SmallFont;
        readonly Texture2D _background = StaticResources.InventoryBackground;
        /// <summary>
        /// Every inventory in the order LoadContent adds them; drawing and mouse hit testing both
        /// walk this order.
        /// </summary>
        readonly List<IInventory> _inventoryLists = new List<IInventory>();

        Rectangle _screen;
        Texture2D _centriforgeSwitchGfx;
        Rectangle _bounds;
        /// <summary>
        /// Layout rectangles in background-relative coordinates; LoadContent shifts them all by the
        /// background's top-left corner plus (40, 45).
        /// </summary>
        Rectangle _storageBounds = new Rectangle(235, 100, 488, 126);
        Rectangle _hotbarBounds = new Rectangle(235, 510, 488, 40);
        Rectangle _extStoreBounds = new Rectangle(760, 100, 90, 450);
        Rectangle _avatarBounds = new Rectangle(20, 100, 178, 280);
        Rectangle _slotBounds = new Rectangle(50, 424, 119, 126);
        Rectangle _containmentBounds = new Rectangle(235, 265, 488, 216);
        Rectangle _itemInfoBounds = new Rectangle(235, 32, 488, 20);
        readonly SpaceMiner.GameObjects.Player _player;

        HotbarStorage _hotbar;
        ExternalStorage _externalStorage;
        StorageSlots _storageSlots;
        InventoryBlock _storageBlock;

        Vector2 _centriforgeSwitchGfxPos;
        Vector2 _centriforgeSwitchGfxOrigin;

        Texture2D _aButton;
        Texture2D _bButton;
        Texture2D _xButton;
        Texture2D _yButton;

        Vector2 _aButtonPos;
        Vector2 _bButtonPos;
        Vector2 _xButtonPos;
        Vector2 _yButtonPos;

        InventoryItems _items;

        /// <summary>
        /// Item whose name is drawn as the title: the held item if there is one, otherwise the
        /// active inventory's scanned item.
        /// </summary>
        BaseItem _currentItem;

        Vector2 _itemTitlePosition;

        /// <summary>
        /// Inventory holding the cursor; it is null while the mouse is not over a selectable slot.
        /// </summary>
        IInventory _activeInventory;

        /// <summary>
        /// Inventory under the mouse on the last mouse pass; LT/RT scrolls it, and it gets an extra
        /// selection overlay when drawn.
        /// </summary>
        IInventory _scrollInventory;
        /// <summary>
        /// First half of a transfer: the inventory the held item came from and the item itself.
        /// Both are null when nothing is held.
        /// </summary>
        IInventory _selectionInventory;
        BaseItem _selection;
        /// <summary>
        /// Offset from GetOffset at click time, so the dragged item is drawn at the same spot
        /// relative to the pointer.
        /// </summary>
        Rectangle _offset;

        readonly List<InventoryAnimator> _animators = new List<InventoryAnimator>();
        /// <summary>
        /// Items queued by the drop button; ExitScreen passes them to the player.
        /// </summary>
        readonly List<BaseItem> _dropList = new List<BaseItem>();
        readonly InformationScreen _information = new InformationScreen();
        CameraOrthoGraphic _camera = new CameraOrthoGraphic();

        /// <summary>
        /// Opens as a popup that fades in over half a second and closes instantly; the inventory
        /// loop sound is stopped on open.
        /// </summary>
        public InventoryScreen(SpaceMiner.GameObjects.Player player)
        {
            _player = player;
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.Zero;
            
            AudioManager.StopSound(SoundType.InventoryLoop);
        }

        public override void LoadContent()
        {
            _screen = Viewport.TitleSafeArea;

            _centriforgeSwitchGfx = Content.Load<Texture2D>("ButtonTextures/ltrt-centriforge");
            // The LT/RT switch graphic is centred horizontally at 91% of viewport height; the four
            // button graphics are laid out around it.
            _centriforgeSwitchGfxPos = new Vector2(Viewport.Width / 2f, Viewport.Height * 0.91f);
            _centriforgeSwitchGfxOrigin = new Vector2(_centriforgeSwitchGfx.Width / 2f, _centriforgeSwitchGfx.Height / 2f);

            _aButton = Content.Load<Texture2D>("ButtonTextures\\a-select");
            _bButton = Content.Load<Texture2D>("ButtonTextures\\b-exit");
            _xButton = Content.Load<Texture2D>("ButtonTextures\\x-drop");
            _yButton = Content.Load<Texture2D>("ButtonTextures\\y-info");

            // A and B sit left of the switch graphic and X and Y sit right of it, with 36-pixel
            // gaps and each vertically centred on it. The start x equals center - half - aW - bW -
            // 72, and B begins 36 past A's right edge. B's right edge is therefore center - half -
            // 36, leaving exactly 36 pixels before the graphic.
            float x = _centriforgeSwitchGfxPos.X - _centriforgeSwitchGfx.Width / 2f - _aButton.Width - _bButton.Width - 72f;
            _aButtonPos = new Vector2(x, _centriforgeSwitchGfxPos.Y - _aButton.Height / 2f);
            x += _aButton.Width + 36f;
            _bButtonPos = new Vector2(x, _centriforgeSwitchGfxPos.Y - _bButton.Height / 2f);
            x = _centriforgeSwitchGfxPos.X + _centriforgeSwitchGfx.Width / 2f + 36f;
            _xButtonPos = new Vector2(x, _centriforgeSwitchGfxPos.Y - _xButton.Height / 2f);
            x += _xButton.Width + 36f;
            _yButtonPos = new Vector2(x, _centriforgeSwitchGfxPos.Y - _yButton.Height / 2f);

            // Centres the background in a 1280x720 reference space; a 1000-pixel-wide background,
            // for example, would start at x = 140. Drawing and mouse positions are scaled from
            // this space.
            _bounds = new Rectangle((1280 - _background.Width) / 2, (720 - _background.Height) / 2, _background.Width, _background.Height);

            // Shifts every layout rectangle into screen space, so _storageBounds' x of 235 becomes
            // _bounds.X + 275.
            Point offset = new Point(_bounds.X + 40, _bounds.Y + 45);
            _storageBounds.Offset(offset);
            _hotbarBounds.Offset(offset);
            _extStoreBounds.Offset(offset);
            _avatarBounds.Offset(offset);
            _slotBounds.Offset(offset);
            _containmentBounds.Offset(offset);
            _itemInfoBounds.Offset(offset);

            // One item renderer shared by all inventories; it is disposed in UnloadContent.
            _items = new InventoryItems(NorriRaFonts.SmallDigitalFont);

            var backpack = _player.PersonalStore;
            _storageBlock = new InventoryBlock(_player, backpack, _items) { Title = string.Format("/{0}", backpack.Name) };
            _storageBlock.Initialize(_storageBounds);
            _inventoryLists.Add(_storageBlock);

            _hotbar = new HotbarStorage(_player, _items) { Title = "/Hotbar" };
            _hotbar.Initialize(_hotbarBounds);
            _inventoryLists.Add(_hotbar);

            var avatar = new Avatar(_player, _items, this);
            avatar.LoadContent(Content);
            avatar.Initialize(_avatarBounds);
            _inventoryLists.Add(avatar);

            _storageSlots = new StorageSlots(_player, _items);
            _storageSlots.LoadContent(Content);
            Setup(_storageSlots);
            _inventoryLists.Add(_storageSlots);

            // This screen is passed as the handler, and it implements IExtStorageHandler through
            // HandleStorage. SelectedContainment is copied here, so it must be set before
            // LoadContent to take effect.
            _externalStorage = new ExternalStorage(_player.GetExternalStorage(true), _items) { Handler = this };
            _externalStorage.Initialize(_extStoreBounds);
            _externalStorage.SelectedContainment = SelectedContainment;
            // Containment blocks are added before the external storage itself, so the storage is
            // drawn after them.
            var blocks = _externalStorage.Setup(_containmentBounds);
            foreach (var block in blocks)
            {
                block.SetBackground(StaticResources.ItemDarkBackground, StaticResources.ItemSelect);
                _inventoryLists.Add(block);
            }
            _inventoryLists.Add(_externalStorage);

            // The starting cursor goes to the open containment inventory when a containment is
            // selected, and to the backpack block otherwise. If a containment is selected but
            // nothing is open, _activeInventory stays null and the first pad move places the
            // cursor on the backpack block.
            _externalStorage.OpenFirst();
            if (_externalStorage.SelectedContainment != null)
            {
                var open = _externalStorage.OpenInventory;
                if (open != null)
                {
                    open.Reset();
                    _activeInventory = open;
                }
            }
            else
            {
                _storageBlock.Reset();
                _activeInventory = _storageBlock;
            }

            _information.Visible = false;
            _information.Position = new Vector2(419f, 167f);
            _information.LoadContent(Content);
            _itemTitlePosition = new Vector2(523f, 114f);
            SetItemTitle();

            var close = new CloseButton(this);
            // The position is given in reference coordinates and multiplied by Scale like the rest
            // of the screen.
            close.Position = new Vector2(1013f, 97f) * Scale;
        }

        public override void UnloadContent()
        {
            // _items exists only after LoadContent, hence the null check.
            if (_items != null)
            {
                _items.Dispose();
            }

            base.UnloadContent();
        }

        /// <summary>
        /// Lays out the gear slots and then bottom-aligns them. Initialize sets their height, and Y
        /// is moved so their bottom edge meets _slotBounds.Bottom. UpdateBackpack calls this again
        /// because a new backpack can change the slot count and therefore the height.
        /// </summary>
        void Setup(StorageSlots slots)
        {
            slots.Initialize(_slotBounds);
            var bounds = slots.Bounds;
            bounds.Y = _slotBounds.Bottom - bounds.Height;
            slots.Bounds = bounds;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            var world = GameWorld.GAMEWORLD;
            // Without a game world the early return also skips base.Update.
            if (world == null)
            {
                return;
            }

            world.tutorials.Update(gameTime);
            world.tutorials.ShowTutorial(TutorialTypes.Inventory, ControllingPlayer);

            // Only animators still animating are advanced.
            foreach (var animator in _animators.Where(x => x.IsAnimating()))
            {
                animator.Update(gameTime);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            Color color = Color.White * TransitionAlpha;
            SpriteBatch.Draw(_background, _bounds, Scale, color);

            if (_currentItem != null)
            {
                SpriteBatch.DrawString(_itemFont, _currentItem.Name, _itemTitlePosition, Scale, color);
            }

            // Draws in two passes, so every selection highlight lands on top of all inventories
            // rather than under one drawn later in the list.
            foreach (var inventory in _inventoryLists)
            {
                if (inventory.Visible)
                {
                    inventory.Draw(SpriteBatch, _font, TransitionAlpha, gameTime);
                }
            }

            foreach (var inventory in _inventoryLists)
            {
                if (inventory.Visible)
                {
                    inventory.DrawSelected(SpriteBatch, _font, TransitionAlpha, gameTime);
                }
            }

            if (_scrollInventory != null)
            {
                _scrollInventory.DrawSelected(SpriteBatch, TransitionAlpha);
            }

            // While the mouse is in use and an item is held, the item follows the pointer. The
            // pointer is converted from screen to reference coordinates by dividing by Scale and
            // is added to the click-time offset.
            if (!IgnoreMouse && _selection != null)
            {
                Rectangle position = _offset;
                position.X += (int)(MousePos.X / Scale);
                position.Y += (int)(MousePos.Y / Scale);

                SpriteBatch.Draw(StaticResources.ItemLightBackground, position, Scale, color);
                SpriteBatch.Draw(StaticResources.ItemScan, position, Scale, Color.Red * TransitionAlpha);
                _items.Draw(SpriteBatch, _selection, position, TransitionAlpha, true, 500f, gameTime);
            }

            // The information panel is drawn last so it covers everything else.
            if (_information.Visible)
            {
                _information.Draw(SpriteBatch, gameTime);
            }
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (input == null)
            {
                return;
            }

            PlayerIndex playerIndex;
            GameWorld world = GameWorld.GAMEWORLD;
            if (world == null)
            {
                return;
            }

            // Mouse handling takes precedence; when it consumes the input, no pad input is
            // processed this frame.
            if (HandleMouse(gameTime, input))
            {
                return;
            }

            // Cancel undoes the innermost state first: it drops the held item, then closes the
            // information panel, and only then exits the screen.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (ResetSelection())
                {
                    return;
                }

                if (_information.Visible)
                {
                    _information.Visible = false;
                    return;
                }

                Exit();
                return;
            }

            // While the information panel is open, every input except cancel is ignored.
            if (_information.Visible)
            {
                return;
            }

            // LT/RT scrolls the inventory under the mouse when it can scroll. Otherwise it
            // switches to the crafting screen, with both transitions set to zero so the swap is
            // instant.
            if (input.NextMenu(ControllingPlayer) || input.PreviousMenu(ControllingPlayer))
            {
                if (_scrollInventory != null && _scrollInventory.CanScroll)
                {
                    _scrollInventory.Scroll(input.NextMenu(ControllingPlayer) ? Direction.Right : Direction.Left);
                    return;
                }

                AudioManager.PlaySound(SoundType.MenuShift);
                TransitionOffTime = TimeSpan.Zero;

                var screen = new CraftingScreen(SpaceMiner.GameObjects.Player.PlayerOne, 0, true);
                screen.TransitionOnTime = TimeSpan.Zero;
                AddScreen(screen, true);
                return;
            }

            if (input.IsMenuRightHeld(ControllingPlayer))
            {
                Move(Direction.Right);
                return;
            }

            if (input.IsMenuLeftHeld(ControllingPlayer))
            {
                Move(Direction.Left);
                return;
            }

            if (input.IsMenuDownHeld(ControllingPlayer))
            {
                Move(Direction.Down);
                return;
            }

            if (input.IsMenuUpHeld(ControllingPlayer))
            {
                Move(Direction.Up);
                return;
            }

            // Scroll, select, info and drop all act on the active inventory, so they need one.
            if (_activeInventory == null)
            {
                return;
            }

            if (input.IsScrollUp(ControllingPlayer))
            {
                Scroll(Direction.Up);
                return;
            }

            if (input.IsScrollDown(ControllingPlayer))
            {
                Scroll(Direction.Down);
                return;
            }

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                SelectCurrent();
                return;
            }

            // Info shows the held item if there is one, otherwise the scanned item.
            if (input.IsMenuEdit(ControllingPlayer, out playerIndex))
            {
                var item = _selection ?? _activeInventory.CurrentScan;
                if (item != null)
                {
                    _information.Item = item;
                    _information.Visible = true;
                    return;
                }
            }
            else if (input.IsDrop(ControllingPlayer.Value))
            {
                // With an item held, drop cancels the hold instead of dropping anything.
                if (_selection != null)
                {
                    ResetSelection();
                    return;
                }

                // Remove takes the scanned item out of its inventory; Drop queues it, or plays the
                // reject sound when there was none.
                BaseItem item = _activeInventory.Remove();
                Drop(item);
            }
        }

        /// <summary>
        /// Hit-tests the mouse against each visible, scannable AbstractInventory. Inventories the
        /// point misses have their ScanIndex cleared to -1 so no stale hover remains. A hit
        /// inventory becomes the scroll target, and if its Select succeeds it becomes the active
        /// inventory. selected keeps the result of the last inventory the point fell inside. A
        /// click then runs the same SelectCurrent as the pad, and the input counts as consumed when
        /// the mouse moved or clicked.
        /// </summary>
        protected override bool HandleMouseMenu(GameTime gameTime, bool clicked)
        {
            Vector2 position = MousePos / Scale;
            Point point = new Point((int)position.X, (int)position.Y);
            _activeInventory = null;
            _scrollInventory = null;
            bool selected = false;
            foreach (var inventory in _inventoryLists)
            {
                var block = inventory as AbstractInventory;
                if (block == null)
                {
                    continue;
                }

                if (!inventory.Visible || !inventory.CanScanTo || !inventory.Bounds.Contains(point))
                {
                    block.ScanIndex = -1;
                    continue;
                }

                _scrollInventory = inventory;
                point.X -= inventory.Bounds.X;
                point.Y -= inventory.Bounds.Y;
                selected = block.Select(point);
                if (!selected)
                {
                    continue;
                }
                // ResetMouse runs only when the cursor enters a different block, passing the held
                // item so the block can show it.
                if (_activeInventory != block)
                {
                    _activeInventory = block;
                    block.ResetMouse(_selection);
                }

                if (!clicked)
                {
                    continue;
                }
                _offset = block.GetOffset(point);
            }

            SetItemTitle();
            if (selected)
            {
                if (clicked)
                {
                    SelectCurrent();
                }
                return MouseMoved ? true : clicked;
            }

            // With no selectable slot under the mouse, the cursor is cleared and the base menu
            // handles the mouse.
            _activeInventory = null;
            return base.HandleMouseMenu(gameTime, clicked);
        }

        void Drop(BaseItem item)
        {
            if (item == null)
            {
                PlayRejectSound();
                return;
            }

            _dropList.Add(item);
        }

        /// <summary>
        /// Returns true when a held item was cancelled. This lets cancel stop there instead of also
        /// closing the panel or the screen. Both the source inventory and the active inventory
        /// clear their held-item display.
        /// </summary>
        bool ResetSelection()
        {
            if (_selectionInventory != null)
            {
                _selectionInventory.ResetSelection(null);
                if (_activeInventory != null)
                {
                    _activeInventory.ResetSelection(null);
                }

                _selectionInventory = null;
                _selection = null;
                return true;
            }
            return false;
        }

        void Move(Direction direction)
        {
            // Pad movement switches off mouse mode, which also stops drawing the dragged item at
            // the pointer.
            IgnoreMouse = true;
            var current = _activeInventory;
            if (current == null)
            {
                _activeInventory = _storageBlock;
                _storageBlock.ScanIndex = 0;
            }
            else
            {
                Rectangle rect;
                // The move is tried inside the current inventory first. When that fails, rect
                // holds the cursor's rectangle and is used as the starting point of the search.
                if (current.Move(direction, out rect))
                {
                    AudioManager.PlaySound(SoundType.MenuMove);
                    SetItemTitle();
                    return;
                }

                // SelectClosest finds the next inventory and moves rect onto its near edge. Reset
                // can refuse to take the cursor, in which case the search continues from the moved
                // rect.
                do
                {
                    current = SelectClosest(ref rect, direction);
                } while (!current.Reset(rect, _selection, direction));

                _activeInventory = current;
            }
            AudioManager.PlaySound(SoundType.MenuMove);
            SetItemTitle();
        }

        void SetItemTitle()
        {
            _currentItem = _selection;
            if (_currentItem == null)
            {
                _currentItem = _activeInventory != null ? _activeInventory.CurrentScan : null;
            }
        }

        /// <summary>
        /// Picks the nearest visible, scannable inventory from the centre of rect in the given
        /// direction. If none lies that way, rect is moved to the opposite edge of the whole
        /// background and the search repeats, which wraps the cursor around. For example, moving
        /// Right with nothing further right sets rect.X to _bounds.X and searches again from the
        /// left. The winner's near edge is then written into rect.
        /// </summary>
        IInventory SelectClosest(ref Rectangle rect, Direction direction)
        {
            float distance = float.MaxValue;
            IInventory closest = null;

            do
            {
                Vector2 point = new Vector2(rect.X + (rect.Width / 2), rect.Y + (rect.Height / 2));
                foreach (var inventory in _inventoryLists.Where(i => i.Visible && i.CanScanTo))
                {
                    var block = Distance(inventory, point, direction);
                    if (block >= distance)
                    {
                        continue;
                    }

                    distance = block;
                    closest = inventory;
                }

                if (closest == null)
                {
                    AdjustRect(_bounds, ref rect, direction);
                }
            } while (closest == null);

            AdjustRect(closest.Bounds, ref rect, direction);
            return closest;
        }

        /// <summary>
        /// Returns the gap from the point to the inventory's near edge, or float.MaxValue unless
        /// the inventory lies strictly beyond the point in that direction and overlaps it on the
        /// other axis. Bounds grow 40 pixels above and below, so horizontal moves also reach
        /// inventories slightly above or below. For example, moving Right from (300, 200) to bounds
        /// at x 760 spanning y 100 to 550 (tested as 60 to 590) gives a distance of 460.
        /// </summary>
        float Distance(IInventory inventory, Vector2 point, Direction direction)
        {
            Rectangle block = inventory.Bounds;
            block.Inflate(0, 40);
            float distance = float.MaxValue;
            switch (direction)
            {
                case Direction.Left:
                    {
                        if (point.X > block.Right && point.Y >= block.Y && point.Y <= block.Bottom)
                        {
                            distance = Math.Abs(point.X - block.Right);
                        }
                        break;
                    }
                case Direction.Right:
                    {
                        if (point.X < block.X && point.Y >= block.Y && point.Y <= block.Bottom)
                        {
                            distance = Math.Abs((float)block.X - point.X);
                        }
                        break;
                    }
                case Direction.Up:
                    {
                        if (point.Y > block.Bottom && point.X >= block.X && point.X <= block.Right)
                        {
                            distance = Math.Abs(point.Y - block.Bottom);
                        }
                        break;
                    }
                case Direction.Down:
                    {
                        if (point.Y < block.Y && point.X >= block.X && point.X <= block.Right)
                        {
                            distance = Math.Abs((float)block.Y - point.Y);
                        }
                        break;
                    }
            }

            return distance;
        }

        /// <summary>
        /// Sets only rect's leading coordinate to the near edge of bounds for the direction (right
        /// edge for Left, left edge for Right, bottom for Up, top for Down); its size stays the
        /// same.
        /// </summary>
        void AdjustRect(Rectangle bounds, ref Rectangle rect, Direction direction)
        {
            switch (direction)
            {
                case Direction.Left:
                    {
                        rect.X = bounds.Right;
                        break;
                    }
                case Direction.Right:
                    {
                        rect.X = bounds.X;
                        break;
                    }
                case Direction.Up:
                    {
                        rect.Y = bounds.Bottom;
                        break;
                    }
                case Direction.Down:
                    {
                        rect.Y = bounds.Y;
                        break;
                    }
            }
        }

        void Scroll(Direction direction)
        {
            _activeInventory.Scroll(direction);
            SetItemTitle();
        }

        /// <summary>
        /// Handles one select in the two-step transfer; which case runs depends on whether an item
        /// is held and where it came from.
        /// </summary>
        void SelectCurrent()
        {
            var inventory = _activeInventory;
            if (inventory == _selectionInventory)
            {
                //if I can do a normal select then complete
                if (!inventory.CanSelect())
                {
                    PlayRejectSound();
                    return;
                }

                if (!inventory.CanAdd(_selection))
                {
                    PlayRejectSound();
                    return;
                }

                // Placing the held item back into its own inventory requires both a normal select
                // and acceptance of the item; otherwise the hold stays.
                inventory.Select();
                _selectionInventory = null;
                _selection = null;
            }
            else if (_selectionInventory == null)
            {
                //This is the first select operation of a transfer, so get my selected item and save it
                _selection = inventory.Select();
                // If nothing could be picked up, no hold starts.
                if (_selection != null)
                {
                    _selectionInventory = inventory;
                }
            }
            else
            {
                //This is my second selection, so I want to perform a transfer between the potential two inventories
                if (HandleExternal(inventory))
                {
                    return;
                }

                // The target's current item is taken and the two inventories swap, provided each
                // accepts the other's item.
                BaseItem other = inventory.Select();
                if (_selectionInventory.CanAdd(other) && inventory.CanAdd(_selection))
                {
                    if (inventory is Avatar)
                    {
                        inventory.Add(_selection);
                        _selectionInventory.Add(other);
                        // When the item coming back from the avatar is a backpack, the source's
                        // held display is cleared.
                        if (other is Backpack)
                        {
                            _selectionInventory.ResetSelection(null);
                        }
                    }
                    else
                    {
                        // Stacks are joined first. If the join leaves a zero-amount remainder,
                        // nothing is returned to the source.
                        BaseItem leftover = StackHelper.HandleJoin(_selection, other);
                        if (leftover != null && leftover.Amount == 0)
                        {
                            other = null;
                        }

                        _selectionInventory.Add(other);
                        inventory.Add(_selection);
                    }

                    _activeInventory.ResetSelection(null);
                    _selectionInventory = null;
                    _selection = null;
                    return;
                }
                else
                {
                    // On refusal the target redraws with the still-held item, and the hold
                    // remains.
                    inventory.ResetSelection(_selection);
                }

                PlayRejectSound();
            }
        }

        /// <summary>
        /// Returns true for any ExternalStorage target, so SelectCurrent stops there whether
        /// Execute succeeded or not. Success clears the hold; failure plays the reject sound and
        /// keeps it.
        /// </summary>
        bool HandleExternal(IInventory inventory)
        {
            var block = inventory as ExternalStorage;
            if (block == null)
            {
                return false;
            }

            if (block.Execute(_selectionInventory, _selection))
            {
                ResetSelection();
            }
            else
            {
                PlayRejectSound();
            }

            return true;
        }

        /// <summary>
        /// Keeps at most one animator per block. An existing animator is redirected with expand,
        /// while a new one plays the zoom sound and animates within the containment area.
        /// </summary>
        public void HandleStorage(InventoryBlock inventory, bool expand)
        {
            var animator = _animators.FirstOrDefault(x => x.Inventory == inventory);
            if (animator != null)
            {
                animator.Animate(expand);
            }
            else
            {
                AudioManager.PlaySound(SoundType.IventoryBlockZoom);
                _animators.Add(new InventoryAnimator(inventory, _containmentBounds, 750));
            }
        }

        public static void PlayRejectSound()
        {
            AudioManager.PlaySound(SoundType.MenuReject);
        }

        /// <summary>
        /// Points the backpack block and gear slots at a new backpack and re-aligns the slots. The
        /// cursor is reset if it sat on the backpack block, since its old position may not exist in
        /// the new layout.
        /// </summary>
        public void UpdateBackpack(Backpack backpack)
        {
            _storageBlock.SetStorage(backpack);
            _storageBlock.Title = string.Format("/{0}", backpack.Name);
            _storageSlots.SetStorage(backpack.GearSlots);
            Setup(_storageSlots);

            if (_activeInventory == _storageBlock)
            {
                _storageBlock.Reset();
            }
        }

        public override void ExitScreen()
        {
            // Queued drops are handed to the player when leaving, and the list is cleared so they
            // are not dropped twice.
            _player.Drop(_dropList);
            _dropList.Clear();
            base.ExitScreen();
        }

        void Exit()
        {
            ExitScreen();
        }

        /// <summary>
        /// Read once in LoadContent to choose the opened containment and the starting cursor.
        /// </summary>
        public SpaceMiner.GameObjects.Items.Containment SelectedContainment { get; set; }
    }
}

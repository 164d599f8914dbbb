/*
 * The equipment panel of the inventory. A spaceman image is centered in the given bounds, with
 * five gear slots for head, body, storage, belt and feet at fixed offsets from the image. Each
 * table entry gives the slot rectangle, its GearType and the indexes of its up, down, left and
 * right neighbours (-1 for none), which Move follows for directional navigation. Select, CanAdd
 * and Add form a two-step equip: Select marks a slot, CanAdd accepts only Gear of that slot's
 * type, and Add equips it on the player. Boxes hold image-relative rectangles, which OffsetRect
 * shifts to screen space.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.InventoryDisplay;
using Prilerel.Screens;
using GarroRix;

namespace SpaceMiner.Screens.Inventory
{
    public class Avatar : AbstractInventory
    {
        private Texture2D _avatar;
        private Rectangle _avatarPos;
        /// <summary>
        /// Array order is the slot index. Initialize fills Boxes in the same order, so ScanIndex
        /// and _selectionIndex index both. Example: Head's Down is 2 (Storage), and Body's Right is
        /// 3 (Belt).
        /// </summary>
        private readonly GearInfoProperty[] _gearInfo =
        {
            new GearInfoProperty{Bounds = new Rectangle(22, 0, 58, 40), Type = GearType.Head, Up = -1, Down = 2, Left = -1, Right = -1},
            new GearInfoProperty{Bounds = new Rectangle(10, 110, 58, 40), Type = GearType.Body, Up = 0, Down = 4, Left = -1, Right = 3},
            new GearInfoProperty{Bounds = new Rectangle(70, 55, 58, 40), Type = GearType.Storage, Up = 0, Down = 3, Left = 1, Right = -1},
            new GearInfoProperty{Bounds = new Rectangle(90, 125, 58, 40), Type = GearType.Belt, Up = 2, Down = 4, Left = 1, Right = -1},
            new GearInfoProperty{Bounds = new Rectangle(80, 240, 58, 40), Type = GearType.Feet, Up = 3, Down = -1, Left = -1, Right = -1},
        };

        /// <summary>
        /// Used only to refresh the backpack view after storage gear is equipped.
        /// </summary>
        private readonly InventoryScreen _updateScreen;

        #region Constructor

        public Avatar(Player player, InventoryItems items, InventoryScreen updateScreen)
            : base(player, items)
        {
            _updateScreen = updateScreen;
        }

        #endregion Constructor

        #region Virtual Methods

        public override void LoadContent(ContentManager content)
        {
            _avatar = content.Load<Texture2D>("MenuTextures/Inventory/spaceman");
        }

        /// <summary>
        /// This must equal the five table entries. Change both together.
        /// </summary>
        public override int ItemCount { get { return 5; } }

        /// <summary>
        /// LoadContent must run first, because the image size is read here. Example: bounds (0, 0,
        /// 400, 400) with a 200×300 image give X = 100 and Y = 50.
        /// </summary>
        public override void Initialize(Rectangle bounds)
        {
            //determine avatar position, initialize boxes
            _avatarPos = new Rectangle(bounds.X + (bounds.Width - _avatar.Width) / 2, bounds.Y + (bounds.Height - _avatar.Height) / 2, _avatar.Width, _avatar.Height);
            Bounds = _avatarPos;

            Initialize(_gearInfo.Length, 1);

            int count = 0;
            foreach (GearInfoProperty item in _gearInfo)
            {
                // The table's image-relative rectangles are stored as they are.
                Boxes[count++] = item.Bounds;
            }
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime)
        {
            //global scale, save new variable
            Color drawColor = Color.White * transitionAlpha;

            //draw avatar
            spriteBatch.Draw(_avatar, _avatarPos, Scale, drawColor);

            //draw items
            Rectangle rect;
            //draw background
            foreach (Rectangle rectangle in Boxes)
            {
                rect = OffsetRect(rectangle);
                spriteBatch.Draw(ItemBackground, rect, Scale, drawColor);

                // The equipped gear is found by comparing the unshifted rectangle with the table.
                Items.Draw(spriteBatch, GetGear(rectangle), rect, transitionAlpha);
            }

            //draw the selection
            if (_selectionIndex != -1)
            {
                rect = OffsetRect(Boxes[_selectionIndex]);
                spriteBatch.Draw(ItemBackground, rect, Scale, drawColor);
            }
            // No scan means no highlight.
            if (ScanIndex == -1) { return; }

            //draw selection
            rect = OffsetRect(Boxes[ScanIndex]);

            //draw selection rect
            spriteBatch.Draw(ItemSelect, rect, Scale, ScanColor * transitionAlpha);
        }

        public override void DrawSelected(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime)
        {
            if (ScanIndex == -1) { return; }
            //find the selected item
            Rectangle selected = OffsetRect(Boxes[ScanIndex]);
            DrawSelected(spriteBatch, selected, transitionAlpha, gameTime);
        }

        //not used
        public override void DrawSelected(SpriteBatch spriteBatch, float transitionAlpha) { }

        public override Rectangle GetOffset(Point mousePosition)
        {
            if (ScanIndex == -1) { return Rectangle.Empty; }
            Rectangle rect = OffsetRect(Boxes[ScanIndex]);
            // The rectangle is already shifted by _avatarPos, and the mouse point plus _avatarPos
            // is then taken off. Example: box (22, 0), image at (100, 50) and mouse (130, 60) give
            // X = 122 − 230 = −108 and Y = 50 − 110 = −60.
            rect.X -= mousePosition.X + _avatarPos.X;
            rect.Y -= mousePosition.Y + _avatarPos.Y;
            return rect;
        }
        #endregion Virtual Methods
        private Rectangle OffsetRect(Rectangle rect)
        {
            rect.Offset(_avatarPos.X, _avatarPos.Y);
            return rect;
        }
        protected override Vector2 Offset(Rectangle rect)
        {
            rect.Offset(_avatarPos.X, _avatarPos.Y);
            return new Vector2(rect.X, rect.Y);
        }

        private Gear GetGear(Rectangle rect)
        {
            // Every table rectangle is different, so at most one entry matches. Any other
            // rectangle gives null.
            GearInfoProperty info = _gearInfo.FirstOrDefault(gi => gi.Bounds == rect);
            if (info == null) { return null; }
            return GetGear(info.Type);
        }

        private Gear GetGear(GearType gearType)
        {
            return Player.GetEquipedItem(gearType);
        }

        #region Item Management

        private int _selectionIndex = -1;

        /// <summary>
        /// Example: with nothing held, scanning the Head slot with gear on sets SelectedItem to
        /// that gear and marks slot 0. Scanning it again while marked compares the same gear and
        /// clears both.
        /// </summary>
        public override BaseItem Select()
        {
            //check scan
            if (ScanIndex < 0) { return null; }
            GearType type = _gearInfo[ScanIndex].Type;
            Gear clickedGear = GetGear(type);
            //avatar already has an item, select on it
            if (_selectionIndex != -1)
            {
                //if the item is the same, deselect
                if (SelectedItem == clickedGear)
                {
                    _selectionIndex = -1;
                    SelectedItem = null;
                }
                else
                {
                    //it's not the same, play reject sound
                    InventoryScreen.PlayRejectSound();
                }
                return null;
            }

            //must be empty
            if (SelectedItem == null)
            {
                SelectedItem = clickedGear;
            }
            //otherwise swap withs elected item
            if (clickedGear != null || SelectedItem != null)
            {
                _selectionIndex = ScanIndex;
            }
            // The clicked gear is returned even when it is null.
            return clickedGear;
        }
        /// <summary>
        /// Unmarks the slot but keeps the item passed in as the held selection.
        /// </summary>
        public override void ResetSelection(BaseItem item)
        {
            _selectionIndex = -1;                   //deselect this item
            SelectedItem = item;                    //select new item
        }
        public override bool CanAdd(BaseItem item)
        {
            //avatar must be in selection mode, item must be non-null
            if (item == null) { return false; }
            //item must be of gear category
            Gear gear = item as Gear;
            // Only Gear can be added, and only while a slot is marked.
            if (_selectionIndex == -1 || gear == null) { return false; }

            //item must be of selected type
            if (ScanIndex != -1 && _selectionIndex != ScanIndex)
                return false;
                
            if (SelectedType == gear.Type) return true;
            return false;
        }

        /// <summary>
        /// Returns None when no slot is marked, so Add then rejects any gear.
        /// </summary>
        private GearType SelectedType
        {
            get
            {
                if (_selectionIndex == -1) { return GearType.None; }
                return _gearInfo[_selectionIndex].Type;
            }
        }

        public override void Add(BaseItem item)
        {
            //add the gear to the player
            if (item != null)
            {
                Gear gear = item as Gear;
                // Wrong-type gear returns early and keeps the slot marked.
                if (gear == null || gear.Type != SelectedType) { return; }
                Player.Equip(gear, false);
                if (gear.Type == GearType.Storage)
                {
                    // The item is passed as a Backpack, which is null if the storage gear isn't
                    // one.
                    _updateScreen.UpdateBackpack(item as Backpack);
                }
            }
            else
            {
                // A null item leaves the selection unchanged.
                return;
            }
            //reset selection
            _selectionIndex = -1;
            SelectedItem = null;
        }

        public override bool Move(Direction direction, out Rectangle rect)
        {
            // ScanIndex must be a valid slot here. At -1 the array index throws.
            GearInfoProperty prop = _gearInfo[ScanIndex];
            switch (direction)
            {
                case Direction.Up:
                    // Example: from Head (0), Up gives -1 and Down gives 2 (Storage).
                    ScanIndex = prop.Up;
                    break;
                case Direction.Down:
                    ScanIndex = prop.Down;
                    break;
                case Direction.Left:
                    ScanIndex = prop.Left;
                    break;
                case Direction.Right:
                    ScanIndex = prop.Right;
                    break;
                default:
                    break;
            }

            //if the scan index is valid, return
            rect = new Rectangle();
            // When the move leads off the panel, ScanIndex stays -1 and rect gets the screen
            // rectangle of the slot just left. Otherwise rect stays empty.
            if (ScanIndex == -1)
            {
                //scan index is equal to -1, set rectangle to previous
                rect = OffsetRect(prop.Bounds);
            }

            // Marks the scan as set by directional input rather than by the mouse.
            MouseMove = false;
            return ScanIndex != -1;
        }

        public override BaseItem CurrentScan
        {
            get
            {
                if (ScanIndex == -1) { return null; }
                return GetGear(Boxes[ScanIndex]);
            }
        }

        /// <summary>
        /// Gear never leaves this panel through Remove.
        /// </summary>
        public override BaseItem Remove() { return null; }
        #endregion
    }
}

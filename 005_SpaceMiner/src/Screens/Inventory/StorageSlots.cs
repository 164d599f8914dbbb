/*
 * Provides two inventory panels. StorageSlots wraps the player's gear slots: slot 0 takes only a
 * Tank and slot 1 only a Battery, those two slots are never emptied, and their gear is re-equipped
 * after adds and selections. ExternalStorage lists Containment objects in a single scrolling
 * column. Its Setup builds a hidden InventoryBlock for each containment, and expanding an entry
 * shows that block through an IExtStorageHandler while collapsing the previously open one. Items
 * never land in the list itself; Execute moves the selected item from another block into the
 * scanned containment. Setup reads the Boxes and Bounds that Initialize fills in.
 */
namespace SpaceMiner.Screens.Inventory
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GameObjects;
    using GameObjects.Items;
    using InventoryDisplay;
    using Prilerel;
    using Prilerel.Screens;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    public class StorageSlots : InventoryBlock
    {
        private const int TankIndex = 0;
        private const int BatteryIndex = 1;
        private Texture2D _selectionMarque;

        public StorageSlots(Player player, InventoryItems inventoryItems)
            : base(player, player.PersonalStore.GearSlots, inventoryItems)
        {
        }

        public override void LoadContent(ContentManager content)
        {
            this._selectionMarque = content.Load<Texture2D>(@"MenuTextures\Inventory\storageSlot");
        }

        public override void Draw(
            SpriteBatch spriteBatch,
            SpriteFont font,
            float transitionAlpha,
            GameTime gameTime)
        {
            base.Draw(spriteBatch, font, transitionAlpha, gameTime);

            var bounds = this.Bounds;
            // The marquee is drawn 26 pixels above and 1 pixel left of the block's bounds, on top
            // of what base.Draw has just drawn.
            bounds.Y -= 26;
            bounds.X -= 1;

            spriteBatch.Draw(this._selectionMarque, bounds, this.Scale, Color.White * transitionAlpha);
        }

        public override bool CanSelect()
        {
            // Both ends of a swap must fit: the held item and, while a slot is being scanned, that
            // slot's current item. For example, holding a Battery while scanning slot 0 fails
            // because only a Tank fits there.
            var canSelect = this.CanAdd(this.SelectedItem);

            if (canSelect && this.ScanIndex != -1)
            {
                canSelect = this.CanAdd(this.CurrentScan);
            }

            return canSelect;
        }

        public override BaseItem Select()
        {
            var removed = base.Select();

            // Once the selection has been placed, whatever now sits in slots 0 and 1 is equipped
            // on its owner, so a gear swap takes effect at once.
            if (this.SelectedItem == null)
            {
                this.Equip(TankIndex);
                this.Equip(BatteryIndex);
            }

            return removed;
        }

        private void Equip(int index)
        {
            var gear = this.Storage.ItemAt(index) as Gear;

            // Empty slots, non-gear items and ownerless gear are skipped. Gear that is already
            // equipped is not equipped again.
            if (gear == null || gear.Owner == null)
            {
                return;
            }

            if (!gear.IsEquipped())
            {
                var player = gear.Owner;
                player.Equip(gear, false);
            }
        }

        public override bool CanAdd(BaseItem item)
        {
            // Only Tank, Battery or null (an emptied slot) pass this check. If the scanned or
            // selected slot is 0 or 1, the type must match that slot, which also makes null fail
            // there, so those slots cannot be emptied.
            if (item != null && !(item is Battery) && !(item is Tank))
            {
                return false;
            }

            if (this.ScanIndex == TankIndex || this.SelectedIndex == TankIndex)
            {
                return item is Tank;
            }

            if (this.ScanIndex == BatteryIndex || this.SelectedIndex == BatteryIndex)
            {
                return item is Battery;
            }

            return true;
        }

        protected override int ScanHor(Direction direction, Rectangle rect)
        {
            return this.AdjustIndex(base.ScanHor(direction, rect));
        }

        protected override int ScanVert(Direction direction, Rectangle rect)
        {
            return this.AdjustIndex(base.ScanVert(direction, rect));
        }

        private int AdjustIndex(int index)
        {
            // Clamps a scan result to the last occupied index: with ItemCount 2, a result of 4
            // becomes 1. Results below ItemCount pass unchanged.
            while (index >= this.ItemCount)
            {
                index--;
            }

            return index;
        }

        public override void Add(BaseItem item)
        {
            // Adding a Tank or Battery equips whatever then sits in its dedicated slot. Any other
            // item is only stored.
            var tank = item as Tank;
            if (tank != null)
            {
                base.Add(item);
                this.Equip(TankIndex);
                return;
            }

            var battery = item as Battery;
            if (battery != null)
            {
                base.Add(item);
                this.Equip(BatteryIndex);
                return;
            }

            base.Add(item);
        }

        public override BaseItem Remove()
        {
            // Scanning the tank or battery slot yields null instead of removing anything, so these
            // two slots keep their gear.
            if (this.ScanIndex == TankIndex || this.ScanIndex == BatteryIndex)
            {
                return null;
            }

            return base.Remove();
        }
    }

    public class ExternalStorage : InventoryBlock
    {
        public IExtStorageHandler Handler { get; set; }
        public Containment SelectedContainment { get; set; }

        /// <summary>
        /// Holds one expandable block for each Containment, built by Setup. Draw, Execute, Grow and
        /// OpenInventory look these blocks up by the containment's absolute position.
        /// </summary>
        private readonly List<InventoryBlock> _extStorage = new List<InventoryBlock>();
        private Rectangle _expandBounds;
        /// <summary>
        /// Absolute index of the expanded containment, or -1 when none is open.
        /// </summary>
        private int _expandedIndex = -1;

        public ExternalStorage(IList<Containment> storage, InventoryItems inventoryItems)
            : base(null, new Storage("External Storage", storage.Count), inventoryItems)
        {
            foreach (var containment in storage)
            {
                this.Storage.Add(containment);
            }

            this.CanScanTo = this.Storage.Size > 0;
        }

        public IEnumerable<InventoryBlock> Setup(Rectangle expandBounds)
        {
            this._expandBounds = expandBounds;

            var index = 0;
            for (int i = 0; i < this.Storage.Size; i++)
            {
                var containment = this.Storage.ItemAt(i) as Containment;
                if (containment == null)
                {
                    continue;
                }

                // The containment held in SelectedContainment becomes the expanded one. If none
                // matches, index 0 is used when storage is non-empty.
                if (containment == this.SelectedContainment)
                {
                    this._expandedIndex = i;
                }

                var extStorage = new InventoryBlock(null, containment.Container, this.Items)
                                     {
                                         Title = string.Format("/{0}", containment.Name),
                                         Visible = false,
                                         CanScanTo = false
                                     };
                extStorage.Initialize(this._expandBounds);

                // Each sub-block takes its row's box, offset into screen space. The index wraps at
                // Rows, so entries past the visible rows reuse the boxes of earlier rows.
                var rect = this.Boxes[index++];
                rect.Offset(this.Bounds.Location);
                extStorage.Bounds = rect;

                this._extStorage.Add(extStorage);

                if (index == this.Rows)
                {
                    index = 0;
                }
            }

            if (this.Storage.Size > 0 && this._expandedIndex == -1)
            {
                this._expandedIndex = 0;
            }

            return this._extStorage;
        }

        public override void Initialize(Rectangle bounds)
        {
            this.Bounds = bounds;

            const int MaxVisible = 9;

            // At most 9 cells are laid out. More items make the list scroll, which reserves 20
            // pixels of height and pushes the first cell down by TextLen for the scroll title.
            var visible = Math.Min(this.ItemCount, MaxVisible);

            this.Initialize(visible, 1);

            const int TextLen = 20; // How big is the scrolling text.

            var hor = (bounds.Width - this.CellWidth) / 2;
            var canScroll = this.ItemCount > visible;

            var totalHeight = this.Bounds.Height;
            if (canScroll)
            {
                totalHeight -= 20;
            }

            // Spare height is split evenly into gaps. Without scrolling there is a gap above,
            // below and between the cells: Height 500, CellHeight 40 and 5 items give (500 - 200)
            // / 6 = 50, so cells start at 50, 140, 230, 320 and 410. With scrolling, only the gaps
            // between cells share the spare height.
            var verBreak = (totalHeight - (visible * this.CellHeight)) / (canScroll ? visible - 1 : visible + 1);

            var left = hor;
            var ver = verBreak;

            if (canScroll)
            {
                // Add more height spacing to allow for the scrolling text.
                ver += TextLen;
            }

            for (var i = 0; i < visible; i++)
            {
                this.Boxes[i] = new Rectangle(left, ver, this.CellWidth, this.CellHeight);
                ver += this.CellHeight + verBreak;
            }

            this.SetScroll();
        }

        protected override Vector2 GetScale()
        {
            return Vector2.One;
        }

        public override void Draw(
            SpriteBatch spriteBatch,
            SpriteFont font,
            float transitionAlpha,
            GameTime gameTime)
        {
            // Grid box.
            base.Draw(spriteBatch, font, transitionAlpha, gameTime);

            // Expand marquee.
            if (this._expandedIndex != -1)
            {
                // Converts the absolute expanded index to an on-screen row. The highlight is drawn
                // only when that row is visible and is not the row under the scan cursor.
                var index = this._expandedIndex - this.ScrollOffset;

                if (index >= 0 && index < this.Rows)
                {
                    if (this.ScanIndex != index)
                    {
                        var geometry = this.Boxes[index];
                        geometry.Offset(this.Bounds.Location);

                        spriteBatch.Draw(ItemSelect, geometry, GlobalHelpers.HudBlueColor * transitionAlpha);
                    }
                }
            }

            if (!this.CanScroll)
            {
                return;
            }

            var scrolltitle = this.ScrollTitle;

            var length = font.MeasureString(scrolltitle);

            var x = this.Bounds.X + ((this.Bounds.Width - length.X) / 2);

            spriteBatch.DrawString(
                font,
                scrolltitle,
                new Vector2(x, this.Bounds.Y),
                Color.White * transitionAlpha);
        }

        public override BaseItem Select()
        {
            // Selecting with empty hands expands the scanned containment. Returning null means
            // nothing is ever picked up out of this list.
            if (this.SelectedItem == null)
            {
                this.Animate();
            }

            return null;
        }

        /// <summary>
        /// The list itself accepts, gives and shows no items: CanAdd, Add, Remove and CurrentScan
        /// are all inert, and transfers go through Execute.
        /// </summary>
        public override bool CanAdd(BaseItem item)
        {
            return false;
        }

        public override void Add(BaseItem item)
        {
        }

        private Containment ScanStorage
        {
            get
            {
                return this.Storage.ItemAt(this.ScrollOffset + this.ScanIndex) as Containment;
            }
        }

        public bool Execute(IInventory block, BaseItem selection)
        {
            // Returns true unless a transfer is refused. A null selection expands the scanned
            // containment, and dropping onto the scanned containment's own block just clears the
            // selection. Any other source block must accept null first, so StorageSlots with slot
            // 0 or 1 involved blocks moving a tank or battery out. Its slot is cleared only after
            // the containment takes the item.
            bool transfered = true;

            if (selection == null)
            {
                // Animate.
                this.Animate();
            }
            else if (this._extStorage[this.ScrollOffset + this.ScanIndex] == block)
            {
                this.SelectedItem = null;
            }
            else
            {
                // Transfer.
                var containment = this.ScanStorage;

                if (!block.CanAdd(null) || containment == null)
                {
                    return false;
                }

                transfered = containment.Add(this.SelectedItem);

                if (transfered)
                {
                    block.Add(null);
                    this.SelectedItem = null;
                }
            }

            return transfered;
        }

        private void Animate()
        {
            // Only one containment is open at a time: a different open one is collapsed through
            // the handler before the scanned one is expanded.
            var index = this.ScrollOffset + this.ScanIndex;

            if (this._expandedIndex != -1 && this._expandedIndex != index)
            {
                this.Close();
            }

            this._expandedIndex = index;
            this.Grow(this._expandedIndex, true);
        }

        private void Grow(int index, bool expand)
        {
            // Without a Handler nothing is shown or hidden, though Animate and Close still update
            // _expandedIndex.
            if (this.Handler == null)
            {
                return;
            }

            var block = this._extStorage[index];
            if (expand)
            {
                block.Visible = true;
            }

            // Collapsing leaves Visible as it was. Both paths turn off scanning into the block
            // before the handler is told.
            block.CanScanTo = false;
            this.Handler.HandleStorage(block, expand);
        }

        private void Close()
        {
            if (this._expandedIndex == -1)
            {
                return;
            }

            this.Grow(this._expandedIndex, false);
            this._expandedIndex = -1;
        }

        public void OpenFirst()
        {
            if (!this._extStorage.Any())
            {
                return;
            }

            // Animate reads ScrollOffset + ScanIndex, so ScanIndex points at the expanded index
            // for that call and is then cleared to -1, leaving no scan cursor. The loop scrolls
            // down only when that index is at or beyond Rows.
            this.ScanIndex = this._expandedIndex;
            this.Animate();
            this.ScanIndex = -1;

            for (var scrolled = this._expandedIndex; scrolled >= this.Rows; scrolled -= this.ScrollOffset)
            {
                this.Scroll(Direction.Down);
            }
        }

        public override BaseItem CurrentScan
        {
            get { return null; }
        }

        public override BaseItem Remove()
        {
            return null;
        }

        public InventoryBlock OpenInventory
        {
            get
            {
                // Null when no containment is expanded, for example after Close or with empty
                // storage.
                if (this._expandedIndex == -1)
                {
                    return null;
                }

                return this._extStorage[this._expandedIndex];
            }
        }
    }

    public interface IExtStorageHandler
    {
        /// <summary>
        /// expand is true to show the block and false to collapse it, as passed by
        /// ExternalStorage.Grow.
        /// </summary>
        void HandleStorage(InventoryBlock storage, bool expand);
    }
}

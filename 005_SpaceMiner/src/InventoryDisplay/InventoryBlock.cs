/*
 * Shows an inventory grid backed by an IStorage, with one cell per storage slot, so ItemCount is
 * the storage size and slots may be empty. Initialize fits columns and an even gap into the given
 * bounds and records that size as ActualSize. Drawing then scales the cells by the ratio of the
 * current Bounds to ActualSize. Select works in two steps: the first call holds the scanned slot
 * in SelectedIndex and SelectedItem, and the next call merges or swaps it into the scanned slot.
 * Set puts the cursor on a named item, paging down until that item is visible.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;

namespace SpaceMiner.InventoryDisplay
{
    public class InventoryBlock : AbstractInventory
    {
        private int _itemCount;
        /// <summary>
        /// _size follows the size of Bounds, while ActualSize keeps the size from the last
        /// Initialize.
        /// </summary>
        private Vector2 _size;

        public InventoryBlock(Player player, IStorage storage, InventoryItems items)
            : base(player, items)
        {
            SetStorage(storage);
        }

        protected IStorage Storage { get; private set; }

        public string Title { get; set; }

        public override int ItemCount
        {
            get
            {
                return _itemCount;
            }
        }

        protected int SelectedIndex { get; private set; }

        /// <summary>
        /// Location and _size are updated on every Bounds change, because ScaleRect and GetScale
        /// read them.
        /// </summary>
        public override Rectangle Bounds
        {
            get { return base.Bounds; }
            set
            {
                base.Bounds = value;
                Location = new Vector2(value.X, value.Y);
                _size = new Vector2(value.Width, value.Height);
            }
        }

        public Vector2 ActualSize { get; protected set; }

        protected Vector2 Location { get; private set; }

        public override void Initialize(Rectangle bounds)
        {
            // determine # of items per row
            var columns = bounds.Width / CellWidth;
            // The leftover width becomes the gap between columns, and the same gap is used between
            // rows. With width 300 and 64-pixel cells there are 4 columns with 44 pixels left
            // over, giving a gap of 44 / 3 = 14. A single column divides by 2 instead.
            var width = bounds.Width - (columns * CellWidth);
            width /= ((columns > 1) ? columns - 1 : 2);

            var totalRows = (int)Math.Ceiling(ItemCount / (double)columns);
            // Counts the rows that fit with a gap each, adds one more if a last row without its
            // trailing gap still fits, and caps the result at the rows the items need. With height
            // 200 and cell height 64: 200 / 78 = 2, and 2 * 78 + 64 = 220 > 200, so there are 2
            // rows.
            var rows = bounds.Height / (CellHeight + width);
            if ((rows * (CellHeight + width)) + CellHeight <= bounds.Height)
            {
                rows++;
            }
            rows = Math.Min(totalRows, rows);

            // The height shrinks to the rows used, with no gap after the last one: 2 * 78 - 14 =
            // 142. Bounds is set before the base layout because cell wrapping reads Bounds.Width.
            Bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, (rows * (width + CellHeight)) - width);
            ActualSize = _size;
            Initialize(rows, columns, width, width);
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime)
        {
            var color = Color.White * transitionAlpha;
            // The title and page counter are drawn only while the width matches the laid-out
            // width, so not when the grid is scaled horizontally. They sit one line above the
            // grid, the title on the left and the counter right-aligned.
            var delta = Math.Abs(Bounds.Width - ActualSize.X);
            if (delta < .001)
            {
                var y = Bounds.Y - font.LineSpacing;

                if (!string.IsNullOrEmpty(Title))
                {
                    spriteBatch.DrawString(font, Title, new Vector2(Bounds.X + 5, y), GlobalHelpers.HudBlueColor * transitionAlpha);
                }
                if (CanScroll)
                {
                    var numStr = ScrollTitle;
                    var extents = font.MeasureString(numStr);
                    var x = Bounds.Right - extents.X - 5;
                    spriteBatch.DrawString(font, numStr, new Vector2(x, y), color);
                }
            }
            Draw(spriteBatch, transitionAlpha, gameTime);
        }

        /// <summary>
        /// Draws the current page starting from item index ScrollOffset and stops after the last
        /// storage slot, so trailing cells on the final page are not drawn. The held slot gets only
        /// its background in the loop and is covered again afterwards, so it sits above its
        /// neighbours. gameTime is passed only with the scanned cell's item; every other item gets
        /// null.
        /// </summary>
        private void Draw(SpriteBatch spriteBatch, float transitionAlpha, GameTime gameTime)
        {
            var scale = GetScale();
            var color = Color.White * transitionAlpha;
            Rectangle? selectedRect = null;
            var itemIndex = ScrollIndex * ScrollDx;
            var offset = itemIndex;
            foreach (var rect in Boxes)
            {
                var r = ScaleRect(rect, scale);
                spriteBatch.Draw(ItemBackground, r, color);
                if (itemIndex == SelectedIndex)
                {
                    selectedRect = r;
                }
                else
                {
                    DrawItem(spriteBatch, Storage.ItemAt(itemIndex), r, transitionAlpha, ((itemIndex - offset) == ScanIndex) ? gameTime : null);
                }
                itemIndex++;
                if (itemIndex == ItemCount)
                {
                    break;
                }
            }
            if (selectedRect.HasValue)
            {
                spriteBatch.Draw(ItemBackground, selectedRect.Value, color);
            }
        }

        public override void DrawSelected(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime)
        {
            var scale = GetScale();
            var color = Color.White * transitionAlpha;
            if (ScanIndex == -1)
            {
                return;
            }
            var scanRect = ScaleRect(Boxes[ScanIndex], scale);
            DrawSelected(spriteBatch, scanRect, transitionAlpha, gameTime);
        }

        /// <summary>
        /// Draws an outline around the whole block, shown only when the block can page. The outline
        /// extends 2 pixels on each side, and its position is multiplied by Scale.
        /// </summary>
        public override void DrawSelected(SpriteBatch spriteBatch, float transitionAlpha)
        {
            if (!CanScroll)
            {
                return;
            }
            var rect = Bounds;
            rect.Inflate(2, 2);
            rect.X = (int)(rect.X * Scale);
            rect.Y = (int)(rect.Y * Scale);
            spriteBatch.DrawRect(rect, 2, Scale, Color.Red * 0.3f * transitionAlpha);
        }

        /// <summary>
        /// Returns the scanned cell's grid-local rectangle relative to mousePosition, so ScanIndex
        /// must be a real cell.
        /// </summary>
        public override Rectangle GetOffset(Point mousePosition)
        {
            var rect = Boxes[ScanIndex];
            rect.X -= mousePosition.X;
            rect.Y -= mousePosition.Y;
            return rect;
        }

        /// <summary>
        /// index is a storage index. It is converted to a cell on the current page, and nothing is
        /// drawn when it lies on an earlier page or is -1.
        /// </summary>
        public void DrawCurrent(SpriteBatch spriteBatch, int index, float transitionAlpha)
        {
            index -= ScrollOffset;
            if (index < 0)
            {
                return;
            }
            var scale = GetScale();
            var scanRect = ScaleRect(Boxes[index], scale);
            spriteBatch.Draw(ItemSelect, scanRect, Scale, Prilerel.GlobalHelpers.HudBlueColor * transitionAlpha);
        }

        private Rectangle ScaleRect(Rectangle rect, Vector2 scale)
        {
            return new Rectangle((int)(Location.X + rect.X * scale.X), (int)(Location.Y + rect.Y * scale.Y),
                (int)(rect.Width * scale.X), (int)(rect.Height * scale.Y));
        }

        /// <summary>
        /// Ratio of the current Bounds to the size at layout time, which is 1 on both axes until
        /// Bounds changes.
        /// </summary>
        protected virtual Vector2 GetScale()
        {
            return new Vector2(Bounds.Width / ActualSize.X, Bounds.Height / ActualSize.Y);
        }

        private void ResetSelection()
        {
            SelectedIndex = -1;
            SelectedItem = null;
        }

        /// <summary>
        /// If nothing is held, the scanned slot becomes the held slot and its item is returned.
        /// Selecting the same item again cancels the hold. Otherwise StackHelper.HandleJoin tries
        /// to stack the held item onto the scanned one. A result with Amount 0 removes the item in
        /// the held slot. A null result means no join: the scanned item is added at the held slot,
        /// and whatever that call returns is added at the scanned slot. Every path after a hold
        /// clears it and returns null.
        /// </summary>
        public override BaseItem Select()
        {
            var index = ScrollOffset + ScanIndex;
            var previousItem = Storage.ItemAt(index);
            // An empty slot with nothing held cannot start a hold.
            if (previousItem == null && SelectedItem == null)
            {
                return null;
            }

            if (SelectedIndex != -1)
            {
                if (SelectedItem == previousItem)
                {
                    ResetSelection();
                    return null;
                }

                var temp = StackHelper.HandleJoin(previousItem, SelectedItem);
                if (temp != null)
                {
                    if (temp.Amount == 0)
                    {
                        Storage.Remove(Storage.ItemAt(SelectedIndex));
                    }
                }
                else
                {
                    var scanItem = Storage.Add(previousItem, SelectedIndex);
                    Storage.Add(scanItem, index);
                }
                ResetSelection();
                return null;
            }
            SelectedIndex = index;
            SelectedItem = previousItem;
            return previousItem;
        }

        public override void ResetSelection(BaseItem item)
        {
            SelectedIndex = -1;
            SelectedItem = item;
        }

        public override bool CanAdd(BaseItem item)
        {
            return Storage.CanAdd(item);
        }

        public override void Add(BaseItem item)
        {
            // Places the item only into a held slot, sets its owner to this player and clears the
            // hold.
            if (SelectedIndex == -1)
            {
                return;
            }
            Storage.Add(item, SelectedIndex);
            if (item != null)
            {
                item.SetOwner(Player);
            }
            ResetSelection();
        }

        public override BaseItem CurrentScan
        {
            get { return Storage.ItemAt(ScrollOffset + ScanIndex); }
        }

        public override BaseItem Remove()
        {
            // The held slot takes priority over the cursor cell. An empty or non-droppable item is
            // left in place and null is returned. The hold is cleared only when the item came from
            // the cursor cell.
            var fromScan = false;
            var removeIndex = -1;
            if (SelectedIndex != -1)
            {
                removeIndex = SelectedIndex;
            }
            else if (ScanIndex != -1)
            {
                fromScan = true;
                removeIndex = ScrollOffset + ScanIndex;
            }
            if (removeIndex == -1)
            {
                return null;
            }
            var item = Storage.ItemAt(removeIndex);
            if (item == null || !item.Droppable)
            {
                return null;
            }
            Storage.Remove(item);
            if (fromScan)
            {
                ResetSelection();
            }
            return item;
        }

        /// <summary>
        /// Replacing the storage drops the hold and the cursor and recomputes paging. When called
        /// from the constructor Rows is still 0, so paging waits for Initialize.
        /// </summary>
        public void SetStorage(IStorage storage)
        {
            Storage = storage;
            _itemCount = (storage != null) ? storage.Size : 0;
            SelectedIndex = ScanIndex = -1;
            SetScroll();
        }

        public int SetSelection { get; private set; }

        /// <summary>
        /// Returns to page one, then finds the first slot whose item has the same Name.
        /// SetSelection keeps that storage index while the loop scrolls down a page at a time and
        /// reduces i to a cell on that page. With 8 cells per page and a match at 19, two scrolls
        /// leave the cursor at 3. A null item or no match selects slot 0 and cell 0.
        /// </summary>
        public void Set(BaseItem item)
        {
            SetSelection = ScanIndex = -1;
            SetScroll();

            if (ItemCount == 0)
            {
                return;
            }

            if (item != null)
            {
                for (var i = 0; i < ItemCount; i++)
                {
                    var newItem = Storage.ItemAt(i);
                    if (newItem == null || newItem.Name != item.Name)
                    {
                        continue;
                    }
                    SetSelection = i;
                    while (i >= ScrollDx && ScrollDx > 0)
                    {
                        Scroll(Direction.Down);
                        i -= ScrollDx;
                    }
                    ScanIndex = i;
                    return;
                }
            }
            SetSelection = ScanIndex = 0;
        }

        /// <summary>
        /// Gives the item at the storage index recorded by the last Set call.
        /// </summary>
        public BaseItem SetItem
        {
            get { return Storage.ItemAt(SetSelection); }
        }
    }
}

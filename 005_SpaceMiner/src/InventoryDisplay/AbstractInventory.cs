/*
 * Handles a paged grid of item cells that can be navigated by direction input or by mouse.
 * Initialize lays out Rows × Columns cell rectangles relative to the grid origin, and SetScroll
 * splits ItemCount into pages of that many cells. ScrollOffset is the item index of the first
 * visible cell, so a cell index plus ScrollOffset gives the item index. ScanIndex is the cursor
 * cell on the current page, with -1 meaning no cursor. When Move takes the cursor off the grid, it
 * returns the edge cell in screen coordinates. Another inventory can then take over through
 * Reset(rect, item, direction), which picks its nearest cell.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Screens;

namespace SpaceMiner.InventoryDisplay
{
    public abstract class AbstractInventory : IInventory
    {
        /// <summary>
        /// _maxScroll is the page count. It stays 0 when every item fits on one page, and that is
        /// what CanScroll tests.
        /// </summary>
        private int _maxScroll;
        protected readonly InventoryItems Items;
        private float _scale = 1.0f;

        protected AbstractInventory(Player player, InventoryItems items)
        {
            Player = player;
            ScanIndex = -1;
            Items = items;
            ItemBackground = StaticResources.ItemLightBackground;
            ItemSelect = StaticResources.ItemSelect;
            Visible = true;
            ScanColor = Color.Red;
            ScrollTitle = string.Empty;
            CanScanTo = true;
            // This goes through the Scale setter, which writes to Items, so it has to come after
            // the Items assignment above.
            Scale = GlobalHelpers.GameScale;
        }

        private void SetScrollTitle()
        {
            // Pages are shown counting from one: with ScrollIndex 0 and three pages the title is
            // (1/3).
            ScrollTitle = string.Format("({0}/{1})", ScrollIndex + 1, _maxScroll);
        }

        public abstract int ItemCount { get; }

        public float Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                Items.Scale = value;
            }
        }

        public abstract void Initialize(Rectangle bounds);
        public abstract void Draw(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime);
        public abstract void DrawSelected(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime);
        public abstract void DrawSelected(SpriteBatch spriteBatch, float transitionAlpha);
        public abstract BaseItem CurrentScan { get; }
        public abstract BaseItem Select();
        public abstract bool CanAdd(BaseItem item);
        public abstract void Add(BaseItem item);
        public abstract Rectangle GetOffset(Point mousePosition);
        public abstract BaseItem Remove();

        protected Texture2D ItemBackground { get; private set; }

        protected Texture2D ItemSelect { get; private set; }

        /// <summary>
        /// Cell size comes from the selection frame texture and is 0 when none is set.
        /// SetBackground never replaces that texture with null.
        /// </summary>
        protected int CellWidth
        {
            get { return (ItemSelect == null) ? 0 : ItemSelect.Width; }
        }

        protected int CellHeight
        {
            get { return (ItemSelect == null) ? 0 : ItemSelect.Height; }
        }

        public void SetBackground(Texture2D background, Texture2D selection)
        {
            // If either argument is null, both textures stay unchanged.
            if (background == null || selection == null)
            {
                return;
            }

            ItemBackground = background;
            ItemSelect = selection;
        }

        protected int Rows { get; private set; }

        protected int Columns { get; private set; }

        public Rectangle[] Boxes { get; private set; }

        public int ScanIndex { get; set; }

        protected int ScrollIndex { get; private set; }

        protected int ScrollDx { get; private set; }

        protected int ScrollOffset { get; private set; }

        /// <summary>
        /// True on the last page.
        /// </summary>
        protected bool MaxScroll
        {
            get { return ScrollIndex + 1 == _maxScroll; }
        }

        public bool CanScroll
        {
            get { return _maxScroll > 0; }
        }

        public bool Visible { get; set; }

        public virtual Rectangle Bounds { get; set; }

        public BaseItem SelectedItem { get; set; }

        protected Player Player { get; private set; }

        protected Color ScanColor { get; set; }

        public bool CanScanTo { get; set; }

        protected string ScrollTitle { get; private set; }

        /// <summary>
        /// The cursor is cleared because an earlier cell index may not exist in the new grid.
        /// </summary>
        protected void Initialize(int rows, int columns)
        {
            Rows = rows;
            Columns = columns;
            Boxes = new Rectangle[Rows * Columns];
            ScanIndex = -1;
        }

        /// <summary>
        /// Cells are placed left to right with hgap between them. A new row starts once x reaches
        /// Bounds.Width, so Bounds must be set before this runs; rows only sizes the Boxes array.
        /// With width 300, cell width 64 and gap 14, x goes 0, 78, 156, 234, and then 312 wraps to
        /// the next row.
        /// </summary>
        protected void Initialize(int rows, int columns, int hgap, int vgap)
        {
            Initialize(rows, columns);
            // Rows and Columns are set by the call above first, because SetScroll reads them.
            SetScroll();
            var x = 0;
            var y = 0;
            for (var i = 0; i < Boxes.Length; i++)
            {
                Boxes[i] = new Rectangle(x, y, CellWidth, CellHeight);
                x += CellWidth + hgap;
                if (x >= Bounds.Width)
                {
                    x = 0;
                    y += CellHeight + vgap;
                }
            }
        }

        protected void SetScroll()
        {
            // Paging restarts on page one. While Rows is still 0, before any layout, paging stays
            // off.
            ScrollDx = _maxScroll = ScrollIndex = ScrollOffset = 0;
            if (Rows == 0)
            {
                return;
            }
            var itemDx = Rows * Columns;
            // Paging starts only when items outnumber cells. Rows 2, Columns 4 and 20 items give
            // ScrollDx 8 and ceil(20 / 8) = 3 pages, while 8 items leave ScrollDx and the page
            // count at 0.
            if (ItemCount > itemDx)
            {
                ScrollDx = itemDx;
                _maxScroll = (int)Math.Ceiling(ItemCount / (float)ScrollDx);
                SetScrollTitle();
            }
        }

        public virtual void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            
        }

        /// <summary>
        /// Draws the cursor frame. When an item is held in SelectedItem, the cell is covered with
        /// the background. Unless the hold comes from the mouse, the held item and the frame are
        /// then drawn again on top.
        /// </summary>
        protected void DrawSelected(SpriteBatch spriteBatch, Rectangle scanBox, float transitionAlpha, GameTime gameTime)
        {
            var color = Color.White * transitionAlpha;
            spriteBatch.Draw(ItemSelect, scanBox, Scale, ScanColor * transitionAlpha);
            if (SelectedItem == null)
            {
                return;
            }
            spriteBatch.Draw(ItemBackground, scanBox, Scale, color);
            if (!MouseMove)
            {
                DrawItem(spriteBatch, SelectedItem, scanBox, transitionAlpha, gameTime);
                spriteBatch.Draw(ItemSelect, scanBox, Scale, ScanColor * transitionAlpha);
            }
        }

        protected void DrawItem(SpriteBatch spriteBatch, BaseItem item, Rectangle bounds, float transitionAlpha, GameTime gameTime)
        {
            Items.Draw(spriteBatch, item, bounds, transitionAlpha, true, 100f, gameTime);
        }

        public virtual bool CanSelect()
        {
            return true;
        }

        public virtual void ResetSelection(BaseItem item)
        {
        }

        public virtual void Reset()
        {
            // Puts the cursor on the first cell, or clears it when there are no items.
            ScanIndex = (ItemCount > 0) ? 0 : -1;
        }

        /// <summary>
        /// Takes focus from a neighbouring grid. An empty rect means there is no source position,
        /// so cell 0 is chosen. Otherwise rect is the cell the cursor left, in screen coordinates,
        /// and the nearest cell here is chosen. Returns false when no cell could be chosen.
        /// </summary>
        public bool Reset(Rectangle rect, BaseItem item, Direction direction)
        {
            if (rect == Rectangle.Empty)
            {
                ScanIndex = 0;
                return true;
            }
            SelectedItem = item;
            ScanIndex = (direction == Direction.Up || direction == Direction.Down) ? ScanVert(direction, rect) : ScanHor(direction, rect);
            return ScanIndex != -1;
        }

        protected bool MouseMove { get; set; }

        /// <summary>
        /// Marks the held item as dragged by the mouse, which keeps DrawSelected from drawing it
        /// until the next Move.
        /// </summary>
        public void ResetMouse(BaseItem item)
        {
            MouseMove = true;
            SelectedItem = item;
        }

        /// <summary>
        /// Both directions fall back to a nearest-cell search; being virtual, they can be replaced
        /// by direction-aware placement.
        /// </summary>
        protected virtual int ScanHor(Direction direction, Rectangle rect)
        {
            return Find(rect);
        }

        protected virtual int ScanVert(Direction direction, Rectangle rect)
        {
            return Find(rect);
        }

        /// <summary>
        /// Returns the visible cell whose top-left corner, in screen coordinates, is closest to
        /// rect's top-left. Only cells whose item index is below ItemCount count, and ties keep the
        /// lower index. Returns -1 when there are no cells or the page starts past the last item.
        /// </summary>
        protected int Find(Rectangle rect)
        {
            if (Boxes.Length == 0 || ScrollOffset >= ItemCount)
            {
                return -1;
            }

            var index = 0;
            var point = new Vector2(rect.Left, rect.Top);

            var diff = (point - Offset(Boxes[0]));
            var closest = diff.Length();

            for (var i = 1; i < Boxes.Length; i++)
            {
                // Cells past the last item on a final, partly filled page are never candidates.
                if (ScrollOffset + i >= ItemCount)
                {
                    break;
                }
                var newDiff = (point - Offset(Boxes[i]));
                var newLength = newDiff.Length();
                if (newLength >= closest)
                {
                    continue;
                }
                closest = newLength;
                index = i;
            }
            return index;
        }

        /// <summary>
        /// Converts a cell from grid-local to screen coordinates by adding Bounds.Location.
        /// Rectangle is a struct passed by value, so Boxes is not changed.
        /// </summary>
        protected virtual Vector2 Offset(Rectangle rect)
        {
            rect.Offset(Bounds.Location);
            return new Vector2(rect.X, rect.Y);
        }

        /// <summary>
        /// Moves the cursor one cell. Returns true with an empty rect when the cursor stays in the
        /// grid. Returns false when it leaves the grid: ScanIndex is then -1 and rect is the cell
        /// it left, in screen coordinates, ready for Reset on the next grid. Any directional move
        /// ends mouse dragging.
        /// </summary>
        public virtual bool Move(Direction direction, out Rectangle rect)
        {
            if (Boxes.Length == 0)
            {
                rect = Bounds;
                return false;
            }

            bool isScan;

            switch (direction)
            {
                case Direction.Up:
                    isScan = Up(out rect);
                    break;
                case Direction.Left:
                    isScan = Left(out rect);
                    break;
                case Direction.Down:
                    isScan = Down(out rect);
                    break;
                case Direction.Right:
                    isScan = Right(out rect);
                    break;
                default:
                    isScan = false;
                    rect = default(Rectangle);
                    break;
            }

            if (!isScan)
            {
                rect.Offset(Bounds.Location);
            }
            MouseMove = false;
            return isScan;
        }

        private bool Up(out Rectangle bounds)
        {
            // The top row has no cell above it, because the index minus Columns would be negative.
            if (ScanIndex - Columns < 0)
            {
                bounds = Boxes[ScanIndex];
                ScanIndex = -1;
                return false;
            }
            bounds = Rectangle.Empty;
            ScanIndex -= Columns;
            return true;
        }

        private bool Down(out Rectangle bounds)
        {
            // lastRow is the cell one row below. The move fails when that row is outside the grid
            // or its item index reaches ItemCount. With 4 columns, 10 items on one page and the
            // cursor at 7, 11 is not below 10, so the cursor leaves.
            var lastRow = ScanIndex + Columns;
            var itemIndex = ScrollOffset + lastRow;
            if (lastRow >= Boxes.Length || itemIndex >= ItemCount)
            {
                bounds = Boxes[ScanIndex];
                ScanIndex = -1;
                return false;
            }
            bounds = Rectangle.Empty;
            ScanIndex += Columns;
            return true;
        }

        private bool Left(out Rectangle bounds)
        {
            // A cell in column 0 has no left neighbour.
            if (ScanIndex % Columns == 0)
            {
                bounds = Boxes[ScanIndex];
                ScanIndex = -1;
                return false;
            }
            bounds = Rectangle.Empty;
            ScanIndex -= 1;
            return true;
        }

        private bool Right(out Rectangle bounds)
        {
            // row is the item index of the next cell. The move fails at the last column or at the
            // last item.
            var row = ScrollOffset + ScanIndex + 1;
            if ((ScanIndex + 1) % Columns == 0 || row >= ItemCount)
            {
                bounds = Boxes[ScanIndex];
                ScanIndex = -1;
                return false;
            }
            bounds = Rectangle.Empty;
            ScanIndex += 1;
            return true;
        }

        /// <summary>
        /// Moves one page in either direction, then recomputes ScrollOffset and the title. Other
        /// directions, and grids without paging, do nothing.
        /// </summary>
        public void Scroll(Direction direction)
        {
            if (!CanScroll)
            {
                return;
            }
            switch (direction)
            {
                case Direction.Down:
                    if (MaxScroll)
                    {
                        return;
                    }
                    ScrollIndex += 1;
                    if (MaxScroll)
                    {
                        // Landing on the final, partly filled page can leave the cursor on an
                        // empty cell. The cursor therefore climbs one row at a time, and if it
                        // falls off the top it goes to the last item. With 17 items, 8 per page
                        // and the cursor at 5, tmp is 16: 21 and then 17 are not below 17, the
                        // cursor reaches -3, and it becomes 17 - 16 - 1 = 0.
                        var tmp = ScrollIndex * ScrollDx;
                        while (tmp + ScanIndex >= ItemCount)
                        {
                            ScanIndex -= Columns;
                        }
                        if (ScanIndex < 0)
                        {
                            ScanIndex = (ItemCount - tmp) - 1;
                        }
                    }
                    break;
                case Direction.Up:
                    if (ScrollIndex == 0)
                    {
                        return;
                    }
                    ScrollIndex -= 1;
                    break;
                default:
                    return;
            }
            ScrollOffset = ScrollIndex * ScrollDx;
            SetScrollTitle();
        }

        /// <summary>
        /// Mouse hit test. The point is compared with Boxes as stored, without adding
        /// Bounds.Location, and a hit on a cell past the last item ends the search. Sets ScanIndex
        /// to the hit cell, or to -1 when nothing is hit.
        /// </summary>
        public bool Select(Point mousePoint)
        {
            ScanIndex = -1;
            for (var i = 0; i < Boxes.Length; i++)
            {
                if (!Boxes[i].Contains(mousePoint))
                {
                    continue;
                }
                if (ScrollOffset + i >= ItemCount)
                {
                    break;
                }
                ScanIndex = i;
                return true;
            }
            return false;
        }
    }
}

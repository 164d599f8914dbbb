/*
 * Shows a scrolling window of menu entries, at most a fixed number at a time. The selection is
 * stored as a window offset (_scrollIndex) plus a row inside the window (_selectedIndex). MoveUp,
 * MoveDown, Remove and the Items setter all move the selection through Check, which steps with
 * CheckUp or CheckDown and skips entries whose CanSelect is false. Any change to the selection or
 * the window sets _update, and Draw then calls Update to restack the visible entries before
 * drawing them with up and down arrows. HandleInput turns clicks on those arrows into MoveUp or
 * MoveDown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using static Prilerel.Screens.Menu.Text;

using XnaExtensions = Prilerel.XnaExtensions;

namespace SpaceMiner.Screens
{
    public class ScrollList : MenuEntry
    {
        enum Direction
        {
            Up,
            Down
        }

        private readonly List<MenuEntry> _items = new List<MenuEntry>();
        private readonly int _visibleItems;
        /// <summary>
        /// Number of rows the window can actually fill: the smaller of the window size and the item
        /// count, recomputed whenever the list changes.
        /// </summary>
        private int _maxIndex;
        private int _selectedIndex;
        private int _scrollIndex;
        /// <summary>
        /// Dirty flag; when set, the next Draw lays out the visible entries again and clears it.
        /// </summary>
        private bool _update;

        public ScrollList(int visibleItems) : base(null, string.Empty)
        {
            _visibleItems = visibleItems;
        }

        /// <summary>
        /// Reads the entry at the window offset plus the row inside the window; callers need a
        /// non-empty list, since the list indexer throws on an empty one.
        /// </summary>
        public MenuEntry SelectedItem { get { return _items == null ? null : _items[CurrentIndex]; } }
        private int CurrentIndex { get { return _scrollIndex + _selectedIndex; } }

        public int IndexOf(MenuEntry entry)
        {
            return _items.IndexOf(entry);
        }

        public IEnumerable<MenuEntry> Items
        {
            get { return _items; }
            set
            {
                _items.Clear();
                if (value != null)
                    _items.AddRange(value);
                // Replacing the items always resets the selection to the top of the list.
                _scrollIndex = _selectedIndex = 0;
                _maxIndex = Math.Min(_visibleItems, _items.Count());
                // With increment false, Check first tests item 0 and only steps down if it cannot
                // be selected, so a list that starts with unselectable rows selects the first
                // selectable entry.
                if (_maxIndex > 0)
                    Check(Direction.Down, false);
                _update = true;
            }
        }

        /// <summary>
        /// Left empty: positions and selection states of the visible entries are refreshed lazily
        /// in Draw when _update is set.
        /// </summary>
        protected override void UpdateEntry()
        {
        }

        /// <summary>
        /// Hit-tests only the visible window and selects the first selectable entry under the
        /// mouse. Returns true whenever such an entry is hit, and reports through changed whether
        /// the selection moved. When the list is disabled, a hit still returns true but leaves the
        /// selection alone.
        /// </summary>
        public bool SetPosition(Vector2 mousePos, out bool changed)
        {
            changed = false;
            int end = Math.Min(_scrollIndex + _visibleItems, _items.Count);
            for (int i = _scrollIndex; i < end; i++)
            {
                if (!(_items[i].CanSelect && _items[i].Contains(mousePos)))
                    continue;
                
                if (!IsEnabled)
                    return true;

                int index = i - _scrollIndex;
                if (_selectedIndex != index)
                {
                    _update = true;
                    _selectedIndex = index;
                    changed = true;
                }
                return true;
            }

            return false;
        }

        public bool MoveUp()
        {
            if (!_items.Any())
                return false;
            if (_selectedIndex == 0 && _scrollIndex == 0)
                return false;
            var index = CurrentIndex;
            var scroll = _scrollIndex;
            // The second, non-incrementing pass handles the case where stepping up stopped at the
            // top on an unselectable entry, moving down to the nearest selectable one.
            Check(Direction.Up, true);
            Check(Direction.Down, false);
            _update = index != CurrentIndex || scroll != _scrollIndex;
            return _update;
        }

        public bool MoveDown()
        {
            if (!_items.Any())
                return false;
            if (CurrentIndex + 1 == _items.Count())
                return false;
            var index = CurrentIndex;
            Check(Direction.Down, true);
            // Mirrors MoveUp: if stepping down ended on an unselectable last entry, the upward
            // pass backs off to the nearest selectable one above.
            Check(Direction.Up, false);
            _update = index != CurrentIndex;
            return _update;
        }

        /// <summary>
        /// Makes one step in the given direction (on the first pass only when increment is true)
        /// and keeps stepping while the entry reached has CanSelect false. count counts passes that
        /// did not move the position; after two, the loop stops at a list edge instead of spinning.
        /// Going up, reaching row 0 of the first window ends the loop at once. The fields are
        /// written only at the end.
        /// </summary>
        private void Check(Direction direction, bool increment)
        {
            var selectedIndex = _selectedIndex;
            var scrollIndex = _scrollIndex;
            bool first = true;
            int tempSelectedIndex, tempScrollIndex;
            int count = 0;
            do
            {
                tempSelectedIndex = selectedIndex;
                tempScrollIndex = scrollIndex;
                if (increment || !first)
                {
                    if (direction == Direction.Down)
                    {
                        CheckDown(ref selectedIndex, ref scrollIndex);
                    }
                    else if (CheckUp(ref selectedIndex, ref scrollIndex))
                        break;
                }
                first = false;
                if (tempScrollIndex == scrollIndex && tempSelectedIndex == selectedIndex)
                    count++;
                if (count >= 2)
                    break;
            } while (!_items[selectedIndex + scrollIndex].CanSelect);
            _selectedIndex = selectedIndex;
            _scrollIndex = scrollIndex;
        }

        /// <summary>
        /// Advances the row inside the window; at the last row it keeps the row and scrolls the
        /// window instead, undoing any step past the last item. Example: 3 visible, 5 items, row 2,
        /// scroll 0: the row would become 3, so it stays 2 and scroll becomes 1, selecting item 3.
        /// </summary>
        private void CheckDown(ref int selectedIndex, ref int scrollIndex)
        {
            if (++selectedIndex < _maxIndex)
            {
                if ((selectedIndex + scrollIndex) >= _items.Count())
                    selectedIndex--;
                return;
            }
            selectedIndex = _maxIndex - 1;
            if (++scrollIndex + selectedIndex >= _items.Count())
                scrollIndex--;
        }

        /// <summary>
        /// Moves the row up, scrolling the window when the row drops below 0; returns true only
        /// when both are already at 0, meaning the top of the list was reached.
        /// </summary>
        private bool CheckUp(ref int selectedIndex, ref int scrollIndex)
        {
            if (--selectedIndex >= 0)
                return false;

            selectedIndex = 0;
            if (--scrollIndex >= 0)
                return false;

            scrollIndex = 0;
            return true;
        }

        /// <summary>
        /// Stacks the visible entries downward from the list's own position, each offset by the
        /// heights of those above, and tells each whether it is the selected one.
        /// </summary>
        private void Update(MenuScreen screen, GameTime gameTime)
        {
            var y = Position.Y;
            int end = Math.Min(_scrollIndex + _visibleItems, _items.Count);
            for (int i = _scrollIndex; i < end; i++)
            {
                _items[i].Update(screen, i == _selectedIndex + _scrollIndex, gameTime);
                _items[i].Position = new Vector2(Position.X, y);
                y += _items[i].Height;
            }
            _update = false;
        }

        /// <summary>
        /// If the removed entry was selected, the selection steps up, then down again if the entry
        /// it lands on is disabled. If the removed entry was above the selection, the indices shift
        /// back one so the same entry stays selected.
        /// </summary>
        public bool Remove(MenuEntry entry)
        {
            var i = _items.IndexOf(entry);
            if (!_items.Remove(entry))
                return false;
            _maxIndex = Math.Min(_items.Count(), _visibleItems);
            if (i == CurrentIndex)
            {
                Check(Direction.Up, true);
                if (CurrentIndex < _items.Count && !_items[CurrentIndex].IsEnabled)
                    Check(Direction.Down, true);
            }
            else if (i < CurrentIndex)
            {
                // Shrinking the scroll offset first keeps the selected entry on the same screen
                // row.
                if (_scrollIndex > 0)
                    _scrollIndex--;
                else
                    _selectedIndex--;
            }
            _update = true;
            return true;
        }

        /// <summary>
        /// Only left clicks on the arrow images are handled, using the same fixed coordinates as
        /// Draw, scaled by Scale. The up arrow is tested only when the window is scrolled down, and
        /// the down arrow only when items remain below the window. Returns true when a click hits
        /// an arrow.
        /// </summary>
        public override bool HandleInput(MenuScreen screen, GameTime gameTime, InputState input)
        {
            var handled = false;
            if (input.IsMouseButtonLeftClicked())
            {

                if (_scrollIndex > 0)
                {
                    var arrow = LookAndFeel.UpArrow;
                    var rect = new Rectangle(459, 190, arrow.Width, arrow.Height).Scale(Scale, false);
                    handled = rect.Contains(input.GetMousePosition());
                    if (handled)
                    {
                        MoveUp();
                        return handled;
                    }
                }
                var visibleItems = Math.Min(_scrollIndex + _visibleItems, _items.Count);
                if (visibleItems < _items.Count)
                {
                    var arrow = LookAndFeel.DownArrow;
                    var rect = new Rectangle(459, 545, arrow.Width, arrow.Height).Scale(Scale, false);
                    handled = rect.Contains(input.GetMousePosition());
                    if (handled)
                    {
                        MoveDown();
                        return handled;
                    }
                }
            }

            return handled;
        }

        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            // Nothing is drawn for an empty list, arrows included.
            if (!_items.Any())
                return;
            if (_update)
                Update(screen, gameTime);
            int end = Math.Min(_scrollIndex + _visibleItems, _items.Count);
            for (int i = _scrollIndex; i < end; i++)
            {
                _items[i].Draw(screen, gameTime);
            }
            // Arrows appear only when there is more content above or below the window, and fade
            // with the screen's transition alpha.
            if (_scrollIndex > 0)
            {
                var arrow = LookAndFeel.UpArrow;
                
                var rect = new Rectangle(459, 190, arrow.Width, arrow.Height);
                screen.SpriteBatch.Draw(arrow, rect, null, Scale, Color.White*screen.TransitionAlpha);
            }
            if (end < _items.Count)
            {
                var arrow = LookAndFeel.DownArrow;
                var rect = new Rectangle(459, 545, arrow.Width, arrow.Height);
                screen.SpriteBatch.Draw(arrow, rect, null, Scale, Color.White*screen.TransitionAlpha);
            }
        }
    }
}

/*
 * Surveys a box of voxels beneath a world position, tallies how many of each kind it finds, and
 * then shows the results as percentages in two scrollable lists after an animated scan intro. The
 * constructor does the whole scan at once: ScanGround counts voxels, SortData turns the counts
 * into a list ordered by size, and that list is revealed later. Update plays the background
 * animation first; once it completes, a timer calls AddText to print "ANALYZING" dots, switch to
 * "ANALYSIS COMPLETE", and add one entry per tick. Input stays ignored until the last entry is
 * added. After that, selecting an entry drops it from or returns it to the shared block total, and
 * every percentage is recalculated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Prilerel.TerrainSystem;
using Background = Prilerel.Screens.Menu.AnimationBackground;
using VoxelType = ZalbeTo.VoxelType;

namespace SpaceMiner.GameObjects
{
    public class ScanScreen : BaseDialog
    {
        /// <summary>
        /// Several regolith and basalt variants are folded into these two byte codes, so each
        /// family is counted as one row, and GetText gives each code its display name.
        /// </summary>
        private const byte Regolith = 255;
        private const byte Basalt = 254;
        private const int BackgroundImages = 21;
        /// <summary>
        /// Sets the number of visible rows in each list and also the length of the intro: AddText
        /// counts ticks against it before it adds any entries.
        /// </summary>
        private const int MaxEntries = 6;
        private List<ScanData> _voxelList;

        /// <summary>
        /// Maps each voxel byte, after folding, to the number of cells of that kind found in the
        /// scan box.
        /// </summary>
        private readonly Dictionary<byte, int> _voxelData = new Dictionary<byte, int>(50);
        private readonly List<Texture2D> _backgroundImages = new List<Texture2D>();
        private readonly Timer _timer;
        private int _textIndex;
        /// <summary>
        /// The denominator for every percentage: it starts as the size of the box, loses the cells
        /// named "NONE", and changes as entries are toggled.
        /// </summary>
        private int _blocks;
        private bool _setup;
        private readonly StringBuilder _analysingText = new StringBuilder("ANALYZING", 18);
        private Background _background;
        private Texture2D _selection;
        private readonly Vector2 _analysingPos;
        private readonly MenuList _commonList;
        private readonly MenuList _rareList;
        private MenuList _selectedList;
        private readonly VoxelType[] RareVoxels =
        {
            VoxelType.ENDURIUM_ORE_HIGH , VoxelType.ENDURIUM_ORE_LOW, VoxelType.DIAMOND, VoxelType.CRYSTAL_MAGENTA, VoxelType.VENATOR_NEST ,
            VoxelType.XENOTECH_WALL, VoxelType.XENOLIGHT, VoxelType.XENOGLASS
        };
        private readonly List<string> RareList = new List<string>(20);
        private int _commonCount;
        private int _rareCount;

        /// <summary>
        /// The scan runs here in the constructor, so the results are fixed before LoadContent or
        /// any update runs.
        /// </summary>
        public ScanScreen(GameWorld world, Vector3i worldPosition, int depth)
            : base("GROUND CONTENT")
        {
            _timer = new Timer
            {
                Delay = 500,
                OnTime = AddText
            };
            _commonList = new MenuList(this, MaxEntries)
            {
                Bounds = new Rectangle(401, 325, 242, 150),
                SelectionScroll = true
            };
            _rareList = new MenuList(this, MaxEntries)
            {
                Bounds = new Rectangle(657, 325, 242, 150),
                SelectionScroll = true
            };
            ScanGround(world, worldPosition, depth);
            _analysingPos = new Vector2(535, 265);
            // _selectedList is still null at this point, so this first toggle selects the common
            // list.
            SelectList();
            foreach (VoxelType type in RareVoxels)
            {
                RareList.Add(VET_TerrainSystem._voxelCodex.DisplayName[(int)type]);
            }

            // Cleared by AddText only after every scanned entry has been added to a list.
            IgnoreInput = true;
        }

        protected override BaseBackground GetBackground()
        {
            // Built from the frames that LoadContent loads, so it produces an empty animation if
            // it is called before those frames are in the list.
            _background = new Background(_backgroundImages.ToArray(), 1000) {ShowTitle = false};
            return _background;
        }

        private void SelectList()
        {
            // With only two lists, toggling is enough, which is why MoveLeft and MoveRight both
            // just call this.
            _selectedList = (ReferenceEquals(_selectedList, _commonList)) ? _rareList : _commonList;
        }

        protected override bool OnSelect(PlayerIndex playerIndex, out bool disabled)
        {
            disabled = false;
            GroundScanEntry item = _selectedList.SelectedEntry() as GroundScanEntry;
            if (item == null) return false;
            // Re-enabling an entry adds its blocks back to the total and disabling removes them,
            // so the remaining entries always add up to about 100%.
            if (item.Disabled)
            {
                _blocks += item.Data.Blocks;
                item.Disabled = false;
            }
            else
            {
                _blocks -= item.Data.Blocks;
                item.Disabled = true;
            }
            // Every entry in both lists gets the new total, because the percentage of each row
            // depends on the shared _blocks.
            UpdateLists();
            return true;
        }

        private void UpdateLists()
        {
            foreach (GroundScanEntry entry in _commonList.MenuEntries.OfType<GroundScanEntry>())
            {
                entry.Blocks = _blocks;
                entry.UpdateData();
            }
            foreach (GroundScanEntry entry in _rareList.MenuEntries.OfType<GroundScanEntry>())
            {
                entry.Blocks = _blocks;
                entry.UpdateData();
            }
        }

        public override void LoadContent()
        {
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");
            _selection = Content.Load<Texture2D>(@"MenuTextures\GroundScanner\selection");
            for (int i = 0; i < BackgroundImages; i++)
            {
                // Loads animation frames numbered 0 to BackgroundImages - 1, which is 21 frames.
                _backgroundImages.Add(Content.Load<Texture2D>(String.Format(@"MenuTextures\GroundScanner\Metal_Detector.{0}", i)));
            }
            base.LoadContent();
        }

        private void ScanGround(GameWorld world, Vector3i position, int depth)
        {
            int width, distance;
            // Depth 2 scans a 12×12 area 15 deep and depth 3 scans 15×15 by 20; any other value,
            // including 1, scans 10×10 by 10.
            switch (depth)
            {
                case 2:
                    width = 12;
                    distance = 15;
                    break;
                case 3:
                    width = 15;
                    distance = 20;
                    break;
                default:
                    width = distance = 10;
                    break;
            }
            // For example, depth 2 gives 12 * 12 * 15 = 2160 cells, one count for each cell the
            // loops visit.
            _blocks = width * width * distance;
            // Centres the square on the given position: with width 15 the offset is 7, so X runs
            // from position.X - 7 to position.X + 7.
            int offset = width / 2;
            position.X -= offset;
            position.Z -= offset;

            for (int x = 0; x < width; x++)
            {
                for (int z = 0; z < width; z++)
                {
                    for (int y = 0; y < distance; y++)
                    {
                        // y goes down from the start height, so the column covers position.Y down
                        // to position.Y - (distance - 1).
                        byte voxel = world.world.VoxelAt(position + new Vector3i(x, -y, z));
                        CheckRegolith(ref voxel);
                        CheckBasalt(ref voxel);
                        // Creates the counter the first time a voxel kind appears, so the indexer
                        // increment below never hits a missing key.
                        if (!_voxelData.ContainsKey(voxel)) _voxelData[voxel] = 0;
                        _voxelData[voxel] += 1;
                    }
                }
            }
            _voxelList = SortData();
        }

        private void CheckRegolith(ref byte voxel)
        {
            var type = (VoxelType)voxel;
            switch (type)
            {
                    //Moon Dust
                case VoxelType.REGOLITH_RED_CAPPED:
                case VoxelType.REGOLITH_RED_NOT_CAPPED:
                case VoxelType.REGOLITH_YELLOW_CAPPED:
                case VoxelType.REGOLITH_YELLOW_NOT_CAPPED:
                    voxel = Regolith;
                    break;
            }
        }

        private void CheckBasalt(ref byte voxel)
        {
            var type = (VoxelType)voxel;
            switch (type)
            {
                case VoxelType.LIGHT_BASALT:
                case VoxelType.DARK_BASALT:
                    voxel = Basalt;
                    break;
            }
        }

        private List<ScanData> SortData()
        {
            var sortedList = new List<ScanData>(_voxelData.Count);
            foreach (byte data in _voxelData.Keys)
            {
                var scanData = new ScanData {Text = GetText(data), Blocks = _voxelData[data]};
                // Voxels whose display name is "NONE" are left out of the list and taken off the
                // total, so they do not dilute the other percentages.
                if (scanData.Text.Equals("NONE", StringComparison.CurrentCultureIgnoreCase))
                {
                    _blocks -= scanData.Blocks;
                    continue;
                }
                sortedList.Add(scanData);
            }

            var orderedlist = new List<ScanData>(_voxelData.Count);
            // The largest deposits come first, and AddText reveals them in this order.
            orderedlist.AddRange(sortedList.OrderByDescending(x => x.Blocks));
            foreach (ScanData data in orderedlist)
            {
                // The tally uses RareList as it stands when this runs, and AddText reads it later
                // to decide how wide a new entry should be.
                if(!IsRare(data.Text)) _commonCount++;
                else _rareCount++;
            }

            return orderedlist;
        }

        private bool IsRare(string text)
        {
            return RareList.Contains(text);
        }

        private string GetText(byte data)
        {
            // The folded codes are checked before the codex lookup, because the codex is indexed
            // by these same byte values.
            if(data == Regolith) return "Regolith";
            if (data == Basalt) return "Basalt";
            return VET_TerrainSystem._voxelCodex.DisplayName[data];
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Until the background animation completes, only the background advances, so the timer
            // does not start counting ticks during the intro.
            if (!_addText)
            {
                _background.Update(gameTime);
                _addText = _background.IsComplete;
                return;
            }
            _timer.Update(gameTime);
            _commonList.Update(gameTime);
            _rareList.Update(gameTime);
        }

        private bool _addText;
        private void AddText()
        {
            // With MaxEntries 6, ticks 1 to 5 each append a dot, tick 6 shows "ANALYSIS COMPLETE",
            // and ticks 6 onward add entry (tick - 6).
            if (++_textIndex < MaxEntries)
            {
                _analysingText.Append(".");
                return;
            }
            if (_textIndex == MaxEntries)
            {
                _analysingText.Set("ANALYSIS COMPLETE");
                // The reveal of entries runs faster than the dot animation.
                _timer.Delay = 200;
            }

            if (_textIndex - MaxEntries < _voxelList.Count)
            {
                ScanData voxelInfo = _voxelList[_textIndex - MaxEntries];
                bool rare = IsRare(voxelInfo.Text);
                MenuList menu = rare ? _rareList : _commonList;
                int width = rare ? _rareList.Bounds.Width : _commonList.Bounds.Width;
                int menuCount = rare ? _rareCount : _commonCount;
                // Narrows the row by 25 pixels when the tally for its list is more than the number
                // of visible rows.
                if (menuCount + 1 > MaxEntries)
                    width -= 25;
                menu.Add(new GroundScanEntry(Font, voxelInfo, _blocks, width));
                // Moves the selection onto the newly added entry.
                menu.MoveDown();
            }

            // Fires one tick after the last entry is added; for example, with 4 entries it fires
            // on tick 11 (11 - 7 == 4). _setup keeps the code inside from running again.
            if (_textIndex - (MaxEntries+1) == _voxelList.Count && !_setup)
            {
                IgnoreInput = false;
                _timer.Stop();
                _setup = true;
            }
        }

        protected override void DrawMenu(GameTime gameTime)
        {
            // Nothing is drawn over the background while its intro animation is still playing.
            if (!_background.IsComplete) return;
            SpriteBatch.DrawShadowString(Font, _analysingText, _analysingPos, GameScreen.Scale, Color.White, TransitionAlpha);
            _commonList.Draw(gameTime);
            _rareList.Draw(gameTime);
            // The selection highlight appears only after the reveal has finished, when input is
            // accepted.
            if (IgnoreInput) return;
            Rectangle rect = _selectedList.Bounds;
            rect.Inflate(5, 0);
            SpriteBatch.Draw(_selection, rect, LookAndFeel.Highlight * TransitionAlpha);
        }

        protected override bool MoveRight()
        {
            SelectList();
            return true;
        }

        protected override bool MoveLeft()
        {
            SelectList();
            return true;
        }

        protected override bool MoveDown()
        {
            return _selectedList.MoveDown();
        }

        protected override bool MoveUp()
        {
            return _selectedList.MoveUp();
        }
    }

    public struct ScanData
    {
        public string Text { get; set; }
        public int Blocks { get; set; }
    }

    public class GroundScanEntry : Text
    {
        private const string Blank = "--";
        private string _percent;
        private Vector2 _percentPosition;
        private readonly float _width;

        public ScanData Data { get; private set; }
        public int Blocks { get; set; }
        public bool Disabled { get; set; }

        public GroundScanEntry(SpriteFont font, ScanData data, int blocks, float width)
            : base(font, data.Text)
        {
            Data = data;
            _width = width;
            Blocks = blocks;
            UpdateData();
        }

        public void UpdateData()
        {
            // The result is truncated, not rounded: 54 of 2160 blocks is 2.5, which shows as "2%".
            int percent = (int)((double)Data.Blocks / Blocks * 100);
            // Any share under 1% shows as "TRACE" instead of "0%"; a disabled entry always shows
            // "--".
            _percent = percent == 0 ? "TRACE" : String.Format("{0}%", percent);
            if (Disabled) _percent = Blank;
            Vector2 size = Font.MeasureString(_percent);
            // Right-aligns the percentage within the width of the entry, which AddText may have
            // narrowed by 25 pixels.
            _percentPosition = new Vector2(_width - size.X, 0);
        }

        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.SpriteBatch;
            spriteBatch.DrawShadowString(Font, Text, Position, TextColor, screen.TransitionAlpha);
            spriteBatch.DrawShadowString(Font, _percent, Position + _percentPosition, TextColor, screen.TransitionAlpha);
        }
    }
}

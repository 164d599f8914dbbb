/*
 * Abstract base for crafting-style menu screens. It draws the background, an optional switch
 * graphic, a scrolling item list and the selected recipe's title. It leaves content, selection
 * logic and further drawing to subclasses through LoadContent(content), Select(ref replace),
 * UpdateSelection and Draw(spriteBatch, gameTime). Key, controller and mouse input move the
 * selection and set _update. The next DrawScreen then runs Update, which looks up the recipe and
 * rewraps the description and item text once. Available item counts are cached per name until a
 * subclass adjusts or drops them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public abstract class CentriforgeScreen : MenuScreen
    {
        private readonly Texture2D _background = StaticResources.CraftingBackground;
        private readonly List<DisplayButtons> _displayButtons = new List<DisplayButtons>();
        private readonly string _switchGfxFilename;
        private Texture2D _switchGfx;
        private Vector2 _switchGfxPos;
        private string _description;
        private readonly ItemBox _itemBox;
        private string _itemData;
        private bool _debug;
        /// <summary>
        /// Dirty flag; it starts true so the first draw fills in the selection.
        /// </summary>
        protected bool _update = true;
        /// <summary>
        /// A field initializer reads RecipeCodex.Codex, so RecipeCodex.Initialize must have run
        /// before any screen is constructed, or this throws NullReferenceException.
        /// </summary>
        protected readonly Dictionary<string, Recipe> Recipes = RecipeCodex.Codex.Properties;
        protected readonly Vector2 CostPosition = new Vector2(490, 215) * Scale;
        private readonly Vector2 _descriptionPos = new Vector2(733, 182) * Scale;
        private readonly Vector2 _titlePos = new Vector2(523, 114);
        private readonly Vector2 _itemDataPos = new Vector2(885, 425);
        /// <summary>
        /// Per-item cache of amounts the player holds, filled lazily by GetAvailable.
        /// </summary>
        private readonly Dictionary<string, int> _available = new Dictionary<string, int>();
        protected const string CraftingFolder = "MenuTextures\\Crafting\\";
        protected static bool RoundScale { get; set; }
        protected SpriteFont TitleFont { get; set; }
        protected Player Player { get; private set; }
        protected int CoresInRange { get; private set; }
        protected Rectangle BackgroundRect { get; private set; }
        protected bool DrawSwitch { get; set; }
        protected Rectangle SwitchBounds { get; private set; }
        protected ScrollList ItemList { get; private set; }
        protected Recipe SelectedRecipe { get; private set; }
        protected int ScrollItems { get; set; }

        protected CentriforgeScreen(Player player, int cores, string switchGfx)
        {
            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.Zero;
            Player = player;
            _switchGfxFilename = switchGfx;
            DrawSwitch = true;
            new CloseButton(this) { Position = new Vector2(1013, 97) * Scale };
            CoresInRange = cores;
            IsPopup = false;
            Font = GameFonts.SmallFont;
            TitleFont = GameFonts.MediumFont;
            _itemBox = new ItemBox(Scale) { Bounds = new Rectangle(733, 425, 144, 144) };
            // Row count for the list. A subclass constructor may change it, since ItemList is only
            // created in LoadContent.
            ScrollItems = 15;
        }

        public override void LoadContent()
        {
            // ItemList is null until here, and HandleMouseMenu and DrawScreen both use it.
            ItemList = new ScrollList(ScrollItems) { Position = new Vector2(253, 197) * Scale };
            ContentManager content = Content;
            // Centres the background on a 1280x720 screen. For example, a 1000x600 texture lands
            // at (140,60).
            BackgroundRect = new Rectangle((1280 - _background.Width) / 2, (720 - _background.Height) / 2, _background.Width,
                                           _background.Height);

            if (!string.IsNullOrEmpty(_switchGfxFilename))
            {
                _switchGfx = content.Load<Texture2D>(_switchGfxFilename);
                // Centred horizontally, 50*Scale above the background's bottom edge.
                _switchGfxPos = new Vector2(BackgroundRect.X + (BackgroundRect.Width - _switchGfx.Width) / 2,
                                            BackgroundRect.Bottom - _switchGfx.Height - (50 * Scale));
                SwitchBounds = new Rectangle(
                    (int)_switchGfxPos.X,
                    (int)_switchGfxPos.Y,
                    _switchGfx.Width,
                    _switchGfx.Height);
            }
            // The subclass hook runs once ItemList, BackgroundRect and SwitchBounds are set, and
            // before the base class loads.
            LoadContent(content);
            base.LoadContent();
        }

        protected abstract void LoadContent(ContentManager content);

        protected abstract bool Select(ref bool replace);

        protected abstract void UpdateSelection(CraftEntry entry);

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // Without a controlling player all input is ignored; the checks below also use
            // ControllingPlayer.Value.
            if (ControllingPlayer == null)
            {
                return;
            }

            var previous = input.PreviousMenu(ControllingPlayer);
            // Previous is checked first. The input is consumed even when SwitchMenu returns null
            // and no screen opens.
            if (previous || input.NextMenu(ControllingPlayer))
            {
                GameScreen menu = SwitchMenu(previous);
                if (menu != null)
                {
                    AudioManager.PlaySound(SoundType.MenuForward);
                    GameWorld.AddScreen(menu);
                    ExitScreen();
                }
                return;
            }

            // The mouse is handled before keys each frame.
            base.HandleMouse(gameTime, input);
            // Only one action per frame, in priority order: up, down, cancel, select.
            if (input.IsMenuUpHeld(ControllingPlayer))
            {
                IgnoreMouse = true;
                ScrollUp();
            }
            else if (input.IsMenuDownHeld(ControllingPlayer))
            {
                IgnoreMouse = true;
                ScrollDown();
            }
            else if (input.IsMenuCancel(ControllingPlayer.Value))
            {
                Cancel();
            }
            else if (input.IsMenuSelect(ControllingPlayer.Value))
            {
                Select();
            }
        }

        /// <summary>
        /// Runs the SetSelectValue hook, then the subclass Select. True plays Accept unless replace
        /// was set, in which case nothing plays. False plays Decline.
        /// </summary>
        protected void Select()
        {
            SetSelectValue();
            bool replace = false;
            if (Select(ref replace))
            {
                if (!replace)
                {
                    AudioManager.PlaySound(SoundType.Accept);
                }
            }
            else
            {
                PlayFailure();
            }
        }

        protected override bool HandleMouseMenu(GameTime gameTime, bool clicked)
        {
            bool hit;
            // When SetPosition reports the mouse is over the list, the base menu handling is
            // skipped. Even a disabled list swallows the event this way.
            if (ItemList.SetPosition(MousePos, out hit))
            {
                if (!ItemList.IsEnabled)
                {
                    return MouseMoved;
                }
                // A hit marks the screen dirty so the next draw reloads the recipe.
                if (hit)
                {
                    _update = true;
                    PlayMenuMovedSound();
                }
                if (clicked)
                {
                    Select();
                }
                return MouseMoved;
            }
            return base.HandleMouseMenu(gameTime, clicked);
        }

        protected virtual void SetSelectValue()
        {
        }

        protected void PlayFailure()
        {
            AudioManager.PlaySound(SoundType.Decline);
        }

        protected void AddButtons(IList<DisplayButtons> buttons, Rectangle bounds)
        {
            // Spreads the buttons evenly with equal gaps before, between and after. For example,
            // width 400 with two 100-px buttons gives space = 200/3 = 66, so x = 66 and 232.
            // Positions are computed unscaled and then multiplied by Scale.
            int sumWidth = buttons.Sum(b => b.Image.Width);
            int space = (bounds.Width - sumWidth) / (buttons.Count + 1);
            var x = bounds.X + space;
            foreach (DisplayButtons button in buttons)
            {
                button.Position = new Vector2(x, bounds.Y + (bounds.Height - button.Image.Height) / 2) * Scale;
                x += button.Image.Width + space;
                AddButton(button);
            }
        }

        protected void AddButton(DisplayButtons button)
        {
            _displayButtons.Add(button);
        }

        protected virtual void ScrollUp()
        {
            // MoveUp reports whether the selection moved; only then do the sound and the refresh
            // happen.
            if (ItemList.MoveUp())
            {
                OnSelectionChanged();
            }
        }

        protected virtual void ScrollDown()
        {
            if (ItemList.MoveDown())
            {
                OnSelectionChanged();
            }
        }

        protected virtual void OnSelectionChanged()
        {
            PlayMenuMovedSound();
            _update = true;
        }

        protected override void PlayMenuMovedSound()
        {
            AudioManager.PlaySound(SoundType.MenuMoved);
        }

        protected virtual void Cancel()
        {
            AudioManager.PlaySound(SoundType.MenuBack);
            ExitScreen();
        }

        /// <summary>
        /// Null means this screen has no neighbour menu to switch to.
        /// </summary>
        protected virtual GameScreen SwitchMenu(bool previous)
        {
            return null;
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            // Refreshes the cached selection first so the title and description below match the
            // current list entry.
            Update();
            Color color = Color.White * TransitionAlpha;
            SpriteBatch.Draw(_background, BackgroundRect, Scale, color);

            if (_switchGfx != null && DrawSwitch)
            {
                SpriteBatch.Draw(_switchGfx, _switchGfxPos, Scale, color);
            }

            ItemList.Draw(this, gameTime);

            if (SelectedRecipe != null)
            {
                SpriteBatch.DrawString(Font, SelectedRecipe.Name, _titlePos, Scale, Color.White * TransitionAlpha);
            }

            // Subclass drawing comes last, on top of the shared layers.
            Draw(SpriteBatch, gameTime);
        }

        protected abstract void Draw(SpriteBatch spriteBatch, GameTime gameTime);

        private void Update()
        {
            if (!_update)
            {
                return;
            }

            _update = false;

            // Cleared first so an entry without a matching recipe leaves no stale title or
            // description.
            SelectedRecipe = null;
            _description = null;

            var entry = ItemList.SelectedItem as CraftEntry;
            if (entry != null)
            {
                // Tries the entry's display text first, then its item name.
                SelectedRecipe = GetRecipe(entry.Text);
                if (SelectedRecipe == null)
                {
                    SelectedRecipe = GetRecipe(entry.ItemName);
                }

                if (SelectedRecipe != null)
                {
                    string key = ItemFactory.GetDescription(SelectedRecipe.Name);
                    _description = WordWrapper.WrapText(GameFonts.SmallFont, key, 400);
                }
                // Assigned even when null, which makes DrawItem skip the box and its text.
                BaseItem item = entry.Item;
                _itemBox.Item = item;
                if (item != null)
                {
                    _itemData = WordWrapper.WrapText(GameFonts.SmallFont, item.GetInformation(false), 220);
                }
            }

            // Called even when no CraftEntry is selected; entry is then null.
            UpdateSelection(entry);
        }

        private Recipe GetRecipe(string name)
        {
            Recipe r;
            // Missing names give null. Dictionary.TryGetValue throws ArgumentNullException if name
            // itself is null.
            if (!Recipes.TryGetValue(name, out r))
            {
                return null;
            }
            return r;
        }

        protected int GetAvailable(string item)
        {
            int result;
            if (!_available.TryGetValue(item, out result))
            {
                // The first request per name asks the player. The _debug flag replaces the result
                // with 64.
                result = Player.AvailableTypes(item).Amount;
                if (_debug)
                {
                    result = 64;
                }
                // Stored so later calls skip the player query until RemoveAvailableCache drops the
                // name.
                _available[item] = result;
            }
            return result;
        }

        protected void RemoveAvailable(string item, int amount)
        {
            // Only cached names are adjusted; an uncached name is queried fresh on its next
            // GetAvailable.
            if (_available.ContainsKey(item))
            {
                _available[item] -= amount;
            }
        }

        protected void RemoveAvailableCache(string item)
        {
            _available.Remove(item);
        }
        protected void DrawDescription(SpriteBatch spriteBatch)
        {
            DrawString(spriteBatch, _description, _descriptionPos, Color.White);
        }

        protected void DrawItem(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (_itemBox.Item == null)
            {
                return;
            }
            _itemBox.Draw(spriteBatch, TransitionAlpha, gameTime);
            DrawString(spriteBatch, _itemData, _itemDataPos, Color.White);
        }

        private void DrawString(SpriteBatch spriteBatch, string text, Vector2 location, Color textColor)
        {
            if (text == null)
            {
                return;
            }
            // Text is drawn at 80% of the screen scale.
            float textScale = Scale * 0.8f;
            spriteBatch.DrawShadowString(Font, text, location, textScale, Color.White, TransitionAlpha);
        }

        protected string GetIntString(int value)
        {
            // Zero-pads to four digits. For example, 7 becomes "0007". PadLeft never truncates, so
            // 12345 stays "12345".
            return value.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0');
        }

        protected CostData GetCostData(string name, int cost, int available)
        {
            var data = new CostData
                           {
                               Text = name,
                               Cost = GetIntString(cost),
                               CostValue = cost,
                               AvailableValue = available
                           };
            // A negative available leaves the Available string unset, while AvailableValue still
            // holds the number.
            if (available >= 0)
            {
                data.Available = GetIntString(available);
            }
            return data;
        }

        protected class DisplayButtons
        {
            public DisplayButtons(ContentManager content, string name)
            {
                // Textures are looked up under the ButtonTextures content folder by the given
                // name.
                Image = content.Load<Texture2D>(String.Format("ButtonTextures\\{0}", name));
                Visible = true;
            }

            public Texture2D Image { get; set; }
            public bool Visible { get; set; }
            public Vector2 Position { get; set; }
        }
    }
}

/*
 * Runs a crafting screen with two modes: browsing recipes grouped by category, and picking how
 * many of the selected recipe to make. LoadContent builds one entry list per category, and
 * SetCategory restores the category used last. Setting Control switches mode and enables either
 * the category arrows or the quantity arrows and create button. Select moves from browsing to
 * quantity after working out how many the player can afford; a second Select crafts, deducts
 * materials and returns to browsing. On Dispose the current category is stored on the player, in
 * the pack slot or the Centriforge slot depending on fromPack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Actions;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Screens.Crafting;
using SpaceMiner.Screens.Inventory;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace SpaceMiner.Screens
{
    public class CraftingScreen : CentriforgeScreen
    {
        /// <summary>
        /// Upper cap on the craft count before material limits lower it in Select.
        /// </summary>
        private const int MaxQuantity = 100;

        private enum ScrollControl
        {
            Recipes,
            Quantity,
        }

        /// <summary>
        /// Backing field for Control. Assigning through Control also toggles which buttons are
        /// enabled, but HandleInput reads this field directly.
        /// </summary>
        private ScrollControl _scrollControl;

        private ScrollControl Control
        {
            get { return _scrollControl; }
            set
            {
                _scrollControl = value;
                ShowDisplayButtons(value);
            }
        }

        private Texture2D _craftSheet;

        private readonly List<DisplayButtons> _selectButtons = new List<DisplayButtons>(2);
        private readonly List<DisplayButtons> _craftButtons = new List<DisplayButtons>(2);
        /// <summary>
        /// Formatted once with the invariant culture at construction, so Draw shows the core count
        /// as it was when the screen opened.
        /// </summary>
        private readonly string _cores;
        private Texture2D _upArrow;
        private Texture2D _downArrow;
        private Texture2D _craftButton;
        /// <summary>
        /// These entries are enabled only in Recipes mode.
        /// </summary>
        private readonly List<MenuEntry> _selectEntries = new List<MenuEntry>(3);
        /// <summary>
        /// These entries are enabled only in Quantity mode.
        /// </summary>
        private readonly List<MenuEntry> _craftEntries = new List<MenuEntry>(3);
        /// <summary>
        /// This is the count that actually gets crafted. Only SetSelectValue fills it, copying it
        /// from Quantity.
        /// </summary>
        private int _craftQuantity;

        private int _quantity;
        private string _quantityText;
        private readonly bool _fromPack;

        /// <summary>
        /// The setter wraps around. With _maxQuantity 5, setting 6 gives 0 and setting -1 gives 5.
        /// Every assignment, including resets to 0, plays the move sound and raises _update.
        /// </summary>
        private int Quantity
        {
            get { return _quantity; }
            set 
            { 
                _quantity = value;
                int max = _maxQuantity;
                int recipeMult = 1;
                if (SelectedRecipe != null)
                {
                    var actionHolder = SelectedRecipe.CraftItem as ActionItem;
                    if (actionHolder != null)
                        max = actionHolder.AdjustMax(Player, max);
                    recipeMult = SelectedRecipe.Amount;
                }
                // If the item adjustment drops the limit to 0 while materials allow some, the
                // limit stays at 1 so the player can still pick one.
                if (max == 0 && _maxQuantity > 0)
                    max = 1;
                if (value > max)
                    _quantity = 0;
                else if (value < 0)
                    _quantity = max;
                // The shown number is the units produced, not the craft count. For example,
                // quantity 3 of a recipe with Amount 2 builds the text from 6.
                _quantityText = GetIntString(_quantity*recipeMult);
                PlayMenuMovedSound();
                _update = true;
            }
        }

        public string LastCategory { get; set; }

        /// <summary>
        /// Holds one list per category. Each list starts with a CraftEntry header whose Text is the
        /// category name, and SetCategory matches LastCategory against that header.
        /// </summary>
        private readonly List<List<MenuEntry>> _recipeList = new List<List<MenuEntry>>(20);
        private readonly List<CostData> _costData = new List<CostData>();

        /// <summary>
        /// Stays -1 until SetCategory picks a list.
        /// </summary>
        private int _categoryIndex = -1;

        private readonly Vector2 _corePos = new Vector2(975, 117);

        private readonly Vector2 _createPos = new Vector2(245, 160) * GameScreen.Scale;
        private readonly Rectangle _createRect = new Rectangle(0, 0, 81, 22);

        private readonly Vector2 _costPos = new Vector2(490, 160) * GameScreen.Scale;
        private readonly Rectangle _costRect = new Rectangle(81, 0, 81, 22);

        private readonly Vector2 _costAvailPos = new Vector2(492, 196) * GameScreen.Scale;
        private readonly Rectangle _costAvailRect = new Rectangle(0, 49, 81, 25);

        private readonly Vector2 _processingPos = new Vector2(817, 115) * GameScreen.Scale;
        private readonly Rectangle _processingRect = new Rectangle(0, 22, 159, 25);

        private readonly Vector2 _numbersPos = new Vector2(493, 387) * GameScreen.Scale;
        private readonly Rectangle _numbersRect = new Rectangle(0, 66, 225, 87);

        private readonly Rectangle _upRect = new Rectangle(580, 422, 20, 20).Scale(GameScreen.Scale);
        private readonly Rectangle _downRect = new Rectangle(580, 447, 20, 20).Scale(GameScreen.Scale);
        private readonly Rectangle _craftRect = new Rectangle(610, 421, 92, 45).Scale(GameScreen.Scale);

        private readonly Rectangle _leftRect = new Rectangle(420, 160, 22, 22).Scale(GameScreen.Scale);
        private readonly Rectangle _rightRect = new Rectangle(450, 160, 22, 22).Scale(GameScreen.Scale);

        private readonly Vector2 _bumperPos = new Vector2(370, 160);
        private readonly Vector2 _quantityPos = new Vector2(517, 432);

        /// <summary>
        /// Starts at 1. Select recomputes it from the materials before quantity mode opens.
        /// </summary>
        private int _maxQuantity = 1;

        /// <summary>
        /// The button texture and the saved-category slot both depend on fromPack. When the player
        /// has no saved category, "REFILL" is used.
        /// </summary>
        public CraftingScreen(Player player, int cores, bool fromPack) 
            : base(player, cores, fromPack ? "ButtonTextures/ltrt-containment" : "ButtonTextures/ltrt-repair")
        {
            _cores = CoresInRange.ToString(System.Globalization.CultureInfo.InvariantCulture);
            _quantityText = GetIntString(Quantity);
            _fromPack = fromPack;
            LastCategory = (fromPack ? player.LastPackMenu : player.LastCentriforgeMenu) ?? "REFILL";
        }

        protected override void LoadContent(ContentManager contentManager)
        {
            _craftSheet = contentManager.Load<Texture2D>(@"MenuTextures\Crafting\craft-sheet");

            //Arrows
            AddMouseButton("MenuTextures", "arrow-left", "arrow-left-selected", _leftRect, () => SetNextCategory(false), _selectEntries);
            AddMouseButton("MenuTextures", "arrow-right", "arrow-right-selected", _rightRect, () => SetNextCategory(true), _selectEntries);
            AddMouseButton("MenuTextures", "arrow-up", "arrow-up-selected", _upRect, () => Quantity += 1, _craftEntries);
            AddMouseButton("MenuTextures", "arrow-down", "arrow-down-selected", _downRect, () => Quantity -= 1, _craftEntries);
            //Create buttons
            var createButton = MouseButton.LoadStateButton(this, Content, CraftingFolder,
                "create-button", "create-button-hover", "create-button-active");
            AddMouseButton(createButton, _craftRect, Select, _craftEntries);

            string category = null;
            var nextValue = GetNextValue();
            List<MenuEntry> categoryList = new List<MenuEntry>(20);
            // Keeps recipes costing up to nextValue whose level does not exceed the player's,
            // sorted so each category is contiguous. Recipes above CoresInRange are listed but
            // marked unavailable. For example, with 3 cores and nextValue 5, recipes costing 4 or
            // 5 show but cannot be chosen.
            foreach (var r in Recipes.Values.Where(r => r.ProcessCost <= nextValue && !(r.Level > Player.PlayerLevel)).OrderBy(r => r.RecipeItemCategory))
            {
                // A new category pushes the finished list and starts a fresh one with a header
                // entry.
                if (r.RecipeItemCategory != category)
                {
                    if (categoryList.Any())
                    {
                        _recipeList.Add(categoryList);
                        categoryList = new List<MenuEntry>(20);
                    }
                    category = r.RecipeItemCategory;
                    categoryList.Add(new CraftEntry(GameFonts.SmallFont, category));
                }
                categoryList.Add(new RecipeEntry(GameFonts.SmallFont, r, r.ProcessCost <= CoresInRange));
            }
            // Adds the last list. If no recipe qualifies, the empty list is still added, so index
            // 0 exists for SetCategoryList.
            _recipeList.Add(categoryList);

            SetCategory();
        }

        private void AddMouseButton(string folder, string up, string down, Rectangle bounds, Action action, List<MenuEntry> list)
        {
            var mouseButton = MouseButton.LoadStateButton(this, Content, folder, up, down);
            AddMouseButton(mouseButton, bounds, action, list);
        }

        private void AddMouseButton(MouseButton mouseButton, Rectangle bounds, Action action, List<MenuEntry> list)
        {
            mouseButton.Bounds = bounds;
            mouseButton.Selected = action;
            // Only the category arrows start enabled, which matches the initial Recipes mode.
            mouseButton.IsEnabled = list == _selectEntries;
            list.Add(mouseButton);
        }

        /// <summary>
        /// From the pack this gives CoresInRange. Otherwise it gives the lowest cost among recipes
        /// above CoresInRange whose level is strictly below the player's. It falls back to
        /// CoresInRange when there are none.
        /// </summary>
        private int GetNextValue()
        {
            if (_fromPack)
                return CoresInRange;
            var recipes =
                Recipes.Values.Where(x => x.ProcessCost > CoresInRange && x.Level < Player.PlayerLevel).ToList();
            if (!recipes.Any())
                return CoresInRange;

            return recipes.Select(x => x.ProcessCost).Min();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Any exception closes the screen and is logged, instead of propagating.
            try
            {
                var gameWorld = GameWorld.GAMEWORLD;
                // Without a world or tutorials, base.Update is skipped for this frame.
                if (gameWorld == null)
                    return;
                var tutorials = gameWorld.tutorials;
                if (tutorials == null)
                    return;

                tutorials.Update(gameTime);

                tutorials.ShowTutorial(_fromPack ? TutorialTypes.REFILL : TutorialTypes.Crafting, ControllingPlayer);

                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
            catch (Exception e)
            {
                ExitScreen();
                Logger.Log(e);
            }
        }

        protected override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            var foreColor = Color.White*TransitionAlpha;

            spriteBatch.Draw(_craftSheet, _numbersPos, _numbersRect, GameScreen.Scale, foreColor);
            spriteBatch.Draw(_craftSheet, _createPos, _createRect, GameScreen.Scale, foreColor);
            spriteBatch.Draw(_craftSheet, _costPos, _costRect, GameScreen.Scale, foreColor);
            spriteBatch.Draw(_craftSheet, _costAvailPos, _costAvailRect, GameScreen.Scale, foreColor);
            spriteBatch.Draw(_craftSheet, _processingPos, _processingRect, GameScreen.Scale, foreColor);
            spriteBatch.DrawString(NorriRaFonts.SmallDigitalFont, _cores, _corePos, GameScreen.Scale, foreColor);

            // Cost lines are highlighted and the quantity is drawn in full colour only in Quantity
            // mode; in Recipes mode the quantity is grey.
            CostLine.Draw(spriteBatch, _costData, CostPosition, Control == ScrollControl.Quantity, GameScreen.Scale,
                TransitionAlpha);
            DrawDescription(spriteBatch);
            DrawItem(spriteBatch, gameTime);

            spriteBatch.DrawString(NorriRaFonts.MediumDigitalFont, _quantityText, _quantityPos, GameScreen.Scale,
                Control == ScrollControl.Quantity ? foreColor : Color.Gray*TransitionAlpha);

            spriteBatch.Draw(Control == ScrollControl.Quantity ? StaticResources.CraftingGlow : StaticResources.CraftingGlow2,
                BackgroundRect, GameScreen.Scale, foreColor);
        }

        protected override void SetSelectValue()
        {
            _craftQuantity = Quantity;
        }

        protected override bool Select(ref bool replace)
        {
            switch (Control)
            {
                case ScrollControl.Recipes:
                    if (!SelectedAvailable)
                        return false;
                    //Find the maximum if the available recipe item is minimum compared to the required
                    _maxQuantity = MaxQuantity;
                    foreach (var item in SelectedRecipe.Items)
                    {
                        _maxQuantity = Math.Min(_maxQuantity, GetAvailable(item.Item) / item.Amount);
                    }
                    // If any ingredient allows zero crafts, the screen stays in Recipes mode.
                    if (_maxQuantity == 0)
                        return false;
                    // Quantity is set after _maxQuantity because the setter wraps against it.
                    Quantity = 1;
                    Control = ScrollControl.Quantity;
                    break;
                case ScrollControl.Quantity:
                    if (SelectedRecipe == null)
                        return false;
                    // Crafts the snapshot count. Then it deducts Amount × count of each ingredient
                    // from the cached availability and drops the cached count for the crafted
                    // item.
                    SelectedRecipe.Craft(Player, _craftQuantity);
                    AdjustAvailable(SelectedRecipe, _craftQuantity);
                    RemoveAvailableCache(SelectedRecipe.CraftItem.Name);
                    Quantity = 0;
                    Control = ScrollControl.Recipes;
                    // replace tells the caller the screen content changed after crafting.
                    replace = true;
                    break;
            }
            return true;
        }

        private bool SelectedAvailable
        {
            // Header rows are CraftEntry rather than RecipeEntry, so they are never selectable.
            get { return ItemList.SelectedItem is RecipeEntry && ((RecipeEntry)ItemList.SelectedItem).Available; }
        }

        private void ShowDisplayButtons(ScrollControl control)
        {
            foreach (var selectEntry in _selectEntries)
            {
                selectEntry.IsEnabled = control == ScrollControl.Recipes;
            }
            foreach (var craftEntry in _craftEntries)
            {
                craftEntry.IsEnabled = control == ScrollControl.Quantity;
            }
        }

        /// <summary>
        /// Up and down move through the list in Recipes mode and step the wrapping quantity
        /// otherwise; the same applies to ScrollDown.
        /// </summary>
        protected override void ScrollUp()
        {
            if (Control == ScrollControl.Recipes)
                base.ScrollUp();
            else
                Quantity++;
        }

        protected override void ScrollDown()
        {
            if (Control == ScrollControl.Recipes)
                base.ScrollDown();
            else
                Quantity--;
        }

        /// <summary>
        /// In Quantity mode, cancel only returns to browsing and resets the count; the screen stays
        /// open.
        /// </summary>
        protected override void Cancel()
        {
            if (Control == ScrollControl.Quantity)
            {
                Control = ScrollControl.Recipes;
                Quantity = 0;
            }
            else
                base.Cancel();
        }

        /// <summary>
        /// The direction is ignored: from the pack both directions lead to InventoryScreen,
        /// otherwise to ItemFixScreen. Transitions are zeroed so the switch is instant.
        /// </summary>
        protected override GameScreen SwitchMenu(bool previous)
        {
            TransitionOffTime = TimeSpan.Zero;
            if (_fromPack)
            {
                return new InventoryScreen(Player)
                {
                    TransitionOnTime = TimeSpan.Zero,
                };
            }
            return new ItemFixScreen(Player, CoresInRange)
                {
                    TransitionOnTime = TimeSpan.Zero,
                };
        }

        protected override void UpdateSelection(CraftEntry entry)
        {
            _costData.Clear();
            if (SelectedRecipe == null)
                return;
            foreach (var item in SelectedRecipe.Items)
            {
                var amount = item.Amount;
                var available = GetAvailable(item.Item);
                // In Quantity mode the cost is scaled by the count. For example, Amount 3 at
                // quantity 4 shows 12 against what is available.
                if (Control == ScrollControl.Quantity)
                {
                    amount *= Quantity;
                }
                _costData.Add(GetCostData(item.Item, amount, available));
            }
        }

        private void AdjustAvailable(Recipe recipe, int quantity)
        {
            foreach (var item in recipe.Items)
            {
                RemoveAvailable(item.Item, item.Amount * quantity);
            }
            _update = true;
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (!ControllingPlayer.HasValue)
                return;
            PlayerIndex playerIndex = ControllingPlayer.Value;
            if (_scrollControl == ScrollControl.Recipes)
            {
                // In Recipes mode, a shoulder button or a left/right key changes category and
                // consumes the input before the list sees it.
                if (input.IsNewButtonPress(Buttons.RightShoulder, playerIndex)
                    || input.IsNewKeyPress(Keys.Right, playerIndex))
                {
                    SetNextCategory(true);
                    return;
                }
                if (input.IsNewButtonPress(Buttons.LeftShoulder, playerIndex)
                    || input.IsNewKeyPress(Keys.Left, playerIndex))
                {
                    SetNextCategory(false);
                    return;
                }
                if (ItemList.HandleInput(this, gameTime, input))
                    return;
            }
            base.HandleInput(gameTime, input);
        }

        private void SetNextCategory(bool next)
        {
            // The index wraps: stepping back from 0 goes to the last list, and stepping past the
            // last goes to 0.
            _categoryIndex += next ? 1 : -1;
            if (_categoryIndex < 0)
                _categoryIndex = _recipeList.Count() - 1;
            else if (_categoryIndex >= _recipeList.Count())
                _categoryIndex = 0;
            SetCategoryList(_categoryIndex);
        }

        private void SetCategoryList(int index)
        {
            var list = _recipeList[index];
            // The header text of the list becomes LastCategory, so Dispose saves the category
            // being viewed.
            if (list.Any())
                LastCategory = list[0].Text;
            ItemList.Items = list;
            _selectEntries.Add(ItemList);
            _update = true;
        }

        private void SetCategory()
        {
            if (LastCategory == null)
            {
                _categoryIndex = 0;
                return;
            }
            // count is set to -1 as a found marker. If the loop ends without a match, the first
            // category is used.
            var count = 0;
            foreach (var list in _recipeList)
            {
                if (list.Any() && list[0].Text.Equals(LastCategory))
                {
                    _categoryIndex = count;
                    count = -1;
                    break;
                }
                count++;
            }
            if (count != -1)
                _categoryIndex = 0;
            SetCategoryList(_categoryIndex);
        }

        protected override void Dispose()
        {
            base.Dispose();
            // The category is stored in the slot for how the screen was opened, pack or
            // Centriforge, and the constructor reads it back from there.
            if (Player != null)
            {
                if (_fromPack)
                    Player.LastPackMenu = LastCategory;
                else
                    Player.LastCentriforgeMenu = LastCategory;
            }
        }
    }
}

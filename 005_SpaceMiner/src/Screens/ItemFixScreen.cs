/*
 * Runs the centriforge screen in two modes: repairing damaged items and reclaiming items into
 * materials. SetMode rebuilds the item list for the current mode and switches buttons and prompts;
 * UpdateSelection fills the cost or reclaim lines for the highlighted entry, and Draw shows them.
 * Selecting in Repair mode spends the listed materials at once, while Reclaim mode first opens a
 * confirmation box whose answer runs Reclaim. Each change that removes an item calls SetMode
 * again, so the list always reflects the player's current inventory. Shoulder buttons and the two
 * mouse buttons switch modes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using Prilerel;
using Prilerel.Audio;
using static Prilerel.GlobalHelpers;
using Prilerel.PlayerHelper;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using MessageBox = Prilerel.Screens.Menu.MessageBox;

namespace SpaceMiner.Screens
{
    public class ItemFixScreen : CentriforgeScreen
    {
        private Texture2D _repairSheet;
        private MouseButton _repairButton;
        private MouseButton _reclaimButton;
        private DisplayButtons _reclaimDisplay;
        private DisplayButtons _repairDisplay;
        private Vector2 _bumperPos;
        private ScreenMode _screenMode;

        /// <summary>
        /// Both button positions are multiplied by the shared Scale factor.
        /// </summary>
        private readonly Vector2 _repairPos = new Vector2(245, 160) * Scale;
        private readonly Vector2 _reclaimPos = new Vector2(329, 160) * Scale;

        /// <summary>
        /// Source rectangles in the repair sheet for the cost header and the salvage header drawn
        /// in Draw.
        /// </summary>
        private readonly Rectangle _costAvailRect = new Rectangle(0, 44, 84, 22);
        private readonly Rectangle _salvageRect = new Rectangle(84, 44, 66, 22);

        private readonly List<CostData> _costData = new List<CostData>(10);
        private readonly List<CostData> _reclaimData = new List<CostData>(10);

        /// <summary>
        /// Fraction of the recipe's materials returned by a reclaim; set to 0.75 in the
        /// constructor.
        /// </summary>
        private float _reclaimEfficiency;

        public ItemFixScreen(GameObjects.Player player, int cores) : base(player, cores, "ButtonTextures/ltrt-centriforge")
        {
            TransitionOnTime = TimeSpan.Zero;
            ScrollItems = 15;
            _reclaimEfficiency = .75f;
        }

        protected override void LoadContent(ContentManager contentManager)
        {
            _repairSheet = contentManager.Load<Texture2D>(@"MenuTextures\Crafting\repair-sheet");

            _repairButton = MouseButton.LoadStateButton(this, contentManager, CraftingFolder, "repair-text-inactive",
                "repair-text-hover", "repair-text-active");
            _repairButton.Selected = () => SetMode(ScreenMode.Repair);
            _repairButton.Position = _repairPos;

            _reclaimButton = MouseButton.LoadStateButton(this, contentManager, CraftingFolder, "reclaim-text-inactive",
                "reclaim-text-hover", "reclaim-text-active");
            _reclaimButton.Selected = () => SetMode(ScreenMode.Reclaim);
            _reclaimButton.Position = _reclaimPos;

            // Placed 10 px right of the reclaim button, on the same row.
            _bumperPos = _reclaimPos + new Vector2(_reclaimButton.Width + 10, 0);


            _repairDisplay = new DisplayButtons(contentManager, "a-repair");
            _reclaimDisplay = new DisplayButtons(contentManager, "a-reclaim");
            var back = new DisplayButtons(contentManager, "b-back");

            var btnBounds = new Rectangle(BackgroundRect.X, SwitchBounds.Y,
                SwitchBounds.X - BackgroundRect.X, SwitchBounds.Height);

            // Two prompt sets sharing the same back button and bounds; SetMode makes only one of
            // the repair and reclaim prompts visible.
            AddButtons(new List<DisplayButtons> {_repairDisplay, back}, btnBounds);
            AddButtons(new List<DisplayButtons> { _reclaimDisplay, back }, btnBounds);


            // Starts in Repair mode so the list and prompts are filled as soon as content is
            // loaded.
            SetMode(ScreenMode.Repair);
        }

        private void SetMode(ScreenMode mode)
        {
            _screenMode = mode;

            var repairing = mode == ScreenMode.Repair;
            _repairButton.Toggled = repairing;
            _reclaimButton.Toggled = !repairing;

            _repairDisplay.Visible = repairing;
            _reclaimDisplay.Visible = !repairing;


            var items = repairing
                ? GetRepairItems()
                : GetReclaimItems();

            // An empty list gets a "NO ITEMS" CraftEntry; it is not a RepairEntry, so Select and
            // UpdateSelection ignore it.
            if (!items.Any())
            {
                items.Add(new CraftEntry(TitleFont, "NO ITEMS"));
            }

            ItemList.Items = items;
            _update = true;
        }

        private List<MenuEntry> GetRepairItems()
        {
            var items = new List<MenuEntry>(30);

            //Equipped
            foreach (var eq in Player.GetEquipment())
            {
                // Only damaged equipment (Damage above 0) is listed.
                if (eq.Damage <= 0)
                {
                    continue;
                }

                // The list is still empty only before the first damaged equipped item, so the
                // EQUIPPED header appears once, and only when there is something under it.
                if (items.Count == 0)
                {
                    items.Add(new CraftEntry(TitleFont, "EQUIPPED"));
                }

                items.Add(new RepairEntry(GameFonts.SmallFont, eq, false));
            }

            //Inventory
            var subItems = Player.GetItems().Where(x => x.Damage > 0).ToList();
            
            if (subItems.Any())
            {
                items.Add(new CraftEntry(TitleFont, "STORAGE"));
                items.AddRange(subItems.Select(x => new RepairEntry(GameFonts.SmallFont, x, false)));
            }

            return items;
        }

        private List<MenuEntry> GetReclaimItems()
        {
            var items = new List<MenuEntry>(30);

            var subItems = Player.GetItems().ToList();
            // Only inventory items whose Name is a key in Recipes can be reclaimed, since the
            // returned materials come from that recipe.
            foreach (var item in subItems.Where(x => Recipes.ContainsKey(x.Name)))
            {
                items.Add(new RepairEntry(GameFonts.SmallFont, item, true));
            }

            return items;
        }


        #region Selection


        /// <summary>
        /// Responds to user select a player's craft option.
        /// </summary>
        protected override bool Select(ref bool replace)
        {
            var repairEntry = ItemList.SelectedItem as RepairEntry;
            if (repairEntry == null || repairEntry.Item == null)
            {
                return false;
            }

            var complete = false;
            switch (_screenMode)
            {
                case ScreenMode.Repair:
                    // Repair finishes here and its result decides whether the entry is removed
                    // below.
                    complete = SelectRepair(repairEntry);
                    break;
                default:
                    // Reclaim only opens the confirmation box and reports the selection as
                    // handled; the item is changed later in the Reclaim handler.
                    SelectReclaim(repairEntry);
                    return true;
            }

            //Remove the item
            if (complete && ItemList.Remove(repairEntry))
            {
                RefreshList();
            }

            return complete;
        }

        private void RefreshList()
        {
            SetMode(_screenMode);
        }

        private bool SelectRepair(RepairEntry repairEntry)
        {
            // Repair is refused when the entry is not repairable or any cost line lacks enough
            // material.
            if (!repairEntry.Repairable || _costData.Any(cd => !cd.Enough))
            {
                return false;
            }

            var repairItem = repairEntry.Item;
            repairItem.Repair();

            int amount;
            foreach (var data in _costData)
            {
                // Cost lines whose Cost text is not a whole number are skipped and charge nothing.
                if (!int.TryParse(data.Cost, out amount))
                {
                    continue;
                }

                // For stack items GetItem puts the whole amount into one item and sets amount to
                // 1, so a single removal takes the full cost; other items are removed one at a
                // time, amount times.
                var repairItemMats = GetItem(data.Text, ref amount);
                while (amount-- > 0)
                {
                    Player.RemoveFromInventory(repairItemMats);
                }
            }


            return true;
        }

        private void SelectReclaim(RepairEntry repairEntry)
        {
            var message = MessageBox.CreateConfirm("Reclaim", string.Format("Are you sure you want to reclaim {0}?", repairEntry.Item.Name));

            message.TransitionOffTime = TimeSpan.Zero;
            GameWorld.AddScreen(message);
            message.Selected += Reclaim;
        }

        protected override GameScreen SwitchMenu(bool previous)
        {
            TransitionOffTime = TimeSpan.Zero;
            // Switching menus opens the crafting screen with both transitions set to zero, so the
            // swap is instant.
            return new CraftingScreen(Player, CoresInRange, false) {TransitionOnTime = TimeSpan.Zero};
        }

        #endregion

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Always passes false for coveredByOtherScreen, so the base update runs as if nothing
            // covers this screen, including while the confirmation box is open.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        protected override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Nothing here is drawn while another screen, such as the confirmation box, is on top.
            if (!IsTop)
            {
                return;
            }

            var alpha = Color.White*TransitionAlpha;

            var pos = CostPosition;
            var offsetY = 22*Scale;
            // The header is drawn one row above CostPosition; the cost lines then start back at
            // CostPosition.
            pos.Y -= offsetY;

            //Cost
            if (_costData.Any())
            {
                spriteBatch.Draw(_repairSheet, pos + new Vector2(2, -2), _costAvailRect, alpha);

                pos.Y += offsetY;
                var height = CostLine.Draw(spriteBatch, _costData, pos, true, Scale, TransitionAlpha);

                // Moves down by the height CostLine.Draw reports, so the reclaim section starts
                // below the cost lines.
                pos.Y += height;
            }

            //Reclaim
            if (_reclaimData.Any())
            {
                spriteBatch.Draw(_repairSheet, pos, _salvageRect, Scale, alpha);

                pos.Y += offsetY;
                CostLine.Draw(spriteBatch, _reclaimData, pos, true, Scale, TransitionAlpha);
            }

            DrawDescription(spriteBatch);

            DrawItem(spriteBatch, gameTime);
            spriteBatch.Draw(StaticResources.CraftingGlow2, BackgroundRect, Scale, Color.White*TransitionAlpha);
        }




        #region craftEntries

        protected override void UpdateSelection(CraftEntry entry)
        {
            // Both lists are cleared first, so a null recipe, a missing item or a non-repair entry
            // leaves no stale cost lines on screen.
            _costData.Clear();
            _reclaimData.Clear();
            if (SelectedRecipe == null)
            {
                return;
            }

            var item = entry.Item;
            if (item == null)
            {
                return;
            }

            var repairEntry = entry as RepairEntry;
            if (repairEntry == null)
            {
                return;
            }

            switch (_screenMode)
            {
                case ScreenMode.Repair: //Repair were no available items
                {
                    // Each material costs its recipe amount scaled by the damage fraction and
                    // truncated; a fraction of 0.4 turns a recipe amount of 5 into a cost of 2.
                    var repairPercent = item.Damage/100;
                    var biggestAmount = 0;
                    string biggestType = null;
                    foreach (var mat in SelectedRecipe.Items)
                    {
                        // True only when mat.Amount exceeds the largest seen so far, so the first
                        // material with the largest amount is kept.
                        if (Math.Max(biggestAmount, mat.Amount) > biggestAmount)
                        {
                            biggestAmount = mat.Amount;
                            biggestType = mat.Item;
                        }

                        var repairMatCost = (int) (mat.Amount*repairPercent);

                        // Materials whose scaled cost truncates to 0 are left out of the cost
                        // list.
                        if (repairMatCost == 0)
                        {
                            continue;
                        }

                        int currentAvailable = GetAvailable(mat.Item);
                        _costData.Add(GetCostData(mat.Item, repairMatCost, currentAvailable));
                    }

                    // When every material truncated to 0, the repair still costs 1 of the material
                    // with the largest recipe amount; with amounts 3 and 8 that is 1 of the 8.
                    if (!_costData.Any())
                    {
                        int availableBiggest = GetAvailable(biggestType);
                        _costData.Add(GetCostData(biggestType, 1, availableBiggest));
                    }
                    break;
                }
                default: //Reclaim
                {
                    foreach (var mat in SelectedRecipe.Items)
                    {
                        int reclaimCost = GetReclaimAmount(mat, item, SelectedRecipe.Amount);
                        // Reclaim lines pass -1 as the available count, unlike the repair lines,
                        // which pass the player's current stock.
                        _reclaimData.Add(GetCostData(mat.Item, reclaimCost, -1));
                    }
                    break;
                }
            }
        }

        private int GetReclaimAmount(RecipeItem recipeItem, BaseItem reclaimItem, int recipeAmount)
        {
            float repairPercent = 1 - reclaimItem.Damage/100;
            int itemAmount = reclaimItem.Amount;
            // Returned amount = recipe amount × (1 − damage fraction) × efficiency × item count ÷
            // recipe output, truncated; an undamaged stack of 2, from a recipe needing 4 of a
            // material per single output, gives 4 × 1 × 0.75 × 2 ÷ 1 = 6.
            var inc = (int) (recipeItem.Amount*repairPercent*_reclaimEfficiency*itemAmount/recipeAmount);
            return inc;
        }

        #endregion

        #region Input

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // Without a controlling player, all input is ignored, including the base screen's.
            if (!ControllingPlayer.HasValue)
            {
                return;
            }

            var playerIndex = ControllingPlayer.Value;


            if (input.IsNewButtonPress(Buttons.RightShoulder, playerIndex) ||
                input.IsNewButtonPress(Buttons.LeftShoulder, playerIndex))
            {
                // Either shoulder toggles between the two modes; the early return keeps the base
                // screen from also handling that press.
                SetMode(_screenMode == ScreenMode.Reclaim
                    ? ScreenMode.Repair
                    : ScreenMode.Reclaim);
                return;
            }
            base.HandleInput(gameTime, input);
        }
        /// <summary>
        /// Event handler for when the reclaim confirmation is answered.
        /// </summary>
        void Reclaim(object sender, PlayerIndexEventArgs e)
        {
            // The entry is read again when the answer arrives, so it is whatever is selected at
            // that moment.
            var repairEntry = ItemList.SelectedItem as RepairEntry;
            if (repairEntry == null || !repairEntry.Reclaimable)
            {
                return;
            }

            //We have confirmed the message
            var message = sender as MbMessage;
            if (message == null)
            {
                return;
            }
            if (message.IsYes)
            {
                Reclaim(repairEntry, SelectedRecipe);
            }
            // The box is closed whether the answer is yes or no.
            message.Close();
        }

        private void Reclaim(RepairEntry entry, Recipe recipe)
        {
            if (entry == null || recipe == null)
            {
                return;
            }

            var reclaimItem = entry.Item;
            if (reclaimItem == null)
            {
                return;
            }

            // Materials are added only if removing the item succeeds, so a failed removal gives
            // nothing back.
            if (Player.RemoveFromInventory(reclaimItem, true))
            {
                //Add the reclaimed materials
                foreach (var mat in recipe.Items)
                {
                    var amount = GetReclaimAmount(mat, reclaimItem, recipe.Amount);

                    var matItem = GetItem(mat.Item, ref amount);
                    // Same stacking rule as in SelectRepair: stack items arrive as one item
                    // holding the full amount, other items are added one by one.
                    while (amount-- > 0)
                    {
                        Player.AddToInventory(matItem);
                    }
                }

                if (ItemList.Remove(entry))
                {
                    RefreshList();
                }
                AudioManager.PlaySound(SoundType.FixGun1);
            }
        }
        #endregion


        private BaseItem GetItem(string name, ref int amount)
        {
            // A new item is built from its name; VoxelStackItem and GeneralItem receive the whole
            // amount, and the caller's amount becomes 1.
            var item = ItemFactory.GetItem(name);

            var vsi = item as VoxelStackItem;
            if (vsi != null)
            {
                vsi.Amount = amount;
                amount = 1;
            }

            var gen = item as GeneralItem;
            if (gen != null)
            {
                gen.Amount = amount;
                amount = 1;
            }

            return item;
        }

        public enum ScreenMode
        {
            Repair,
            Reclaim
        }
    }
}

/*
 * Describes one crafting recipe: the product item, how many it yields, and the component amounts
 * it consumes. Add merges a component into the list. Craft takes count times each component's
 * amount from the player's storages in list order, letting "Regolith" and "Basalt" requirements be
 * paid from any type in the factory's matching lists. It then plays a sound, posts a HUD message,
 * may show a tutorial, and puts each product into the first storage that accepts it, dropping it
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner.GameObjects.Items
{
    public class Recipe
    {
        public string RecipeItemCategory { get; private set; }

        public string Name { get; private set; }

        public int ProcessCost { get; private set; }

        public int Amount { get; private set; }

        public readonly List<RecipeItem> Items = new List<RecipeItem>();

        public BaseItem CraftItem { get; private set; }

        public int Level { get; private set; }

        public Recipe()
        { }

        public Recipe(RecipeProperty recipe)
        {
            var item = recipe.CraftItem;
            CraftItem = ItemFactory.GetItem(item.ItemName);
            // A null or empty recipe name falls back to the crafted item's name.
            Name = string.IsNullOrEmpty(recipe.RecipeName) ? item.ItemName : recipe.RecipeName;
            RecipeItemCategory = item.Category;
            ProcessCost = recipe.ProcessCost;
            // Clamped so a recipe always yields at least one item per craft, even if the source
            // amount is 0 or negative.
            Amount = Math.Max(item.Amount, 1);
            Level = recipe.Level;
        }

        public void Add(RecipeItem item)
        {
            // Components are matched by their Item string, so adding a duplicate sums its amount
            // into the existing entry and the list keeps one entry per type.
            var recipeItem = Items.FirstOrDefault(i => i.Item == item.Item);
            if (recipeItem == null)
                Items.Add(item);
            else
                recipeItem.Amount += item.Amount;
        }

        public void Craft(Player player, int count)
        {
            if (count < 1)
                return;
            var storages = player.StorageList;

            foreach (var component in Items)
            {
                var itemType = component.Item;
                // For example, a component amount of 3 crafted 4 times needs 12.
                var needCount = component.Amount * count;
                var itemTypes = new List<string> { itemType };
                // These two names stand for groups of types, which are tried in list order within
                // each storage.
                if (itemType == "Regolith")
                    itemTypes = ItemFactory.RegolithList;
                else if (itemType == "Basalt")
                    itemTypes = ItemFactory.BasaltList;
                
                var finishedCrafting = false;
                foreach (var storage in storages)
                {
                    if (finishedCrafting)
                        break;
                    foreach (var type in itemTypes)
                    {
                        var item = ItemFactory.GetItem(type);
                        var result = storage.GetAvailableTypes(type);
                        //do not have enough,remove all and continue
                        if (needCount > result.Amount)
                        {
                            // Partial take: need 12 with 5 in this storage removes all 5 and
                            // leaves 7 for the next type or storage.
                            if (result.Amount > 0)
                            {
                                if (item.CanStack)
                                    item.Amount = result.Amount;
                                storage.Remove(item);
                                needCount -= result.Amount;
                            }
                        }
                        //have enough,remove all needed and stop
                        else
                        {
                            // Stackable items carry the exact count to remove; other items are
                            // passed as returned by the factory.
                            if (item.CanStack)
                                item.Amount = needCount;
                            storage.Remove(item);
                            // The break only leaves the type loop; the storage loop stops only
                            // when Remove leaves the item's Amount at 0.
                            finishedCrafting = item.Amount == 0;
                            break;
                        }
                    }
                }
            }

            Prilerel.Audio.AudioManager.PlaySound(Prilerel.Audio.SoundType.CraftOk);
            // Shows the total output, e.g. 2 crafts of a recipe yielding 5 reads "x 10".
            Screens.Hud.HudMessageBox.AddMessage("Created " + CraftItem.Name + " x " + count*Amount);
            if (CraftItem is Centriforge)
                GameWorld.ShowTutorial(TutorialTypes.Centriforge);
            else if(CraftItem is DoorFrame || CraftItem is Switch || CraftItem.VoxType == ZalbeTo.VoxelType.DOOR_CLOSED1)
                GameWorld.ShowTutorial(TutorialTypes.Doors);


            //create crafted items on inventory
            for (var i = 0; i < count; i++)
            {
                var actionItem = CraftItem as Actions.ActionItem;
                if (actionItem != null)
                {
                    // Action products run once with the full count and return, so no items are
                    // placed in storage.
                    actionItem.Action(player, count);
                    return;
                }

                BaseItem item = CraftItem.CloneItem();
                int c = Amount;
                // A stackable multi-amount product goes in as one stack; otherwise c single clones
                // are added one by one.
                if(c > 1 && item.CanStack)
                {
                    item.Amount = Amount;
                    c = 1;
                }
                while (--c >= 0)
                {
                    // Any stops at the first storage whose Add succeeds; if none accepts, the item
                    // drops at the player.
                    if (!storages.Any(storage => Add(player, storage, item)))
                        player.Drop(item);
                    // A fresh clone keeps the next pass from adding the same instance again.
                    if (c > 0)
                        item = CraftItem.CloneItem();
                }
            }
        }

        /// <summary>
        /// Ownership is set only after a storage accepts the item.
        /// </summary>
        bool Add(Player player, IStorage storage, BaseItem item)
        {
            if (storage.Add(item))
            {
                item.SetOwner(player);
                return true;
            }
            return false;
        }
    }
}

/*
 * Loads the "Recipes" content asset once as a list of recipe properties, builds a Recipe holding a
 * RecipeItem for each required item, and keys every recipe by name in the Properties dictionary of
 * the static Codex instance. Initialize must run before anything reads Codex.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace SpaceMiner.GameObjects.Items
{
    public class RecipeCodex
    {
        public static RecipeCodex Codex;

        public Dictionary<string, Recipe> Properties { get; private set; }

        public List<RecipeProperty> RecipeList { get; private set; }

        public static void Initialize(ContentManager contentManager)
        {
            Codex = new RecipeCodex(contentManager);
        }

        private RecipeCodex(ContentManager contentManager)
        {
            Properties = new Dictionary<string, Recipe>();
            RecipeList = contentManager.Load<List<RecipeProperty>>("Recipes");
            foreach (RecipeProperty l in RecipeList)
            {
                var r = new Recipe(l);
                foreach (var ri in l.RequiredItems)
                {
                    var entry = new RecipeItem(ri.ItemName, ri.Amount);
                    r.Add(entry);
                }
                // Dictionary.Add throws on a duplicate key, so two recipes with the same Name stop
                // loading partway.
                Properties.Add(r.Name, r);
            }
        }
        public static BaseItem serialEntryToItem(RecipeItemProperty entry)
        {
            return ItemFactory.GetItem(entry.ItemName);
        }
    }
}

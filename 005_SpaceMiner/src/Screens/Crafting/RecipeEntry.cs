/*
 * A crafting menu entry for one recipe that shows the recipe name, carries the recipe's craft
 * item, and stays selectable when unavailable; unavailable entries are drawn gray, or dark
 * goldenrod while focused.
 */
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.Screens.Crafting
{
    public class RecipeEntry : CraftEntry
    {
        public Recipe Recipe { get; private set; }

        public bool Available { get; private set; }

        public RecipeEntry(SpriteFont font, Recipe recipe, bool available) : base(font, recipe.Name)
        {
            Item = recipe.CraftItem;
            Recipe = recipe;
            Available = available;
            // Selectable even when Available is false; only the text colour marks the difference.
            CanSelect = true;
        }

        protected override Microsoft.Xna.Framework.Color TextColor
        {
            get
            {
                if (!Available)
                {
                    return HasFocus
                        ? Microsoft.Xna.Framework.Color.DarkGoldenrod//Also looks good: Color.Coral
                        : Microsoft.Xna.Framework.Color.Gray;
                }
                return base.TextColor;
            }
        }
    }
}

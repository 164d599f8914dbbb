/*
 * Describes crafting: a RecipeProperty has a level, a process cost, one crafted item and a list of
 * required items, each giving a name, a category and an amount.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SpaceMiner
{
    public class RecipeItemProperty
    {
        public String ItemName { get; set; }
        public String Category { get; set; }
        public Int32 Amount { get; set; }
    }

    public class RecipeProperty
    {
        public int Level { get; set; }
        public String RecipeName { get; set; }
        public Int32 ProcessCost { get; set; }
        public RecipeItemProperty CraftItem { get; set; }
        public List<RecipeItemProperty> RequiredItems { get; set; }
    }
}

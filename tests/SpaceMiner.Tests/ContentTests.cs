/*
 * Checks that the content loaded by the shared GameFixture covers every item, recipe and voxel
 * name the code asks for.
 */
using System;
using System.Linq;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.XM_TerrainSystem;
using Xunit;
using ZalbeTo;

namespace SpaceMiner.Tests
{
    /// <summary>The content as NorriraGame.LoadResources loaded it (see GameFixture).</summary>
    [Collection("Home")]
    public class ContentTests
    {
        readonly NorriraGame _game;

        public ContentTests(GameFixture fixture)
        {
            _game = fixture.Game;
        }

        [Fact]
        public void DataAssetsServeEveryNameTheCodeUses()
        {
            // Takes every concrete BaseItem type in the game's assembly and expands each one
            // through ItemFactory.GetItems into its items.
            var items = typeof(BaseItem).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(BaseItem)) && !t.IsAbstract)
                .SelectMany(ItemFactory.GetItems).ToList();
            // Guards the Assert.All calls below, which would pass on an empty list.
            Assert.True(items.Count > 150);
            Assert.All(items, item => Assert.NotEmpty(ItemFactory.GetDescription(item.Name)));
            // Mining a block gives back the item that places it.
            Assert.All(items.OfType<VoxelStackItem>(), item => Assert.Equal(item.Name, ItemFactory.GetName(item.VoxType)));

            // The crafted item and each required item must all resolve through ItemFactory.
            foreach (var recipe in RecipeCodex.Codex.RecipeList)
            {
                Assert.NotNull(ItemFactory.GetItem(recipe.CraftItem.ItemName));
                Assert.All(recipe.RequiredItems, r => Assert.NotNull(ItemFactory.GetItem(r.ItemName)));
            }
            Assert.Contains(RecipeCodex.Codex.RecipeList, r => r.CraftItem.Category == "REFILL" && r.ProcessCost <= 0);

            // A fresh codex, initialized from the fixture game's ContentManager.
            var codex = new Norrira_VoxelTypeCodex();
            codex.Initialize(_game.Content);
            // MAX and MAXSIZE are skipped, and every other enum value needs a display name.
            foreach (VoxelType type in Enum.GetValues(typeof(VoxelType)))
                if (type != VoxelType.MAX && type != VoxelType.MAXSIZE)
                    Assert.NotNull(codex.DisplayName[(byte)type]);
            Assert.Equal("NONE", codex.DisplayName[0]);
        }
    }
}

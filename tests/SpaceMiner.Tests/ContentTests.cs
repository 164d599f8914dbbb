using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Audio;
using Prilerel.Primitive;
using Prilerel.Primitive.Animated;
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
            var items = typeof(BaseItem).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(BaseItem)) && !t.IsAbstract)
                .SelectMany(ItemFactory.GetItems).ToList();
            Assert.True(items.Count > 150);
            Assert.All(items, item => Assert.NotEmpty(ItemFactory.GetDescription(item.Name)));
            // Mining a block gives back the item that places it.
            Assert.All(items.OfType<VoxelStackItem>(), item => Assert.Equal(item.Name, ItemFactory.GetName(item.VoxType)));

            foreach (var recipe in RecipeCodex.Codex.RecipeList)
            {
                Assert.NotNull(ItemFactory.GetItem(recipe.CraftItem.ItemName));
                Assert.All(recipe.RequiredItems, r => Assert.NotNull(ItemFactory.GetItem(r.ItemName)));
            }
            Assert.Contains(RecipeCodex.Codex.RecipeList, r => r.CraftItem.Category == "REFILL" && r.ProcessCost <= 0);

            var codex = new Norrira_VoxelTypeCodex();
            codex.Initialize(_game.Content);
            foreach (VoxelType type in Enum.GetValues(typeof(VoxelType)))
                if (type != VoxelType.MAX && type != VoxelType.MAXSIZE)
                    Assert.NotNull(codex.DisplayName[(byte)type]);
            Assert.Equal("NONE", codex.DisplayName[0]);
        }

        [Fact]
        public void PlaceholderEffectModelAndCueTakeTheCallsOfTheirUsers()
        {
            var hud = _game.Content.Load<Effect>("hudEffects");
            foreach (var name in "xView xProjection xWorld".Split(' ')) hud.Parameters[name].SetValue(Matrix.Identity);
            foreach (var name in "xTexture xTextureNorm xTexture2".Split(' ')) hud.Parameters[name].SetValue(ItemFactory.ItemSheet);
            foreach (var name in "xGlowThreshold sineOffset sineFreq fNoiseAmount fTimer prAmount".Split(' ')) hud.Parameters[name].SetValue(0.5f);
            foreach (var name in "xGlowColor LightColor AmbientColor".Split(' ')) hud.Parameters[name].SetValue(Vector4.One);
            hud.Parameters["LightDirection"].SetValue(Vector3.Up);
            hud.Parameters["doNoise"].SetValue(true);
            hud.Parameters["minimalHud"].SetValue(true);
            foreach (var technique in "Textured HudSphere StatusBar SineWave Trace TexturedGlow NormalMap".Split(' '))
            {
                hud.CurrentTechnique = hud.Techniques[technique];
                hud.CurrentTechnique.Passes[0].Apply();
            }

            var containment = BaseModel.GetModel("CONTAINMENT").ms_model;
            Assert.Contains(containment.Meshes, mesh => mesh.Name == "mesh1");
            Assert.All(containment.Meshes.SelectMany(mesh => mesh.Effects), effect => Assert.IsType<BasicEffect>(effect));
            Assert.True(((AnimatedModel)BaseModel.GetModel("VENATOR")).Clips[0].FrameCount >= 501);

            foreach (SoundType sound in Enum.GetValues(typeof(SoundType)))
                Assert.Equal(sound.ToString(), AudioManager.GetCue(sound).Name);
        }
    }
}

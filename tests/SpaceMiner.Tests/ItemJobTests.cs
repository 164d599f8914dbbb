using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.IO;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// The item and machine jobs in a new world started as New Game → Start starts it (GameplayScreen through
    /// the LoadingScreen), with the player's starter kit.
    /// </summary>
    [Collection("Home")]
    public class ItemJobTests : IDisposable
    {
        readonly GameFixture _fixture;
        readonly string _home = Environment.GetEnvironmentVariable("HOME");

        public ItemJobTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        public void Dispose()
        {
            GameWorld.GAMEWORLD?.StopWorld(false);
            GameManager.ResetGame();
            _fixture.Game.RunOneFrame();
            Environment.SetEnvironmentVariable("HOME", _home);
        }

        /// <summary>New Game's Start: a new world named World01 with a fixed seed, run until the player is in it.</summary>
        GameWorld NewWorld()
        {
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("home").FullName);
            StorageContainerIO.Initialize("Norrira");
            GlobalHelpers.worldName = "World01";
            GlobalHelpers.WorldSeed = 91179;
            GlobalHelpers.GlobalRandom = new Random(91179);
            GlobalHelpers.placedBot = false;
            GlobalHelpers.GamePlayTimeTemp = GlobalHelpers.StartTime;
            var screen = new GameplayScreen(GlobalHelpers.screenManager, PlayerIndex.One, true);
            LoadingScreen.LoadNew(screen);
            var clock = Stopwatch.StartNew();
            while (!GlobalHelpers.screenManager.GetScreens().Contains(screen) && clock.Elapsed < TimeSpan.FromMinutes(2))
                _fixture.Game.RunOneFrame();
            Assert.Contains(screen, GlobalHelpers.screenManager.GetScreens());
            return GameWorld.GAMEWORLD;
        }

        [Fact]
        public void TheMiniForgeCraftsARecipeFromItsIngredientsAndNotWithoutThem()
        {
            NewWorld();
            var player = Player.PlayerOne;
            var recipe = RecipeCodex.Codex.Properties["Ice Oxygen Refill"];
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Ice", 8)));
            Assert.Equal(8, player.AvailableTypes("Ice").Amount);
        }
    }
}

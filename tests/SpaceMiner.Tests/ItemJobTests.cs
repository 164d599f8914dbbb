using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.IO;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.IO;
using SpaceMiner.Screens;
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
            new OptionsIO { ShowTutorials = false }.Save();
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

        static readonly GameTime Frame = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(50));

        /// <summary>One frame with the keys down, then frames with none (each drawn), through the game's screens.</summary>
        static void Press(params Keys[] keys)
        {
            for (int i = 0; i < 10; i++)
            {
                InputState.Instance.Update(Frame, new KeyboardState(i == 0 ? keys : new Keys[0]), new MouseState());
                GlobalHelpers.screenManager.Update(Frame, false);
                GlobalHelpers.screenManager.Draw(Frame);
            }
        }

        static T Top<T>() where T : class { return GlobalHelpers.screenManager.GetScreens().Last() as T; }

        [Fact]
        public void TheMiniForgeCraftsARecipeFromItsIngredientsAndNotWithoutThem()
        {
            NewWorld();
            var player = Player.PlayerOne;
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Light Basalt", 20)));
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Copper Ore", 4)));
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Silicon", 4)));

            Press(Keys.I);
            Assert.NotNull(Top<SpaceMiner.Screens.Inventory.InventoryScreen>());
            Press(Keys.E);
            Assert.NotNull(Top<CraftingScreen>());
            Press(Keys.Left); // REFILL -> MACHINES: the Centriforge
            Press(Keys.Enter);
            Press(Keys.Enter);
            Assert.Equal(1, player.AvailableTypes("Centriforge 4D Fabricator").Amount);
            Assert.Equal(0, player.AvailableTypes("Basalt").Amount + player.AvailableTypes("Copper Ore").Amount + player.AvailableTypes("Silicon").Amount);

            Press(Keys.Enter);
            Press(Keys.Enter);
            Assert.Equal(1, player.AvailableTypes("Centriforge 4D Fabricator").Amount);
        }
    }
}

/*
 * Drives the main menu and its submenus with simulated key presses, to check what each job shows,
 * saves and loads. Each test builds its own ScreenManager on the fixture's game, fed by its own
 * InputState, so Press decides exactly what the menus see. Private menu state (entries, message
 * text, fields) is read by reflection. Tests that touch saves run in InNewHome, which points HOME
 * at a new temporary folder and re-initializes storage for the job's length. Shared static state
 * (trial mode, exit flag, options, key map) is restored in finally blocks so later tests in the
 * collection start clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.IO;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects;
using SpaceMiner.IO;
using SpaceMiner.Screens;
using Xunit;
using MessageBox = Prilerel.Screens.Menu.MessageBox;

namespace SpaceMiner.Tests
{
    /// <summary>The main menu's jobs, driven by keys through the game's own menus on a screen stack of the started game.</summary>
    [Collection("Home")]
    public class MenuJobTests
    {
        /// <summary>
        /// A fixed 50 ms frame at one second of total time, passed to every input and manager
        /// update here.
        /// </summary>
        static readonly GameTime Frame = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(50));
        readonly GameFixture _fixture;
        readonly InputState _input = new InputState();
        readonly ScreenManager _manager;

        public MenuJobTests(GameFixture fixture)
        {
            _fixture = fixture;
            // The manager reads only _input, not the game's own input, so nothing but Press
            // reaches these menus.
            _manager = new ScreenManager(fixture.Game, _input);
            _manager.Initialize();
        }

        void Press(params Keys[] keys)
        {
            foreach (var key in keys)
            {
                // Each key takes a frame held down and then a frame with no keys. The next key,
                // even the same one as in seven Backs, then starts from released keys.
                _input.Update(Frame, new KeyboardState(key), new MouseState());
                _manager.Update(Frame, false);
                _input.Update(Frame, new KeyboardState(), new MouseState());
                _manager.Update(Frame, false);
            }
        }

        /// <summary>
        /// The last screen in the manager's list is the one most recently added and still open.
        /// </summary>
        GameScreen Top { get { return _manager.GetScreens().Last(); } }

        static List<string> Entries(GameScreen menu)
        {
            // Reads MenuScreen's non-public MenuEntries and keeps only each entry's text, in menu
            // order.
            return ((List<MenuEntry>)typeof(MenuScreen).GetProperty("MenuEntries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu)).Select(e => e.Text).ToList();
        }

        string Shown
        {
            // Asserts first that a MessageBox is on top, so a test fails here when another screen
            // is showing. It then reads the box's private text.
            get { return (string)typeof(MessageBox).GetField("_message", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Assert.IsAssignableFrom<MessageBox>(Top)); }
        }

        /// <summary>Runs the job on a fresh HOME's storage and puts HOME back after.</summary>
        static void InNewHome(Action<string> job)
        {
            // The old HOME is put back in finally, and storage is initialized again after each
            // change so its paths follow the HOME in force. The job gets the AllPlayers folder
            // under the new HOME, where the tests look for saved worlds and the controls file.
            var old = Environment.GetEnvironmentVariable("HOME");
            var home = Directory.CreateTempSubdirectory("home").FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            StorageContainerIO.Initialize("Norrira");
            try { job(Path.Combine(home, "SavedGames", "Norrira", "Norrira", "AllPlayers")); }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", old);
                StorageContainerIO.Initialize("Norrira");
            }
        }

        [Fact]
        public void TheGameStartsOnTheMainMenuAndQuitAsksBeforeItEnds()
        {
            var game = _fixture.Game;
            // Two frames of the fixture's game run before its own ScreenManager is read, and the
            // main menu is expected on top with six entries.
            game.RunOneFrame();
            game.RunOneFrame();
            var gameScreens = game.Components.OfType<ScreenManager>().Single().GetScreens();
            Assert.Equal(new[] { "New Game", "Saved Games", "Join Game", "User Options", "NEWS", "Quit" }, Entries(Assert.IsType<MainMenu>(gameScreens.Last())));

            // The fixture's game is not run by GameManager, so its Exit is pointed at it here and watched in MonoGame's flag.
            var running = typeof(GameManager).GetField("_game", BindingFlags.NonPublic | BindingFlags.Static);
            var shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);
            // GameManager's static _game is set to the fixture's game so the quit path's exit
            // reaches it. Finally clears it and resets MonoGame's exit flag so the shared game
            // keeps running.
            running.SetValue(null, game);
            try
            {
                _manager.AddScreen(new MainMenu(), PlayerIndex.One);
                // Five Downs from New Game land on Quit, the sixth entry.
                Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                Assert.Equal("Are you sure you want to quit?", Shown);
                // Enter alone on the question does not exit, as the assertion below checks.
                Press(Keys.Enter);
                Assert.False((bool)shouldExit.GetValue(game));

                // Escape on the main menu brings the quit question back. Left moves to the other
                // choice, and Enter then sets the exit flag.
                Press(Keys.Escape, Keys.Left, Keys.Enter);
                Assert.True((bool)shouldExit.GetValue(game));
            }
            finally
            {
                shouldExit.SetValue(game, false);
                running.SetValue(null, null);
            }
        }

        [Fact]
        public void NewGameKeepsTwelveLettersAndDigitsRefusesSymbolsAndTakenNamesAndHashesATextSeed()
        {
            InNewHome(folder =>
            {
                var menu = new NewGameMenu();
                _manager.AddScreen(menu, PlayerIndex.One);
                Press(Keys.Up, Keys.Up, Keys.Up, Keys.Enter);
                // Seven Backs clear the name field's current text before new text is typed.
                Press(Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Back);
                // A name of only a minus and a period is refused.
                Press(Keys.OemMinus, Keys.OemPeriod, Keys.Enter);
                Assert.Equal("Invalid world name", Shown);
                // An existing folder named ab in the saves folder makes ab a taken world name.
                Directory.CreateDirectory(Path.Combine(folder, "ab"));
                Press(Keys.Enter, Keys.Enter, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.A, Keys.B, Keys.Enter);
                Assert.Equal("ab already exists", Shown);
                Press(Keys.Enter, Keys.Enter, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Back);
                // "my world123456" is typed. The space is dropped, and letters and digits stop at
                // twelve: m,y,w,o,r,l,d plus 1 to 5 make "myworld12345", and the 6 is not kept.
                Press(Keys.M, Keys.Y, Keys.Space, Keys.W, Keys.O, Keys.R, Keys.L, Keys.D, Keys.D1, Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.Enter);
                // Down moves to the seed field, which is cleared before the text seed "ab" is
                // typed. The test pins its hashed value at 881.
                Press(Keys.Down, Keys.Enter, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.A, Keys.B, Keys.Enter);

                Func<string, object> field = name => typeof(NewGameMenu).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
                Assert.Equal("myworld12345", field("_worldName"));
                Assert.Equal(881u, field("_seedNum"));
            });
        }

        /// <summary>
        /// In a fresh HOME: Saved Games pressed on the main menu in trial (the refusal is shown), then the job, paid;
        /// the game's own return to the title ends a world it loaded.
        /// </summary>
        void PaidFromSavedGames(Action<string> job)
        {
            InNewHome(folder =>
            {
                _manager.AddScreen(new MainMenu(), PlayerIndex.One);
                // One Down is Saved Games. It is pressed while trial mode is still on, so the
                // refusal box is on top when the job starts.
                Press(Keys.Down, Keys.Enter);
                Guide.SimulateTrialMode = false;
                try { job(folder); }
                finally
                {
                    Guide.SimulateTrialMode = true;
                    // Trial mode is restored, and the game is reset and run one frame so that a
                    // world loaded by the job ends before the next test.
                    _fixture.Game.ResetGame();
                    _fixture.Game.RunOneFrame();
                }
            });
        }

        static void SaveWorld01()
        {
            // World01 is saved with seed 4242, and the global seed is then set to 1. A later load
            // that yields 4242 must have read it from the file.
            GlobalHelpers.WorldSeed = 4242;
            Assert.True(new WorldIO(true).Save("World01"));
            GlobalHelpers.WorldSeed = 1;
        }

        [Fact]
        public void SavedGamesAreRefusedInTrialAndListedWhenPaid()
        {
            PaidFromSavedGames(folder =>
            {
                Assert.Equal("Saved games are not available in Trial Mode.", Shown);
                // One Enter closes the refusal and the next presses Saved Games again, now paid,
                // with nothing saved yet.
                Press(Keys.Enter, Keys.Enter);
                Assert.Equal("No saved worlds exist.", Shown);

                SaveWorld01();
                var player = new Player(null, false);
                Equipinator2000.DefaultEquip(player);
                player.Logger.TimesJumped = 7;
                Assert.True(new PlayerIO(player).Save("World01"));
                // The same two Enters open the list once a world and its player are saved.
                Press(Keys.Enter, Keys.Enter);
                Assert.IsType<SavedGamesMenu>(Top);

                // Enter loads the first entry. Both the world seed and the player's jump count
                // come from the saved files.
                Press(Keys.Enter);
                Assert.Equal(4242u, GlobalHelpers.WorldSeed);
                Assert.Equal(7, Player.PlayerOne.Logger.TimesJumped);
            });
        }

        /// <summary>Y (F2) names the copy; the menu closes, and Saved Games opened again lists it.</summary>
        [Fact]
        public void SavedGamesCopyIsListedAndLoadsTheSameSeed()
        {
            PaidFromSavedGames(folder =>
            {
                SaveWorld01();
                // F2 opens naming for the copy and "copy" is typed. The last Enter opens Saved
                // Games again, since the menu closed after copying.
                Press(Keys.Enter, Keys.Enter, Keys.F2, Keys.C, Keys.O, Keys.P, Keys.Y, Keys.Enter, Keys.Enter);
                List<string> worlds = Entries(Assert.IsType<SavedGamesMenu>(Top));
                // The listing order is not relied on, so the names are sorted ordinally before
                // comparing.
                Assert.Equal(new[] { "World01", "copy" }, worlds.Order(StringComparer.Ordinal));

                // Pressing Down as many times as the index of "copy" selects it.
                Press(Enumerable.Repeat(Keys.Down, worlds.IndexOf("copy")).Append(Keys.Enter).ToArray());
                Assert.Equal(("copy", 4242u), (GlobalHelpers.worldName, GlobalHelpers.WorldSeed));
            });
        }

        /// <summary>X (Delete) asks first; its box starts on No.</summary>
        [Fact]
        public void SavedGamesDeleteRemovesTheWorldAfterYes()
        {
            PaidFromSavedGames(folder =>
            {
                SaveWorld01();
                // Delete asks first with No selected, so Left moves to Yes before Enter.
                Press(Keys.Enter, Keys.Enter, Keys.Delete, Keys.Left, Keys.Enter);
                Assert.False(Directory.Exists(Path.Combine(folder, "World01")));
                // The list is found by type among open screens rather than as Top.
                Assert.Empty(Entries(_manager.GetScreens().OfType<SavedGamesMenu>().Single()));
            });
        }

        [Fact]
        public void UserOptionsSaveChangedSettingsThatAreReadBackAtTheNextStart()
        {
            InNewHome(folder =>
            {
                // OptionsIO.Options is shared static state, so sensitivity and peaceful mode are
                // put back in finally.
                var options = OptionsIO.Options;
                var before = options.Sensitivity;
                try
                {
                    _manager.AddScreen(new UserOptions(), PlayerIndex.One);
                    Press(Keys.Down, Keys.Down, Keys.Enter, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Right, Keys.Down, Keys.Down, Keys.Enter);
                    Assert.Equal("Game settings saved", Shown);
                    Assert.True(CaldeLix.WorldModel.LifeManager.PeacefulMode);
                    // A fresh OptionsIO loading from disk shows the settings were written, as the
                    // next start would read them. One Right press raised sensitivity by 5.
                    var read = new OptionsIO();
                    Assert.True(read.Load());
                    Assert.Equal(before + 5, read.Sensitivity);
                    Assert.True(read.PeacefulMode);
                }
                finally
                {
                    options.Sensitivity = before;
                    options.PeacefulMode = false;
                }
            });
        }

        [Fact]
        public void ARemappedKeyOpensTheInventory()
        {
            InNewHome(folder =>
            {
                try
                {
                    _manager.AddScreen(new ControlChangeDialog(), PlayerIndex.One);
                    // Eight Downs select the ninth control, K is pressed as its new key, and the
                    // later Enter saves the map.
                    Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter, Keys.K, Keys.Enter);
                    Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                    Assert.Contains("Inventory K", File.ReadAllLines(Path.Combine(folder, "Controls.xm")));

                    // A single input update with K down is enough for IsInventory, with no manager
                    // update.
                    _input.Update(Frame, new KeyboardState(Keys.K), new MouseState());
                    Assert.True(_input.IsInventory(PlayerIndex.One));
                }
                finally
                {
                    ActionMap.Map[GameActions.Inventory] = Keys.I;
                }
            });
        }

        [Fact]
        public void NewsShowsTheShippedFileUnderItsBuildVersionHeading()
        {
            _manager.AddScreen(new MainMenu(), PlayerIndex.One);
            // Four Downs reach NEWS, the fifth entry.
            Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
            // The dialog's lines sit in FadeDialog's private _lines, each paired with whether it
            // is a heading.
            var lines = (List<KeyValuePair<string, bool>>)typeof(FadeDialog).GetField("_lines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Assert.IsType<NewsDialog>(Top));
            // Headings (true) are the file's '#' lines without the '#'; the first names the build as Stats shows it.
            Assert.Equal(KeyValuePair.Create("Norrira, Build Version " + typeof(NorriraGame).Assembly.GetName().Version, true), lines[0]);
            Assert.Equal(KeyValuePair.Create("Start a world from New Game, or load one", false), lines[1]);
            Assert.Contains(KeyValuePair.Create("In game", true), lines);
        }
    }
}

using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// The game as its start builds it (NorriraGame, one frame: LoadResources and the main menu), for the
    /// tests that need its content, its graphics device or its globals. Left running: MonoGame can't make
    /// another window once one is torn down.
    /// </summary>
    public class GameFixture
    {
        public NorriraGame Game { get; } = new NorriraGame();

        public GameFixture()
        {
            Game.RunOneFrame();
        }

        /// <summary>
        /// Runs before any code of the tests, so before the game and the statics that read HOME once (ActionMap):
        /// a fresh HOME, so keys, options and worlds saved on the machine change nothing here.
        /// </summary>
        [ModuleInitializer]
        internal static void UseAFreshHome()
        {
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("home").FullName);
        }
    }

    /// <summary>Tests that change HOME or share the game's globals run one at a time.</summary>
    [CollectionDefinition("Home", DisableParallelization = true)]
    public class HomeCollection : ICollectionFixture<GameFixture> { }
}

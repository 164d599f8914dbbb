/*
 * Checks three pieces of game code that need no running world: the player level PlayerMod reads
 * from a saved Options.xm, the table that maps old voxel bytes to new ones, and the error screen's
 * choice of exception and how it wraps text. The "Home" collection keeps these tests from running
 * beside the others that change HOME.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using UnhandledExceptionReporter;
using Xunit;
using ZalbeTo;

namespace SpaceMiner.Tests
{
    [Collection("Home")]
    public class BuildTests
    {
        static int LevelOf(string options)
        {
            // Each call gets its own empty HOME, so a file written by an earlier call can't reach
            // the next one.
            var home = Directory.CreateTempSubdirectory("home").FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            if (options != null)
            {
                // This is the folder StorageDevice.OpenContainer lays out, with the title and the
                // display name both Norrira.
                var folder = Path.Combine(home, "SavedGames", "Norrira", "Norrira", "AllPlayers");
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "Options.xm"), options);
            }
            return new PlayerMod().PlayerLevel;
        }

        [Fact]
        public void PlayerLevelFollowsTheOptionsFileRule()
        {
            // Even characters F,A,A,A,A,A,A,A sum to 525, a multiple of 25; ('B' + 'E') % 7 = 2.
            Assert.Equal(2, LevelOf("FBAAAEAAAAAAAAAA<rest>"));
            // 526 is no multiple of 25.
            Assert.Equal(0, LevelOf("GBAAAEAAAAAAAAAA<rest>"));
            // A file that stops after seven characters and no file at all both give level 0.
            Assert.Equal(0, LevelOf("FBAAAEA"));
            Assert.Equal(0, LevelOf(null));
        }

        [Fact]
        public void VoxelTypeRemapMatchesOldBytesByName()
        {
            // The table is indexed by an old byte and gives back the new value of the same name.
            Assert.Equal(VoxelType.REGOLITH_RED_CAPPED, VoxelTypeRemap.gs_remap[(byte)VoxelType_OLD.REGOLITH_RED_CAPPED]);
            Assert.Equal(VoxelType.ASH, VoxelTypeRemap.gs_remap[(byte)VoxelType_OLD.ASH]);
            // A byte that the old enum never named keeps its number, as the remap's comment says.
            var unnamed = Enumerable.Range(0, 256).First(b => !Enum.IsDefined(typeof(VoxelType_OLD), (byte)b));
            Assert.Equal((VoxelType)unnamed, VoxelTypeRemap.gs_remap[unnamed]);
        }

        [Fact]
        public void ErrorHandlerShowsTheInnermostExceptionWrapped()
        {
            // Thrown and caught so that inner carries a stack trace, because an exception that was
            // never thrown has none.
            Exception inner;
            try { throw new InvalidOperationException("innermost fault"); }
            catch (Exception e) { inner = e; }
            using var game = new MyErrorHandler(new Exception("outer", new Exception("middle", inner)));
            Assert.Equal("innermost fault", game.ErrorText);
            Assert.Equal(inner.StackTrace, game.StackTrace.ToString());

            game.RunOneFrame();
            var font = game.Content.Load<SpriteFont>("gamefont-tn");
            var text = new StringBuilder(string.Join(" ", Enumerable.Repeat("at Some.Namespace.Type.Method(String argument)", 40)));
            // WrapText breaks the builder's text in place with '\n', and the split below relies on
            // that.
            MyErrorHandler.WrapText(font, text, 1100);
            var lines = text.ToString().Split('\n');
            Assert.True(lines.Length > 1);
            Assert.All(lines, line => Assert.True(font.MeasureString(line).X <= 1100));
        }
    }
}

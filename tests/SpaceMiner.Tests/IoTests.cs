using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Prilerel;
using Prilerel.Audio;
using Prilerel.IO;
using SpaceMiner.GameObjects;
using SpaceMiner.IO;
using SpaceMiner.Statistics;
using SpaceMiner.Statistics.SpaceMinerAwards;
using Xunit;

namespace SpaceMiner.Tests
{
    [Collection("Home")]
    public class IoTests
    {
        /// <summary>A fresh HOME with storage opened on it; returns the container folder.</summary>
        static string NewHome()
        {
            var home = Directory.CreateTempSubdirectory("home").FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            StorageContainerIO.Initialize("Norrira");
            return Path.Combine(home, "SavedGames", "Norrira", "Norrira", "AllPlayers");
        }

        [Fact]
        public void OptionsAreReadBackAsWritten()
        {
            var folder = NewHome();
            var options = new OptionsIO { InvertY = true, Sensitivity = 80, Resolution = "Full Screen", PlayMusic = false, PlaySounds = false };
            Assert.True(options.Save());
            Assert.StartsWith("<?xml", File.ReadAllText(Path.Combine(folder, "Options.xm")).TrimStart('\uFEFF'));

            var read = new OptionsIO();
            Assert.True(read.Load());
            Assert.True(read.InvertY);
            Assert.Equal(80, read.Sensitivity);
            Assert.Equal("Full Screen", read.Resolution);
            Assert.False(read.PlayMusic);
            Assert.False(AudioManager.PlayMusic);
        }

        [Fact]
        public void WorldFilesRoundTripThroughTheSaveFolder()
        {
            var folder = NewHome();
            GlobalHelpers.WorldSeed = 4242;
            GlobalHelpers.Spawn = 7;
            Assert.True(new WorldIO(true).Save("World01"));
            // No bots: restoring a bot needs a running world (the Bot constructor reaches GameWorld and audio).
            Assert.True(new BotIOList().Save("World01"));

            Assert.True(File.Exists(Path.Combine(folder, "World01", "Bots.xm")));
            Assert.Contains("World01", StorageContainerIO.GetDirectoryNamesOnStartup());
            var world = new WorldIO();
            Assert.True(world.Load("World01"));
            Assert.Equal(4242u, world.WorldSeed);
            Assert.Equal(7, world.Spawn);
            Assert.Contains(@"World01\WorldInfo.xm", StorageContainerIO.SCIO.Filenames);
            Assert.True(new BotIOList().Load("World01"));
            Assert.False(new WorldIO().Load("World02"));
        }

        [Fact]
        public void PlayerRoundTripsThroughTheSaveFolder()
        {
            NewHome();
            GlobalHelpers.ControllingPlayer = PlayerIndex.One;
            var player = new Player(null, false);
            Equipinator2000.DefaultEquip(player);
            player.Logger.TimesJumped = 7;
            Assert.True(new PlayerIO(player).Save("World01"));

            var loaded = new Player(null, false);
            Assert.True(new PlayerIO(loaded).Load("World01"));
            Assert.Equal(7, loaded.Logger.TimesJumped);
        }

        [Fact]
        public void TrialSavesNothingAndPaidSaves()
        {
            var folder = NewHome();
            var world = (GameWorld)RuntimeHelpers.GetUninitializedObject(typeof(GameWorld));
            world.WorldName = "World01";
            var save = typeof(GameWorld).GetMethod("SaveGameThreaded", BindingFlags.NonPublic | BindingFlags.Instance);
            object[] args = { new PlayerIO(), new WorldIO(true), new BotIOList(), new BotScriptIOList(), new AwardListIO(), new TutorialListIO(), null, false };
            try
            {
                save.Invoke(world, args);
                Assert.False(File.Exists(Path.Combine(folder, "World01", "WorldInfo.xm")));

                Guide.SimulateTrialMode = false;
                // The world itself is not set up here, so the save stops after the IO files.
                Assert.ThrowsAny<Exception>(() => save.Invoke(world, args));
                Assert.True(File.Exists(Path.Combine(folder, "World01", "WorldInfo.xm")));
                Assert.True(File.Exists(Path.Combine(folder, "World01", "Bots.xm")));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        static PlayerLogger NewPlayerOne()
        {
            var player = (Player)RuntimeHelpers.GetUninitializedObject(typeof(Player));
            typeof(Player).GetField("Logger").SetValue(player, new PlayerLogger());
            Player.PlayerOne = player;
            return player.Logger;
        }

        [Fact]
        public void AwardsTurnTrueAtTheirThresholds()
        {
            var logger = NewPlayerOne();
            var leap = new LeapAward();
            var week = new WorkWeekAward();
            Assert.False(leap.CheckFulfilled());
            logger.TimesJumped = 1;
            Assert.True(leap.CheckFulfilled());
            logger.TotalTime = 40 * 3600;
            Assert.False(week.CheckFulfilled());
            logger.TotalTime += 1;
            Assert.True(week.CheckFulfilled());
        }

        [Fact]
        public void AwardManagerGrantsOnce()
        {
            NewPlayerOne().TimesJumped = 1;
            var manager = new AwardManager();
            var leap = new LeapAward();
            manager.AwardLookup.Add(leap.AwardTitle, leap);
            manager.ProcessAwards();
            manager.ProcessAwards();
            Assert.True(leap.Awarded);
            Assert.Single(manager.AwardPopups);
        }

                [Fact]
        public void AudioGivesCuesAndStopsScreenSounds()
        {
            AudioManager.Initialize("Content", "Norrira");
            AudioManager.PlaySounds = true;
            Assert.Equal("BotHum", AudioManager.GetCue(SoundType.BotHum).Name);
            var cue = AudioManager.PlayCue(SoundType.GatherItem, null, true);
            Assert.True(cue.IsPlaying || cue.IsPreparing || cue.IsPrepared);
            AudioManager.AddStopScreenSound(SoundType.GatherItem);
            AudioManager.StopScreenSounds();
            AudioManager.Update(new GameTime());
            Assert.False(cue.IsPlaying);
        }
    }
}

/*
 * Checks award thresholds and one-time granting against a bare PlayerOne, and that AudioManager
 * hands out cues and stops screen sounds.
 */
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Prilerel.Audio;
using SpaceMiner.GameObjects;
using SpaceMiner.Statistics;
using SpaceMiner.Statistics.SpaceMinerAwards;
using Xunit;

namespace SpaceMiner.Tests
{
    [Collection("Home")]
    public class IoTests
    {
        static PlayerLogger NewPlayerOne()
        {
            // Builds a Player without running its constructor and sets only its Logger field
            // through reflection; replacing PlayerOne this way gives each test a new logger.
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
            // At exactly 144000 the award is still false and at 144001 it is true, so it needs
            // more than that total.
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
            // Two passes over a fulfilled award leave one popup, so an award that has been granted
            // is not granted again.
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
            // A cue may still be preparing right after PlayCue, so any of the three states counts.
            Assert.True(cue.IsPlaying || cue.IsPreparing || cue.IsPrepared);
            AudioManager.AddStopScreenSound(SoundType.GatherItem);
            AudioManager.StopScreenSounds();
            AudioManager.Update(new GameTime());
            Assert.False(cue.IsPlaying);
        }
    }
}

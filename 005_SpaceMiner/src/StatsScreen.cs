/*
 * Fixed-size 550 by 400 fade dialog that, when its content loads, lists player one's statistics:
 * build version and world seed, then Gameplay, Player Health and Blocks sections read from the
 * player and its logger. Heading lines pass true and plain lines false, with empty strings as
 * spacers; values are formatted once during loading, so the text is a snapshot of that moment.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class StatsScreen : FadeDialog
    {
        public StatsScreen() : base("NORRIRA USER STATISTICS")
        {
            SetWidth(550f);
            SetHeight(400f);
        }

        public override void LoadContent()
        {
            AddDisplayButton("B", "b-back");
            base.LoadContent();
            Player player = Player.PlayerOne;

            var loggerData = player.Logger;

            AddText(string.Format("Build Version: {0}", Assembly.GetExecutingAssembly().GetName().Version), true);
            AddText(string.Format("Game Seed: {0}", GlobalHelpers.WorldSeed), true);
            AddText("", false);

            AddText(("Gameplay"), true);
            // Int casts truncate, so 12.9 meters shows as 12.
            AddText(string.Format("Total Meters Walked: {0} ", (int)loggerData.MetersWalked), false);
            AddText(string.Format("Time on walls: {0}", ConvertPlayerDataToTime(loggerData.TimeSpentOnWall)), false);
            AddText(string.Format("Time on ceiling: {0}", ConvertPlayerDataToTime(loggerData.TimeSpentOnCeiling)), false);
            AddText(string.Format("Total time played: {0}", ConvertPlayerDataToTime(loggerData.TotalTime)), false);
            AddText("", false);

            AddText(("Player Health"), true);
            AddText(string.Format("Hit Points: {0}/{1}", (int)player.HitPoints, (int)player.MaxHitPoints), false);
            AddText(string.Format("Total Health Lost: {0}", (int)loggerData.HealthLost), false);
            AddText(string.Format("Rad Level: {0}", (int)player.RadLevel), false);
            AddText(string.Format("Rad Received: {0}", (int)loggerData.RadsReceived), false);
            AddText(string.Format("Number of deaths: {0}", loggerData.TotalDeaths), false);
            AddText("", false);

            AddText(("Blocks"), true);
            AddText(string.Format("Total Blocks Added/Removed: {0}/{1}", loggerData.TotalBlocksAdded, loggerData.TotalBlocksRemoved), false);
        }

        private String ConvertPlayerDataToTime(double stat)
        {
            // The cast applies to stat before multiplying, so fractional seconds are dropped:
            // 3725.8 prints as 01:02:05, and 93600 prints with a day part as 1.02:00:00.
            return (new TimeSpan((long)stat * TimeSpan.TicksPerSecond)).ToString();
        }
    }
}

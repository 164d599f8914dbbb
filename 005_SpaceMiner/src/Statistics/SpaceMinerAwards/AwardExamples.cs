using Prilerel.World.Types;
using Microsoft.Xna.Framework;
using SpaceMiner.XM_TerrainSystem;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Screens.Hud;
using static SpaceMiner.GameObjects.Bot;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    /// <summary>
    /// Awarded for the player's first jump
    /// </summary>
    public class LeapAward : NorriraAward
    {
        /// <summary>
        /// Created by AwardManager through reflection, so it needs a public parameterless
        /// constructor.
        /// </summary>
        public LeapAward()
        {
            // AwardTitle doubles as the lookup key in AwardManager, so it must be unique among all
            // awards.
            this.AwardValue = 1;
            this.AwardTitle = "ONE GIANT LEAP";
            this.AwardDescription = "Your very first jump. Welcome to NorriRa!";
        }

        /// <summary>
        /// logic to determine whether or not this Award should be given
        /// </summary>
        /// <returns>true : false</returns>
        public override bool CheckFulfilled()
        {
            // Reads the cumulative jump count, so it holds true from the first jump onward and
            // relies on the Awarded flag to fire only once.
            return Logger.TimesJumped > 0;
        }
    }

    /// <summary>
    /// Awarded for the first deployed bot
    /// </summary>
    public class RightAwayAward : NorriraAward
    {
        public RightAwayAward()
        {
            this.AwardTitle = "RIGHT AWAY, SIR!";
            this.AwardDescription = "Deploy your first bot";
            this.AwardValue = 1;
        }

        /// <summary>
        /// logic to determine whether or not this Award should be given
        /// </summary>
        /// <returns>true : false</returns>
        public override bool CheckFulfilled()
        {
            // Turns true as soon as the logged total of added bots is above zero.
            return Logger.TotalBotsAdded > 0;
        }
    }
}

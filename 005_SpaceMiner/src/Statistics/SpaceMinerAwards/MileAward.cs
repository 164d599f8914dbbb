/*
 * Two awards, each worth 2, that report fulfilled once a logger total reaches its threshold:
 * 1609.344 meters walked, or 100 aliens killed.
 */
#region Using Statements
using Microsoft.Xna.Framework.Graphics;

#endregion


namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class MileAward : NorriraAward
    {


        public MileAward()
            : base()
        {
            this.AwardTitle = "A MILE IN MY SHOES";
            this.AwardDescription = "Travel 1609.344 meters or 1 mile.";
            this.AwardValue = 2;
        }

        public override bool CheckFulfilled()
        {
            // The comparison is inclusive, so exactly 1609.344 meters qualifies.
            return this.Logger.MetersWalked >= 1609.344 ? true : false;
        }


    }
}

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class AlienAssassin : NorriraAward
    {


        public AlienAssassin()
            : base()
        {
            this.AwardTitle = "Alien Assassin";
            this.AwardDescription = "Eliminate 100 Aliens";
            this.AwardValue = 2;
        }

        public override bool CheckFulfilled()
        {
            // Inclusive as well: the hundredth kill fulfils it.
            return this.Logger.AliensKilled >= 100 ? true : false;
        }


    }
}

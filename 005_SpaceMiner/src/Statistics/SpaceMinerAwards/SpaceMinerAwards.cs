/*
 * Three awards set their title, description and value in the constructor and report completion by
 * comparing a counter on the player's Logger, reached through the static Player import, with a
 * fixed threshold. Each test uses >=, so reaching the exact count is enough. BugSquasher and
 * EndursReturn read the same AliensKilled counter.
 */
using CaldeLix;
using static SpaceMiner.GameObjects.Player;
using Prilerel.GameObjects;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class TanAward : NorriraAward
    {
        public TanAward()
        {
            AwardTitle = "NICE TAN!";
            AwardDescription = "Receive 100 units of radiation";
            AwardValue = 1;
        }

        public override bool CheckFulfilled()
        {
            return (Logger.RadsReceived >= 100);
        }
    }

    public class EndursReturn : NorriraAward
    {
       

        public EndursReturn()
        {
            AwardTitle = "Endur's Return";
            AwardDescription = "Wipe out the alien threat (10000 aliens)";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            return (Logger.AliensKilled >= 10000);
        }
    }

    public class BugSquasher : NorriraAward
    {
        public BugSquasher()
        {
            AwardTitle = "Bug Squasher";
            AwardDescription = "Kill 5 Aliens";
            AwardValue = 1;
        }

        public override bool CheckFulfilled()
        {
            return (Logger.AliensKilled >= 5);
        }
    }
}

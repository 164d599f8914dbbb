/*
 * Three awards whose conditions read totals from Logger: at least 10,000 blocks removed, a session
 * time above 28800, and at least 1,000 blocks added. Only the dig award plays a sound before the
 * base grant.
 */
using Prilerel;
using Prilerel.Audio;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class DigDugAward : NorriraAward
    {
        public DigDugAward()
        {
            AwardTitle = "IF YOU DIG THIS...";
            AwardDescription = "You have dug 10,000 blocks";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            return Logger.TotalBlocksRemoved >= 10000;
        }

        public override void GrantAward()
        {
            AudioManager.PlaySound(SoundType.NETWORK_HOST_STOPPED);
            base.GrantAward();
        }
    }
    public class DaysWorkAward : NorriraAward
    {
        public DaysWorkAward()
        {
            AwardTitle = "ALL IN A DAYS WORK";
            AwardDescription = "Play 8 hours in one session";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            // The test is strictly greater than 28800, which is 8 × 3600, so the eight-hour
            // description holds when SessionTime counts seconds.
            return Logger.SessionTime > 28800;
        }
    }

    public class BuildmasterAward : NorriraAward
    {
        public BuildmasterAward()
        {
            AwardTitle = "BLOCK BUILDMASTER";
            AwardDescription = "Place 1,000 Blocks";
            AwardValue = 2;
        }

        public override bool CheckFulfilled()
        {
            return Logger.TotalBlocksAdded >= 1000;
        }
    }
}

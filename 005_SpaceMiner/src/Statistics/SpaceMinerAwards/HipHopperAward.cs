/*
 * An award worth 2 that counts as fulfilled once Logger records at least 1,000 jumps.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class HipHopperAward : NorriraAward
    {
        public HipHopperAward()
        {
            AwardTitle = "HIP HOPPER";
            AwardDescription = "Jump 1,000 times";
            AwardValue = 2;
        }

        public override bool CheckFulfilled()
        {
            return Logger.TimesJumped >= 1000;
        }
    }
}

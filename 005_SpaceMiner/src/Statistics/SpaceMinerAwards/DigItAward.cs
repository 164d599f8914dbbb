/*
 * An award whose CheckFulfilled holds once Logger.TotalBlocksRemoved reaches 100 or more.
 */
using SpaceMiner.Statistics;
using SpaceMiner.Statistics.SpaceMinerAwards;
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class DigItAward : NorriraAward
    {
        public DigItAward()
        {
            AwardTitle = "CAN YOU DIG IT?";
            AwardDescription = "Dig 100 times";
            AwardValue = 1;
        }

        public override bool CheckFulfilled()
        {
            return (Logger.TotalBlocksRemoved >= 100);
        }
    }

}

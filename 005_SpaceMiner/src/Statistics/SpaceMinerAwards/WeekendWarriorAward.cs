/*
 * An award worth 1 that counts as fulfilled once Logger records at least 100 placed blocks.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class WeekendWarriorAward : NorriraAward
    {
        public WeekendWarriorAward()
        {
            AwardTitle = "WEEKEND WARRIOR";
            AwardDescription = "Place 100 blocks";
            AwardValue = 1;
        }

        public override bool CheckFulfilled()
        {
            return Logger.TotalBlocksAdded >= 100;
        }
    }
}

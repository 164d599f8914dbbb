/*
 * Grants the award once the logged total of placed blocks reaches 10,000.
 */
using static SpaceMiner.GameObjects.Player;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class NormAward : NorriraAward
    {
        public NormAward()
        {
            AwardTitle = "JUST CALL ME NORM";
            AwardDescription = "Place 10,000 blocks";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            // Uses >= so that exactly 10,000 blocks counts.
            return Logger.TotalBlocksAdded >= 10000;
        }
    }
}

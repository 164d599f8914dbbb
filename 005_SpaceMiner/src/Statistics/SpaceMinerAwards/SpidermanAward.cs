/*
 * Award whose condition holds once the logged wall-standing time exceeds 3600, one hour counted in
 * seconds; exactly 3600 is not enough.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards {
    public class SpidermanAward : NorriraAward {
        public SpidermanAward() {
            AwardTitle       = "SPIDERMAN, SPIDERMAN...";
            AwardDescription = "Spend one hour standing on the walls";
            AwardValue       = 3;
        }

        public override bool CheckFulfilled() {
            return Logger.TimeSpentOnWall > 3600.0;
        }
    }
}

/*
 * Award met once total logged play time exceeds 40 × 60 × 60 = 144000, which is forty hours
 * counted in seconds; reaching that value exactly does not count.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards {
    public class WorkWeekAward : NorriraAward {
        public WorkWeekAward() {
            AwardTitle       = "WORK WEEK";
            AwardDescription = "Play for 40 hours";
            AwardValue       = 3;
        }

        public override bool CheckFulfilled() {
            return Logger.TotalTime > 40.0 * 60.0 * 60.0;
        }
    }
}

/*
 * Defines an award with AwardValue 3, so its description is hidden until earned; it is earned once
 * the logger's walked distance reaches 42,195 meters.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class MarathonAward : NorriraAward
    {
        public MarathonAward()
        {
            AwardTitle = "MOON MARATHON";
            AwardDescription = "Travel 42,195 meters or 26 miles and 385 yards";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            return Logger.MetersWalked >= 42195;
        }
    }
}

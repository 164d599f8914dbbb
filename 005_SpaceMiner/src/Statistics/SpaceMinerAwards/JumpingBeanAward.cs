/*
 * Award worth 3 that is fulfilled once the logged jump count reaches 10000.
 */
using SpaceMiner.Statistics.SpaceMinerAwards;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class JumpingBeanAward : NorriraAward
    {
        public JumpingBeanAward()
        {
            AwardTitle = "JUMPING BEAN";
            AwardDescription = "Jump 10000 times";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            // The check is inclusive, so exactly 10000 jumps already counts.
            return Logger.TimesJumped >= 10000;
        }
    }
}

/*
 * Grants the award once hit points have stayed at 1 or lower for longer than 60 on the session
 * clock. The start time is kept between calls.
 */
using static SpaceMiner.GameObjects.Player;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class NotDeadAward : NorriraAward
    {
        public NotDeadAward()
        {
            AwardTitle = "I'M NOT DEAD YET!";
            AwardDescription = "Have 10% HP left for 60 Seconds";
            AwardValue = 3;
        }

        bool _startTimer;
        double _beginningTime;
        double _ongoingTime;

        public override bool CheckFulfilled()
        {
            _ongoingTime = Logger.SessionTime;

            // Any check that finds hit points above 1 clears the timer, so the low-health period
            // has to be unbroken.
            if (_player.HitPoints > 1) { _startTimer = false; return false; }
            // The first check at low health only records the start time and never grants the award
            // on that same call.
            if (_player.HitPoints <= 1 && !_startTimer) { _startTimer = true; _beginningTime = PlayerOne.Logger.SessionTime; return false; }
            // Requires more than 60 elapsed since that start, so exactly 60 is not enough.
            if (_player.HitPoints <= 1 && _startTimer && _ongoingTime - _beginningTime > 60) { return true; }
            return false;
        }
    }
}

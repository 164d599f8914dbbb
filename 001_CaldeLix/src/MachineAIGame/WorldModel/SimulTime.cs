/*
 * Simulated clock that counts whole in-game hours from elapsed game time. Update must run each
 * frame, and changeTimeRate sets how many real milliseconds make one hour. TimeRate values are
 * added to that duration and clamped to 100–10000 ms, so INC values speed time up and DEC values
 * slow it down.
 */
using Microsoft.Xna.Framework;

namespace MachineAIGame.WorldModel
{
    public enum TimeRate
    {
        DEFAULT = 0,
        INC_LOW = -100,
        INC_MED = -250,
        INC_HIGH = -500,
        DEC_LOW = 100,
        DEC_MED = 250,
        DEC_HIGH = 500
    }

    public class SimulTime
    {
        public static int DEFAULT_TIME = 2000;
        public static int MIN_TIME = 100;
        public static int MAX_TIME = 10000;

        public int Hour { get { return (_hours % 24); } }
        public int Day { get { return ((_hours / 24) + 1); } }
        public int Year { get { return ((_hours / 8760) + 1); } }
        public int TimeMSperHour { get { return _timeMSperHour; } }

        protected int _hours = 0;
        protected int _timeMSperHour = DEFAULT_TIME;
        protected double _deltaMS = 0;

        public SimulTime()
        {
        }

        public void Update(GameTime gameTime)
        {
            _deltaMS += gameTime.ElapsedGameTime.TotalMilliseconds;
            // Leftover time is dropped, so one call advances at most one hour: a 2500 ms frame at
            // 2000 ms per hour adds exactly one hour.
            if(_deltaMS > _timeMSperHour)
            {
                _hours++;
                _deltaMS = 0;
            }
        }

        public void changeTimeRate(TimeRate timeRate)
        {
            if (timeRate == TimeRate.DEFAULT)
            {
                _timeMSperHour = DEFAULT_TIME;
                return;
            }

            _timeMSperHour += (int)timeRate;
            _timeMSperHour = System.Math.Max(MIN_TIME, _timeMSperHour);
            _timeMSperHour = System.Math.Min(_timeMSperHour, MAX_TIME);
        }
    }
}

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CaldeLix.EntityObjects.EntityModel.Actions.NeedActions;
using CaldeLix.NeedMachines.Souls;
using MachineAIGame.WorldModel;

namespace CaldeLix.NeedMachines.Needs
{
    /// <summary>
    /// A need of a soul: its level runs down with simulated time, and once it falls below
    /// THRESHOLD the soul is handed the action that satisfies it.
    /// </summary>
    public abstract class Need
    {
        public const float DEFAULT_MIN = 50;
        public const float NEED_MAX = 100;
        public const float THRESHOLD = 30;

        /// <summary>
        /// Simulated hours for a full need to run out, by NeedTypes value, from the frequencies
        /// given with NeedTypes (BREATHE: 5 minutes; ENVIRONMENT has none and is taken as a year).
        /// </summary>
        private static readonly float[] HoursToEmpty = { 5 / 60f, 24, 24, 24, 168, 720, 48, 720, 8760, 4380, 8760 };

        protected Soul _soul;
        protected NeedTypes _type;
        protected float _value;

        protected Need(Soul soul, NeedTypes type)
        {
            _soul = soul;
            _type = type;
            Initialize();
        }

        /// <summary>
        /// A need starts fully met.
        /// </summary>
        protected virtual void Initialize()
        {
            _value = NEED_MAX;
        }

        /// <summary>
        /// The game time that passed is turned into simulated hours at the clock's current rate.
        /// The action is requested once, when the level crosses the threshold.
        /// </summary>
        public void Update(GameTime gameTime, SimulTime polisTime)
        {
            float hours = (float)gameTime.ElapsedGameTime.TotalMilliseconds / polisTime.TimeMSperHour;
            float before = _value;
            _value = MathHelper.Max(0, _value - hours * NEED_MAX / HoursToEmpty[(int)_type]);
            if (before < THRESHOLD || _value >= THRESHOLD)
                return;

            NeedActionBase action;
            switch (_type)
            {
                case NeedTypes.HUNGER: action = new EatAction(); break;
                case NeedTypes.THIRST: action = new NeedActionBase { ActionType = NeedActionTypes.DRINK }; break;
                case NeedTypes.FATIGUE: action = new NeedActionBase { ActionType = NeedActionTypes.SLEEP }; break;
                case NeedTypes.EMPLOYMENT: action = new NeedActionBase { ActionType = NeedActionTypes.WORK }; break;
                default: return; // no action meets the other needs
            }
            _soul.AddActions(new List<NeedActionBase> { action });
        }
    }
}

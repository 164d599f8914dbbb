using CaldeLix.EntityObjects;
using CaldeLix.WorldModel;

namespace CaldeLix.StateMachines.States.ActionStates
{
    /// <summary>
    /// Idle roaming: walks to a random nearby walkable spot, picked the way FleeState picks one,
    /// and stands until the time the walk was expected to take has passed before picking the next.
    /// </summary>
    public class WanderState : FleeState
    {
        public static new ActionStateType TYPE = ActionStateType.WANDER;

        public static new void Update(EntityBase caller)
        {
            caller.currentSpeed = caller.WalkSpeed;
            caller.CurrentAnimation = caller.thePath != null ? EntityBase.AnimationType.Prowl : EntityBase.AnimationType.Idle;

            if (caller.errorDelay > 0) // no spot or no path last time: rest a while
            {
                caller.errorDelay -= (float)(LifeManager.LastDTsec);
                return;
            }

            caller.retryDelay -= (float)(LifeManager.LastDTsec);
            if (caller.thePath != null || caller.retryDelay > 0)
                return;

            // ChooseNextFleePoint sets a negative retryDelay on success, so the path search runs now.
            if (!ChooseNextFleePoint(caller))
            {
                caller.errorDelay = FLEE_TIME_MAX;
                return;
            }
            CalculatePath(caller);
        }

        public static new void Enter(EntityBase caller) { }

        /// <summary>
        /// A wander path and its waits are dropped when another action takes over, so that
        /// action may search for its own path at once.
        /// </summary>
        public static new void Exit(EntityBase caller)
        {
            caller.ReleasePath();
            caller.retryDelay = caller.errorDelay = 0;
        }
    }
}

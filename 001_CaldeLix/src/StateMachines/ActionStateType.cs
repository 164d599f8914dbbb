/*
 * Action states an entity's state machine can switch between.
 */
namespace CaldeLix.StateMachines
{
    public enum ActionStateType
    {
        NONE,
        IDLEACTION,
        MOVETOTARGET,
        ATTACKMELEE,
        MOVEANDATTACK,
        WANDER,
        FLEE,
        ATTACKRANGED
    }
}

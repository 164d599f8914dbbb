namespace CaldeLix.NeedMachines.States
{
    /// <summary>
    /// Base of the goal and action states. A state keeps nothing itself: each one is a set of
    /// static Enter, Update and Exit handlers on the entity it is given, and StateMachineBase
    /// dispatches to them by state type.
    /// </summary>
    public class State
    {
    }
}

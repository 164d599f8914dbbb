/*
 * Selects which state handler to invoke: update, exit or enter.
 */
namespace CaldeLix.StateMachines
{
    public enum HandleType
    {
        UPDATE,
        EXIT,
        ENTER
    }
}

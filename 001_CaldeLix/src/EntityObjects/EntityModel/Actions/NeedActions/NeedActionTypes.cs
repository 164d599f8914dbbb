/*
 * Kinds of need-driven actions, each with an explicit integer value.
 */
namespace CaldeLix.EntityObjects.EntityModel.Actions.NeedActions
{
    public enum NeedActionTypes
    {
        EAT = 0,
        DRINK = 1,
        SLEEP = 2,
        WORK = 3
    }
}

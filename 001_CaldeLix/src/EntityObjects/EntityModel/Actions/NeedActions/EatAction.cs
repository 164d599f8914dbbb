/*
 * Need action whose constructor fixes its action type to EAT.
 */
namespace CaldeLix.EntityObjects.EntityModel.Actions.NeedActions
{
    public class EatAction : NeedActionBase
    {
        public EatAction()
        {
            ActionType = NeedActionTypes.EAT;
        }
    }
}

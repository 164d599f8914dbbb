namespace CaldeLix.EntityObjects.EntityModel.Actions.NeedActions
{
    /// <summary>
    /// An action a soul can queue to satisfy a need; the type tells which.
    /// </summary>
    public class NeedActionBase
    {
        public NeedActionTypes ActionType { get; set; }
    }
}

/*
 * Interaction kinds; Switch accepts only XInteract through IsInteractType.
 */
namespace SpaceMiner.GameObjects
{
    public enum InteractionType
    {
        XInteract,
        TriggerInteract,
    }
}

/*
 * Lets an object respond to a player, filtered by interaction kind.
 */
namespace SpaceMiner.GameObjects
{
    public interface IInteractive
    {
        void PlayerInteract( Player player, bool interact );
        bool IsInteractType( InteractionType type );
    }
}

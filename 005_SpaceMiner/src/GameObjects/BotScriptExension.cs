/*
 * Decides whether two items can merge into one stack. Both must be non-null, stackable and share a
 * name, and neither may be at its maximum amount; otherwise null is returned.
 */
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.GameObjects
{
    public static class BaseItemExtension
    {
        public static bool IsStackable(this BaseItem item)
        {
            return item != null && item.CanStack;
        }
    }

    public static class StackHelper
    {
        public static BaseItem HandleJoin( BaseItem current, BaseItem join )
        {
            if (!current.IsStackable() ||
                !join.IsStackable() ||
                current.Name != join.Name)
            {
                return null;
            }

            // A full stack on either side means no join.
            if ( current.Amount != current.MaxAmount && join.Amount != join.MaxAmount  )
            {
                return current.Join( join );
            }

            return null;
        }
    }

}

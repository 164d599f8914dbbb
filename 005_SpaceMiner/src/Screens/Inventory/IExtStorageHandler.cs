/*
 * Callback that receives an inventory block and an expand flag.
 */
using SpaceMiner.InventoryDisplay;

namespace SpaceMiner.Screens.Inventory
{
    public interface IExtStorageHandler
    {
        void HandleStorage( InventoryBlock inventory, bool expand );
    }
}

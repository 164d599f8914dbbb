/*
 * Builds an inventory block that lists one entry for each distinct voxel-type item the first
 * player holds in personal or external storage. CreateInventory collects the names, creates new
 * items for them through ItemFactory in a 24-slot storage and initializes the block with the given
 * bounds. Select returns the item currently under the scan.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.Screens
{
    using Storage = SpaceMiner.GameObjects.Items.Storage;

    public class VoxelTypeInventory : InventoryDisplay.InventoryBlock
    {
        public static InventoryDisplay.InventoryBlock CreateInventory(Rectangle bounds, InventoryDisplay.InventoryItems items)
        {
            Player player = Player.PlayerOne;

            IList<VoxelTypeItem> voxTypes = GetVoxelTypes(player);
            Storage storage = new Storage(string.Empty, 24);

            foreach (VoxelTypeItem vType in voxTypes)
                storage.Add((BaseItem)vType);

            VoxelTypeInventory inventory = new VoxelTypeInventory(storage, items);
            inventory.Initialize(bounds);

            return inventory;
        }

        private VoxelTypeInventory(IStorage storage, InventoryDisplay.InventoryItems items) : base(null, storage, items)
        {
        }

        static IList<VoxelTypeItem> GetVoxelTypes(Player player)
        {
            // Personal storage is cast to Storage and searched together with the containers from
            // GetExternalStorage(true).
            List<Storage> storages = new List<Storage>() { (Storage)player.PersonalStore };
            storages.AddRange(player.GetExternalStorage(true).Select(x => x.Container));

            List<string> names = new List<string>();
            foreach (var storage in storages)
                names.AddRange(storage.Items.OfType<VoxelTypeItem>().Select(x => x.Name));

            // Names are deduplicated first, so a type held in two containers appears once as a new
            // item from ItemFactory, not as the stored stack.
            return names.Distinct().Select(x => ItemFactory.GetItem(x) as VoxelTypeItem).ToList();
        }

        public override BaseItem Select()
        {
            return CurrentScan;
        }
    }
}

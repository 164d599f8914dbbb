using System.Collections.Generic;
using Prilerel.IO;
using Prilerel.Network;
using SpaceMiner.GameObjects;

namespace SpaceMiner.Networking.NetMessages
{
    /// <summary>
    /// Holds the information about Items in the world that a client has picked up or dropped
    /// </summary>
    public class SyncWorldItemsMessage
    {
        /// <summary>
        /// List of items in the World
        /// </summary>
        public List<BaseItem> WorldItemsList;

        /// <summary>
        /// List of items that the client has dropped
        /// </summary>
        public List<BaseItem> DroppedItemsList;

        /// <summary>
        /// Packs the World and Dropped Items into a NetMessage
        /// </summary>
        public static NetworkMessage PackMessage(List<BaseItem> worldItems, 
            List<BaseItem> droppedItems)
        {
            // Initial capacity only; the buffer grows as items are packed.
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(128);

            // Each list is written as a count followed by its items, and UnPackMessage reads them
            // back in the same order. World items must come before dropped items on both sides.
            buffer.Write(worldItems.Count);
            foreach (BaseItem item in worldItems)
                item.Pack(buffer);

            buffer.Write(droppedItems.Count);
            foreach (BaseItem item in droppedItems)
                item.Pack(buffer);

            // Always addressed to the host, whichever peer sends it.
            return new NetworkMessage
            {
                Code = NetCode.SyncWorldItems,
                Buffer = buffer,
                Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host
            };
        }

        /// <summary>
        /// Unpacks a SyncWorldItemsMessage from the NetMessage
        /// </summary>
        public static SyncWorldItemsMessage UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;

            // An empty list comes through as a count of zero and yields an empty list, never null.
            int wLen = buffer.ReadInt32();
            List<BaseItem> worldItems = new List<BaseItem>();
            for (int i = 0; i < wLen; i++)
                worldItems.Add(ItemFactory.Unpack(buffer));

            int dLen = buffer.ReadInt32();
            List<BaseItem> droppedItems = new List<BaseItem>();
            for (int i = 0; i < dLen; i++)
                droppedItems.Add(ItemFactory.Unpack(buffer));

            return new SyncWorldItemsMessage
                       {
                           WorldItemsList = worldItems,
                           DroppedItemsList = droppedItems
                       };
        }
    }
}

/*
 * Holds item lists deserialized from local storage until a game world exists. SyncWorldItems hands
 * each item to GameWorld.GAMEWORLD.WorldItems, setting each dropped item's Position from its
 * fPosition first. It then clears both lists, so a second call does nothing.
 */
using System.Collections.Generic;
using SpaceMiner.GameObjects;

namespace SpaceMiner
{
    public static class WorldData
    {
        public static List<BaseItem> WorldItems { get; set; }

        public static bool ChangedItems { get; set; }

        public static List<BaseItem> WorldItems_Dropped { get; set; }

        /// <summary>
        /// Called after the deserilize items from local storage occurs to load that data into the world.
        /// </summary>
        public static void SyncWorldItems()
        {
            if (WorldItems == null)
                return;
            // With no world yet, the lists are kept for a later call.
            if(GameWorld.GAMEWORLD != null)
            {
                foreach(var item in WorldItems)
                {
                    GameWorld.GAMEWORLD.WorldItems.LoadItem_FromDeserializedList(item);
                }
                if(WorldItems_Dropped != null)
                {
                    foreach (var item in WorldItems_Dropped)
                    {
                        // Dropped items get an integer Position built from their float position
                        // before being loaded.
                        item.Position = new Prilerel.Primitive.Vector3i(item.fPosition);
                        GameWorld.GAMEWORLD.WorldItems.LoadDroppedItem_FromDeserializeList(item);
                    }
                }
                WorldItems = null;
                WorldItems_Dropped = null;
            }
        }
    }
}

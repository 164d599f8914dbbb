/*
 * Holds world-level save data: seed, spawn and bot positions, play time, ids and terrain version,
 * written as XML elements. The world's placed items and dropped items are written as two extra
 * XElements. WorldIO(true) copies values from GlobalHelpers and the current GameWorld. On load,
 * the object overload of Deserialize copies the scalar fields back. The XElement overload builds
 * items through ItemFactory, remaps them against SaveVersion and stores them in WorldData. "Items"
 * must be read before "DroppedItems", because the first assigns WorldData.ChangedItems and the
 * second ORs into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using SpaceMiner.GameObjects;
using SpaceMiner.XM_TerrainSystem;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.IO;
using Prilerel.Primitive;

namespace SpaceMiner.IO
{
    [XmlRoot]
    public class WorldIO : BaseIO
    {

        #region Save Methods

        #region OverRidden
        protected override string Filename
        {
	        get { return "WorldInfo"; }
        }

        /// <summary>
        /// Used both as the element name written in AddExternalSerialization and as the name
        /// matched in Deserialize(XElement), so saving and loading stay matched.
        /// </summary>
        protected override string XmlItems
        {
	        get { return "Items"; }
        }

        protected override string XmlDroppedItems
        {
            get { return "DroppedItems"; }
        }

        protected override bool AdditionalSave
        {
	        get { return true;}
        }
        #endregion OverRidden

        /// <summary>
        /// Both containers are always added. A WorldIO with null lists, such as one from the
        /// parameterless constructor, still writes empty Items and DroppedItems elements.
        /// </summary>
        protected override void AddExternalSerialization(XElement root)
        {
            //Create elements
            XElement items = new XElement(XmlItems);

            //Add elements to root
            root.Add(items);

            //Add Static Items
            if (_worldItems != null)
            {
                //Add items to their elements
                foreach (BaseItem item in _worldItems)
                {
                    items.Add(item.Serialize());
                }
            }

            //Create elements
            XElement dropped = new XElement(XmlDroppedItems);

            //Add elements to root
            root.Add(dropped);

            //List of dropped items
            if (_droppedItems != null)
            {
                //Add items to their elements
                foreach (BaseItem droppedItem in _droppedItems)
                {
                    // Dropped items are serialized under the name "DropItem". Placed items use
                    // Serialize() with no argument.
                    dropped.Add(droppedItem.Serialize("DropItem"));
                }
            }
        }
        #endregion Save Methods

        #region Information

        /// <summary>
        /// The serializer builds the object with the parameterless constructor, so these
        /// initializers act as defaults when a save lacks the element.
        /// </summary>
        [XmlElement("WorldSeed")]
        public uint WorldSeed = 10000;
        [XmlElement("Spawn")]
        public int Spawn = 5000;
        [XmlElement("BotPosition")]
        public Vector3 BotPosition = Vector3.Zero;
        [XmlElement("GameDateTime")]
        public DateTime GameDateTime = new DateTime(1,1,1,0,0,0);

        [XmlElement("SpawnHeight")]
        public int SpawnHeight;

        [XmlElement("SpawnPosition")]
        public Vector3i SpawnPoint;

        [XmlElement("BotPilonPosition")]
        public Vector3i BotPilonPosition;

        [XmlElement("TerrainVersion")]
        public Norrira_TerrainSystem.TerrainVersion TerrainVersion;

        [XmlElement("PlacedBot")]
        public bool PlacedBot;

        [XmlElement("SerializeVersion")]
        public int SerializeVersion;

        [XmlElement("SaveVersion")]
        public string SaveVersion;

        [XmlElement("GameId")]
        public uint GameId;

        //A list of items that is in the world
        protected List<BaseItem> _worldItems;

        //A list of dropped items
        protected List<BaseItem> _droppedItems;
        #endregion Information

        /// <summary>
        /// XmlSerializer needs this parameterless constructor.
        /// </summary>
        public WorldIO() { }

        /// <summary>
        /// Generates the serializable object based off the game world's values
        /// </summary>
        /// <param name="grabStuff">True mean get values from the game world.*Unnecessary but to not have it be the same as the defualt constructor*</param>
        public WorldIO(bool grabStuff)
        {
            // The bool argument is never read. Any value takes the snapshot.
            WorldSeed = GlobalHelpers.WorldSeed;
            SpawnHeight = GlobalHelpers.SpawnHeight;
            Spawn = GlobalHelpers.Spawn;
            BotPosition = GlobalHelpers.botPosition;
            PlacedBot = GlobalHelpers.placedBot;
            SpawnPoint = GlobalHelpers.SpawnPoint;
            BotPilonPosition = GlobalHelpers.BotPilonPosition;
            TerrainVersion = Norrira_TerrainSystem._TerrainVersion;

            GameWorld world = GameWorld.GAMEWORLD;
            // With no world, only the GlobalHelpers values are set. GameDateTime and GameId keep
            // their defaults, and both item lists stay null.
            if (world == null) { return; }
            GameDateTime = world.gameplayTime;
            GameId = world.GameId;

            _worldItems = GameWorld.GAMEWORLD.WorldItems.ItemsInWorld.GetAllItemsAsList();
            _droppedItems = GameWorld.GAMEWORLD.WorldItems.GetDroppedItemsAsList();
        }

        protected override void Deserialize(object deserialized)
        {
            // This is a direct cast, so a result of another type throws InvalidCastException
            // instead of being ignored.
            WorldIO w = (WorldIO)deserialized;

            WorldSeed = w.WorldSeed;
            SpawnHeight = w.SpawnHeight;
            Spawn = w.Spawn;
            BotPosition = w.BotPosition;
            PlacedBot = w.PlacedBot;
            GameDateTime = w.GameDateTime;
            SerializeVersion = w.SerializeVersion;
            GameId = w.GameId;
            BotPilonPosition = w.BotPilonPosition;
            SpawnPoint = w.SpawnPoint;
            TerrainVersion = w.TerrainVersion;
        }
        
        protected override void Deserialize(XElement element)
        {
            //check which element we have, create objects, add to world
            if (element.Name == XmlItems)
            {
                //load items in world if we have any
                List<BaseItem> items = element.Elements().Select(ItemFactory.Create).ToList();
                // This plain assignment resets ChangedItems for this load. Example: if Items
                // remaps nothing (false) and DroppedItems remaps something (true), the result is
                // true. If the dropped items were read first, this line would overwrite their
                // true.
                WorldData.ChangedItems = RemapUtil.RemapItems(items, SaveVersion);
                WorldData.WorldItems = items;
                return;
            }
            // Elements with other names fall through both checks and are ignored.
            if (element.Name == XmlDroppedItems)
            {
                List<BaseItem> items = element.Elements().Select(ItemFactory.Create).ToList();
                WorldData.ChangedItems |= RemapUtil.RemapItems(items, SaveVersion);
                WorldData.WorldItems_Dropped = items;
            }
        }
    }
}

/*
 * Builds a catalogue of prototype items keyed by name and by a numeric id, and hands out copies of
 * them. The static constructor registers every prototype through AddItem, which gives out ids in
 * call order. Initialize must then load the per-item property table from content, which fills the
 * voxel-to-name map that GetName, GetDescription, GetBounds and GetOffset read. Create rebuilds
 * items from XML and diverts bot items into InventoryBots. PackItems and UnpackItems move item
 * arrays through a binary buffer as short ids, with 0 meaning an empty slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Actions;
using SpaceMiner.GameObjects.Items;
using Prilerel;
using System.Xml.Linq;
using ZalbeTo;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner.GameObjects
{
    public static class ItemFactory
    {
        #region Constructors

        /// <summary>
        /// Static field initializers run before this body, so the dictionaries already exist here.
        /// Each AddItem call takes the next id, so the first registration gets id 1. Inserting or
        /// reordering lines renumbers every later item, and buffers packed under another order
        /// would then unpack as different items.
        /// </summary>
        static ItemFactory()
        {
            // Add Voxel Items here...
            AddItem(new VoxelStackItem("Ice", VoxelType.ICE));
            // GetItem turns the name "Basalt" into "Common Basalt", so this entry is reached only
            // through Items directly or through its id.
            AddItem(new GeneralItem("Basalt"));
            AddItem(new VoxelStackItem("Light Basalt", VoxelType.LIGHT_BASALT));
            AddItem(new VoxelStackItem("Common Basalt", VoxelType.BASALT2));
            AddItem(new VoxelStackItem("Dark Basalt", VoxelType.DARK_BASALT));
            AddItem(new VoxelStackItem("Silicon", VoxelType.SILICON));
            AddItem(new VoxelStackItem("Iron Ore", VoxelType.IRON_ORE));
            AddItem(new VoxelStackItem("Titanium Ore", VoxelType.TITANIUM_ORE));
            AddItem(new VoxelStackItem("Gold Ore", VoxelType.GOLD_ORE));
            AddItem(new VoxelStackItem("Copper Ore", VoxelType.COPPER_ORE));
            AddItem(new VoxelStackItem("Aluminum Ore", VoxelType.ALUMINUM_ORE));
            AddItem(new VoxelStackItem("Low Endurium Ore", VoxelType.ENDURIUM_ORE_LOW));
            AddItem(new VoxelStackItem("High Endurium Ore", VoxelType.ENDURIUM_ORE_HIGH));
            AddItem(new VoxelStackItem("Red Crystal", VoxelType.CRYSTAL_RED));
            AddItem(new VoxelStackItem("Blue Crystal", VoxelType.CRYSTAL_BLUE));
            AddItem(new VoxelStackItem("Green Crystal", VoxelType.CRYSTAL_GREEN));
            AddItem(new VoxelStackItem("Yellow Crystal", VoxelType.CRYSTAL_YELLOW));
            AddItem(new VoxelStackItem("Magenta Crystal", VoxelType.CRYSTAL_MAGENTA));
            AddItem(new VoxelStackItem("White Crystal", VoxelType.CRYSTAL_WHITE));
            AddItem(new VoxelStackItem("Cyan Crystal", VoxelType.CRYSTAL_CYAN));
            AddItem(new VoxelStackItem("Diamond", VoxelType.DIAMOND));

            AddItem(new VoxelStackItem("Concrete", VoxelType.CONCRETE));
            AddItem(new VoxelStackItem("Ferrocrete", VoxelType.FERROCRETE));
            AddItem(new VoxelStackItem("Titanocrete", VoxelType.TITANOCRETE));
            AddItem(new VoxelStackItem("Ceramic", VoxelType.CERAMIC));
            AddItem(new VoxelStackItem("Clear Glass", VoxelType.GLASS));
            AddItem(new VoxelStackItem("Crash Foam", VoxelType.CRASH_FOAM));
            AddItem(new VoxelStackItem("Cloudy Glass", VoxelType.GLASS_FOGGY));
            AddItem(new VoxelStackItem("Xenotech Wall", VoxelType.XENOTECH_WALL));
            AddItem(new VoxelStackItem("Granite", VoxelType.GRANITE));
            AddItem(new VoxelStackItem("Grated Floor", VoxelType.GRATED_FLOOR));
            AddItem(new VoxelStackItem("Wall Panel", VoxelType.INTERIOR_WALL));
            AddItem(new VoxelStackItem("Metal Panel", VoxelType.INTERIOR_WALL2));
            AddItem(new VoxelStackItem("Lit Wall Panel", VoxelType.INTERIOR_WALL_LIGHTED));

            // As with "Basalt", GetItem redirects this name to "Surface Regolith".
            AddItem(new GeneralItem("Regolith"));

            AddItem(new VoxelStackItem("Red Regolith", VoxelType.REGOLITH_RED_NOT_CAPPED));
            AddItem(new VoxelStackItem("Yellow Regolith", VoxelType.REGOLITH_YELLOW_NOT_CAPPED));
            AddItem(new VoxelStackItem("Surface Regolith", VoxelType.REGOLITH_RED_CAPPED));
            AddItem(new VoxelStackItem("Sand", VoxelType.SAND));
            AddItem(new VoxelStackItem("Brown Sand", VoxelType.SAND_BROWN));

            AddItem(new VoxelStackItem("Conduit", VoxelType.CONDUIT));
            AddItem(new VoxelStackItem("Door Panel", VoxelType.DOOR_CLOSED1));
            // Registering "Clear Glass" a second time replaces the earlier entry in Items, so name
            // lookups and Create use this later id, while the earlier id still resolves through
            // IdList.
            AddItem(new VoxelStackItem("Clear Glass", VoxelType.GLASS));
            AddItem(new VoxelStackItem("Structural Ferrocrete", VoxelType.STRUCTURAL_FERROCRETE));
            AddItem(new VoxelStackItem("Banded Wall", VoxelType.BANDED_WALL));
            AddItem(new VoxelStackItem("Venator Eggs", VoxelType.VENATOR_EGGS));
            AddItem(new VoxelStackItem("Nest Material", VoxelType.VENATOR_NEST));
            AddItem(new VoxelStackItem("Sandstone", VoxelType.SANDSTONE));
            AddItem(new VoxelStackItem("Brown Sandstone", VoxelType.SANDSTONE_BROWN));
            AddItem(new VoxelStackItem("Sandstone Striped", VoxelType.SANDSTONE_SBS));
            AddItem(new VoxelStackItem("Brown Sandstone Striped", VoxelType.SANDSTONE_BSB));
            AddItem(new VoxelStackItem("Red Sandstone", VoxelType.SANDSTONE_RED));
            AddItem(new VoxelStackItem("Yellow Sandstone", VoxelType.SANDSTONE_YELLOW));
            AddItem(new VoxelStackItem("Yellow Sandstone Striped", VoxelType.SANDSTONE_YRY));
            AddItem(new VoxelStackItem("Red Sandstone Striped", VoxelType.SANDSTONE_RYR));
            AddItem(new VoxelStackItem("Xenotech Surface", VoxelType.XENOWALL2));
            AddItem(new VoxelStackItem("Xenotech Light", VoxelType.XENOLIGHT));
            AddItem(new VoxelStackItem("Xenotech Glass", VoxelType.XENOGLASS));
            AddItem(new VoxelStackItem("Aluminum Cross Bars", VoxelType.ALUM_CROSSBARS));
            AddItem(new VoxelStackItem("Aluminum Facade", VoxelType.ALUM_FACADE));
            AddItem(new VoxelStackItem("Ash", VoxelType.ASH));
            AddItem(new VoxelStackItem("Beveled Copper", VoxelType.BEVELED_COPPER));
            AddItem(new VoxelStackItem("Beveled Steel", VoxelType.BEVELED_STEEL));
            AddItem(new VoxelStackItem("Portal Light", VoxelType.PORTAL_LIGHT));
            AddItem(new VoxelStackItem("Wall Plating", VoxelType.WALL_PLATING));
            AddItem(new VoxelStackItem("Fire Glazed Tile", VoxelType.FIRE_TILE));
            AddItem(new VoxelStackItem("Orange Crystal", VoxelType.CRYSTAL_ORANGE));
            AddItem(new VoxelStackItem("Purple Crystal", VoxelType.CRYSTAL_PURPLE));
            AddItem(new VoxelStackItem("Bloodstone", VoxelType.BLOODSTONE));
            AddItem(new VoxelStackItem("MotherOfPearl", VoxelType.MOTHEROFPEARL));
            AddItem(new VoxelStackItem("Fencing", VoxelType.FENCING));
            AddItem(new VoxelStackItem("PlasmaCage", VoxelType.PLASMACAGE));
            AddItem(new VoxelStackItem("Grate", VoxelType.GRATE));
            AddItem(new VoxelStackItem("Rough Hewn Granite", VoxelType.HEWNGRANITE));
            AddItem(new VoxelStackItem("Finished Granite", VoxelType.FINISHEDGRANITE));
            AddItem(new VoxelStackItem("Sandstone Blocks", VoxelType.SANDSTONEBLOCKS));
            AddItem(new VoxelStackItem("Sandstone Chunks", VoxelType.SANDSTONECHUNKS));
            AddItem(new VoxelStackItem("Brown Sandstone Blocks", VoxelType.SANDSTONEBLOCKS_BROWN));
            AddItem(new VoxelStackItem("Finished Brown Sandstone", VoxelType.SANDSTONEBROWN_FINISHED));
            AddItem(new VoxelStackItem("Yellow Sandstone Blocks", VoxelType.SANDSTONEBLOCKS_YELLOW));
            AddItem(new VoxelStackItem("Red Sandstone Blocks", VoxelType.SANDSTONEBLOCKS_RED));
            AddItem(new VoxelStackItem("Yellow Sandstone Chunks", VoxelType.SANDSTONECHUNKS_YELLOW));
            AddItem(new VoxelStackItem("Red Sandstone Chunks", VoxelType.SANDSTONECHUNKS_RED));

            AddItem(new LightDisk("Red Light", LightColors.Red));
            AddItem(new LightDisk("Green Light", LightColors.Green));
            AddItem(new LightDisk("Blue Light", LightColors.Blue));
            AddItem(new LightDisk("Yellow Light", LightColors.Yellow));
            AddItem(new LightDisk("Cyan Light", LightColors.Cyan));
            AddItem(new LightDisk("Magenta Light", LightColors.Magenta));
            AddItem(new LightDisk("White Light", LightColors.White));

            AddItem(new GeneralItem("Steel Bar"));
            AddItem(new GeneralItem("Aluminum Bar"));
            AddItem(new GeneralItem("Gold Bar"));
            AddItem(new GeneralItem("Titanium Bar"));
            AddItem(new GeneralItem("Endurium Bar"));
            AddItem(new GeneralItem("Copper Bar"));

            AddItem(new SolarPanel("Class A Solar Array", 1600, EmergencyJetpack + 0.75f, 0f, 15, 1));
            AddItem(new SolarPanel("Atmosphere Direct", 3200, 0.8f, 0f, 30, 2));
            AddItem(new SolarPanel("ZOMG Converter", 4800, 0.9f, 0f, 60, 3));

            AddItem(new GeneralItem("PPU"));
            AddItem(new GeneralItem("C3PU"));
            AddItem(new GeneralItem("GHOSTCore"));
            AddItem(new GeneralItem("65002b Capacitor"));
            AddItem(new GeneralItem("78003c Capacitor"));
            AddItem(new GeneralItem("MaxCap"));
            AddItem(new GeneralItem("FUB"));
            AddItem(new GeneralItem("OCP MX Circuit"));
            AddItem(new GeneralItem("X4 Board"));

            // Helmets
            AddItem(new Helmet("MineXL Helmet", 10f, 0.9f, 2000, Helmet.HelmColor.MetalHallide, 12, MineXLZoom));
            AddItem(new Helmet("Phoenix Helm", 20f, 0.8f, 1000, Helmet.HelmColor.MetalHallide, 16, PhoenixZoom));
            AddItem(new Helmet("Dok Zaius", 30f, 0.6f, 200, Helmet.HelmColor.MetalHallide, 20, DokZaiusZoom));

            // Vac Suits
            AddItem(new BodyArmor("Emergency VacSuit", 18f, 0.9f, EmergencyJetpack));
            AddItem(new BodyArmor("Prospector Mk. II", 36f, 0.75f, ProspectorJetpack));
            AddItem(new BodyArmor("Watchtower EnviroSuit-D", 52f, 0.5f, WatchtowerJetpack));

            // Boots
            AddItem(new Boots("Thickgrip Boots", 5f, 0.9f));
            AddItem(new Boots("Air Gordan", 15f, 0.7f));
            AddItem(new GravityBoots("Gravity Boots", 10f, 0.9f));

            // Backpacks
            AddItem(new Backpack("DayTrek II", 24, 4));
            AddItem(new Backpack("Outlander OpPack", 32, 5));
            AddItem(new Backpack("SkyStrider Darkside", 40, 6));

            // Battery
            AddItem(new Battery("ExtreMax MultiBattery", 250));
            AddItem(new Battery("Celrite+", 400));
            AddItem(new Battery("SpectreTech Power Pro", 600));

            AddItem(new GravPad());

            AddItem(new TankRefillAction("Regolith Oxygen Refill", GasType.Oxygen));
            AddItem(new TankRefillAction("Ice Oxygen Refill", GasType.Oxygen));

            AddItem(new BatteryRechargeAction("Copper-Zinc Recharge", 100f));
            AddItem(new BatteryRechargeAction("Nickel-Iron Recharge", 200f));

            AddItem(new Tank("o24u Tank", GasType.Oxygen, 6f, 0.0f));
            AddItem(new Tank("Bigboy", GasType.Oxygen, 12f, 0.0f));
            AddItem(new Tank("RJ-45", GasType.Oxygen, 24f, 0.0f));

            AddItem(new Containment("Stasis Containment Unit", 24, 1));
            AddItem(new Containment("Stack Storage", 48, 2));
            AddItem(new Containment("StoreRite", 72, 3));

            AddItem(new Relay("DataEnergy Relay 5x", 50, 1));
            AddItem(new Relay("MultiMode Repeater", 100, 2));
            AddItem(new Relay("Sync Source Relay", 200, 3));
            AddItem(new Centriforge());

            AddItem(new BasicMinerTool("Rezinator xJ5", GearType.Tool, 6, 1));
            AddItem(new BasicMinerTool("LittleMan 7", GearType.Tool, 12, 2));
            AddItem(new BasicMinerTool("Fatboy 9x", GearType.Tool, 18, 3));

            AddItem(new Core("Singlex Processing Core", 1, 1));
            AddItem(new Core("Amdentium", 10, 2));
            AddItem(new Core("Threadless Process Array", 100, 3));

            AddItem(new NanotechMed());
            AddItem(new NanotechRad());

            AddItem(new Switch("Signal Switch"));

            AddItem(new DoorFrame("Dual Panel Door Frame", 1));
            AddItem(new DoorFrame("Heavy Door Frame", 2));
            AddItem(new DoorFrame("Massive Door Frame", 3));

            AddItem(new Pistol("SRS Service Pistol", 10f));
            AddItem(new MachineGun("F13j Assault Rifle", 5f));

            AddItem(new BodyArmor("Dark Rise", 100f, 0.45f, 1f));
            AddItem(new BodyArmor("Oblivion", 75f, 0.35f, 1f));
            AddItem(new BodyArmor("Parhelion HazardSuit", 150f, 0.9f, 0.75f));
            AddItem(new Boots("SolAsylum HazardBoots", 75f, 0.9f));
            AddItem(new Helmet("Sundog HazardHood", 100f, 0.9f, 200, Helmet.HelmColor.MetalHallide, 20, PhoenixZoom));
        }
        #endregion Constructors

        /// <summary>
        /// Calls Initialize on the prototype before it is stored, then files it under both its name
        /// and its freshly assigned id.
        /// </summary>
        private static void AddItem(BaseItem item)
        {
            item.Initialize();
            // Pre-increments the shared counter, so with _itemId at 4 this item gets 5 and the
            // counter is left at 5.
            item.ItemId = _itemId = (short)(_itemId + 1);

            // A repeated name overwrites the name entry, but the new id is added alongside the old
            // one in IdList.
            Items[item.Name] = item;
            IdList[(int)item.ItemId] = item;
        }

        public static Texture2D ItemSheet { get; private set; }

        public const int MineXLZoom = 2;
        public const int PhoenixZoom = 4;
        public const int DokZaiusZoom = 8;

        public const float EmergencyJetpack = 0.0f;
        public const float ProspectorJetpack = 0.75f;
        public const float WatchtowerJetpack = 1.0f;

        #region Item Creation 
        /// <summary>
        /// Name-keyed prototypes, internal so other code can read the registered instances
        /// directly; GetRandomBar indexes it without a key check.
        /// </summary>
        internal static Dictionary<string, BaseItem> Items = new Dictionary<string, BaseItem>(200);
        /// <summary>
        /// Id-keyed prototypes used only by Unpack; ids start at 1 because 0 marks an empty slot in
        /// packed buffers.
        /// </summary>
        private static Dictionary<int, BaseItem> IdList = new Dictionary<int, BaseItem>(200);
        /// <summary>
        /// Last id handed out. The short cast runs unchecked, so a 32768th registration would wrap
        /// to -32768.
        /// </summary>
        private static short _itemId = 0;
        /// <summary>
        /// Maps a voxel type's integer value to the item name; it stays empty until Initialize
        /// runs, and until then GetName always falls back to "Light Basalt".
        /// </summary>
        private static readonly Dictionary<int, string> VoxelLookup = new Dictionary<int, string>();
        /// <summary>
        /// Per-item properties keyed by name; before Initialize this table is empty, so
        /// descriptions come back empty and bounds and offsets use their defaults.
        /// </summary>
        private static Dictionary<string, ItemProperty> _itemProperties = new Dictionary<string, ItemProperty>();

        /// <summary>
        /// Loads the "Items" property table and the "ItemSheet" texture through the content
        /// manager; it has to run before voxel names or item properties are asked for.
        /// </summary>
        public static void Initialize(ContentManager contentManager)
        {
            _itemProperties = contentManager.Load<Dictionary<string, ItemProperty>>("Items");

            foreach (string name in _itemProperties.Keys)
            {
                VoxelType voxelType = _itemProperties[name].Type;

                // Non-voxel items carry VoxelType.NONE; skipping them keeps NONE from mapping to
                // a name.
                if (voxelType == VoxelType.NONE)
                {
                    continue;
                }

                // If two entries share a voxel type, the one enumerated later wins.
                VoxelLookup[(int)voxelType] = name;
            }

            // Both capped regolith types map to one name, whatever the property table said for
            // them.
            VoxelLookup[(int)VoxelType.REGOLITH_YELLOW_CAPPED] = "Surface Regolith";
            VoxelLookup[(int)VoxelType.REGOLITH_RED_CAPPED] = "Surface Regolith";
            ItemSheet = contentManager.Load<Texture2D>("ItemSheet");
        }

        /// <summary>
        /// Returns null for a null element, an unresolvable class name, an unknown voxel stack, or
        /// a bot item; otherwise it returns a fresh instance filled from the XML.
        /// </summary>
        public static BaseItem Create(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            // A missing ClassName attribute yields an empty string, which leaves nothing to append
            // to the namespace.
            var className = element.GetAttribute("ClassName", string.Empty);
            // Tries the GameObjects namespace first, then GameObjects.Items; Type.GetType with a
            // bare namespace-qualified name searches only the calling assembly and the core
            // library.
            var type = Type.GetType(string.Format("SpaceMiner.GameObjects.{0}", className)) ?? Type.GetType(string.Format("SpaceMiner.GameObjects.Items.{0}", className));

            if (type == null)
            {
                return null;
            }

            // Activator needs a public parameterless constructor; a type that isn't a BaseItem
            // leaves instance null, which falls through to a null return.
            var instance = Activator.CreateInstance(type) as BaseItem;

            if (instance != null)
            {
                instance.Initialize();
                // Initialize runs before Deserialize, so values read from the XML override
                // whatever Initialize set.
                instance.Deserialize(element);

                // Re-links the new instance to the registered prototype's id by name, so ids match
                // what AddItem assigned in this session rather than anything stored in the XML.
                if (Items.ContainsKey(instance.Name))
                {
                    instance.ItemId = Items[instance.Name].ItemId;
                }
                else
                {
                    string voxelItemName;
                    // A voxel stack whose name isn't registered is renamed from its voxel type.
                    // For example, an element whose voxel type is REGOLITH_YELLOW_CAPPED becomes
                    // "Surface Regolith" once Initialize has run.
                    if (instance is VoxelStackItem && VoxelLookup.TryGetValue((int)instance.VoxType, out voxelItemName))
                    {
                        instance.Name = voxelItemName;
                        BaseItem voxItem;
                        if (Items.TryGetValue(voxelItemName, out voxItem))
                        {
                            instance.ItemId = voxItem.ItemId;
                        }
                        else
                        {
                            // The voxel type had a name, but no prototype is registered under it,
                            // so the item is dropped.
                            return null;
                        }
                    }
                }
            }

            // Bot items are queued here instead of returned, so callers get null for them just as
            // for a failed load.
            if (instance is BotItem)
            {
                InventoryBots.Enqueue(instance as BotItem);
                return null;
            }

            return instance;
        }

        public static BaseItem GetItem(string itemName)
        {
            // Redirects the two generic names to a concrete variant before lookup; any other name
            // passes through unchanged.
            switch (itemName)
            {
                case "Basalt":
                    itemName = "Common Basalt";
                    break;

                case "Regolith":
                    itemName = "Surface Regolith";
                    break;
            }

            if (!Items.ContainsKey(itemName))
            {
                return null;
            }

            // Hands back CloneItem of the prototype, never the registered instance, so callers
            // changing Amount don't touch the catalogue.
            return Items[itemName].CloneItem();
        }

        public static BaseItem GetItem(string itemName, int amount)
        {
            var item = GetItem(itemName);
            if (item != null)
            {
                // The amount is set only when the name resolved; unknown names still return null.
                item.Amount = amount;
            }

            return item;
        }

        public static BaseItem GetItem(VoxelType type)
        {
            // Goes through GetName, so an unmapped voxel type produces a Light Basalt item rather
            // than null.
            return GetItem(GetName(type));
        }

        public static IEnumerable<BaseItem> GetItems(Type type)
        {
            // Compares exact runtime types, so instances of classes derived from the given type
            // are not returned, and the prototypes themselves are yielded, not clones.
            return Items.Values.Where(x => x.GetType() == type);
        }

        public static string GetDescription(string item)
        {
            ItemProperty property;
            // Any name missing from the property table, including before Initialize, gives an
            // empty description instead of an exception.
            if (!_itemProperties.TryGetValue(item, out property))
            {
                return string.Empty;
            }

            return property.Description;
        }

        public static string GetName(VoxelType voxelType)
        {
            string name;
            if (!VoxelLookup.TryGetValue((int)voxelType, out name))
            {
                // Fallback for any voxel type with no entry, including every type before
                // Initialize has run.
                return "Light Basalt";
            }
            return name;
        }

        /// <summary>
        /// Fallback source rectangle for items without properties: x 0, y 36, width 54, height 36.
        /// </summary>
        private static readonly Rectangle DefaultBounds = new Rectangle(0, 36, 54, 36);
        public static Rectangle GetBounds(string item)
        {
            ItemProperty property;
            if (!_itemProperties.TryGetValue(item, out property))
            {
                return DefaultBounds;
            }

            return property.Bounds;
        }

        public static Vector2 GetOffset(string item)
        {
            ItemProperty property;
            if (!_itemProperties.TryGetValue(item, out property))
            {
                // Items with no property entry draw with no offset.
                return Vector2.Zero;
            }
            return property.Offset;
        }

        public static readonly List<string> RegolithList = new List<string>() { "Red Regolith", "Yellow Regolith", "Surface Regolith", "Sand", "Brown Sand" };
        public static bool IsRegolith(string name)
        {
            // Membership is by exact, case-sensitive name; the generic "Regolith" is not in the
            // list.
            return RegolithList.Contains(name);
        }

        public static readonly List<string> BasaltList = new List<string>() { "Light Basalt", "Dark Basalt", "Common Basalt" };
        public static bool IsBasalt(string name)
        {
            // As with IsRegolith, the generic "Basalt" name does not count.
            return BasaltList.Contains(name);
        }

        /// <summary>
        /// Reads one slot in the format PackItems writes: a short id, where 0 means empty.
        /// </summary>
        public static BaseItem Unpack(Prilerel.IO.DynamicCustomBinaryBuffer buffer)
        {
            var id = buffer.ReadShort();

            // An empty slot is only the zero id, so nothing more is read for it.
            if (id == 0)
            {
                return null;
            }

            BaseItem instance = null;
            // An id not in IdList returns null; a known id clones the prototype and lets the clone
            // read its own state from the buffer.
            if (IdList.TryGetValue(id, out instance))
            {
                instance = instance.CloneItem();
                instance.UnPack(buffer);
            }

            return instance;
        }

        /// <summary>
        /// Writes one slot per array element from startIndex to the end, so UnpackItems must be
        /// given an array of the same length and the same startIndex to read the slots back in
        /// step.
        /// </summary>
        public static void PackItems(Prilerel.IO.DynamicCustomBinaryBuffer buffer, BaseItem[] items, int startIndex)
        {
            for(int i = startIndex; i < items.Length; i++)
            {
                var item = items[i];
                if (item == null)
                {
                    buffer.Write((short)0);
                }
                else if (item.ItemId == 0)
                {
                    // An item with id 0 was never registered or linked to a prototype, so it is
                    // written as an empty slot and reads back as null.
                    buffer.Write((short)0);
                }
                else
                {
                    // Whatever the item writes here has to match what its UnPack reads after
                    // Unpack has consumed the id.
                    item.Pack(buffer);
                }
            }
        }

        public static void UnpackItems(Prilerel.IO.DynamicCustomBinaryBuffer buffer, BaseItem[] items, int startIndex)
        {
            for (int i = startIndex; i < items.Length; i++)
            {
                // Every slot in range is overwritten, with null for empty or unknown ids.
                items[i] = Unpack(buffer);
            }
        }

        public static BaseItem GetRandomBar()
        {
            // Each of the six names is picked with equal chance; all of them are registered in the
            // static constructor, so the indexer lookup finds them.
            var bars = new String[] { "Steel Bar", "Aluminum Bar", "Gold Bar", "Titanium Bar", "Endurium Bar", "Copper Bar" };
            int rand = GlobalHelpers.GlobalRandom.Next(bars.Length);
            BaseItem barItem = ItemFactory.Items[bars[rand]].CloneItem();
            // Always a stack of 50, whichever bar is chosen.
            barItem.Amount = 50;

            return barItem;
        }

        /// <summary>
        /// Holds bot items that Create pulled out of loaded XML, in the order they were read.
        /// </summary>
        public static readonly Queue<BotItem> InventoryBots = new Queue<BotItem>();
        #endregion Item Creation

    }
}

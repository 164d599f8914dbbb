/*
 * A storage item that also holds a separate set of gear slots. Listing, counting by type,
 * searching, removing and serializing all combine both parts. Air, power, batteries and tanks come
 * from the gear slots alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Prilerel.IO;

namespace SpaceMiner.GameObjects.Items
{
    public class Backpack : Storage
    {
        private const string XmlGearSlots = "GearSlots";

        public GearSlot GearSlots { get; private set; }

        public Backpack(string name, int storageSlots, int gearSlots)
            : base(name, storageSlots)
        {
            GearSlots = new GearSlot(gearSlots);
        }

        /// <summary>
        /// Moves all contents of another backpack into this one and returns the items that did not
        /// fit. The source's gear goes into these gear slots, which take the source's owner. Its
        /// stored items go into this storage.
        /// </summary>
        public IEnumerable<BaseItem> CopyFrom(Backpack backpack)
        {
            backpack.Remove(this);

            IEnumerable<BaseItem> gearSlots = backpack.GearSlots.RemoveAll();
            GearSlots.SetOwner(backpack.Owner);
            GearSlots.Setup();
            // ToList runs the Add calls now. Each item that GearSlots.Add rejects goes to
            // overflow; AddRange below does the same for storage.
            List<BaseItem> overflow = gearSlots.Where(si => GearSlots.Add(si) == false).ToList();

            IEnumerable<BaseItem> items = backpack.RemoveAll();
            overflow.AddRange(items.Where(si => Add(si) == false));

            // Non-droppable overflow is forced into the last storage slots, and the items it
            // displaces become overflow. With Size 10 and two such items, index is 8, so slots 8
            // and 9 take them. With none, index equals Size and the loop is skipped. If there are
            // more of them than slots, index clamps to 0 and the extras stay in overflow.
            List<BaseItem> nonDrops = overflow.Where(x => x.Droppable == false).ToList();
            int index = this.Size - nonDrops.Count;
            if(index < 0)
            {
                index = 0;
            }

            for(int i = index; i < base.Size; i++)
            {
                BaseItem dropMe = nonDrops[i - index];
                BaseItem storedItem = base.Add(dropMe, i);
                overflow.Remove(dropMe);
                overflow.Add(storedItem);
            }

            return overflow;
        }

        /// <summary>
        /// Returns a new list: storage items first, then the items held in the gear slots.
        /// </summary>
        public override IEnumerable<BaseItem> Items
        {
            get
            {
                List<BaseItem> allItems = new List<BaseItem>(base.Items);
                allItems.AddRange(GearSlots.GetStoredItems());

                return allItems;
            }
        }

        #region Air
        public float TotalAir
        {
            get { return GearSlots.TotalAir; }
        }

        public bool Thrust(ref float hours)
        {
            return GearSlots.Thrust(ref hours);
        }

        public bool Breathe(ref float hours)
        {
            return GearSlots.Breathe(ref hours);
        }
        #endregion

        #region Power
        public float TotalPower
        {
            get { return GearSlots.TotalPower; }
        }

        public bool UsePower(float power)
        {
            return GearSlots.UsePower(power);
        }
        #endregion

        public List<Battery> GetBatteries()
        {
            return GearSlots.GetBatteries();
        }

        public List<Tank> GetTanks()
        {
            return GearSlots.GetTanks();
        }

        /// <summary>
        /// Owner is always updated first. Storage and gear slots then follow only in some cases. If
        /// there was no owner and none is given, nothing more happens. A new non-null owner is
        /// passed on only when the previous owner (or the new one, if there was none) has this
        /// backpack equipped for its Type. Clearing the owner with null always passes on.
        /// </summary>
        public override void SetOwner(Player player)
        {
            Player oldOwner = (Owner != null) ? Owner : player;
            Owner = player;

            if (oldOwner == null)
            {
                return;
            }

            if (player != null && oldOwner.GetEquipedItem(Type) != this)
            {
                return;
            }

            base.SetOwner(player);

            if (GearSlots == null)
            {
                return;
            }

            GearSlots.SetOwner(player);
        }

        public bool HasSpace()
        {
            return StoreItems.Length > Count;
        }

        /// <summary>
        /// Produces an empty backpack with the same storage and gear slot counts; no contents are
        /// copied.
        /// </summary>
        protected override BaseItem Clone()
        {
            return new Backpack(Name, Size, GearSlots.Size);
        }

        public override AvailableType GetAvailableTypes(string name)
        {
            AvailableType type = base.GetAvailableTypes(name);

            type.Amount += GearSlots.GetAvailableTypes(name).Amount;

            return type;
        }

        public void Setup()
        {
            GearSlots.Setup();
        }

        public override string GetInformation(bool withName)
        {
            return string.Format("{0}Slots: {1}\nAuxiliary Slots: {2}",
                base.GetInformation(withName),
                Size,
                GearSlots.Size
                );
        }

        public override IEnumerable<BaseItem> GetType(System.Type type)
        {
            List<BaseItem> items = new List<BaseItem>(GearSlots.GetType(type));
            items.AddRange(base.GetType(type));

            return items;
        }

        public override IEnumerable<BaseItem> RemoveAll()
        {
            List<BaseItem> items = base.RemoveAll().ToList();
            items.AddRange(GearSlots.RemoveAll());

            return items;
        }

        public Backpack()
        {
        }

        #region Serialize/Deserialize
        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);
            element.AddFirst(GearSlots.Serialize(XmlGearSlots));
            
            return element;
        }

        /// <summary>
        /// The gear slot element is rebuilt through ItemFactory and then removed from the caller's
        /// element before base.Deserialize reads the rest. If it is absent, GearSlots keeps its
        /// current value.
        /// </summary>
        public override void Deserialize(XElement element)
        {
            XElement gearElement = element.Element(XmlGearSlots);
            if (gearElement != null)
            {
                GearSlots = ItemFactory.Create(gearElement) as GearSlot;
                gearElement.Remove();
            }

            base.Deserialize(element);
        }

        /// <summary>
        /// Storage data is written before gear slot data, and UnPack reads them back in that same
        /// order.
        /// </summary>
        public override void Pack(DynamicCustomBinaryBuffer buffer)
        {
            base.Pack(buffer);
            GearSlots.Pack(buffer);
        }

        public override void UnPack(DynamicCustomBinaryBuffer buffer)
        {
            base.UnPack(buffer);
            GearSlots.UnPack(buffer);
        }
        #endregion
    }
}

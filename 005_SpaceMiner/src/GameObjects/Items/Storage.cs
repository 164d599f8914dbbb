using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Prilerel.GameObjects;
using Prilerel.IO;

namespace SpaceMiner.GameObjects.Items
{
    /// <summary>
    /// A place to store things.
    /// </summary>
    public abstract class StorageBase : Gear, IStorage
    {
        #region Xml Consts
        private const string XmlCount = "ItemCount";
        private const string XmlSlots = "StorageSlots";
        private const string XmlIndex = "Index";
        #endregion Xml Consts

        /// <summary>
        /// All the items that are stored.
        /// </summary>
        protected BaseItem[] StoreItems
        {
            get;
            private set;
        }

        /// <summary>
        /// Removes all items from the storage.
        /// </summary>
        public virtual void Clear()
        {
            // Replaces the array rather than nulling the slots, so any reference handed out by
            // CopyAndClear keeps its items.
            StoreItems = new BaseItem[Size];
            Count = 0;
        }

        /// <summary>
        /// Copies all items from the container parameter and then empties the container.
        /// </summary>
        /// <param name="container">Storage to take items from.</param>
        public virtual void CopyAndClear(StorageBase container)
        {
            // Takes over the other container's array itself, not a copy, and then gives the other
            // container a new empty one. Count here is not recalculated.
            StoreItems = container.StoreItems;
            container.Clear();
        }

        #region Properites
        public int Count { get; protected set; }

        /// <summary>
        /// See how many slots are in the storage. <br/>
        /// Only available slots are slots that contain an item.
        /// </summary>
        public int Size { get { return StoreItems.Length; } }
        #endregion Properties

        protected StorageBase(string name, int slots)
            : base(name, GearType.Storage)
        {
            StoreItems = new BaseItem[slots];
        }

        #region Storage Methods
        /// <summary>
        /// Check if an item can be added to the World Storage.
        /// </summary>
        public Func<BaseItem, bool> AddFilter { get; set; }

        /// <summary>
        /// With no filter set, every item is accepted.
        /// </summary>
        public virtual bool CanAdd(BaseItem item)
        {
            if (AddFilter == null)
                return true;
            return AddFilter(item);
        }

        /// <summary>
        /// Adds an item to the storage.
        /// </summary>
        /// <param name="item">Item to add.</param>
        /// <returns>True if add was successful.</returns>
        public virtual bool Add(BaseItem item)
        {
            if (item == null)
                return false;
            // Recounts first, so a Count that drifted after direct changes cannot block or allow
            // an add by mistake.
            UpdateCount();

            if (Count < Size)
            {
                for (int i = 0; i < StoreItems.Length; ++i)
                {
                    if (StoreItems[i] == null)
                    {
                        StoreItems[i] = item;
                        ++Count;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds an item to the storage at the specific index.
        /// </summary>
        /// <param name="item">Item to add.</param>
        /// <param name="index">Index to set item at. Must be valid index!</param>
        /// <returns>Item that was at the index OR null if no item was there.</returns>
        public virtual BaseItem Add(BaseItem item, int index)
        {
            // An out-of-range index returns the item itself, so the caller still holds it.
            if (index < 0 || index >= Size)
                return item;

            BaseItem replaced = StoreItems[index];
            StoreItems[index] = item;

            // Count changes only when a slot goes from empty to full or back: filling an empty
            // slot adds one, and clearing a full slot takes one away.
            if (item == null)
                --Count;
            if (replaced == null)
                ++Count;

            return replaced;
        }

        public BaseItem ItemAt(int index)
        {
            if (index < 0 || index >= Size)
                return null;
            return StoreItems[index];
        }

        protected int IndexOf(BaseItem item)
        {
            return Array.IndexOf(StoreItems, item);
        }

        /// <summary>
        /// Removes an item from the storage.
        /// </summary>
        /// <param name="item">Item to remove.</param>
        /// <returns>True if removed successfully.</returns>
        public virtual bool Remove(BaseItem item)
        {
            for (int i = 0; i < Size; ++i)
            {
                // Matches by reference, so a different instance with the same name is not removed.
                if (StoreItems[i] == item)
                {
                    StoreItems[i] = null;
                    --Count;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Retrieves an item based off its name.
        /// </summary>
        /// <param name="name">Name of item to find.</param>
        /// <returns>Null if no item is found.</returns>
        public virtual BaseItem GetItem(string name)
        {
            return Items.FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// Gets the first item found and removes it from the storage
        /// </summary>
        /// <param name="name">Name of item to find</param>
        /// <returns>Null if not found</returns>
        public BaseItem GetFirst(string name)
        {
            BaseItem firstItem = GetItem(name);
            if (firstItem == null)
                return null;
            // A single item is taken out whole. From a larger stack one unit is removed and a
            // clone is returned, which assumes the clone represents one unit.
            if (firstItem.Amount == 1)
            {
                Remove(firstItem);
                return firstItem;
            }
            else
            {
                firstItem.Amount--;
                return firstItem.CloneItem();
            }
        }

        /// <summary>
        /// Does item exist inside the storage?
        /// </summary>
        /// <param name="item">Item to check</param>
        /// <returns>True if the item is inside</returns>
        public bool Contains(BaseItem item)
        {
            return StoreItems.Contains(item);
        }
        #endregion Storage Methods

        public override string ToString()
        {
            var sb = new StringBuilder("Storage: ");
            sb.AppendLine(Name);
            sb.AppendLine(string.Format("- {0} of {1}", Count, Size));
            return sb.ToString();
        }

        protected void UpdateCount()
        {
            var count = 0;
            foreach (var x in StoreItems)
            {
                if (x != null)
                    ++count;
            }
            Count = count;
        }

        #region Properties
        public virtual IEnumerable<BaseItem> Items
        {
            get
            {
                return StoreItems.Where(x => x != null);
            }
        }
        #endregion Properties

        public StorageBase()
        {
        }

        #region Xml
        public override System.Xml.Linq.XElement Serialize(string elementName)
        {
            var root = base.Serialize(elementName);
            root.Add(new System.Xml.Linq.XAttribute(XmlCount, Count));
            root.Add(new System.Xml.Linq.XAttribute(XmlSlots, Size));
            for (int i = 0; i < StoreItems.Length; ++i)
            {
                if (StoreItems[i] != null)
                {
                    var elm = StoreItems[i].Serialize();
                    elm.Add(new System.Xml.Linq.XAttribute(XmlIndex, i));
                    root.Add(elm);
                }
            }
            return root;
        }

        public override void Deserialize(System.Xml.Linq.XElement element)
        {
            this.Count = XmlUtils.GetIntAttribute(element, XmlCount);
            // Missing slot counts default to 24. The saved Count is read as stored and not checked
            // against the items loaded.
            StoreItems = new BaseItem[XmlUtils.GetIntAttribute(element, XmlSlots, 24)];
            foreach (var itm in element.Elements())
            {
                var index = XmlUtils.GetIntAttribute(itm, XmlIndex);
                try
                {
                    var item = ItemFactory.Create(itm);
                    // An item that fails to build, or whose index is outside the array, is skipped
                    // and its slot stays empty.
                    StoreItems[index] = item;
                }
                catch (Exception exc)
                {
                    var msg = exc.Message;
                }
            }
            base.Deserialize(element);
        }

        #endregion Xml
    }

    public class Storage : StorageBase
    {
        public Storage(string name, int slots)
            : base(name, slots)
        {
        }

        protected override BaseItem Clone()
        {
            return new Storage(Name, Size);
        }

        /// <summary>
        /// Adds an item to the storage.
        /// </summary>
        /// <param name="item">Item to add.</param>
        /// <returns>True if add was successful.</returns>
        public override bool Add(BaseItem item)
        {
            if (item == null)
                return false;

            if (item.IsStackable())
            {
                //See if we can combine it with any exisiting stack
                var stack = StoreItems.Where(x => x != null && item.Name == x.Name && x.Amount < x.MaxAmount);
                // Any() stops at the first stack that fully absorbs the item. Partial merges into
                // earlier stacks still change the amounts.
                if (stack.Any(y => y.Combine(item)))
                    return true;

                // Oversized stacks are split and each part takes its own slot. If a part does not
                // fit, the parts already stored are taken out again.
                if (item.Amount > item.MaxAmount)
                {
                    //Cannot combine item so split it up until we can add it.
                    var left = item.Split();
                    var added = new List<BaseItem>();
                    foreach (var s in left)
                    {
                        if (!base.Add(s))
                        {
                            foreach (var a in added)
                                base.Remove(a);
                            return false;
                        }
                        added.Add(s);
                    }
                    return true;
                }
                else if (item.Amount == 0)
                {
                    // A stack emptied by the merges counts as fully added.
                    return true;
                }
            }

            return base.Add(item);
        }

        public bool Remove(BaseItem item, bool specificItem)
        {
            if (specificItem)
                return base.Remove(item);
            else
                return Remove(item);
        }

        public override bool Remove(BaseItem item)
        {
            // First tries to remove this exact instance. Otherwise the amount is taken from stacks
            // with the same name.
            if (base.Remove(item))
                return true;

            if (item.IsStackable())
            {
                //Could not remove because items are split up.
                var stackItems = GetItems(item).OrderBy(x => x.Amount);
                var amount = stackItems.Sum(x => x.Amount);

                // If there is not enough in total nothing is removed. For example, asking for 10
                // when stacks hold 4 and 3 returns false.
                if (item.Amount > amount)
                    return false;

                List<BaseItem> zeroStackItems = new List<BaseItem>();
                foreach (var itm in stackItems)
                {
                    // item.Amount is set to whatever is still left to remove, so the caller's item
                    // is changed.
                    item.Amount = itm.Remove(item.Amount);
                    // Emptied stacks are gathered and removed after the loop so the sequence is
                    // not changed while it is being read.
                    if (itm.Amount == 0)
                    {
                        zeroStackItems.Add(itm);
                    }
                    if (item.Amount == 0)
                        break;
                }
                foreach (var itm in zeroStackItems)
                {
                    //Clean up stacks that are zero
                    base.Remove(itm);
                }
                return true;
            }
            return false;
        }

        private IEnumerable<BaseItem> GetItems(BaseItem item)
        {
            return StoreItems.Where(x => x != null && x.Name == item.Name);
        }

        public override void SetOwner(Player player)
        {
            Owner = player;
            foreach (var item in StoreItems.Where(x => x!=null))
            {
                item.SetOwner(player);
            }
        }

        public virtual AvailableType GetAvailableTypes(string name)
        {
            List<BaseItem> items;
            switch (name)
            {
                case "Regolith":
                    // "Regolith" and "Basalt" are group names that add up every matching variant;
                    // any other name must match exactly.
                    items= StoreItems.Where(x => x != null && ItemFactory.IsRegolith(x.Name)).ToList();
                    break;
                case "Basalt":
                    items = StoreItems.Where(x => x != null && ItemFactory.IsBasalt(x.Name)).ToList();
                    break;
                default:
                    items= StoreItems.Where(x => x != null && x.Name == name).ToList();
                    break;
            }
          
            var sum = items.Sum(x => x.Amount);
            return new AvailableType { Name = name, Amount = sum };
        }


        public virtual IEnumerable<BaseItem> GetType(Type type)
        {
            List<BaseItem> items = new List<BaseItem>();
            items.AddRange(StoreItems.Where(x => x != null && x.GetType() == type));
            return items;
        }

        public virtual IEnumerable<BaseItem> RemoveAll()
        {
            // Items is a lazy query over the old array. Clear swaps in a new array, so the query
            // still returns the removed items.
            var items = Items;
            Clear();
            return items;
        }
		#region ContainerUnit 

		public Storage()
			: base()
		{
		}

		public override void Pack(DynamicCustomBinaryBuffer buffer)
		{
			base.Pack(buffer);
			PackItems(buffer);
		}

		public void PackItems(DynamicCustomBinaryBuffer buffer)
		{
			ItemFactory.PackItems(buffer, this.StoreItems, 0);
		}

		public override void UnPack(DynamicCustomBinaryBuffer buffer)
		{
			base.UnPack(buffer);
			UnpackItems(buffer, 0);
		}

		public void UnpackItems(DynamicCustomBinaryBuffer buffer, int offset)
		{
			// Empties the slots before unpacking, then recounts from the filled slots.
			Clear();
			ItemFactory.UnpackItems(buffer, this.StoreItems, offset);
			UpdateCount();
		}
		#endregion ContainerUnit
	}
}

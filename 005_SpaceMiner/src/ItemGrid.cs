/*
 * Stores items by block position in a two-level dictionary: VLockChangeLog turns each position
 * into an outer hash key and an inner 16-bit key, and each key pair holds one item. Insert, find
 * and remove all rebuild the same key pair from a position, and the list methods copy the stored
 * items into a new list on every call.
 */
using System;
using System.Collections.Generic;
using Prilerel.Primitive;
using SpaceMiner.GameObjects;
using ZalbeTo;

namespace SpaceMiner
{
    public class ItemGrid
    {

        public virtual void InsertItem(BaseItem item)
        {
                Vector3i block = item.Position;
                Int64 vKey = VLockChangeLog.GenerateVLockHashKey(block);
                UInt16 vInternalKey = VLockChangeLog.GenVLockInternalKey(block);

                Dictionary<ushort, BaseItem> xlist;
                if (!_itemGrid.TryGetValue(vKey, out xlist))
                {
                    xlist = new Dictionary<ushort, BaseItem>();
                    _itemGrid[vKey] = xlist;
                }

                // An item already stored under the same key pair is replaced, not kept alongside
                // the new one.
                xlist[vInternalKey] = item;
        }

        public virtual BaseItem FindItem(Vector3i position)
        {
                Int64 vKey = VLockChangeLog.GenerateVLockHashKey(position);
                Dictionary<ushort, BaseItem> xlist;
                if (!_itemGrid.TryGetValue(vKey, out xlist))
                    return null;

                UInt16 vInternalKey = VLockChangeLog.GenVLockInternalKey(position);
                BaseItem item;
                xlist.TryGetValue(vInternalKey, out item);
                return item;
        }

        /// <summary>
        /// The keys are rebuilt from the item's current Position, so the item must still be at the
        /// block it was inserted at; the inner dictionary stays in place even once it is empty.
        /// </summary>
        public virtual bool RemoveItem(BaseItem item)
        {
                Vector3i block = item.Position;
                Int64 vKey = VLockChangeLog.GenerateVLockHashKey(block);

                Dictionary<ushort, BaseItem> xlist;
                if (_itemGrid.TryGetValue(vKey, out xlist))
                {

                    UInt16 vInternalKey = VLockChangeLog.GenVLockInternalKey(block);
                    return xlist.Remove(vInternalKey);
                }

                return false;
        }

        public virtual List<BaseItem> GetAllItemsAsList()
        {
            List<BaseItem> xret = new List<BaseItem>();

                foreach (var dict in _itemGrid.Values)
                {
                    foreach (var item in dict.Values)
                    {
                        xret.Add(item);
                    }
                }

            return xret;
        }

        public virtual List<BaseItem> GetAllItemsAsList(Type type)
        {
            List<BaseItem> xret = new List<BaseItem>();

                foreach (var dict in _itemGrid.Values)
                {
                    foreach (var item in dict.Values)
                    {
                        // Only the exact runtime type matches, so instances of subclasses of type
                        // are left out.
                        if (item.GetType() == type)
                            xret.Add(item);
                    }
                }

            return xret;
        }

        public virtual void Clear()
        {
                _itemGrid = new Dictionary<long, Dictionary<ushort, BaseItem>>();
        }


        protected Dictionary<Int64, Dictionary<UInt16, BaseItem>> _itemGrid =
            new Dictionary<Int64, Dictionary<UInt16, BaseItem>>();
    }
}

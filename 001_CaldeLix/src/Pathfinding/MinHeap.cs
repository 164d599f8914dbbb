/*
 * Keeps BreadCrumb nodes in an array-backed binary min-heap ordered by cost, so the cheapest node
 * sits at index 0. Add places a new node at the end, sifts it up and doubles the array when it is
 * full. ExtractFirst moves the last node to the root and sifts it down through MinHeapify. Find
 * and Contains scan the live entries linearly by position, and Clear hands every live node back to
 * a caller-supplied free list for reuse.
 */
using System;
using System.Collections.Generic;

using Prilerel.Primitive;
using Prilerel.World;
using Prilerel.TerrainSystem;

namespace CaldeLix.Pathfinding
{
    public class MinHeap
    {
        public int Count { get { return count; } }

        BreadCrumb[] array;
        int count;
        int capacity;

        /// <summary>
        /// Swap scratch fields reused by Add, ExtractFirst and MinHeapify; Clear nulls them.
        /// </summary>
        BreadCrumb temp;
        BreadCrumb mheap;

        public MinHeap()
            : this(16)
        {

        }
        public MinHeap(int capacity)
        {
            this.count = 0;
            this.capacity = capacity;
            array = new BreadCrumb[capacity];
        }

        /// <summary>
        /// Only the first count slots hold live nodes, so only those go to freeList before the
        /// whole array is zeroed.
        /// </summary>
        public void Clear(List<BreadCrumb> freeList)
        {
            for (int i = 0; i < count; i++)
            {
                freeList.Add(array[i]);
            }
            count = 0;
            Array.Clear(array, 0, array.Length);

            temp = null;
            mheap = null;
        }

        /// <summary>
        /// Restores heap order over the live entries by sifting down each parent, from the last one
        /// at (count - 1) &gt;&gt; 1 back to the root.
        /// </summary>
        public void BuildHead()
        {
            for (int i = (count - 1) >> 1; i >= 0; i--)
            {
                MinHeapify(i);
            }
        }
        /// <summary>
        /// Matches on position rather than reference and costs O(count) per call.
        /// </summary>
        public bool Contains(BreadCrumb item)
        {
            for (int i = 0; i < count; i++)
            {
                if (array[i].position == item.position)
                {
                    return true;
                }
            }
            return false;
        }
        public BreadCrumb Find(Vector3i pos)
        {
            for (int i = 0; i < count; i++)
            {
                if (array[i].position == pos)
                {
                    return array[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Example: with the default capacity 16, the 17th Add makes count 17, which exceeds 16, so
        /// the array grows to 32 before the node is stored.
        /// </summary>
        public void Add(BreadCrumb item)
        {
            count++;
            if (count > capacity)
            {
                DoubleArray();
            }
            array[count - 1] = item;

            int i = count - 1;
            // Sifts up: the parent of slot i is (i - 1) >> 1, and the node swaps upward while its
            // parent costs strictly more, so equal costs stop the climb.
            for (int parent = (i - 1) >> 1; i > 0 && array[parent].cost.CompareTo(array[i].cost) > 0; i = parent, parent = (i - 1) >> 1)
            {
                temp = array[i];
                array[i] = array[parent];
                array[parent] = temp;
            }
        }
        void DoubleArray()
        {
            capacity <<= 1;
            BreadCrumb[] newFH = new BreadCrumb[capacity];
            // All old slots are copied; the new upper half stays null until Add fills it.
            Array.Copy(array, newFH, array.Length);
            array = newFH;
        }
        public BreadCrumb Peek()
        {
            if (count == 0)
            {
                throw new InvalidOperationException("Heap is empty");
            }
            return array[0];
        }
        public BreadCrumb ExtractFirst()
        {
            if (count == 0)
            {
                throw new InvalidOperationException("Heap is empty");
            }
            // The root is saved before the last node overwrites it; when only one node is left,
            // slot 0 is copied onto itself and MinHeapify finds nothing to do.
            temp = array[0];
            array[0] = array[count - 1];
            count--;
            MinHeapify(0);
            return temp;
        }
        void MinHeapify(int position)
        {
            while (true)
            {
                // The children of slot p are at 2p + 1 and 2p + 2, and each is compared only if it
                // lies below count.
                int right = (position << 1) + 1;
                int left = right + 1;
                int smallest;

                if (right < count && array[right].cost.CompareTo(array[position].cost) < 0)
                {
                    smallest = right;
                }
                else
                {
                    smallest = position;
                }

                if (left < count && array[left].cost.CompareTo(array[smallest].cost) < 0)
                {
                    smallest = left;
                }

                //No change
                if (smallest == position)
                {
                    break;
                }

                //Position is bigger than either child; swap
                mheap = array[position];
                array[position] = array[smallest];
                array[smallest] = mheap;

                //Move to the smallest branch
                position = smallest;
            }
        }
    }
}

/*
 * Builds reusable waypoint paths from a linked BreadCrumb chain: CreatePath trims and counts the
 * chain, then copies the kept nodes into a pooled array. A follower reads CenteredPosition or
 * Position and advances with Next until PastEnd. It then returns the object with ReleasePath so
 * the static pool can reuse it and its array.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Prilerel.Primitive;

namespace CaldeLix.Pathfinding
{
    public class Path
    {
        private static List<Path> _pathList = new List<Path>(); // path free-list

        private int _pathPosition;                              // current position along the path
        private int _pathLength;                                // length of the path
        private PathNode[] _pathNodes;                          // array of path node positions
        public bool isFallPath;


        /// <summary>
        /// Trim down the path to a minimal list of waypoints, reverse the list, and find the final path length
        /// </summary>
        public static Path CreatePath(BreadCrumb root, bool falling)
        {
            // trim the path to the furthest reachable point in a straight line from the current spot
            BreadCrumb list = root; // where we are
            #region Path Trimmimg
            // First pass: if the node two ahead is within squared distance 3 and at another
            // height, the middle node is dropped. The pass stops once gScore falls by 12 or more
            // over two steps.
            while (list.next != null)
            {
                if (list.next.next != null)
                {
                    float glen = list.gScore - list.next.next.gScore;
                    if (glen >= 12)
                    {
                        break;
                    }

                    float dist = Vector3i.DistanceSquared(list.next.next.position, list.position);
                    if (dist < 3)
                    {
                        var dif = list.next.next.position - list.position;
                        if (dif.Y != 0)
                        {
                            list.next = list.next.next;
                        }
                    }
                }
                list = list.next;
            }

            // Second pass merges the same way at any height: (0,0,0),(1,0,0),(1,0,1) lose the
            // middle node at squared distance 2, while (2,0,0) two ahead stays at distance 4.
            list = root;
            while (list.next != null)
            {
                if (list.next.next != null)
                {
                    float glen = list.gScore - list.next.next.gScore;
                    if (glen >= 12)
                    {
                        break;
                    }

                    float dist = Vector3i.DistanceSquared(list.next.next.position, list.position);
                    if (dist < 3)
                    {
                        list.next = list.next.next;
                    }
                }
                list = list.next;
            }
            #endregion
            // count the length now
            int listCount = 1; // item count
            // Counts nodes until a step's gScore drop reaches 12, then also uncounts the node
            // before that step: drops of 1, 1 and 13 give a count of 2.
            list = root; // where we are

            while (list.next != null)
            {
                float len = list.gScore - list.next.gScore;
                if (len >= 12)
                {
                    listCount--;
                    break;
                }

                list = list.next;
                listCount++;
            }

            // A count of 1 leaves only the start node, so there is nothing to follow.
            if (listCount <= 1)
            {
                return null; // you're already there!
            }

            #region CORNER CUTTING
            // For non-falling paths, steps with no X or Z change are skipped and the same index is
            // rechecked. A step rising more than 3 or falling more than 5 cuts the count at that
            // step.
            if (!falling)
            {
                list = root;
                for (int i = 0; i < listCount - 1; i++)
                {
                    var dif = list.next.position - list.position;
                    if (dif.X == 0 && dif.Z == 0)
                    {
                        list.next = list.next.next;
                        listCount--;
                        i--;
                    }
                    else
                    {
                        list = list.next;
                    }

                    if (dif.Y > 3 || dif.Y < -5)
                    {
                        listCount = i;
                        break;
                    }
                }
                if (listCount <= 1)
                {
                    return null; // you're already there!
                }
            }
            #endregion

            Path newPath = null; // pool free check
            if (_pathList.Count != 0)
            {
                newPath = _pathList[_pathList.Count - 1]; _pathList.RemoveAt(_pathList.Count - 1);
            }
            else
            {
                newPath = new Path();
            }

            newPath.isFallPath = falling;
            // check our path alloc size
            if (newPath._pathNodes == null || newPath._pathNodes.Length < listCount)
            {
                // A pooled array is only replaced when it is too small, so it can be longer than
                // the path; _pathLength bounds the valid nodes.
                newPath._pathNodes = new PathNode[listCount];
            }

            // insert into the new array in reverse
            for (int i = 0; i < listCount; i++)
            {
                newPath._pathNodes[i].centeredPos = root.centeredPos;
                newPath._pathNodes[i].position = root.position;
                root = root.next;
            }

            // fill the rest
            newPath._pathPosition = 0;
            newPath._pathLength = listCount;

            // return the new path
            return newPath;
        }

        public void ReleasePath()
        {
            // Arrays of 200 or more nodes are not pooled, so large paths are left to the garbage
            // collector.
            if (_pathNodes.Length < 200)
            {
                _pathList.Add(this);
            }
        }

        public bool PastEnd() { return (_pathPosition == _pathLength); }
        /// <summary>
        /// Counts the nodes after the current one: length 5 at position 1 gives 3.
        /// </summary>
        public int NodesRemaining() { return (_pathLength - _pathPosition - 1); }
        public void Next() { _pathPosition++; }

        public Vector3 CenteredPosition() { return _pathNodes[_pathPosition].centeredPos; }
        /// <summary>
        /// offset is relative to the current node, so -1 reads the previous one and needs a
        /// position of at least 1.
        /// </summary>
        public Vector3 CenteredPosition(int offset) { return _pathNodes[_pathPosition + offset].centeredPos; }

        public Vector3i Position() { return _pathNodes[_pathPosition].position; }

        public void DecrementPathLength()
        {
            _pathLength--;
        }
    }
}

/*
 * Finds voxel paths for a walker through a World, treating voxels the codex marks walkable as open
 * space. If the voxel beneath the start is open, FindPath returns a straight drop to the first
 * solid floor. Otherwise it runs a capped A* search from the destination back to the start, so
 * each node's next link points onward toward the destination. All searches share static open,
 * closed and free lists plus the neighbor buffer, so only one search may run at a time. Every
 * BreadCrumb is returned to the free list once its path is built.
 */
using System.Collections.Generic;

using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.World;
using Microsoft.Xna.Framework;

namespace CaldeLix.Pathfinding
{
    public static class PathFinder
    {
        static MinHeap openList = new MinHeap(256);
        static List<BreadCrumb> freeList = new List<BreadCrumb>();
        static List<BreadCrumb> closedList = new List<BreadCrumb>();

        /// <summary>
        /// Extra cost for stepping into a non-walkable voxel, so such moves stay possible but are
        /// expensive.
        /// </summary>
        public const float WALLWEIGHT = 12;
        /// <summary>
        /// Extra cost added for each move where the walker or its target has no floor.
        /// </summary>
        public const float FALLWEIGHT = 4;

        /// <summary>
        /// Scratch buffer filled by GetAvailableNeighbors; six entries cover the most moves it can
        /// return.
        /// </summary>
        static Neighbor[] _neighbors = new Neighbor[6];
        /// <summary>
        /// The first two offsets are up and down, which are always offered; the last four are the
        /// horizontal moves on X and Z.
        /// </summary>
        static Vector3i[] surrounding = new Vector3i[]
        {
            new Vector3i(0, 1,0), new Vector3i(0,-1,0), new Vector3i(0,0,1),
            new Vector3i(-1,0,0), new Vector3i(+1,0,0), new Vector3i(0,0,-1)
        };



        public static Path FindPath(World world, Vector3i start, Vector3i end)
        {
            // A start with open space below skips the search entirely, and end is not used.
            if (VET_TerrainSystem._voxelCodex.Walkable[(int)world.VoxelAt(start.asVector3() + Vector3.Down)])
            {
                Path path = FindFallPath(world, start);
                return path;
            }
            // The arguments are swapped so the search begins at end; the node that reaches start
            // then chains through next to end.
            Path path2 = FindPathReversed(world, end, start);
            return path2;
        }

        static BreadCrumb GetBreadCrumb(Vector3i pos)
        {
            BreadCrumb bc = null;
            // Reuses the most recently freed crumb, reinitialised at pos, before allocating a new
            // one.
            if (freeList.Count != 0)
            {
                bc = freeList[freeList.Count - 1];
                freeList.RemoveAt(freeList.Count - 1);
                bc.Init(pos);
                return bc;
            }
            else
            {
                bc = new BreadCrumb(pos);
                return bc;
            }
        }

        static Path FindPathReversed(World world, Vector3i start, Vector3i end)
        {
            BreadCrumb current;
            BreadCrumb n;

            Path newPath;

            current = GetBreadCrumb(start);
            if (start == end)
            {
                newPath = Path.CreatePath(current, false);
                freeList.Add(current);
                return newPath;
            }
            current.cost = 0;
            current.gScore = 0;

            int count = 0;
            // Caps the search at 150 expanded nodes; reaching the cap, or running out of open
            // nodes, returns null.
            int limit = 150;


            float gScore;

            openList.Add(current);

            while (openList.Count > 0 && count++ < limit)
            {
                current = openList.ExtractFirst();
                closedList.Add(current);

                int avNeighs = GetAvailableNeighbors(world, current);
                for (int i = 0; i < avNeighs; i++)
                {
                    Vector3i pos = _neighbors[i].pos;



                    bool inClosedList = false;
                    for (int c = 0; c < closedList.Count; c++)
                    {
                        if (closedList[c].position == pos)
                        {
                            inClosedList = true;
                            break;
                        }
                    }
                    if (!inClosedList)
                    {
                        // Step cost is length times weight: a plain step adds 1, and a step into a
                        // wall over open space adds 1 * (12 + 4) = 16.
                        gScore = current.gScore + _neighbors[i].length * _neighbors[i].weight;

                        // A node already in the open list keeps its first cost and parent; a
                        // cheaper route found later does not replace them.
                        n = openList.Find(pos);
                        if (n == null)
                        {
                            n = GetBreadCrumb(pos);
                            n.next = current;
                            n.gScore = gScore;
                            // The heuristic is the straight-line distance from the new node to the
                            // search goal.
                            n.cost = gScore + (float)n.position.Distance(end);
                            // The goal is tested as soon as a node is generated, rather than when
                            // it is extracted from the open list.
                            if (n.position == end)
                            {

                                newPath = Path.CreatePath(n, false);

                                // After the path is built, the goal crumb and every crumb from the
                                // open and closed lists go back to the free list for later
                                // searches.
                                freeList.Add(n);
                                openList.Clear(freeList);
                                for (int c = 0; c < closedList.Count; c++)
                                {
                                    freeList.Add(closedList[c]);
                                }
                                closedList.Clear();

                                return newPath;
                            }
                            openList.Add(n);
                        }
                    }
                }
            }
            // On failure, the same recycling as on success runs before null is returned.
            openList.Clear(freeList);
            for (int c = 0; c < closedList.Count; c++)
            {
                freeList.Add(closedList[c]);
            }
            closedList.Clear();
            return null;
        }

        static Path FindFallPath(World world, Vector3i start)
        {
            BreadCrumb first = GetBreadCrumb(start);
            first.cost = 0;
            first.gScore = 0;


            Vector3i end = start;
            end.Y -= 1;
            // Walks downward while the voxel is open; the loop stops on the first solid voxel.
            while (VET_TerrainSystem._voxelCodex.Walkable[(int)world.VoxelAt(end)])
            {
                end.Y -= 1;
            }
            // Steps back up onto that solid voxel. Example: starting from Y 10, with Y 9 and 8
            // open and Y 7 solid, the loop stops at 7 and the landing is 8.
            end.Y += 1;
            BreadCrumb second = GetBreadCrumb(end);
            first.next = second;

            // A two-crumb path from start to the landing, created with the true flag, unlike
            // searched paths.
            Path path = Path.CreatePath(first, true);
            freeList.Add(first);
            freeList.Add(second);
            return path;
        }

        static int GetAvailableNeighbors(World world, BreadCrumb current)
        {
            // True when the voxel under the current node is open, meaning the node has no floor.
            bool isFree = VET_TerrainSystem._voxelCodex.Walkable[(int)world.VoxelAt(current.position.X, current.position.Y - 1, current.position.Z)];
            Vector3i n;

            int i = 0;
            // An unsupported node whose parent is above it is falling, so straight down is its
            // only move, weighted by FALLWEIGHT.
            if (isFree && current.next != null && current.next.position.Y > current.position.Y)
            {
                _neighbors[0].pos = current.position + surrounding[1];
                _neighbors[0].length = 1;
                _neighbors[0].weight = FALLWEIGHT;
                return 1;
            }
            // Up and down are always offered, with base weight 1 (or WALLWEIGHT into a solid
            // voxel), plus FALLWEIGHT if the target has nothing below it.
            for (int x = 0; x < 2; x++)
            {
                n = current.position + surrounding[x];
                bool isWall = !VET_TerrainSystem._voxelCodex.Walkable[(int)world.VoxelAt(n)];
                bool nBelowIsFree = VET_TerrainSystem._voxelCodex.Walkable[(int)world.VoxelAt(n.X, n.Y - 1, n.Z)]; ;




                _neighbors[i].pos = n;
                _neighbors[i].length = 1;
                _neighbors[i].weight = (isWall ? WALLWEIGHT : 1) + (nBelowIsFree ? FALLWEIGHT : 0);
                i++;
            }
            for (int x = 2; x < 6; x++)
            {
                n = current.position + surrounding[x];
                bool isWall = !VET_TerrainSystem._voxelCodex.Walkable[(int)world.VoxelAt(n)];
                bool nBelowIsFree = VET_TerrainSystem._voxelCodex.Walkable[(int)world.VoxelAt(n.X, n.Y - 1, n.Z)];
                // Horizontal moves are written and counted only when something beneath supports
                // them.
                if (!isFree || !nBelowIsFree)
                {
                    _neighbors[i].pos = n;
                    _neighbors[i].length = 1.00f;
                    // Weights stack. Example: stepping sideways from an unsupported node into a
                    // wall that has floor beneath costs 12 + 0 + 4 = 16.
                    _neighbors[i].weight = (isWall ? WALLWEIGHT : 1) + (nBelowIsFree ? FALLWEIGHT : 0) + (isFree ? FALLWEIGHT : 0);
                    i++;
                }

            }
            return i;
        }

    }
}

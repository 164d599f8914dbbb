using System;
using Microsoft.Xna.Framework;

namespace Prilerel.Primitive
{
    /// <summary>
    /// Voxel ray casts against World.WORLD. The ray walks the voxels it crosses in order
    /// (Amanatides-Woo); the first voxel that is neither air nor an open door is the hit.
    /// </summary>
    public static class RayTarget
    {
        static bool IsTarget(byte vox)
        {
            return vox != 0 && vox != (byte)ZalbeTo.VoxelType.DOOR_OPEN && vox != (byte)ZalbeTo.VoxelType.ERROR;
        }

        /// <summary>
        /// Walks the ray. Stops at the first target voxel (true) or past maxDistance (false).
        /// previous is the voxel crossed just before the hit (the placement cell) and distance
        /// is how far along the ray the hit voxel is entered. With an active voxel, the walk also
        /// stops (true) at a free face-neighbour of it, reported in previous with hit set to the
        /// active voxel.
        /// </summary>
        static bool Walk(Vector3 origin, Vector3 direction, float maxDistance, Vector3i? activeVoxel,
                         out Vector3i hit, out Vector3i previous, out float distance, out bool activeNeighbor)
        {
            World.World world = World.World.WORLD;
            direction.Normalize();
            Vector3i cell = new Vector3i(origin);
            previous = cell;
            hit = cell;
            distance = 0;
            activeNeighbor = false;
            if (world == null || float.IsNaN(direction.X))
                return false;

            int stepX = Math.Sign(direction.X), stepY = Math.Sign(direction.Y), stepZ = Math.Sign(direction.Z);
            float tDeltaX = stepX != 0 ? Math.Abs(1f / direction.X) : float.MaxValue;
            float tDeltaY = stepY != 0 ? Math.Abs(1f / direction.Y) : float.MaxValue;
            float tDeltaZ = stepZ != 0 ? Math.Abs(1f / direction.Z) : float.MaxValue;
            float tMaxX = stepX != 0 ? (stepX > 0 ? cell.X + 1 - origin.X : origin.X - cell.X) * tDeltaX : float.MaxValue;
            float tMaxY = stepY != 0 ? (stepY > 0 ? cell.Y + 1 - origin.Y : origin.Y - cell.Y) * tDeltaY : float.MaxValue;
            float tMaxZ = stepZ != 0 ? (stepZ > 0 ? cell.Z + 1 - origin.Z : origin.Z - cell.Z) * tDeltaZ : float.MaxValue;

            while (distance <= maxDistance)
            {
                if (IsTarget(world.VoxelAt(cell)))
                {
                    hit = cell;
                    return true;
                }
                if (activeVoxel.HasValue && Vector3i.DistanceSquared(cell, activeVoxel.Value) == 1)
                {
                    hit = activeVoxel.Value;
                    previous = cell;
                    activeNeighbor = true;
                    return true;
                }
                previous = cell;
                if (tMaxX < tMaxY && tMaxX < tMaxZ)
                {
                    cell.X += stepX;
                    distance = tMaxX;
                    tMaxX += tDeltaX;
                }
                else if (tMaxY < tMaxZ)
                {
                    cell.Y += stepY;
                    distance = tMaxY;
                    tMaxY += tDeltaY;
                }
                else
                {
                    cell.Z += stepZ;
                    distance = tMaxZ;
                    tMaxZ += tDeltaZ;
                }
            }
            return false;
        }

        public static bool FindTarget(float maxDistance, ref Vector3i? target, ref Vector3i? adjacent, ref float distance, Vector3 look, Vector3 origin)
        {
            Vector3i hit, previous;
            float d;
            bool activeNeighbor;
            if (!Walk(origin, look, maxDistance, null, out hit, out previous, out d, out activeNeighbor))
                return false;
            target = hit;
            adjacent = previous;
            distance = d;
            return true;
        }

        /// <summary>
        /// Like FindTarget, but building goes on from activeVoxel (the last voxel placed): a ray
        /// through a free face-neighbour of it targets that neighbour as the placement cell.
        /// </summary>
        public static bool FindTarget_ActiveVoxel(float maxDistance, ref Vector3i? target, ref Vector3i? adjacent, ref float distance, Vector3 look, Vector3 origin, Vector3i activeVoxel, ref bool isActiveVoxelNeighbor)
        {
            Vector3i hit, previous;
            float d;
            bool activeNeighbor;
            if (!Walk(origin, look, maxDistance, activeVoxel, out hit, out previous, out d, out activeNeighbor))
                return false;
            target = hit;
            adjacent = previous;
            distance = d;
            isActiveVoxelNeighbor = activeNeighbor;
            return true;
        }

        /// <summary>
        /// targetVoxel is the voxel hit (null on a miss) and hitPoint where the ray enters it.
        /// </summary>
        public static void FindVoxelTarget(out Vector3i? targetVoxel, out Vector3 hitPoint, Vector3 origin, Vector3 direction, float distance)
        {
            targetVoxel = FindVoxelTarget(origin, direction, distance, out hitPoint);
        }

        public static Vector3i? FindVoxelTarget(Vector3 origin, Vector3 direction, float distance, out Vector3 hitPoint)
        {
            Vector3i hit, previous;
            float d;
            bool activeNeighbor;
            bool found = Walk(origin, direction, distance, null, out hit, out previous, out d, out activeNeighbor);
            hitPoint = origin + Vector3.Normalize(direction) * (found ? d : distance);
            if (!found)
                return null;
            return hit;
        }
    }
}

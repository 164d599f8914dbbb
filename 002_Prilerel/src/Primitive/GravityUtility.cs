using Microsoft.Xna.Framework;

namespace Prilerel.Primitive
{
    /// <summary>
    /// The physics step of loose objects (dropped items).
    /// </summary>
    public static class GravityUtility
    {
        /// <summary>
        /// Adds gravity (the velocity change of one step, like the caller's per-step drag) to
        /// velocity and returns the new velocity. When moving dt seconds at it would carry the
        /// object into a voxel that is not walkable, the blocked axes stop and collided is set.
        /// </summary>
        public static Vector3 ApplyGravity(Vector3d position, Vector3 velocity, Vector3 gravity, float dt, ref bool collided)
        {
            Vector3 v = velocity + gravity;
            World.World world = World.World.WORLD;
            if (world == null)
                return v;
            Vector3 p = new Vector3((float)position.X, (float)position.Y, (float)position.Z);
            bool[] walkable = TerrainSystem.VET_TerrainSystem._voxelCodex.Walkable;
            if (!walkable[world.VoxelAt(p + new Vector3(v.X * dt, 0, 0))])
            {
                v.X = 0;
                collided = true;
            }
            if (!walkable[world.VoxelAt(p + new Vector3(0, v.Y * dt, 0))])
            {
                v.Y = 0;
                collided = true;
            }
            if (!walkable[world.VoxelAt(p + new Vector3(0, 0, v.Z * dt))])
            {
                v.Z = 0;
                collided = true;
            }
            return v;
        }
    }
}

using System.Collections.Generic;
using Prilerel.Primitive;

namespace Prilerel.TerrainSystem
{
    /// <summary>
    /// Fills one vlock from the world seed. The world hands over a vlock with VLockX and VLockZ set
    /// and zeroed voxel data; one instance generates one vlock at a time.
    /// </summary>
    public abstract class TerrainGenerator
    {
        /// <summary>
        /// Writes the voxels, height map and lights of vlock and appends nest positions (world
        /// coordinates) to mobSpawnPoints, which may be null.
        /// </summary>
        public abstract void Generate(VLockData vlock, List<Vector3i> mobSpawnPoints);
    }
}

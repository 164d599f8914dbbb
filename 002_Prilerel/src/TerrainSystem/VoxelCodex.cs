namespace Prilerel.TerrainSystem
{
    /// <summary>
    /// Tables derived from the loaded VoxelTypeCodex for quick lookups; filled by
    /// VoxelTypeCodex.Initialize.
    /// </summary>
    public static class VoxelCodex
    {
        /// <summary>
        /// Passable (air-like) voxel types, indexed by voxel byte.
        /// </summary>
        public static bool[] Walkable = new bool[256];
    }
}

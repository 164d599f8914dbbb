using Prilerel.Primitive;

namespace SpaceMiner.XM_TerrainSystem
{
    /// <summary>
    /// The player's crash at the spawn point: the ground within Radius is scorched to ash and a
    /// two-voxel wall of crash foam rings it.
    /// </summary>
    public class CrashSite : XenoStructure
    {
        const int Radius = 6;

        public CrashSite(Vector3i location)
            : base(location)
        {
        }

        public override bool TestLocationInVlock(VLockData vlock)
        {
            int x = vlock.VLockX * 16, z = vlock.VLockZ * 16;
            return StructureLocation.X + Radius >= x && StructureLocation.X - Radius < x + 16 &&
                   StructureLocation.Z + Radius >= z && StructureLocation.Z - Radius < z + 16;
        }

        public override void BuildStructure(VLockData vlock, NorriraBiome_TerrainSystem terrainSystem)
        {
            // The centre relative to this vlock; it may lie in a neighbouring one.
            int cx = StructureLocation.X - vlock.VLockX * 16;
            int cz = StructureLocation.Z - vlock.VLockZ * 16;
            for (int x = 0; x < 16; x++)
                for (int z = 0; z < 16; z++)
                {
                    int dx = cx - x, dz = cz - z;
                    int dist = (int)System.Math.Sqrt(dx * dx + dz * dz);
                    int ground = vlock.HeightMap[z * 16 + x];
                    if (dist < Radius)
                        SetVoxel(vlock, x, ground, z, (byte)ZalbeTo.VoxelType.ASH);
                    else if (dist == Radius)
                    {
                        SetVoxel(vlock, x, ground + 1, z, (byte)ZalbeTo.VoxelType.CRASH_FOAM);
                        SetVoxel(vlock, x, ground + 2, z, (byte)ZalbeTo.VoxelType.CRASH_FOAM);
                    }
                }
        }
    }
}

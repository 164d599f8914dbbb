using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using GlobalHelpers = Prilerel.GlobalHelpers;

namespace SpaceMiner.XM_TerrainSystem
{
    /// <summary>
    /// The xeno pillar the first bot waits on: a 3 x 3 column of xenotech wall from the ground up
    /// to the location's height, with a xeno light on top. The bot is placed on the pillar.
    /// </summary>
    public class XenoBotPilon : XenoStructure
    {
        public XenoBotPilon(Vector3i location)
            : base(location)
        {
        }

        public override bool TestLocationInVlock(VLockData vlock)
        {
            int x = vlock.VLockX * 16, z = vlock.VLockZ * 16;
            return StructureLocation.X + 1 >= x && StructureLocation.X - 1 < x + 16 &&
                   StructureLocation.Z + 1 >= z && StructureLocation.Z - 1 < z + 16;
        }

        public override void BuildStructure(VLockData vlock, NorriraBiome_TerrainSystem terrainSystem)
        {
            int top = StructureLocation.Y;
            for (int x = StructureLocation.X - 1; x <= StructureLocation.X + 1; x++)
                for (int z = StructureLocation.Z - 1; z <= StructureLocation.Z + 1; z++)
                {
                    if ((x >> 4) != vlock.VLockX || (z >> 4) != vlock.VLockZ)
                        continue;
                    for (int y = vlock.HeightMap[(z & 15) * 16 + (x & 15)]; y <= top; y++)
                        SetVoxel(vlock, x, y, z, (byte)ZalbeTo.VoxelType.XENOTECH_WALL);
                    if (x == StructureLocation.X && z == StructureLocation.Z)
                    {
                        SetVoxel(vlock, x, top, z, (byte)ZalbeTo.VoxelType.XENOLIGHT);
                        // The first bot stands on the pillar (GameWorld places it once).
                        GlobalHelpers.botPosition = new Vector3(x + 0.5f, top + 1, z + 0.5f);
                    }
                }
        }
    }
}

namespace Prilerel.TerrainSystem
{
    /// <summary>
    /// Terrain dimensions: a vlock is XZVox voxels along X and Z and YVox voxels high.
    /// </summary>
    public static class TC_Const
    {
        public const int XZVox = 16;
        public const int YVox = 256;
    }
}

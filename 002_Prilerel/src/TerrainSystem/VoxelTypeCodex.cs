using System;

namespace Prilerel.TerrainSystem
{
    /// <summary>
    /// Per voxel type properties; every table has 256 entries indexed by the voxel byte. A
    /// subclass fills them (from content) and then calls Initialize.
    /// </summary>
    public class VoxelTypeCodex
    {
        public string[] DisplayName;
        /// <summary>
        /// units in g/cc
        /// </summary>
        public int[] Density;
        /// <summary>
        /// Lets light through.
        /// </summary>
        public bool[] Translucent;
        public bool[] RadiationTranslucent;
        public bool[] IsLight;
        public bool[] IsModel;
        /// <summary>
        /// Passable (air-like), not "can stand on".
        /// </summary>
        public bool[] Walkable;
        /// <summary>
        /// 5,5,5 RGB, red in the top bits.
        /// </summary>
        public UInt16[] LightColor;
        /// <summary>
        /// 0 = not radioactive, 15 = max radioactivity.
        /// </summary>
        public byte[] RadioActivity;
        public bool[] CanDoorFrameSuck;
        public bool[] IsMobSpawn;

        /// <summary>
        /// Builds the derived tables once the subclass has filled these.
        /// </summary>
        public void Initialize()
        {
            VoxelCodex.Walkable = Walkable;
        }
    }
}

using Prilerel.TerrainSystem;

namespace Prilerel.Primitive
{
    /// <summary>
    /// One point light source: the voxel that emits it, its type and its colour.
    /// </summary>
    public struct VoxLight
    {
        public Vector3i Position;
        public byte VoxType;
        public Vector3b Color;

        /// <summary>
        /// Fills light for a light-emitting voxel type (colour from the codex) and returns true;
        /// returns false and leaves light alone for any other type.
        /// </summary>
        public static bool GetVoxLight(ZalbeTo.VoxelType type, ref VoxLight light, Vector3i position)
        {
            byte t = (byte)type;
            if (!VET_TerrainSystem._voxelCodex.IsLight[t])
                return false;
            light.Position = position;
            light.VoxType = t;
            light.Color = new Vector3b(VET_TerrainSystem._voxelCodex.LightColor[t]);
            return true;
        }
    }
}

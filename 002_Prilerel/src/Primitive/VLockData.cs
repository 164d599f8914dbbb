using System.Collections.Generic;
using Prilerel.TerrainSystem;

namespace Prilerel.Primitive
{
    /// <summary>
    /// One vlock (chunk): 16 x 16 columns of TC_Const.YVox voxels. Voxel bytes are stored at
    /// y * 256 + z * 16 + x and the height map at z * 16 + x. The int coordinate methods take
    /// positions local to the vlock; the Vector3i ones take world positions.
    /// </summary>
    public class VLockData
    {
        public int VLockX;
        public int VLockZ;
        public byte[] VoxelData = new byte[TC_Const.XZVox * TC_Const.XZVox * TC_Const.YVox];
        public byte[] HeightMap = new byte[TC_Const.XZVox * TC_Const.XZVox];

        /// <summary>
        /// Light sources in world coordinates, guarded by itself.
        /// </summary>
        internal readonly List<VoxLight> Lights = new List<VoxLight>();
        /// <summary>
        /// Raised on every change, so the draw side and the light cache can tell a stale copy.
        /// </summary>
        internal int Version;

        public VLockData(int vlockX, int vlockZ)
        {
            VLockX = vlockX;
            VLockZ = vlockZ;
        }

        public void SetVoxel(int x, int y, int z, byte type)
        {
            VoxelData[(y & (TC_Const.YVox - 1)) * 256 + (z & 15) * 16 + (x & 15)] = type;
            Version++;
        }

        public void SetVoxel(Vector3i worldPosition, byte type)
        {
            SetVoxel(worldPosition.X & 15, worldPosition.Y, worldPosition.Z & 15, type);
        }

        public byte GetVoxel_Forced(int x, int y, int z)
        {
            return VoxelData[(y & (TC_Const.YVox - 1)) * 256 + (z & 15) * 16 + (x & 15)];
        }

        /// <summary>
        /// Registers a light whose Position is a world position; a light already at that voxel is
        /// replaced.
        /// </summary>
        public void SetLightSource(VoxLight light)
        {
            lock (Lights)
            {
                RemoveLight(light.Position);
                Lights.Add(light);
            }
            Version++;
        }

        /// <summary>
        /// Places the light's voxel and registers the light; Position is local to this vlock and
        /// is turned into a world position here.
        /// </summary>
        public void SetLightSource_PreWorldCoord(VoxLight light)
        {
            SetVoxel(light.Position.X, light.Position.Y, light.Position.Z, light.VoxType);
            light.Position = new Vector3i(VLockX * 16 + (light.Position.X & 15), light.Position.Y, VLockZ * 16 + (light.Position.Z & 15));
            SetLightSource(light);
        }

        public void RemoveLightSource(Vector3i worldPosition)
        {
            lock (Lights)
                RemoveLight(worldPosition);
            Version++;
        }

        void RemoveLight(Vector3i worldPosition)
        {
            for (int i = Lights.Count - 1; i >= 0; i--)
                if (Lights[i].Position == worldPosition)
                    Lights.RemoveAt(i);
        }
    }
}

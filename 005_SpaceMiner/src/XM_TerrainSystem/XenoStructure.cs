using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;

namespace SpaceMiner.XM_TerrainSystem
{
    /// <summary>
    /// Base class for generated structures; subclasses decide where they fit and what they build.
    /// </summary>
    public class XenoStructure
    {
        public Vector3i StructureLocation { get; set; }

        public XenoStructure(Vector3i location)
        {
            StructureLocation = location;
        }

        //Alllows the structure to check to see if it goes into the Vlock.
        public virtual bool TestLocationInVlock(VLockData vlock)
        {
            // By default the structure fits no vlock.
            return false;
        }




        public virtual void BuildStructure(VLockData vlock, NorriraBiome_TerrainSystem terrainSystem)
        {
        }



        protected void BuildCircularWall(VLockData vlock, int centerX, int centerZ, int y, int radius, byte type)
        {
            // Walks every column of the 16x16 vlock; center coordinates are local to it and can
            // fall outside it.
            for (int x = 0; x < 16; ++x)
                for (int z = 0; z < 16; ++z)
                {
                    int absX = centerX - x;
                    int absZ = centerZ - z;


                    // Floors the distance, so cells from radius to just under radius+1 away are
                    // filled, giving a wall one cell thick.
                    if ((int)System.Math.Sqrt(absX * absX + absZ * absZ) == radius)
                        SetVoxel(vlock, x, y, z, type);

                }
        }




        /// <summary>
        /// Coordinates wrap into 0-15 for x and z and 0-255 for y, so out-of-range values land in
        /// the same vlock instead of throwing.
        /// </summary>
        public static void SetVoxel(VLockData vlock, int x, int y, int z, byte type)
        {
            //Bind local coords
            x &= 0xF;
            y &= 0xFF;
            z &= 0xF;

            var current = vlock.GetVoxel_Forced(x, y, z);

            //If current voxel is a light emitter,
            //check if we're trying to destroy the
            //source. If so, destroy the source and
            //the lighting object (go away!)
            if (VET_TerrainSystem._voxelCodex.IsLight[current])
            {
                // Light sources are keyed by world coordinates, built from the vlock index times
                // 16 plus the local offset.
                vlock.RemoveLightSource(new Vector3i(vlock.VLockX * 16 + x, y, vlock.VLockZ * 16 + z));
            }

            //Check if new voxel is a light emitter.
            //If so, add a new light source to the global
            //light manager and link it with the new voxel
            //at the coords.
            if (VET_TerrainSystem._voxelCodex.IsLight[type])
            {
                VoxLight light = new VoxLight
                {
                    Color = new Vector3b(VET_TerrainSystem._voxelCodex.LightColor[type]),
                    Position = new Vector3i(x, y, z),
                    VoxType = type
                };
                // A light-emitting voxel is placed through the light-source call, not through
                // SetVoxel.
                vlock.SetLightSource_PreWorldCoord(light);
            }
            else
            {
                //No light emitter, so just set it normally.
                vlock.SetVoxel(x, y, z, type);
            }
        }

        public void CreateWorldItem(string itemName, Vector3 position, Vector3 faceNormal, VLockData vlock, bool inLog)
        {
            
            // Names that are missing or not a VoxelTypeItem are ignored.
            VoxelTypeItem voxItem = ItemFactory.GetItem(itemName) as VoxelTypeItem;
            if (voxItem == null)
                return;
            
            // The voxel is always set; only the world item or log entry depends on inLog.
            SetVoxel(vlock, (int)position.X, (int)position.Y, (int)position.Z, (byte)voxItem.VoxType);
            
            if (!inLog)
            {
                voxItem.FaceNormal = faceNormal;
                voxItem.RenderPosition = position;

                //If we have a map to put them in.
                if (GameWorld.GAMEWORLD != null)
                {


                    // World item registration and light setup here use world coordinates, while
                    // SetVoxel above wraps the same position to local ones.
                    GameWorld.GAMEWORLD.WorldItems.TerrainGenItem(voxItem);

                    if (VET_TerrainSystem._voxelCodex.IsLight[(byte)voxItem.VoxType])
                    {
                        
                        VoxLight light = new VoxLight
                        {
                            Position = new Vector3i(voxItem.RenderPosition),
                            VoxType  = (byte) voxItem.VoxType,
                            Color    = ((ILightItem)voxItem).Color
                        };
                        vlock.SetLightSource(light);
                    }
                }
                else //otherwise, log the change.
                {
                    Vector3i pos = new Vector3i(position);
                    vlock.SetVoxel(pos, (byte)voxItem.VoxType);
                    // With no world loaded, the change is logged so it can be applied later.
                    VLockChangeLog.LogChange(pos.X, pos.Y, pos.Z, (byte)voxItem.VoxType);
                }
            }
        }
    }
}

using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Primitive;

namespace Prilerel.TerrainSystem
{
    /// <summary>
    /// The terrain plug-in point: the game's terrain system supplies two generators (one per
    /// world worker thread) and is told when a vlock is generated and when it goes live.
    /// </summary>
    public class VET_TerrainSystem
    {
        /// <summary>
        /// The per voxel type property tables, set by LoadContent.
        /// </summary>
        public static VoxelTypeCodex _voxelCodex;
        /// <summary>
        /// Texture tiles of the voxel faces, for the terrain drawing.
        /// </summary>
        public static BlockFaceMapper _blockFaceMapper;
        public static GraphicsDevice _graphicsDevice;

        protected TerrainGenerator _terrainGeneratorA;
        protected TerrainGenerator _terrainGeneratorB;

        public VET_TerrainSystem()
        {
        }

        public static void LoadContent(VoxelTypeCodex codex, BlockFaceMapper mapper, GraphicsDevice graphics)
        {
            _voxelCodex = codex;
            _blockFaceMapper = mapper;
            _graphicsDevice = graphics;
        }

        /// <summary>
        /// Generator A or B, for world worker 0 or 1.
        /// </summary>
        internal TerrainGenerator Generator(int worker)
        {
            return worker == 0 ? _terrainGeneratorA : _terrainGeneratorB;
        }

        /// <summary>
        /// Called on the main thread when vlock goes live, with the nest positions its generation
        /// produced and the positions of its model voxels (items), both in world coordinates.
        /// </summary>
        public virtual void SyncItems(VLockData vlock, List<Vector3i> mobSpawnPoints, List<Vector3i> itemVects)
        {
        }

        /// <summary>
        /// Reported by a generator once it has generated the terrain of vlock (before the change
        /// log is applied), for structures to be built into it.
        /// </summary>
        public virtual void VLockGenerated(VLockData vlock)
        {
        }
    }
}

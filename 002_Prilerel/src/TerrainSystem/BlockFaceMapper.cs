using Microsoft.Xna.Framework;

namespace Prilerel.TerrainSystem
{
    /// <summary>
    /// Maps a voxel type and face to the texture coordinates of its tile in the texture sheet.
    /// </summary>
    public class BlockFaceMapper
    {
        /// <summary>
        /// Per type and face (type * 6 + face): the tile's top-left U, V and its width, height.
        /// </summary>
        readonly Vector4[] _faces = new Vector4[256 * 6];

        public static BlockFaceMapper AllocateBlockFaceMapper(VETTextureSheetDef sheetDef)
        {
            BlockFaceMapper mapper = new BlockFaceMapper();
            int perRow = sheetDef.TilesPerRow > 0 ? sheetDef.TilesPerRow : 1;
            int tileCount = perRow * perRow;
            float size = 1f / perRow;
            for (int i = 0; i < mapper._faces.Length; i++)
            {
                int tile = i < sheetDef.FaceTiles.Length ? sheetDef.FaceTiles[i] : (i / 6) % tileCount;
                mapper._faces[i] = new Vector4((tile % perRow) * size, (tile / perRow) * size, size, size);
            }
            return mapper;
        }

        /// <summary>
        /// face: 0 +X, 1 -X, 2 +Y, 3 -Y, 4 +Z, 5 -Z.
        /// </summary>
        public Vector4 FaceRect(byte type, int face)
        {
            return _faces[type * 6 + face];
        }
    }
}

namespace Prilerel.TerrainSystem
{
    /// <summary>
    /// The terrain texture sheet, read from WorldTextures XML: the colour, normal and specular
    /// textures, a square grid of TilesPerRow x TilesPerRow tiles, and per voxel type the tile of
    /// each face.
    /// </summary>
    public class VETTextureSheetDef
    {
        public string ColorTexture;
        public string NormalTexture;
        public string SpecularTexture;
        public int TilesPerRow = 8;
        /// <summary>
        /// Six tile numbers per voxel type (+X, -X, +Y, -Y, +Z, -Z), type after type; types past
        /// the end of the list use tile type % tile count on every face.
        /// </summary>
        public int[] FaceTiles = new int[0];
    }
}

namespace SpaceMiner.XM_TerrainSystem {
    /// <summary>
    /// An enumeration of the structure types, this is used to generate the world structures
    /// </summary>
    public enum StructureType {
        /// <summary>
        /// None is the default value for a location with no structure.
        /// </summary>
        None,
        CrashSite,
        BotTower1,
        BotPilon,
        TPTest
    }
}

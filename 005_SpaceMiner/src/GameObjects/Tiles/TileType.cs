namespace SpaceMiner.GameObjects.Tiles
{
    /// <summary>
    /// The ore tiles the ore map scatters. Each value is the voxel type byte the tile places in
    /// the world, so none may be 0 (no ore).
    /// </summary>
    public enum TileType : byte
    {
        Sulfur = (byte)ZalbeTo.VoxelType.SILICON,
        Copper = (byte)ZalbeTo.VoxelType.COPPER_ORE,
        Nickel = (byte)ZalbeTo.VoxelType.ALUMINUM_ORE,
        Iron = (byte)ZalbeTo.VoxelType.IRON_ORE,
        Arkenium = (byte)ZalbeTo.VoxelType.GOLD_ORE,
        Cobalt = (byte)ZalbeTo.VoxelType.TITANIUM_ORE,
        Grayfelt = (byte)ZalbeTo.VoxelType.ENDURIUM_ORE_LOW,
        Uranium = (byte)ZalbeTo.VoxelType.ENDURIUM_ORE_HIGH,
        UraniumII = (byte)ZalbeTo.VoxelType.DIAMOND,
    }
}

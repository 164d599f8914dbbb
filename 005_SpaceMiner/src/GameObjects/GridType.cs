using System;

namespace SpaceMiner.GameObjects{
    /// <summary>
    /// Grid types that detail the grids available to the player
    /// </summary>
    [Flags]
    public enum GridType {
        /// <summary>
        /// Flag values are powers of two so that a grid item can combine roles, for example Supply
        /// | Load is 0x05.
        /// </summary>
        Supply = 0x01,
        Relay = 0x02,
        Load = 0x04
    }
}

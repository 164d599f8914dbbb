using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner.GameObjects.Mobs {
    /// <summary>
    /// The avatar type and their associated meshes / animations.
    /// </summary>
    public enum SMEntityType : byte {
        /// <summary>
        /// Values are fixed bytes, so keep them stable where they are stored or sent as bytes.
        /// </summary>
        HUNTER = 0x00,
        NESTSWARMER = 0x01,
        TURRET_ONE = 0x02,

    }
}

using Microsoft.Xna.Framework;

namespace Prilerel.RenderProcessors
{
    /// <summary>
    /// Per voxel type tables for the terrain's vertices.
    /// </summary>
    public static class VertexLightProcessor
    {
        /// <summary>
        /// Indexed by voxel type: true where light and sight pass through (air, glass, water).
        /// Copied from VoxelTypeCodex.Translucent when a world's terrain renderer starts.
        /// </summary>
        public static bool[] _translucentTypes = new bool[256];

        /// <summary>
        /// A stable colour for a voxel type, spread over the hues by the type number so that
        /// neighbouring types differ.
        /// </summary>
        public static Color VoxelColor(byte type)
        {
            float hue = (type * 0.618034f) % 1f;
            Vector3 rgb = new Vector3(
                System.Math.Abs(hue * 6f - 3f) - 1f,
                2f - System.Math.Abs(hue * 6f - 2f),
                2f - System.Math.Abs(hue * 6f - 4f));
            rgb = Vector3.Clamp(rgb, Vector3.Zero, Vector3.One);
            // Pastel: halfway to grey, so textures-less terrain is not garish.
            return new Color(Vector3.Lerp(rgb, new Vector3(0.55f), 0.5f));
        }
    }
}

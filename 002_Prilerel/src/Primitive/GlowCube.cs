using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Primitive
{
    /// <summary>
    /// A highlight cube around one voxel, drawn by EffectsHelper.RenderGlowCube at Position (the
    /// voxel's minimum corner in world units). GlowCubeAnimate also uses it for timed glows.
    /// </summary>
    public class GlowCube
    {
        /// <summary>
        /// The six face normals: +X, -X, +Y, -Y, +Z, -Z.
        /// </summary>
        public static readonly Vector3[] FaceNormals = { Vector3.Right, Vector3.Left, Vector3.Up, Vector3.Down, Vector3.Backward, Vector3.Forward };

        /// <summary>
        /// The four corners of each face of the unit cube from 0 to 1, in order around the face.
        /// </summary>
        public static readonly Vector3[][] FaceCorners = new Vector3[6][];

        public GraphicsDevice GraphicsDevice { get; private set; }
        public Vector3 Position;

        /// <summary>
        /// For a timed glow: its size, how long it lasts, its age and its colours.
        /// </summary>
        public float Scale = 1f;
        public float Duration;
        public float Age;
        public Vector4 EdgeColor, CentreColor, CrackColor;

        static GlowCube()
        {
            for (int f = 0; f < 6; f++)
            {
                Vector3 n = FaceNormals[f];
                Vector3 u = n.Y != 0 ? Vector3.Right : Vector3.Up;
                Vector3 v = Vector3.Cross(n, u);
                Vector3 c = new Vector3(0.5f) + n * 0.5f;
                FaceCorners[f] = new[] { c - (u + v) * 0.5f, c + (u - v) * 0.5f, c + (u + v) * 0.5f, c - (u - v) * 0.5f };
            }
        }

        public GlowCube(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
        }
    }
}

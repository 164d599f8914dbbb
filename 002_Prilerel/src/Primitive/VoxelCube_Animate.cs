using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Prilerel.Primitive
{
    /// <summary>
    /// Ghosts of removed voxels that shrink and fade over FadeTime. The world adds one when a
    /// voxel is cleared; EffectsHelper.RenderVoxelCubesGlass draws them in the glass pass.
    /// </summary>
    public static class VoxelCube_Animate
    {
        public const float FadeTime = 0.4f;

        public static readonly List<Vector3i> Positions = new List<Vector3i>();
        public static readonly List<byte> Types = new List<byte>();
        public static readonly List<float> Ages = new List<float>();

        public static void Add(Vector3i position, byte voxType)
        {
            lock (Positions)
            {
                Positions.Add(position);
                Types.Add(voxType);
                Ages.Add(0f);
            }
        }

        public static void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            lock (Positions)
            {
                for (int i = Ages.Count - 1; i >= 0; i--)
                {
                    Ages[i] += dt;
                    if (Ages[i] < FadeTime)
                        continue;
                    Positions.RemoveAt(i);
                    Types.RemoveAt(i);
                    Ages.RemoveAt(i);
                }
            }
        }
    }
}

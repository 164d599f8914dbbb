using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Primitive
{
    /// <summary>
    /// Glows that fade out over a set time, such as the flash on a newly placed block. Queued
    /// here and drawn by EffectsHelper.RenderGlowCubes.
    /// </summary>
    public static class GlowCubeAnimate
    {
        public static readonly List<GlowCube> Cubes = new List<GlowCube>();
        static GraphicsDevice _graphicsDevice;

        /// <summary>
        /// True while any glow is live.
        /// </summary>
        public static bool RenderReady { get { return Cubes.Count > 0; } }

        public static void Init(GraphicsDevice graphicsDevice)
        {
            _graphicsDevice = graphicsDevice;
            Cubes.Clear();
        }

        /// <summary>
        /// Glows the voxel whose minimum corner is position for duration seconds.
        /// </summary>
        public static void GlowACube(Vector3 position, float scale, float duration, Vector4 edgeColor, Vector4 centreColor, Vector4 crackColor)
        {
            Cubes.Add(new GlowCube(_graphicsDevice)
            {
                Position = position,
                Scale = scale,
                Duration = duration,
                EdgeColor = edgeColor,
                CentreColor = centreColor,
                CrackColor = crackColor,
            });
        }

        public static void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = Cubes.Count - 1; i >= 0; i--)
            {
                Cubes[i].Age += dt;
                if (Cubes[i].Age >= Cubes[i].Duration)
                    Cubes.RemoveAt(i);
            }
        }
    }
}

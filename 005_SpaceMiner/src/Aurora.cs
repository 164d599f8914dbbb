/*
 * Draws an animated, textured aurora quad in the 3D scene with a custom effect. LoadContent must
 * run once before Draw: it loads the effect and texture, caches the effect parameter handles and
 * builds a six-vertex quad. Draw then sets the world, view and projection matrices and the
 * time-driven blend and noise values, and draws two triangles for each pass. All state is static,
 * so every caller shares one effect, texture and vertex array.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.GameObjects;
#endregion

namespace SpaceMiner
{
    class Aurora
    {
        /// <summary>
        /// Captured in LoadContent and used by Draw, so calling Draw before LoadContent fails on a
        /// null device.
        /// </summary>
        private static GraphicsDevice _graphicsDevice = null;

        /// <summary>
        /// Filled in LoadContent as two triangles, vertices 0 to 2 and 3 to 5, drawn as a triangle
        /// list.
        /// </summary>
        private static VertexPositionTexture[] _verts = null;
        private static Effect _Effect = null;
        /// <summary>
        /// The parameter handles are looked up by name once in LoadContent, so Draw only sets their
        /// values.
        /// </summary>
        private static EffectParameter xView_Parameter = null;
        private static EffectParameter xProjection_Parameter = null;
        private static EffectParameter xWorld_Parameter = null;
        private static EffectParameter xTextureColor_Parameter = null;
        private static EffectParameter xBlendAmount_Parameter = null;
        private static EffectParameter xColorNoise_Parameter = null;
        private static EffectParameter xWiggleNoise_Parameter = null;
        private static EffectParameter xColor1_Parameter = null;
        private static EffectParameter xColor2_Parameter = null;
        private static EffectParameter xAlphaAmount = null;
        /// <summary>
        /// Length of one blend cycle in minutes, because Draw divides TotalMinutes by it.
        /// </summary>
        private const float CYCLETIME = 1f;
        private static Microsoft.Xna.Framework.Color color1;
        private static Microsoft.Xna.Framework.Color color2;
        private static Texture2D auroraTexture;
        public static void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
            _Effect = content.Load<Effect>("Auroraeffects");
            _graphicsDevice = graphicsDevice;
            auroraTexture = content.Load<Texture2D>("Aurora//Aurora3");
            EffectParameterCollection Temp = _Effect.Parameters;
            xView_Parameter             = Temp["xView"];
            xProjection_Parameter       = Temp["xProjection"];
            xWorld_Parameter            = Temp["xWorld"];
            xTextureColor_Parameter     = Temp["xTexture"];
            xBlendAmount_Parameter      = Temp["blendAmount"];
            xColorNoise_Parameter       = Temp["colorNoise"];
            xWiggleNoise_Parameter      = Temp["wiggleNoise"];
            xColor1_Parameter           = Temp["auroracolor1"];
            xColor2_Parameter           = Temp["auroracolor2"];
            xAlphaAmount                = Temp["alphaAmount"];
            _verts = new VertexPositionTexture[6];

            // Together the vertices span an 80 by 20 quad in the XZ plane at Y = 10, corners at x
            // = ±40 and z = ±10.
            _verts[0].Position.X = -40f;
            _verts[0].Position.Y = 10;
            _verts[0].Position.Z = -10;
            _verts[2].Position.X = 40;
            _verts[2].Position.Y = 10;
            _verts[2].Position.Z = 10;
            _verts[1].Position.X = -40;
            _verts[1].Position.Y = 10;
            _verts[1].Position.Z = 10;
            _verts[3].Position.X = -40;
            _verts[3].Position.Y = 10;
            _verts[3].Position.Z = -10;
            _verts[5].Position.X = 40;
            _verts[5].Position.Y = 10;
            _verts[5].Position.Z = -10;
            _verts[4].Position.X = 40;
            _verts[4].Position.Y = 10;
            _verts[4].Position.Z = 10;

            // U runs 0 to 1 from x = -40 to x = 40, and V is 1 at z = -10 and 0 at z = 10, so the
            // texture covers the quad once.
            _verts[0].TextureCoordinate.X = 0;
            _verts[0].TextureCoordinate.Y = 1;
            _verts[2].TextureCoordinate.X = 1;
            _verts[2].TextureCoordinate.Y = 0;
            _verts[1].TextureCoordinate.X = 0;
            _verts[1].TextureCoordinate.Y = 0;
            _verts[3].TextureCoordinate.X = 0;
            _verts[3].TextureCoordinate.Y = 1;
            _verts[5].TextureCoordinate.X = 1;
            _verts[5].TextureCoordinate.Y = 1;
            _verts[4].TextureCoordinate.X = 1;
            _verts[4].TextureCoordinate.Y = 0;
            // Float channels in the order r, g, b, a: color1 is mostly blue and color2 mostly
            // green, both opaque.
            color1 = new Microsoft.Xna.Framework.Color(0, 0.1f, 1f, 1f);
            color2 = new Microsoft.Xna.Framework.Color(0, 0.5f, 0.1f, 1f);
        }

        /// <summary>
        /// Culling is off so the quad is drawn whichever side faces the camera.
        /// </summary>
        static RasterizerState rs_Cull_None = new RasterizerState()
        {
            CullMode = CullMode.None
        };

        public static void Draw(GameTime gameTime, PlayerController player)
        {
            _Effect.CurrentTechnique = _Effect.Techniques["AuroraGlow"];

            _graphicsDevice.BlendState = BlendState.AlphaBlend;
            // DepthRead tests against the depth buffer without writing to it, so the blended quad
            // does not hide geometry drawn after it.
            _graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            // Scale 10 makes the quad 800 by 200 and lifts it from Y = 10 to Y = 100; it is then
            // rotated about X by 0.8888888 × 90° = 80° and moved to (1, 20, 100).
            xWorld_Parameter            .SetValue(Microsoft.Xna.Framework.Matrix.CreateScale(10) * Microsoft.Xna.Framework.Matrix.CreateRotationX(MathHelper.PiOver2 * 0.8888888f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Vector3(1, 20, 100)));
            xView_Parameter             .SetValue(player.Camera.viewMatrix);
            xProjection_Parameter       .SetValue(player.Camera.projectionMatrix);
            xTextureColor_Parameter     .SetValue(auroraTexture);

            float BlendAmount;
            // Fraction of the current one-minute cycle: at 2.25 minutes, 2.25 % 1 = 0.25, so the
            // value ramps from 0 to 1 and wraps each minute.
            BlendAmount = (((float)gameTime.TotalGameTime.TotalMinutes % CYCLETIME) / CYCLETIME);
            xBlendAmount_Parameter      .SetValue(BlendAmount);
            // Slow sine in the range -1 to 1 whose period is 2π / 0.01, about 628 seconds.
            xColorNoise_Parameter       .SetValue((float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 0.01f));
            xWiggleNoise_Parameter      .SetValue(0.03f);
            // Unlike the other parameters, fTimer is looked up by name on every draw.
            _Effect.Parameters["fTimer"].SetValue((float)gameTime.TotalGameTime.TotalSeconds / 3f);
            xAlphaAmount                .SetValue(1f);
            xColor1_Parameter           .SetValue(color1.ToVector4());
            xColor2_Parameter           .SetValue(color2.ToVector4());
            _graphicsDevice.RasterizerState = rs_Cull_None;
            foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Six vertices make 6 / 3 = 2 triangles.
                _graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _verts, 0, (6) / 3);
            }
        }
    }
}

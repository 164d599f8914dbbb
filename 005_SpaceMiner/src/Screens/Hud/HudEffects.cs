/*
 * Draws HUD elements through one shader effect, "hudEffects". Each method picks a technique, fills
 * its parameters and then draws. The flat methods share a two-triangle unit quad and a fixed
 * orthographic 1280x720 camera, so mWorld scales and places the quad in pixels, with y measured up
 * from the bottom. RenderHudTextureOnSphere instead draws a helmet hemisphere model through a
 * perspective camera placed at its centre. The constructor must run first: it loads content,
 * caches parameter handles and fills the static sphere fields and EffectsHelper. Blend and depth
 * states, and the no-cull rasterizer, stay set on the device after most calls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using static SpaceMiner.GameObjects.Player;
using Prilerel;

namespace SpaceMiner.Screens.Hud
{
    class HudEffects
    {
        #region Private Members

        Effect _Effect;
        Texture2D glassTexture;
        Texture2D fogTex;

        Matrix _viewMatrix;
        Matrix _projectionMatrix;
        Matrix _SphereViewMatrix;
        Matrix _SphereProjectionMatrix;

        /// <summary>
        /// These are static, so every instance shares them, and each construction overwrites them.
        /// </summary>
        public static Model ms_HudSphere;
        public static Matrix[] ms_HudTransforms = null;

        GraphicsDevice _graphicsDevice;

        VertexPositionTexture[] _verts;

        /// <summary>
        /// Handles are looked up once in the constructor, so these names must exist in the effect.
        /// Other parameters are looked up by name on every call.
        /// </summary>
        EffectParameter xView_Parameter;
        EffectParameter xProjection_Parameter;
        EffectParameter xWorld_Parameter;
        EffectParameter xTextureColor_Parameter;
        EffectParameter xTextureNorm_Parameter;
        EffectParameter xGlowThreshold_Parameter;
        EffectParameter xGlowColor_Parameter;
        EffectParameter xLightDir;
        EffectParameter xSineOffset;
        EffectParameter xSineFreq;

        /// <summary>
        /// No-cull state used by the flat methods other than RenderHudImage, so the quad draws
        /// whatever its winding.
        /// </summary>
        RasterizerState rs_cullNone = new RasterizerState() { CullMode = CullMode.None };
        #endregion

        /// <summary>
        /// Points to the most recently constructed instance.
        /// </summary>
        public static HudEffects EffectsHelper = null;

        private static RasterizerState _rs = new RasterizerState() { CullMode = CullMode.None }; 
        /// <summary>
        /// A new RasterizerState has the default counter-clockwise culling; RenderHudImage restores
        /// it after drawing.
        /// </summary>
        private static RasterizerState _rs_Def = new RasterizerState();

        public HudEffects(Game xnaGame)
        {
            EffectsHelper = this;

            _graphicsDevice = xnaGame.GraphicsDevice;
            _Effect = xnaGame.Content.Load<Effect>("hudEffects");

            ms_HudSphere = xnaGame.Content.Load<Model>("SkySphere\\HelmetHemisphere");
            glassTexture = xnaGame.Content.Load<Texture2D>("HUD\\HUD_FS_Glass");
            fogTex = xnaGame.Content.Load<Texture2D>("HUD\\Fog");

            // The absolute bone transforms are copied once here; each mesh is later placed by its
            // parent bone's entry.
            ms_HudTransforms = new Matrix[ms_HudSphere.Bones.Count];
            ms_HudSphere.CopyAbsoluteBoneTransformsTo(ms_HudTransforms);

            EffectParameterCollection p = _Effect.Parameters;
            xView_Parameter = p["xView"];

            // The origin is the bottom-left corner. The camera sits at z=50 looking at the origin,
            // so a quad at z=0 lies inside the 0.1..100 depth range.
            _projectionMatrix = Matrix.CreateOrthographicOffCenter(0, 1280, 0, 720, .1f, 100.0f);
            _viewMatrix = Matrix.CreateLookAt(new Vector3(0, 0, 50), new Vector3(0, 0, 0), new Vector3(0, 1, 0));

            // 45-degree field of view, using the viewport aspect ratio read once at construction.
            _SphereProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                                        _graphicsDevice.Viewport.AspectRatio, 0.01f, 300.0f);

            // The camera sits at the hemisphere's centre, looking along +Y, with +Z as its up
            // direction.
            _SphereViewMatrix = Matrix.CreateLookAt(new Vector3(0, 0, 0), Vector3.Up, Vector3.Backward);


            xProjection_Parameter = p["xProjection"];
            xWorld_Parameter = p["xWorld"];
            xTextureColor_Parameter = p["xTexture"];
            xTextureNorm_Parameter = p["xTextureNorm"];
            xGlowThreshold_Parameter = p["xGlowThreshold"];
            xGlowColor_Parameter = p["xGlowColor"];
            xLightDir = p["LightDirection"];

            xSineOffset = p["sineOffset"];
            xSineFreq = p["sineFreq"];
            
            // Triangles (0,1,2) and (3,4,5) cover the unit square: (0,0)-(0,1)-(1,1) and
            // (0,0)-(1,1)-(1,0). V is 1 minus Y, so the top of the texture lands at the top of the
            // quad under this y-up projection.
            _verts = new VertexPositionTexture[6];

            _verts[0].Position.X = 0.0f;
            _verts[0].Position.Y = 0.0f;

            _verts[2].Position.X = 1.0f;
            _verts[2].Position.Y = 1.0f;

            _verts[1].Position.X = 0.0f;
            _verts[1].Position.Y = 1.0f;

            _verts[3].Position.X = 0.0f;
            _verts[3].Position.Y = 0.0f;

            _verts[5].Position.X = 1.0f;
            _verts[5].Position.Y = 0.0f;

            _verts[4].Position.X = 1.0f;
            _verts[4].Position.Y = 1.0f;

            _verts[0].TextureCoordinate.X = 0.0f;
            _verts[0].TextureCoordinate.Y = 1.0f;

            _verts[2].TextureCoordinate.X = 1.0f;
            _verts[2].TextureCoordinate.Y = 0.0f;

            _verts[1].TextureCoordinate.X = 0.0f;
            _verts[1].TextureCoordinate.Y = 0.0f;

            _verts[3].TextureCoordinate.X = 0.0f;
            _verts[3].TextureCoordinate.Y = 1.0f;

            _verts[5].TextureCoordinate.X = 1.0f;
            _verts[5].TextureCoordinate.Y = 1.0f;

            _verts[4].TextureCoordinate.X = 1.0f;
            _verts[4].TextureCoordinate.Y = 0.0f;
        }

        public void RenderHudImage(Texture2D texture, Matrix mWorld)
        {
            _Effect.CurrentTechnique = _Effect.Techniques["Textured"];

            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.None;

            xView_Parameter.SetValue(_viewMatrix);
            xProjection_Parameter.SetValue(_projectionMatrix);

            xWorld_Parameter.SetValue(mWorld);

            xTextureColor_Parameter.SetValue(texture);

            _graphicsDevice.RasterizerState = _rs;

            foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // A primitive count of 2 with TriangleList reads all six vertices.
                _graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _verts, 0, 2);
            }

            _graphicsDevice.RasterizerState = _rs_Def;
        }

        public void RenderHudTextureOnSphere(Texture2D texture, bool doNoise, float prAmount, GameTime gameTime)
        {
            // fTimer takes total game seconds and fNoiseAmount is fixed at 0.01. These are set by
            // name on every call.
            _Effect.CurrentTechnique = _Effect.Techniques["HudSphere"];

            xView_Parameter.SetValue(_SphereViewMatrix);

            _Effect.Parameters["xTexture2"].SetValue(fogTex);
            _Effect.Parameters["doNoise"].SetValue(doNoise);
            _Effect.Parameters["minimalHud"].SetValue(true);
            _Effect.Parameters["fNoiseAmount"].SetValue(.01f);
            _Effect.Parameters["fTimer"].SetValue((float)gameTime.TotalGameTime.TotalSeconds);
            _Effect.Parameters["prAmount"].SetValue(prAmount);

            xProjection_Parameter.SetValue(_SphereProjectionMatrix);

            xTextureColor_Parameter.SetValue(texture);
            xTextureNorm_Parameter.SetValue(glassTexture);

            _graphicsDevice.BlendState = BlendState.AlphaBlend;
            _graphicsDevice.DepthStencilState = DepthStencilState.None;

            foreach (ModelMesh mesh_ in ms_HudSphere.Meshes)
            {
                foreach (ModelMeshPart part_ in mesh_.MeshParts)
                {
                    // Every part gets this effect so that mesh.Draw uses it. All parts get the
                    // same world matrix: pitch from UpDownLerp, roll from LeftRightLerp, a 0.04
                    // downward offset and the mesh's bone transform.
                    part_.Effect = _Effect;

                    xWorld_Parameter.SetValue(
                                 Matrix.CreateScale(1f) *
                                 Matrix.CreateFromYawPitchRoll(0, PlayerController.UpDownLerp, PlayerController.LeftRightLerp) *
                //If the helmet wasn't centered you could offset it here
                                 Matrix.CreateTranslation(0, -0.04f, 0) *
                                 ms_HudTransforms[mesh_.ParentBone.Index]);
                }

                mesh_.Draw();
            }

          
        }

        public void RenderInventoryStatusBar(Rectangle screenPos, float value, float transitionAlpha)
        {
            _Effect.CurrentTechnique = _Effect.Techniques["StatusBar"];

            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.None;

            xView_Parameter.SetValue(_viewMatrix);
            xProjection_Parameter.SetValue(_projectionMatrix);


            // Turns a top-left-based rectangle into this bottom-up space. For example, with
            // screenHeight 720, Y=600 and Height=40, the bottom is 640, so the quad spans 80..120
            // from the bottom.
            Matrix mWorld = Matrix.CreateScale(screenPos.Width, screenPos.Height, 1)
                                    * Matrix.CreateTranslation(new Vector3(screenPos.Left,
                                        GlobalHelpers.screenHeight - screenPos.Bottom, 0));

            xWorld_Parameter.SetValue(mWorld);

            // The fill value is passed through the glow-threshold parameter.
            xGlowThreshold_Parameter.SetValue(value);

            _graphicsDevice.RasterizerState = rs_cullNone;

            foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                _graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _verts, 0, 2);
            }
        }

        public void RenderSineWave(Texture2D texture, Matrix mWorld, float offset, float value, Color color)
        {
            _Effect.CurrentTechnique = _Effect.Techniques["SineWave"];

            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.None;

            xView_Parameter.SetValue(_viewMatrix);
            xProjection_Parameter.SetValue(_projectionMatrix);

            xWorld_Parameter.SetValue(mWorld);

            xTextureColor_Parameter.SetValue(texture);

            // offset and value go to the shader's sineOffset and sineFreq.
            xSineOffset.SetValue(offset);

            xSineFreq.SetValue(value);

            xGlowColor_Parameter.SetValue(color.ToVector4());

            _graphicsDevice.RasterizerState = rs_cullNone;

            foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                _graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _verts, 0, 2);
            }
        }

        public void RenderTrace(Texture2D texture, Matrix mWorld, float value, Color color, GameTime gameTime)
        {
          _Effect.CurrentTechnique = _Effect.Techniques["Trace"];

            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.None;

            xView_Parameter.SetValue(_viewMatrix);
            xProjection_Parameter.SetValue(_projectionMatrix);

            xWorld_Parameter.SetValue(mWorld);

            xTextureColor_Parameter.SetValue(texture);

            // The trace amount goes through the glow-threshold parameter, and the colour goes in
            // as a Vector4.
            xGlowThreshold_Parameter.SetValue(value);

            xGlowColor_Parameter.SetValue(color.ToVector4());

            _graphicsDevice.RasterizerState = rs_cullNone;

            foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                _graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _verts, 0, 2);
            }
        }

        public void RenderHudGlowImage(Texture2D texture, Texture2D textureGlow, float glowAmount, Color glowColor, Matrix mWorld)
        {
            _Effect.CurrentTechnique = _Effect.Techniques["TexturedGlow"];

            // Uses AlphaBlend where the other flat methods use NonPremultiplied. The glow texture
            // goes into the xTextureNorm slot.
            _graphicsDevice.BlendState = BlendState.AlphaBlend;
            _graphicsDevice.DepthStencilState = DepthStencilState.None;

            xView_Parameter.SetValue(_viewMatrix);
            xProjection_Parameter.SetValue(_projectionMatrix);

            xWorld_Parameter.SetValue(mWorld);

            xTextureColor_Parameter.SetValue(texture);

            xTextureNorm_Parameter.SetValue(textureGlow);

            xGlowThreshold_Parameter.SetValue(glowAmount);

            xGlowColor_Parameter.SetValue(glowColor.ToVector4());

            _graphicsDevice.RasterizerState = rs_cullNone;

            foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                _graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _verts, 0, 2);
            }
        }

        public void RenderNormalImage(Texture2D texture, Texture2D textureNormal, Vector3 LightDir, Matrix mWorld)
        {
            _Effect.CurrentTechnique = _Effect.Techniques["NormalMap"];

            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.None;

            xView_Parameter.SetValue(_viewMatrix);
            xProjection_Parameter.SetValue(_projectionMatrix);

            xWorld_Parameter.SetValue(mWorld);

            xTextureColor_Parameter.SetValue(texture);

            xTextureNorm_Parameter.SetValue(textureNormal);

            xLightDir.SetValue(LightDir);


            // Light and ambient colours are fixed values, set by name on every call.
            _Effect.Parameters["LightColor"].SetValue(new Vector4(0.7f, 0.7f, 0.8f, 1));
            _Effect.Parameters["AmbientColor"].SetValue(new Vector4(1, 1, 1, 1));


            _graphicsDevice.RasterizerState = rs_cullNone;

            foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                _graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _verts, 0, 2);
            }
        }
    }
}

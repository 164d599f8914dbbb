/*
 * Static sky renderer. LoadContent must run first: it loads the sky sphere model, a texture and
 * two effects, caches bone transforms and keeps the graphics device the draw methods use. Draw
 * renders the sphere opaque with the sky effect, rotated by the hour and blended by daylight.
 * DrawAtmosphere renders a second copy alpha-blended with scattering parameters.
 * CreateShootingStars spawns bursts of stars on a shared countdown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Prilerel.GameObjects;
using static Prilerel.GlobalHelpers;
using Prilerel.ParticleSystems;
using SpaceMiner.GameObjects;
using Prilerel.Screens;

namespace SpaceMiner
{
    public class SkySphere
    {

        public static Model ms_skySphere;
        public static Model ms_Atmosphere;
        public static Matrix[] ms_skyTransforms;
        public static Texture2D ms_skyTxtColor;
        public static Texture2D ms_skyDayTxtColor;
        public static GraphicsDevice m_graphicsDevice;
        public static Effect m_skyEffect;
        public static Effect atmosphere;

        public static float Scale = 20000.0f;

        /// <summary>
        /// Seconds until the next shooting-star burst. It starts at zero, so the first call with
        /// any elapsed time spawns at once.
        /// </summary>
        private static double spawndt = 0.0f;

        public static void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
            ms_skySphere = content.Load<Model>("SkySphere\\skysphere");
            ms_Atmosphere = content.Load<Model>("SkySphere\\skysphere");
            ms_skyDayTxtColor = content.Load<Texture2D>("SkySphere\\SkySphere5");
            m_skyEffect = content.Load<Effect>("Skyeffects");
            atmosphere = content.Load<Effect>("AtmosphereEffects");

            foreach (ModelMesh mesh in ms_skySphere.Meshes)
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.Texture = ms_skyTxtColor;
                    effect.TextureEnabled = true;
                }

            // Absolute bone transforms are copied once here; Draw reuses them for each mesh's
            // parent bone.
            ms_skyTransforms = new Matrix[ms_skySphere.Bones.Count];
            ms_skySphere.CopyAbsoluteBoneTransformsTo(ms_skyTransforms);

            m_graphicsDevice = graphicsDevice;
        }

        public static void CreateShootingStars(GameTime gameTime, Vector3 playerPos, DateTime gamePlayTime)
        {
            spawndt -= gameTime.ElapsedGameTime.TotalSeconds;
            if (spawndt < 0)
            {
                // The loop bound is recomputed on every pass, and Next(n) yields 0 to n-1 (0 when
                // n is 0 or 1). So at least two stars spawn, and at most DayOfYear % 10 + 1.
                for (int i  = 0; i < GlobalRandom.Next(gamePlayTime.DayOfYear % 10) + 2; i++)
                {
                    // Stars start 50 to 279 units back on X, 130 up and within about ±300 on Z of
                    // the player. They travel along +X at 200 with up to about ±20 drift on Y and
                    // Z.
                    ParticleSystemTask.Construct_ShootingStar(playerPos + new Vector3(-(50 + GlobalRandom.Next(230)), 130, GlobalRandom.Next(600) - 300), new Vector3(200, GlobalRandom.Next(40) - 20, GlobalRandom.Next(40) - 20), 0);
                }
                // Adding to the leftover keeps the spacing steady. The delay is 2 to 60 seconds
                // depending on the day; day 45 gives 2·(15+1) = 32 seconds.
                spawndt += 2 * ((gamePlayTime.DayOfYear % 30) + 1);
            }
        }

        public static void Draw(PlayerController player, float DaylightLevel, float hourRotation)
        {
            // The hour is offset by 12 before becoming a rotation, so hour 0 turns the sphere half
            // a revolution.
            hourRotation += 12;

            // Maps daylight between the moon intensity and 1 onto 0 to 1. With moon intensity 0.2
            // and daylight 0.6, the blend is 0.4/0.8 = 0.5.
            float skyBlend = (DaylightLevel - GameWorld.GAMEWORLD.MOONINTENSITY) / (1.0f - GameWorld.GAMEWORLD.MOONINTENSITY);
            m_skyEffect.Parameters["blendAmount"].SetValue(skyBlend);


            m_graphicsDevice.BlendState = BlendState.Opaque;

            foreach (ModelMesh mesh in ms_skySphere.Meshes)
            {

                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = m_skyEffect;
                    // The sphere is tilted 90° about X, spun by the hour and scaled by Scale. It
                    // is then lowered by (player Y − 150)/255 after scaling, so at Y 405 it drops
                    // 1 world unit.
                    m_skyEffect.Parameters["xWorld"].SetValue(Matrix.CreateRotationX(MathHelper.PiOver2) * Matrix.CreateRotationY((hourRotation / 24.0f) * MathHelper.TwoPi) * Matrix.CreateScale(Scale) * Matrix.CreateTranslation(0, -((player.Position.Y - 150f) / 255.0f), 0) * ms_skyTransforms[mesh.ParentBone.Index]);
                    m_skyEffect.Parameters["xView"].SetValue(player.Camera.viewMatrix);
                    m_skyEffect.Parameters["xProjection"].SetValue(player.Camera.projectionMatrix);
                    m_skyEffect.Parameters["xTexture"].SetValue(ms_skyDayTxtColor);
                    // The time value is game hours times π; noon gives 12π.
                    m_skyEffect.Parameters["time"].SetValue((float)GameWorld.GAMEWORLD.gameplayTime.TimeOfDay.TotalHours * MathHelper.Pi);
                }
                mesh.Draw();
            }
        }


        public static void DrawAtmosphere(PlayerController player, float DaylightLevel, float hourRotation)
        {
            m_graphicsDevice.BlendState = BlendState.AlphaBlend;


            // The inner radius is the player's height and the outer one is 2.5% larger, so fScale
            // = 1/(0.025·Y); at Y 100 that is 0.4.
            float fInnerRadius = player.Position.Y;
            float fOuterRadius = fInnerRadius * 1.025f;
            float fSkyDomeRadius = 1255.0f;
            Vector3 v3CameraPos = player.Position;
            v3CameraPos /= fSkyDomeRadius;

            int numSamples = 8; // little impact on performance
            float g = -0.999f;

            float Kr = 0.0025f; // rayleigh scattering constant
            float Km = 0.0015f; // mie scattering constant

            float fScale = 1 / (fOuterRadius - fInnerRadius);
            float fScaleDepth = 0.25f; // at what height the scattering value will reach 0.369 (if horizon)
            float fScaleOverScaleDepth = fScale / fScaleDepth;

            // The camera position was divided by the dome radius, so for any positive height it
            // falls below fInnerRadius and is raised to just above it.
            if (v3CameraPos.Y <= fInnerRadius)
                v3CameraPos.Y = fInnerRadius + 0.000001f;

            // Only the height reaches the shader; X and Z are zeroed, so horizontal movement does
            // not change these values.
            v3CameraPos.X = 0.0f;
            v3CameraPos.Z = 0.0f;

            float Kr4PI = Kr * 4.0f * (float)Math.PI;
            float Km4Pi = Km * 4.0f * (float)Math.PI;
            float KmESun = Km * 1000.0f;
            // Sun brightness factors: 30000·0.0025 = 75 for Rayleigh and 1000·0.0015 = 1.5 for
            // Mie.
            float KrESun = Kr * 30000.0f;

            // Unlike Draw, this matrix already includes view and projection. The shift of (Y −
            // 50)/128 comes before the 300× scale, so it is scaled too: at Y 178 the dome drops
            // 300 units.
            Matrix World = Matrix.CreateTranslation(0, -((player.Position.Y - 50f) / 128.0f), 0) * Matrix.CreateScale(300.0f) * player.Camera.viewMatrix * player.Camera.projectionMatrix;
            atmosphere.Parameters["WorldViewProj"].SetValue(World);

            atmosphere.Parameters["v3LightDir"].SetValue(GameWorld.GAMEWORLD.LightDir);
            atmosphere.Parameters["v3CameraPos"].SetValue(v3CameraPos);
            // One over the fourth power of 0.35, 0.57 and 0.775, for the red, green and blue
            // channels.
            atmosphere.Parameters["v3InvWavelength"].SetValue(new Vector3(1 / (float)Math.Pow(0.35f, 4), 1.0f / (float)Math.Pow(0.57f, 4), 1.0f / (float)Math.Pow(0.775f, 4)));
            atmosphere.Parameters["fCameraHeight"].SetValue(v3CameraPos.Y);
            atmosphere.Parameters["fCameraHeight2"].SetValue(v3CameraPos.Y * v3CameraPos.Y);
            atmosphere.Parameters["fInnerRadius"].SetValue(fInnerRadius);
            atmosphere.Parameters["fInnerRadius2"].SetValue(fInnerRadius * fInnerRadius);
            atmosphere.Parameters["fOuterRadius"].SetValue(fOuterRadius);
            atmosphere.Parameters["fOuterRadius2"].SetValue(fOuterRadius * fOuterRadius);

            atmosphere.Parameters["KrESun"].SetValue(KrESun);
            atmosphere.Parameters["KmESun"].SetValue(KmESun);
            atmosphere.Parameters["Kr4PI"].SetValue(Kr4PI);
            atmosphere.Parameters["Km4PI"].SetValue(Km4Pi);
            atmosphere.Parameters["g"].SetValue(g);
            atmosphere.Parameters["g2"].SetValue(g * g);
            atmosphere.Parameters["fScale"].SetValue(fScale);
            atmosphere.Parameters["fScaleDepth"].SetValue(fScaleDepth);
            atmosphere.Parameters["fScaleOverScaleDepth"].SetValue(fScaleOverScaleDepth);
            atmosphere.Parameters["fSkydomeRadius"].SetValue(fSkyDomeRadius);
            atmosphere.Parameters["numSamples"].SetValue(numSamples);
            // The same sample count is set under both parameter names.
            atmosphere.Parameters["samples"].SetValue(numSamples);

            foreach (ModelMesh mesh in ms_Atmosphere.Meshes)
            {
                for (int i = 0; i < mesh.MeshParts.Count; i++)
                {
                    mesh.MeshParts[i].Effect = atmosphere;
                }
                mesh.Draw();
            }

        }



    }
}

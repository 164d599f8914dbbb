using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Chunker.CPU;
using Prilerel.Primitive;
using Prilerel.RenderProcessors;
using Prilerel.TerrainSystem;

namespace SpaceMiner.EffectVoxMap
{
    /// <summary>
    /// Draws the voxel world and the voxel-shaped effects: terrain passes, glow cubes around
    /// targeted voxels, inventory cubes and weapon beams. Plain drawing with vertex colours.
    /// </summary>
    public static class EffectsHelper
    {
        /// <summary>
        /// A face selector of (2,0,0) means every face of a glow cube.
        /// </summary>
        static readonly Vector3 GlowFaceAll = new Vector3(2f, 0f, 0f);
        const int BeamSides = 8;
        const int BeamSegments = 8;

        static GraphicsDevice _graphicsDevice;
        static BasicEffect _effect;
        static readonly List<VertexPositionColor> _triangles = new List<VertexPositionColor>();
        static readonly List<VertexPositionColor> _lines = new List<VertexPositionColor>();

        /// <summary>
        /// Sets up the voxel drawing for the game's device. The plain renderer colours voxels by
        /// type, so the texture sheet's tiles are not read.
        /// </summary>
        public static void SetVoxEffect(Game game, VETTextureSheetDef sheetDef)
        {
            _graphicsDevice = game.GraphicsDevice;
            _effect = new BasicEffect(_graphicsDevice) { VertexColorEnabled = true, LightingEnabled = false };
            VLockRenderer.Initialize(_graphicsDevice);
        }

        public static void RenderVChunks(Camera camera, RenderList renderList, Vector3 personalDown, float dayLight, float brightness, Vector4 lightColor, float lightAmount, Vector3 lightDir, Frustrum frustum)
        {
            VLockRenderer.Render(camera, renderList, dayLight, brightness, lightColor, lightAmount, frustum, false);
        }

        public static void RenderGlassVChunks(Camera camera, RenderList renderList, Vector3 personalDown, float dayLight, float brightness, Vector4 lightColor, float lightAmount, Vector3 lightDir, Frustrum frustum)
        {
            VLockRenderer.Render(camera, renderList, dayLight, brightness, lightColor, lightAmount, frustum, true);
        }

        /// <summary>
        /// Draws the fading ghosts of removed voxels, shrinking toward their centres.
        /// </summary>
        public static void RenderVoxelCubesGlass(Matrix view, Matrix projection, Vector3 cameraPosition)
        {
            lock (VoxelCube_Animate.Positions)
                for (int i = 0; i < VoxelCube_Animate.Positions.Count; i++)
                {
                    float fade = 1f - VoxelCube_Animate.Ages[i] / VoxelCube_Animate.FadeTime;
                    Matrix world = Matrix.CreateTranslation(-0.5f, -0.5f, -0.5f) * Matrix.CreateScale(fade)
                        * Matrix.CreateTranslation(VoxelCube_Animate.Positions[i].asVector3() + new Vector3(0.5f) - cameraPosition);
                    AddCube(VertexLightProcessor.VoxelColor(VoxelCube_Animate.Types[i]) * (0.5f * fade));
                    Draw(world, view, projection, BlendState.AlphaBlend, DepthStencilState.DepthRead);
                }
        }

        /// <summary>
        /// Draws the timed glows of GlowCubeAnimate, fading out over each one's duration.
        /// </summary>
        public static void RenderGlowCubes(Camera camera)
        {
            foreach (GlowCube cube in GlowCubeAnimate.Cubes)
            {
                float fade = 1f - cube.Age / cube.Duration;
                Vector4 face = cube.EdgeColor * new Vector4(1, 1, 1, 0.3f * fade);
                RenderGlowCube(camera.viewMatrix, camera.projectionMatrix, camera.position, cube, cube.Scale, GlowFaceAll, face,
                    cube.EdgeColor * new Vector4(1, 1, 1, fade), cube.CentreColor * new Vector4(1, 1, 1, fade), cube.CrackColor * new Vector4(1, 1, 1, fade));
            }
        }

        /// <summary>
        /// Draws a glow over the voxel at cube.Position, grown by scale about its centre: the
        /// chosen face (or every face for (2,0,0)) is filled with faceColor plus the centre glow,
        /// its outline drawn in edgeColor and crossed by cracks in crackColor. The W of each
        /// colour is its opacity.
        /// </summary>
        public static void RenderGlowCube(Matrix view, Matrix projection, Vector3 cameraPosition, GlowCube cube, float scale, Vector3 faceSelector, Vector4 faceColor, Vector4 edgeColor, Vector4 centreColor, Vector4 crackColor)
        {
            Matrix world = Matrix.CreateTranslation(-0.5f, -0.5f, -0.5f) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(cube.Position + new Vector3(0.5f) - cameraPosition);
            Color fill = new Color(Premultiply(faceColor) + Premultiply(centreColor));
            Color edge = ToColor(edgeColor), crack = ToColor(crackColor);
            for (int f = 0; f < 6; f++)
            {
                if (faceSelector != GlowFaceAll && Vector3.Dot(GlowCube.FaceNormals[f], faceSelector) < 0.9f)
                    continue;
                Vector3[] c = GlowCube.FaceCorners[f];
                VLockRenderer.AddFace(_triangles, Vector3.Zero, f, fill);
                for (int k = 0; k < 4; k++)
                    AddLine(c[k], c[(k + 1) % 4], edge);
                AddLine(c[0], c[2], crack);
                AddLine(c[1], c[3], crack);
            }
            Draw(world, view, projection, BlendState.Additive, DepthStencilState.DepthRead);
        }

        /// <summary>
        /// An inventory icon: the unit cube of the voxel type at world (screen space of the
        /// orthographic camera).
        /// </summary>
        public static void RenderVoxelCube(Camera camera, Matrix world, byte voxType, float rotation)
        {
            AddCube(VertexLightProcessor.VoxelColor(voxType));
            Draw(world, camera.viewMatrix, camera.projectionMatrix, BlendState.Opaque, DepthStencilState.Default);
        }

        public static void RenderVoxelCubeGlass(Camera camera, Matrix world, byte voxType, float rotation)
        {
            AddCube(VertexLightProcessor.VoxelColor(voxType) * 0.5f);
            Draw(world, camera.viewMatrix, camera.projectionMatrix, BlendState.AlphaBlend, DepthStencilState.DepthRead);
        }

        /// <summary>
        /// A beam from start, shaped by orient (Cylinder.PointCylinder). Bands of core and pulse
        /// colour run along it, distance bands over its length, moved along by offset; the
        /// inner pulse brightens the whole beam.
        /// </summary>
        public static void RenderWeaponCylinder(Camera camera, Vector3 direction, Matrix orient, Vector3 start, Vector4 core, Vector4 pulse, Vector4 innerPulse, float offset, float distance)
        {
            for (int s = 0; s < BeamSegments; s++)
            {
                float y0 = s / (float)BeamSegments, y1 = (s + 1) / (float)BeamSegments;
                Color c0 = BeamColor(y0, core, pulse, innerPulse, offset, distance);
                Color c1 = BeamColor(y1, core, pulse, innerPulse, offset, distance);
                for (int a = 0; a < BeamSides; a++)
                {
                    float a0 = MathHelper.TwoPi * a / BeamSides, a1 = MathHelper.TwoPi * (a + 1) / BeamSides;
                    Vector3 p0 = new Vector3((float)Math.Cos(a0), 0, (float)Math.Sin(a0));
                    Vector3 p1 = new Vector3((float)Math.Cos(a1), 0, (float)Math.Sin(a1));
                    _triangles.Add(new VertexPositionColor(p0 + Vector3.Up * y0, c0));
                    _triangles.Add(new VertexPositionColor(p1 + Vector3.Up * y0, c0));
                    _triangles.Add(new VertexPositionColor(p1 + Vector3.Up * y1, c1));
                    _triangles.Add(new VertexPositionColor(p0 + Vector3.Up * y0, c0));
                    _triangles.Add(new VertexPositionColor(p1 + Vector3.Up * y1, c1));
                    _triangles.Add(new VertexPositionColor(p0 + Vector3.Up * y1, c1));
                }
            }
            Draw(orient * Matrix.CreateTranslation(start - camera.position), camera.viewMatrix, camera.projectionMatrix, BlendState.Additive, DepthStencilState.DepthRead);
        }

        static Color BeamColor(float along, Vector4 core, Vector4 pulse, Vector4 innerPulse, float offset, float distance)
        {
            float wave = 0.5f + 0.5f * (float)Math.Sin((along * distance + offset) * MathHelper.TwoPi);
            return new Color(Premultiply(Vector4.Lerp(core, pulse, wave)) + Premultiply(innerPulse) * 0.25f);
        }

        static Color ToColor(Vector4 color)
        {
            return new Color(Premultiply(color));
        }

        /// <summary>
        /// The colour scaled by its own opacity, as the XNA blend states expect.
        /// </summary>
        static Vector4 Premultiply(Vector4 color)
        {
            float alpha = MathHelper.Clamp(color.W, 0f, 1f);
            return new Vector4(color.X * alpha, color.Y * alpha, color.Z * alpha, alpha);
        }

        static void AddCube(Color color)
        {
            for (int f = 0; f < 6; f++)
                VLockRenderer.AddFace(_triangles, Vector3.Zero, f, color);
        }

        static void AddLine(Vector3 from, Vector3 to, Color color)
        {
            _lines.Add(new VertexPositionColor(from, color));
            _lines.Add(new VertexPositionColor(to, color));
        }

        /// <summary>
        /// Draws and empties the queued triangles and lines.
        /// </summary>
        static void Draw(Matrix world, Matrix view, Matrix projection, BlendState blend, DepthStencilState depth)
        {
            _graphicsDevice.BlendState = blend;
            _graphicsDevice.DepthStencilState = depth;
            _graphicsDevice.RasterizerState = RasterizerState.CullNone;
            _effect.World = world;
            _effect.View = view;
            _effect.Projection = projection;
            _effect.DiffuseColor = Vector3.One;
            _effect.Alpha = 1f;
            foreach (EffectPass pass in _effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                if (_triangles.Count > 0)
                    _graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _triangles.ToArray(), 0, _triangles.Count / 3);
                if (_lines.Count > 0)
                    _graphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, _lines.ToArray(), 0, _lines.Count / 2);
            }
            _graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            _triangles.Clear();
            _lines.Clear();
        }
    }
}

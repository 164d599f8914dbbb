using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Primitive;
using Prilerel.RenderProcessors;
using Prilerel.TerrainSystem;

namespace Prilerel.Chunker.CPU
{
    /// <summary>
    /// Plain terrain drawing: each vlock becomes a mesh of the voxel faces that touch air or
    /// glass, coloured by voxel type and shaded by face direction. Opaque and translucent voxels
    /// get separate meshes for the two passes. A mesh is rebuilt when its vlock's Version moves
    /// on, a few vlocks a frame.
    /// </summary>
    public static class VLockRenderer
    {
        const int BuildsPerFrame = 4;

        /// <summary>
        /// Brightness of each face direction (order of GlowCube.FaceNormals), so edges read.
        /// </summary>
        static readonly float[] FaceShade = { 0.8f, 0.8f, 1f, 0.5f, 0.9f, 0.9f };

        static GraphicsDevice _graphicsDevice;
        static BasicEffect _effect;
        static readonly Dictionary<VLockData, VertexBuffer> _opaque = new Dictionary<VLockData, VertexBuffer>();
        static readonly Dictionary<VLockData, VertexBuffer> _glass = new Dictionary<VLockData, VertexBuffer>();
        static readonly Dictionary<VLockData, int> _builtVersion = new Dictionary<VLockData, int>();
        static readonly List<VertexPositionColor> _opaqueVerts = new List<VertexPositionColor>();
        static readonly List<VertexPositionColor> _glassVerts = new List<VertexPositionColor>();

        /// <summary>
        /// Sets up for a device and drops any old meshes. Once the voxel codex is loaded, its
        /// translucency table is copied to VertexLightProcessor for the glass pass and aiming.
        /// </summary>
        public static void Initialize(GraphicsDevice graphicsDevice)
        {
            _graphicsDevice = graphicsDevice;
            VoxelTypeCodex codex = VET_TerrainSystem._voxelCodex;
            if (codex != null && codex.Translucent != null)
                System.Array.Copy(codex.Translucent, VertexLightProcessor._translucentTypes, System.Math.Min(codex.Translucent.Length, 256));
            _effect = new BasicEffect(graphicsDevice) { VertexColorEnabled = true, LightingEnabled = false };
            foreach (VLockData vlock in new List<VLockData>(_builtVersion.Keys))
                Drop(vlock);
        }

        /// <summary>
        /// Solid block types; air, model items (drawn by their own models) and the special
        /// codes are not part of the terrain mesh.
        /// </summary>
        public static bool IsBlock(byte type)
        {
            if (type == (byte)ZalbeTo.VoxelType.REGOLITH)
                return true;
            if (type == 0 || type >= 128)
                return false;
            VoxelTypeCodex codex = VET_TerrainSystem._voxelCodex;
            return codex == null || codex.IsModel == null || !codex.IsModel[type];
        }

        public static void Drop(VLockData vlock)
        {
            VertexBuffer buffer;
            if (_opaque.TryGetValue(vlock, out buffer) && buffer != null)
                buffer.Dispose();
            if (_glass.TryGetValue(vlock, out buffer) && buffer != null)
                buffer.Dispose();
            _opaque.Remove(vlock);
            _glass.Remove(vlock);
            _builtVersion.Remove(vlock);
        }

        /// <summary>
        /// Builds both meshes of a vlock, in coordinates local to its corner.
        /// </summary>
        static void Build(VLockData vlock)
        {
            _opaqueVerts.Clear();
            _glassVerts.Clear();
            byte[] data = vlock.VoxelData;
            int height = data.Length / 256;
            bool[] translucent = VertexLightProcessor._translucentTypes;
            for (int y = 0; y < height; y++)
                for (int z = 0; z < 16; z++)
                    for (int x = 0; x < 16; x++)
                    {
                        byte type = data[y * 256 + z * 16 + x];
                        if (!IsBlock(type))
                            continue;
                        bool glass = translucent[type];
                        Color color = VertexLightProcessor.VoxelColor(type);
                        for (int f = 0; f < 6; f++)
                        {
                            Vector3 n = GlowCube.FaceNormals[f];
                            // The underside of the bottom layer is never seen.
                            if (y == 0 && n.Y < 0)
                                continue;
                            byte next = Neighbour(vlock, data, height, x + (int)n.X, y + (int)n.Y, z + (int)n.Z);
                            // A face shows against air, and against glass unless it is the same
                            // glass.
                            if (IsBlock(next) && !(translucent[next] && next != type))
                                continue;
                            Color shaded = new Color(color.ToVector3() * FaceShade[f]);
                            AddFace(glass ? _glassVerts : _opaqueVerts, new Vector3(x, y, z), f, shaded);
                        }
                    }
            Drop(vlock);
            _opaque[vlock] = ToBuffer(_opaqueVerts);
            _glass[vlock] = ToBuffer(_glassVerts);
            _builtVersion[vlock] = vlock.Version;
        }

        /// <summary>
        /// The voxel next to a local cell; across the vlock's sides it asks the world, which
        /// answers ERROR (drawn against, like air) where nothing is loaded.
        /// </summary>
        static byte Neighbour(VLockData vlock, byte[] data, int height, int x, int y, int z)
        {
            if (y >= height)
                return 0;
            if (x >= 0 && x < 16 && z >= 0 && z < 16)
                return data[y * 256 + z * 16 + x];
            World.World world = World.World.WORLD;
            return world == null ? (byte)0 : world.VoxelAt(vlock.VLockX * 16 + x, y, vlock.VLockZ * 16 + z);
        }

        public static void AddFace(List<VertexPositionColor> vertices, Vector3 origin, int face, Color color)
        {
            Vector3[] c = GlowCube.FaceCorners[face];
            vertices.Add(new VertexPositionColor(origin + c[0], color));
            vertices.Add(new VertexPositionColor(origin + c[1], color));
            vertices.Add(new VertexPositionColor(origin + c[2], color));
            vertices.Add(new VertexPositionColor(origin + c[0], color));
            vertices.Add(new VertexPositionColor(origin + c[2], color));
            vertices.Add(new VertexPositionColor(origin + c[3], color));
        }

        static VertexBuffer ToBuffer(List<VertexPositionColor> vertices)
        {
            if (vertices.Count == 0)
                return null;
            VertexBuffer buffer = new VertexBuffer(_graphicsDevice, typeof(VertexPositionColor), vertices.Count, BufferUsage.WriteOnly);
            buffer.SetData(vertices.ToArray());
            return buffer;
        }

        /// <summary>
        /// Draws the opaque or the glass meshes of the listed vlocks that are in view. The light
        /// is the daylight, scaled by the brightness setting, plus the player's lamp.
        /// </summary>
        public static void Render(Camera camera, RenderList renderList, float dayLight, float brightness, Vector4 lightColor, float lightAmount, Frustrum frustum, bool glass)
        {
            if (_effect == null)
                return;
            int builds = 0;
            foreach (VLockData vlock in renderList.VLocks)
            {
                int version;
                bool built = _builtVersion.TryGetValue(vlock, out version);
                if (!glass && (!built || version != vlock.Version) && builds < BuildsPerFrame)
                {
                    Build(vlock);
                    builds++;
                }
            }

            Vector3 lamp = new Vector3(lightColor.X, lightColor.Y, lightColor.Z) * lightAmount * 0.3f;
            _effect.DiffuseColor = Vector3.Clamp(new Vector3(MathHelper.Max(dayLight, 0.25f) * (0.6f + brightness * 0.8f)) + lamp, Vector3.Zero, Vector3.One);
            _effect.Alpha = glass ? 0.5f : 1f;
            _effect.View = camera.viewMatrix;
            _effect.Projection = camera.projectionMatrix;
            _graphicsDevice.BlendState = glass ? BlendState.AlphaBlend : BlendState.Opaque;
            _graphicsDevice.DepthStencilState = glass ? DepthStencilState.DepthRead : DepthStencilState.Default;
            _graphicsDevice.RasterizerState = RasterizerState.CullNone;
            Dictionary<VLockData, VertexBuffer> meshes = glass ? _glass : _opaque;
            foreach (VLockData vlock in renderList.VLocks)
            {
                VertexBuffer buffer;
                if (!meshes.TryGetValue(vlock, out buffer) || buffer == null)
                    continue;
                Vector3 corner = new Vector3(vlock.VLockX * 16, 0, vlock.VLockZ * 16) - camera.position;
                BoundingBox box = new BoundingBox(corner, corner + new Vector3(16, vlock.VoxelData.Length / 256, 16));
                if (frustum.CullTest(box) == Frustrum.CullResult.Outside)
                    continue;
                _effect.World = Matrix.CreateTranslation(corner);
                _graphicsDevice.SetVertexBuffer(buffer);
                foreach (EffectPass pass in _effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    _graphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, buffer.VertexCount / 3);
                }
            }
            _graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }
    }
}

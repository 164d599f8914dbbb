using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Primitive
{
    /// <summary>
    /// A loaded XNA model with its drawing state, and the registry that finds models by key.
    /// Meshes keep their BasicEffect materials, so callers may draw the meshes themselves through
    /// ms_model and ms_transforms.
    /// </summary>
    public class BaseModel
    {
        static readonly Dictionary<string, BaseModel> ms_models = new Dictionary<string, BaseModel>();

        /// <summary>
        /// The lit material that remapModel gives every mesh part; made by LoadEffects.
        /// </summary>
        static BasicEffect ms_litEffect;

        /// <summary>
        /// Band colours by item level, for the mesh named "mesh1".
        /// </summary>
        static readonly Color[] ms_levelColors = { Color.Gray, Color.LimeGreen, Color.DeepSkyBlue, Color.MediumPurple, Color.Orange, Color.Gold };

        static readonly Vector3 DefaultLightDirection = Vector3.Normalize(new Vector3(-0.5f, -1f, -0.3f));

        public Model ms_model;
        /// <summary>
        /// Absolute bone transforms; for an animated model, those of the current frame.
        /// </summary>
        public Matrix[] ms_transforms;
        /// <summary>
        /// Scale that makes the model one unit across, so a scale of 1 fills one voxel.
        /// </summary>
        public float ScaleNorm = 1f;
        /// <summary>
        /// True once remapped to the lit material, which the coloured render form drives.
        /// </summary>
        public bool UseColor;
        public GraphicsDevice m_graphicsDevice;
        public BlendState m_blendState = BlendState.Opaque;
        public DepthStencilState m_stencilState = DepthStencilState.Default;
        /// <summary>
        /// Replaces every mesh texture when set (for example a mob's biome skin).
        /// </summary>
        public Texture2D m_texture;
        /// <summary>
        /// The bounds of all meshes in model space, used for hit tests.
        /// </summary>
        public BoundingSphere m_bounds;

        /// <summary>
        /// Inverse absolute bind pose, set by remapSkinnedModel for skinned effects.
        /// </summary>
        protected Matrix[] m_inverseBindPose;

        public static void LoadEffects(ContentManager content)
        {
            IGraphicsDeviceService service = (IGraphicsDeviceService)content.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            ms_litEffect = new BasicEffect(service.GraphicsDevice);
            ms_litEffect.LightingEnabled = true;
            ms_litEffect.PreferPerPixelLighting = true;
        }

        public static void AddModel(string key, BaseModel model)
        {
            ms_models[key] = model;
        }

        public static BaseModel GetModel(string key)
        {
            BaseModel model;
            ms_models.TryGetValue(key, out model);
            return model;
        }

        public virtual void LoadContent(GraphicsDevice graphicsDevice, ContentManager content, string asset, BlendState blendState, DepthStencilState stencilState)
        {
            m_graphicsDevice = graphicsDevice;
            m_blendState = blendState;
            m_stencilState = stencilState;
            ms_model = content.Load<Model>(asset);
            ms_transforms = new Matrix[ms_model.Bones.Count];
            ms_model.CopyAbsoluteBoneTransformsTo(ms_transforms);

            bool first = true;
            foreach (ModelMesh mesh in ms_model.Meshes)
            {
                BoundingSphere sphere = mesh.BoundingSphere.Transform(ms_transforms[mesh.ParentBone.Index]);
                m_bounds = first ? sphere : BoundingSphere.CreateMerged(m_bounds, sphere);
                first = false;
            }
            if (m_bounds.Radius > 0)
                ScaleNorm = 0.5f / m_bounds.Radius;
        }

        /// <summary>
        /// Gives every mesh part its own copy of the lit material, carrying the part's texture
        /// and colour, so the coloured render form can light it.
        /// </summary>
        public void remapModel()
        {
            foreach (ModelMesh mesh in ms_model.Meshes)
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    BasicEffect source = part.Effect as BasicEffect;
                    if (source == null)
                        continue;
                    BasicEffect lit = (BasicEffect)ms_litEffect.Clone();
                    lit.Texture = source.Texture;
                    lit.TextureEnabled = source.TextureEnabled;
                    lit.DiffuseColor = source.DiffuseColor;
                    lit.EmissiveColor = source.EmissiveColor;
                    lit.Alpha = source.Alpha;
                    lit.VertexColorEnabled = source.VertexColorEnabled;
                    part.Effect = lit;
                }
            UseColor = true;
        }

        /// <summary>
        /// The skinned form: keeps the inverse bind pose for skinned effects, then remaps the
        /// plain parts as remapModel does.
        /// </summary>
        public void remapSkinnedModel()
        {
            m_inverseBindPose = new Matrix[ms_transforms.Length];
            for (int i = 0; i < ms_transforms.Length; i++)
                m_inverseBindPose[i] = Matrix.Invert(ms_transforms[i]);
            remapModel();
        }

        public Color GetModelColor(int level)
        {
            return ms_levelColors[MathHelper.Clamp(level, 0, ms_levelColors.Length - 1)];
        }

        /// <summary>
        /// Ray test against the model's bounds placed by world. The hit must lie within
        /// rayLength of the ray's start; the normal points out of the bounds at the hit.
        /// </summary>
        public bool Intersect(Ray ray, Matrix world, float rayLength, ref Vector3 hitPoint, ref Vector3 hitNormal)
        {
            float length = ray.Direction.Length();
            if (length == 0)
                return false;
            Vector3 direction = ray.Direction / length;
            BoundingSphere bounds = m_bounds.Transform(world);
            float? distance = new Ray(ray.Position, direction).Intersects(bounds);
            if (distance == null || distance.Value > rayLength)
                return false;
            hitPoint = ray.Position + direction * distance.Value;
            hitNormal = hitPoint - bounds.Center;
            hitNormal = hitNormal.LengthSquared() > 0 ? Vector3.Normalize(hitNormal) : -direction;
            return true;
        }

        public void Render(Matrix view, Matrix proj, Matrix world)
        {
            DrawModel(view, proj, world, DefaultLightDirection, new Vector3(0.8f), new Vector3(0.4f), Vector3.Zero, Vector3.Zero, 16f, null);
        }

        /// <summary>
        /// Lit by one directional light travelling along lightDir, plus ambient.
        /// </summary>
        public void Render(Matrix view, Matrix proj, Matrix world, Vector3 lightDir, Color ambient)
        {
            DrawModel(view, proj, world, lightDir, new Vector3(0.7f), ambient.ToVector3(), Vector3.Zero, Vector3.Zero, 16f, null);
        }

        /// <summary>
        /// The coloured form. sunDirection points toward the sun and sunLevel scales it; the
        /// player's lamp (lightColor times lightAmount) shines along look; lightLevel is the voxel
        /// light at the model. The band mesh takes the colour of level.
        /// </summary>
        public void Render(Matrix view, Matrix proj, Matrix world, Vector3 sunDirection, float sunLevel, int level, GameTime gameTime, Vector3 look, Vector3 up, Vector4 lightColor, float lightAmount, float shininess, bool unlit, float brightness, Vector4 lightLevel)
        {
            Vector3 lamp = new Vector3(lightColor.X, lightColor.Y, lightColor.Z) * lightAmount;
            Vector3 ambient = Vector3.Max(new Vector3(lightLevel.X, lightLevel.Y, lightLevel.Z), new Vector3(0.15f + 0.35f * sunLevel)) * (0.5f + brightness);
            if (unlit)
                ambient = Vector3.One;
            DrawModel(view, proj, world, -sunDirection, new Vector3(sunLevel), ambient, look, lamp, shininess, GetModelColor(level));
        }

        /// <summary>
        /// Draws every mesh with its own bone transform times world. Any effect with matrices
        /// takes the view; effects with lights take the sun light and the lamp light given.
        /// </summary>
        protected void DrawModel(Matrix view, Matrix proj, Matrix world, Vector3 lightDirection, Vector3 diffuse, Vector3 ambient, Vector3 lampDirection, Vector3 lampColor, float specularPower, Color? bandColor)
        {
            m_graphicsDevice.BlendState = m_blendState;
            m_graphicsDevice.DepthStencilState = m_stencilState;
            foreach (ModelMesh mesh in ms_model.Meshes)
            {
                Matrix meshWorld = ms_transforms[mesh.ParentBone.Index] * world;
                foreach (Effect effect in mesh.Effects)
                {
                    SkinnedEffect skinned = effect as SkinnedEffect;
                    IEffectMatrices matrices = effect as IEffectMatrices;
                    if (matrices != null)
                    {
                        matrices.World = skinned != null ? world : meshWorld;
                        matrices.View = view;
                        matrices.Projection = proj;
                    }
                    IEffectLights lights = effect as IEffectLights;
                    if (lights != null)
                    {
                        lights.LightingEnabled = true;
                        lights.AmbientLightColor = ambient;
                        lights.DirectionalLight0.Enabled = true;
                        lights.DirectionalLight0.Direction = lightDirection;
                        lights.DirectionalLight0.DiffuseColor = diffuse;
                        lights.DirectionalLight0.SpecularColor = Vector3.Zero;
                        lights.DirectionalLight1.Enabled = lampColor != Vector3.Zero;
                        lights.DirectionalLight1.Direction = lampDirection;
                        lights.DirectionalLight1.DiffuseColor = lampColor;
                        lights.DirectionalLight1.SpecularColor = lampColor;
                        lights.DirectionalLight2.Enabled = false;
                    }
                    BasicEffect basic = effect as BasicEffect;
                    if (basic != null)
                    {
                        basic.SpecularPower = specularPower;
                        if (bandColor.HasValue && mesh.Name == "mesh1")
                            basic.DiffuseColor = bandColor.Value.ToVector3();
                        if (m_texture != null)
                        {
                            basic.Texture = m_texture;
                            basic.TextureEnabled = true;
                        }
                    }
                    if (skinned != null)
                    {
                        if (m_texture != null)
                            skinned.Texture = m_texture;
                        skinned.SetBoneTransforms(SkinTransforms());
                    }
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Bone matrices for a skinned effect: from the bind pose to the current pose.
        /// </summary>
        Matrix[] SkinTransforms()
        {
            Matrix[] skin = new Matrix[ms_transforms.Length];
            for (int i = 0; i < skin.Length; i++)
                skin[i] = m_inverseBindPose == null ? Matrix.Identity : m_inverseBindPose[i] * ms_transforms[i];
            return skin;
        }
    }
}

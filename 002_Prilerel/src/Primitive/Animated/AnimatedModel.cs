using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Primitive.Animated
{
    /// <summary>
    /// A model whose bones play a segment of a clip at 30 frames a second. The registered model
    /// is shared; each mob draws a copy that keeps its own pose, clip position and texture.
    /// </summary>
    public class AnimatedModel : BaseModel
    {
        public List<AnimationClip> Clips = new List<AnimationClip>();

        /// <summary>
        /// Parent index of each bone (-1 for a root), used to pose the bones from a clip.
        /// </summary>
        int[] _boneParents = new int[0];
        AnimationClip _clip;
        int _startFrame;
        int _endFrame;
        bool _loop;
        bool _reverse;
        float _time;

        /// <summary>
        /// The clip frame the bones are posed at.
        /// </summary>
        public int CurrentFrame { get; private set; }

        public AnimatedModel()
        {
        }

        /// <summary>
        /// A per-mob copy: it shares the loaded model, clips and bind pose with source, and owns
        /// its bone pose and texture.
        /// </summary>
        public AnimatedModel(AnimatedModel source)
        {
            ms_model = source.ms_model;
            ms_transforms = source.ms_transforms == null ? null : (Matrix[])source.ms_transforms.Clone();
            ScaleNorm = source.ScaleNorm;
            UseColor = source.UseColor;
            m_graphicsDevice = source.m_graphicsDevice;
            m_blendState = source.m_blendState;
            m_stencilState = source.m_stencilState;
            m_texture = source.m_texture;
            m_bounds = source.m_bounds;
            Clips = source.Clips;
            _boneParents = source._boneParents;
            m_inverseBindPose = source.m_inverseBindPose;
        }

        /// <summary>
        /// Loads the model, its bone hierarchy and the clips it carries in its Tag.
        /// </summary>
        public override void LoadContent(GraphicsDevice graphicsDevice, ContentManager content, string asset, BlendState blendState, DepthStencilState stencilState)
        {
            base.LoadContent(graphicsDevice, content, asset, blendState, stencilState);
            _boneParents = new int[ms_model.Bones.Count];
            for (int i = 0; i < _boneParents.Length; i++)
                _boneParents[i] = ms_model.Bones[i].Parent == null ? -1 : ms_model.Bones[i].Parent.Index;
            Clips = AnimationClip.FromTag(ms_model.Tag, ms_model.Bones.Count);
            // A model without takes plays one still frame: its bind pose.
            if (Clips.Count == 0)
            {
                Matrix[] bindPose = new Matrix[ms_model.Bones.Count];
                ms_model.CopyBoneTransformsTo(bindPose);
                Clips.Add(new AnimationClip("Bind pose", new[] { bindPose }));
            }
        }

        /// <summary>
        /// Binds a clip to this model's bones, taking the skeleton from model, and poses the
        /// bones at the clip's first frame.
        /// </summary>
        public void setAnimationModel(AnimatedModel model, AnimationClip clip)
        {
            _boneParents = model._boneParents;
            _clip = clip;
            ms_transforms = new Matrix[clip.Frames[0].Length];
            PoseBones(0);
        }

        /// <summary>
        /// Sets ms_transforms to the absolute transforms of the bound clip's frame. Parents come
        /// before their children, as in an XNA model.
        /// </summary>
        void PoseBones(int frame)
        {
            Matrix[] local = _clip.Frames[MathHelper.Clamp(frame, 0, _clip.FrameCount - 1)];
            for (int i = 0; i < local.Length; i++)
            {
                int parent = i < _boneParents.Length ? _boneParents[i] : -1;
                ms_transforms[i] = parent < 0 ? local[i] : local[i] * ms_transforms[parent];
            }
        }

        /// <summary>
        /// Plays frames startFrame to endFrame inclusive of the bound clip from the start (or
        /// from the end when reverse is set). keepTime carries the time already played into the
        /// new segment instead of restarting it.
        /// </summary>
        public void PlayClipSegment(int startFrame, int endFrame, bool loop, bool reverse, bool keepTime)
        {
            _startFrame = startFrame;
            _endFrame = endFrame;
            _loop = loop;
            _reverse = reverse;
            if (!keepTime)
                _time = 0;
            Advance(0);
        }

        public void Update(GameTime gameTime)
        {
            Advance((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        /// <summary>
        /// A looping segment wraps to its first frame; otherwise it stops on its last.
        /// </summary>
        void Advance(float seconds)
        {
            if (_clip == null)
                return;
            _time += seconds;
            int length = _endFrame - _startFrame + 1;
            // The small bias keeps a time of exactly n/30 s on frame n despite float rounding.
            int offset = (int)(_time * AnimationClip.FramesPerSecond + 0.001f);
            offset = _loop ? offset % length : System.Math.Min(offset, length - 1);
            CurrentFrame = _reverse ? _endFrame - offset : _startFrame + offset;
            PoseBones(CurrentFrame);
        }

        /// <summary>
        /// Draws at world (camera-relative) lit by the sun along lightDir scaled by sunLevel, the
        /// player's lamp along viewVector and the voxel light at the model.
        /// </summary>
        public void Draw(Camera camera, Matrix world, Vector3 lightDir, float sunLevel, Vector3 viewVector, Vector3 lightDirection, Vector4 lightColor, float lightAmount, Vector4 lightLevel)
        {
            Vector3 lamp = new Vector3(lightColor.X, lightColor.Y, lightColor.Z) * lightAmount;
            Vector3 ambient = Vector3.Max(new Vector3(lightLevel.X, lightLevel.Y, lightLevel.Z), new Vector3(0.15f + 0.35f * sunLevel));
            DrawModel(camera.viewMatrix, camera.projectionMatrix, world, -lightDir, new Vector3(sunLevel), ambient, viewVector, lamp, 8f, null);
        }
    }
}

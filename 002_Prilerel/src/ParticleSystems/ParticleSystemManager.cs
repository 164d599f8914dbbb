/*
 * Keeps every live particle in one list and draws it. Producer threads fill their own task lists,
 * which Register records. PushTasks takes the same locks the producers use and moves the queued
 * particles into the list, shifted by ParticleSystemOrigin. Draw then ages, moves, culls and draws
 * them as camera-facing quads through the one BasicEffect made in StaticLoadContent. Until
 * StaticLoadContent has run, Draw still ages and removes particles but draws nothing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.ParticleSystems
{
    /// <summary>
    /// Owns the live particles. Tasks queued on any thread join in PushTasks (main thread); Draw
    /// moves and draws them as camera-facing quads. Particles are kept relative to
    /// ParticleSystemOrigin, which keeps their numbers small; the camera's psViewMatrix accounts
    /// for it.
    /// </summary>
    public class ParticleSystemManager
    {
        /// <summary>
        /// Cap on live particles. Particles that arrive over the cap are dropped, not held back,
        /// because PushTasks clears every task list whether or not its particles were taken.
        /// </summary>
        public const int MaxParticles = 4096;

        public static ParticleSystemManager Manager = new ParticleSystemManager();

        static GraphicsDevice _graphicsDevice;
        static BasicEffect _effect;

        public Vector3 ParticleSystemOrigin;

        readonly List<ParticleSystemTaskList> _taskLists = new List<ParticleSystemTaskList>();
        readonly List<Particle> _particles = new List<Particle>();
        /// <summary>
        /// Reused vertex buffer holding six vertices per particle. It only grows, so a frame with
        /// fewer particles keeps using the larger array.
        /// </summary>
        VertexPositionColorTexture[] _vertices = new VertexPositionColorTexture[0];

        /// <summary>
        /// Makes the particle material: a soft round dot, drawn additively.
        /// </summary>
        public static void StaticLoadContent(ContentManager content)
        {
            IGraphicsDeviceService service = (IGraphicsDeviceService)content.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            _graphicsDevice = service.GraphicsDevice;
            const int size = 16;
            Color[] dot = new Color[size * size];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    // Distance from the pixel centre to the texture centre, in radii. The pixel at
                    // (7.5, 7.5) is about 0.09 out and gets alpha 0.91; a corner pixel is 1.33 out
                    // and clamps to 0.
                    float d = Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f), new Vector2(size / 2f)) / (size / 2f);
                    // Multiplying White scales all four channels, so the colour is premultiplied
                    // and the additive blend brightens in proportion to the alpha.
                    dot[y * size + x] = Color.White * MathHelper.Clamp(1f - d, 0f, 1f);
                }
            Texture2D texture = new Texture2D(_graphicsDevice, size, size);
            texture.SetData(dot);
            _effect = new BasicEffect(_graphicsDevice) { TextureEnabled = true, Texture = texture, VertexColorEnabled = true, World = Matrix.Identity };
        }

        public void Register(ParticleSystemTaskList list)
        {
            lock (_taskLists)
                _taskLists.Add(list);
        }

        /// <summary>
        /// Takes in every task queued since the last call, on any thread.
        /// </summary>
        public void PushTasks()
        {
            lock (_taskLists)
                foreach (ParticleSystemTaskList list in _taskLists)
                    lock (list.Tasks)
                    {
                        foreach (ParticleSystemTask task in list.Tasks)
                            foreach (Particle p in task.Particles)
                            {
                                // The break leaves only the inner loop. Later tasks in this pass
                                // hit the cap at once, and each list is still cleared after it.
                                if (_particles.Count >= MaxParticles)
                                    break;
                                Particle relative = p;
                                relative.Position -= ParticleSystemOrigin;
                                _particles.Add(relative);
                            }
                        list.Tasks.Clear();
                    }
        }

        /// <summary>
        /// Ages and moves the particles by dt seconds, drops the spent ones and draws the rest.
        /// </summary>
        public void Draw(float dt, Matrix psView, Matrix projection)
        {
            // Walking backwards lets RemoveAt drop a particle without skipping the one after it.
            for (int i = _particles.Count - 1; i >= 0; i--)
            {
                Particle p = _particles[i];
                p.Age += dt;
                if (p.Age >= p.Life)
                {
                    _particles.RemoveAt(i);
                    continue;
                }
                // Velocity changes before position, so the new speed already moves the particle
                // this frame. A negative Gravity, as in the smoke presets, makes the particle
                // rise.
                p.Velocity += Vector3.Down * p.Gravity * dt;
                p.Position += p.Velocity * dt;
                // Particle is a struct, so the changed copy has to be written back into the list.
                _particles[i] = p;
            }
            if (_particles.Count == 0 || _effect == null)
                return;

            // The view's columns are the camera's right and up axes.
            Vector3 right = new Vector3(psView.M11, psView.M21, psView.M31);
            Vector3 up = new Vector3(psView.M12, psView.M22, psView.M32);
            if (_vertices.Length < _particles.Count * 6)
                _vertices = new VertexPositionColorTexture[_particles.Count * 6];
            for (int i = 0; i < _particles.Count; i++)
            {
                Particle p = _particles[i];
                // Age is always below Life here, so the blend runs from 0 towards 1. Halfway
                // through its life a particle's colour is an even mix of StartColor and EndColor.
                Color color = Color.Lerp(p.StartColor, p.EndColor, p.Age / p.Life);
                // Size is the half-width of the quad: a particle of Size 0.05 draws as a 0.1-unit
                // square.
                Vector3 r = right * p.Size, u = up * p.Size;
                int v = i * 6;
                _vertices[v] = new VertexPositionColorTexture(p.Position - r - u, color, new Vector2(0, 1));
                _vertices[v + 1] = new VertexPositionColorTexture(p.Position - r + u, color, new Vector2(0, 0));
                _vertices[v + 2] = new VertexPositionColorTexture(p.Position + r + u, color, new Vector2(1, 0));
                // The two triangles of a quad share its first and third corners. Ten particles
                // therefore take 60 vertices and 20 primitives.
                _vertices[v + 3] = _vertices[v];
                _vertices[v + 4] = _vertices[v + 2];
                _vertices[v + 5] = new VertexPositionColorTexture(p.Position + r - u, color, new Vector2(1, 1));
            }
            _graphicsDevice.BlendState = BlendState.Additive;
            // Depth is tested but not written, so particles are hidden behind solid geometry but
            // never hide each other.
            _graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            _graphicsDevice.RasterizerState = RasterizerState.CullNone;
            _effect.View = psView;
            _effect.Projection = projection;
            foreach (EffectPass pass in _effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                _graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, _vertices, 0, _particles.Count * 2);
            }
            // Default counter-clockwise culling is put back after the draw.
            _graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }
    }
}

using Microsoft.Xna.Framework;

namespace Prilerel.ParticleSystems
{
    /// <summary>
    /// One particle. Position is in world units until the manager takes it in, then relative to
    /// ParticleSystemManager.ParticleSystemOrigin.
    /// </summary>
    public struct Particle
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Color StartColor;
        public Color EndColor;
        public float Size;
        public float Life;
        public float Age;
        /// <summary>
        /// Downward acceleration in units per second squared.
        /// </summary>
        public float Gravity;
    }
}

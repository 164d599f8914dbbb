/*
 * Builds particle arrays for each effect and queues them on the calling thread's own task list;
 * ParticleSystemManager.PushTasks later drains those lists on the main thread. Burst spreads many
 * particles over random directions with jittered speed and life. Bolt makes a single particle with
 * a given velocity. The public presets only choose the numbers passed to these two. All randomness
 * comes from a per-thread Random, so producers on different threads never share a generator.
 */
using System;
using Microsoft.Xna.Framework;

namespace Prilerel.ParticleSystems
{
    /// <summary>
    /// A batch of particles made on any thread and queued on that thread's task list; the
    /// Construct_ methods are the effect presets. Positions are world positions. The last int
    /// of a preset is the caller's layer; all particles share one layer here.
    /// </summary>
    public class ParticleSystemTask
    {
        /// <summary>
        /// ThreadStatic fields get no per-thread initializer, so Rand creates each thread's Random
        /// on its first use.
        /// </summary>
        [ThreadStatic]
        static Random _random;

        public readonly Particle[] Particles;

        ParticleSystemTask(Particle[] particles)
        {
            Particles = particles;
        }

        static Random Rand { get { return _random ?? (_random = new Random()); } }

        static Vector3 RandomDirection()
        {
            // Picks a random point in the cube from -1 to 1 on each axis; the next line normalizes
            // it to a unit direction.
            Vector3 v = new Vector3((float)Rand.NextDouble() * 2 - 1, (float)Rand.NextDouble() * 2 - 1, (float)Rand.NextDouble() * 2 - 1);
            // A vector this close to zero cannot be normalized, so Up is used instead.
            return v.LengthSquared() > 1e-4f ? Vector3.Normalize(v) : Vector3.Up;
        }

        static float Between(float min, float max)
        {
            return min + (float)Rand.NextDouble() * (max - min);
        }

        /// <summary>
        /// count particles around position, each moving along a direction from direction() at
        /// a speed between minSpeed and maxSpeed.
        /// </summary>
        static void Burst(int count, Vector3 position, Func<Vector3> direction, float minSpeed, float maxSpeed, Color start, Color end, float size, float life, float gravity)
        {
            // A negative count gives an empty batch instead of an exception.
            Particle[] particles = new Particle[System.Math.Max(count, 0)];
            // Each particle's life is scaled by 0.6 to 1, so a preset life of 0.5 lasts between
            // 0.3 and 0.5 seconds.
            for (int i = 0; i < particles.Length; i++)
                particles[i] = new Particle
                {
                    Position = position,
                    Velocity = direction() * Between(minSpeed, maxSpeed),
                    StartColor = start,
                    EndColor = end,
                    Size = size,
                    Life = life * Between(0.6f, 1f),
                    Gravity = gravity,
                };
            Queue(particles);
        }

        static void Queue(Particle[] particles)
        {
            // The first queue on a thread registers a task list for that thread; the list is then
            // read from the thread's slot.
            if (ParticleSystemTaskList.ps_TaskList_ForThread == null)
                ParticleSystemTaskList.RegisterPSTaskList();
            ParticleSystemTaskList list = ParticleSystemTaskList.ps_TaskList_ForThread;
            // This is the same lock PushTasks takes on list.Tasks, so a batch is never added while
            // the manager is draining the list.
            lock (list.Tasks)
                list.Tasks.Add(new ParticleSystemTask(particles));
        }

        /// <summary>
        /// A single glowing particle that flies with velocity for life seconds.
        /// </summary>
        static void Bolt(Vector3 position, Vector3 velocity, Color color, float life, float size)
        {
            // Gravity stays 0, so a bolt flies in a straight line. Life is raised to at least
            // 0.01, so it is always positive.
            Queue(new[] { new Particle { Position = position, Velocity = velocity, StartColor = color, EndColor = color, Size = size, Life = System.Math.Max(life, 0.01f) } });
        }

        public static void Construct_BoltHit(Vector3 position, Color color, int layer)
        {
            Burst(16, position, RandomDirection, 2f, 5f, color, Color.Transparent, 0.05f, 0.5f, 5f);
        }

        public static void Construct_EmitBulletHit(Vector3 point, Vector3 normal, Color color, float density, int layer)
        {
            // There is always at least one particle: density 0.5 gives 4 and density 0 gives 1.
            // Each direction is the normal tilted by a random unit vector scaled by 0.8.
            Burst(System.Math.Max(1, (int)(density * 8)), point, () => Vector3.Normalize(normal + RandomDirection() * 0.8f), 1f, 3f, color, Color.Transparent, 0.04f, 0.5f, 4f);
        }

        public static void Construct_EmitMine_Tip(Vector3 position, Color start, Color end, float size, int layer)
        {
            Burst(4, position, RandomDirection, 0.1f, 0.5f, start, end, size * 0.1f, 0.25f, 0f);
        }

        public static void Construct_PistolBolt(Vector3 position, Vector3 velocity, Color color, float life, int layer)
        {
            Bolt(position, velocity, color, life, 0.1f);
        }

        public static void Construct_MachineGunBolt(Vector3 position, Vector3 velocity, Color color, float life, int layer)
        {
            Bolt(position, velocity, color, life, 0.08f);
        }

        public static void Construct_RocketBolt(Vector3 position, Vector3 velocity, Color color, float life, int layer)
        {
            Bolt(position, velocity, color, life, 0.2f);
        }

        /// <summary>
        /// Smoke along the rocket's path since the last update.
        /// </summary>
        public static void Construct_RocketTale(Vector3 position, Vector3 lastPosition, float dt, int layer)
        {
            // Places three puffs at 0, 1/3 and 2/3 of the way from lastPosition to position, so a
            // fast rocket leaves a line of smoke rather than one puff per update.
            Particle[] smoke = new Particle[3];
            for (int i = 0; i < smoke.Length; i++)
                smoke[i] = new Particle
                {
                    Position = Vector3.Lerp(lastPosition, position, i / 3f),
                    Velocity = RandomDirection() * 0.2f,
                    StartColor = Color.LightGray * 0.6f,
                    EndColor = Color.Transparent,
                    Size = 0.15f,
                    Life = 1f,
                    Gravity = -0.3f,
                };
            Queue(smoke);
        }

        public static void Construct_EmitBeamContactPoint(int particles, Vector3 point, Vector3 normal, Color core, Color plasma, int layer)
        {
            // Multiplying plasma by 0f zeroes every channel, so each particle fades from core to
            // nothing.
            Burst(particles, point, () => Vector3.Normalize(normal + RandomDirection() * 0.6f), 0.5f, 2f, core, plasma * 0f, 0.04f, 0.3f, 2f);
        }

        public static void Construct_ExplosionSmokeAccent(Vector3 position, Color color, float size, int count, int layer)
        {
            // Negative gravity makes the smoke drift upward.
            Burst(count, position, RandomDirection, 0.5f, 1.5f, color, Color.Transparent, size * 0.1f, 0.8f, -0.2f);
        }

        public static void Construct_ExplosionSmokeMedium(Vector3 position, Color color, float size, int count, int layer)
        {
            Burst(count, position, RandomDirection, 0.2f, 0.8f, color * 0.7f, Color.Transparent, size * 0.1f, 1.5f, -0.5f);
        }

        public static void Construct_MuzzleFlash(Vector3 position, Color color, float size)
        {
            // With zero velocity, the flash stays at the muzzle and is removed after 0.06 seconds.
            Bolt(position, Vector3.Zero, color, 0.06f, 0.15f * size);
        }

        public static void Construct_MuzzlePuff(Vector3 position, Vector3 direction, float size, int layer = 0)
        {
            // Three grey puffs leaning along direction, which rise slowly because their gravity is
            // negative.
            Burst(3, position, () => Vector3.Normalize(direction + RandomDirection() * 0.3f), 0.3f, 0.8f, Color.Gray * 0.5f, Color.Transparent, 0.08f * size, 0.5f, -0.2f);
        }

        /// <summary>
        /// A bright streak across the sky, far above the player.
        /// </summary>
        public static void Construct_ShootingStar(Vector3 position, Vector3 velocity, int layer)
        {
            // White with no fade and no gravity, a half-width of 1.5 and a life of 3 seconds.
            Bolt(position, velocity, Color.White, 3f, 1.5f);
        }
    }
}

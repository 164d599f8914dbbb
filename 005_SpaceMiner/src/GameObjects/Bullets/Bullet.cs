/*
 * Represents one projectile: its type, position, velocity, remaining lifetime and
 * particle-emission flags. Each Init_ method aims the bullet from origin toward endPoint and picks
 * a speed and lifetime so that it covers exactly that distance before its lifetime runs out.
 * Update is then called every frame: it moves the bullet and spawns per-type trail, bolt and
 * impact particles through ParticleSystemTask. Render draws a cylinder beam only for rifle and
 * pick bullets, using the bulletStart, bulletEnd and bulletOrient values their Init_ methods
 * store. EmitBulletHit spawns a hit burst whose colour and density depend on the type.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CaldeLix.WorldModel;

namespace SpaceMiner.GameObjects.Bullets {
    /// <summary>
    /// Encapsulates a bullet.
    /// </summary>
    public class Bullet {

        /// <summary>
        /// The integer value of each type is its index into BulletRange.
        /// </summary>
        public enum BulletType:int { NONE, PistolBullet,RifleBullet,MachineGunBullet,RocketBullet, Pick_0 };
        public BulletType Type;

        public LifeManager.DamageType DType;
        /// <summary>
        /// Holds the position from before the latest Update; the rocket tail and the pick tip
        /// effect start from it.
        /// </summary>
        public Vector3 LastPosition;
        public Vector3 CurrentPosition;
        public Vector3 Velocity;
        public Vector3 Acceleration;

        /// <summary>
        /// When true, the frame on which the lifetime runs out spawns a bolt-hit burst for pistol,
        /// rifle, machine-gun and rocket bullets.
        /// </summary>
        public bool HitVoxel;
        /// <summary>
        /// Counts down from LifeTime by each Update's dt; Render divides it by LifeTime to get a
        /// fraction that starts at 1 and falls toward 0.
        /// </summary>
        public float CurrentLifeTime;
        public float LifeTime;

        /// <summary>
        /// Only rocket bullets use this; it adds up the time since the rocket bolt effect was last
        /// emitted.
        /// </summary>
        protected float EmitDT;
        /// <summary>
        /// Every Init_ sets this, so the first Update emits the one-off bolt or tip particle;
        /// rockets set it again on a timer.
        /// </summary>
        public bool needsPSEmit;

        /// <summary>
        /// Only Init_RifleBullet and Init_PickBullet set these three beam fields, and Render reads
        /// them for those two types.
        /// </summary>
        public Vector3 bulletStart;
        public Vector3 bulletEnd;
        public Matrix bulletOrient;
        public bool processIntersections;
        public byte DamageAmount=2;

        /// <summary>
        /// These are base speeds, indexed by BulletType: pistol 32, rifle 96, machine gun 64,
        /// rocket 64, pick 16. Each Init_ method scales its entry by its own factor.
        /// </summary>
        public static float[] BulletRange = new float[] { 0, 32.0f, 96.0f, 64.0f, 64.0f, 16.0f };

        /// <summary>
        /// Computes the next position of the bullet and changes the position.
        /// </summary>
        /// <param name="dt">Time since the last update.</param>
        public void Update(float dt) {
            // If the lifetime overshoots zero, dt is cut by the overshoot so that the last step
            // stops exactly at the end of the lifetime, which is endPoint. Example: 0.01 s left
            // and dt 0.016 gives -0.006, so dt becomes 0.01.
            CurrentLifeTime -= dt;
            if( CurrentLifeTime < 0 ) {
                dt += CurrentLifeTime;
            }
            LastPosition = CurrentPosition;
            // Uses constant-acceleration motion, p += v*dt + a*dt²/2, with the old velocity; every
            // Init_ sets Acceleration to zero, so in practice the motion is linear.
            CurrentPosition += (0.5f * Acceleration * dt + Velocity) * dt;
            Vector3 newV = Acceleration * dt;
            Velocity += newV;

            switch (this.Type) {
                case BulletType.PistolBullet:
                    if (CurrentLifeTime <= 0 && HitVoxel) {
                        // The impact burst is placed half a unit back along the direction of
                        // flight from the final position.
                        Prilerel.ParticleSystems.ParticleSystemTask.Construct_BoltHit(CurrentPosition - Vector3.Normalize(Velocity) * 0.5f, Color.LimeGreen, 0);
                    }
                    if (needsPSEmit) {
                        // Receives the remaining lifetime; needsPSEmit is cleared afterwards, so
                        // this happens once per bullet.
                        Prilerel.ParticleSystems.ParticleSystemTask.Construct_PistolBolt(CurrentPosition, Velocity, Color.LimeGreen, CurrentLifeTime, 0);
                        this.needsPSEmit = false;
                    }
                    break;
                case BulletType.RifleBullet:
                    if (CurrentLifeTime <= 0 && HitVoxel) {
                        Prilerel.ParticleSystems.ParticleSystemTask.Construct_BoltHit(CurrentPosition - Vector3.Normalize(Velocity) * 0.5f, Color.Red, 0);
                    }
                    break;
                case BulletType.MachineGunBullet:
                    if (CurrentLifeTime <= 0 && HitVoxel) {
                        Prilerel.ParticleSystems.ParticleSystemTask.Construct_BoltHit(CurrentPosition - Vector3.Normalize(Velocity) * 0.5f, Color.Orange, 0);
                    }
                    if (needsPSEmit) {
                        Prilerel.ParticleSystems.ParticleSystemTask.Construct_MachineGunBolt(CurrentPosition, Velocity, Color.Orange, CurrentLifeTime, 0);
                        this.needsPSEmit = false;
                    }
                    break;
                case BulletType.RocketBullet:
                    if (CurrentLifeTime <= 0) {
                        if (HitVoxel) {
                            Prilerel.ParticleSystems.ParticleSystemTask.Construct_BoltHit(CurrentPosition - Vector3.Normalize(Velocity) * 0.5f, Color.Blue, 0);
                        }
                    }
                    else {
                        // While the rocket is alive, a tail segment from LastPosition to
                        // CurrentPosition is spawned every frame.
                        Prilerel.ParticleSystems.ParticleSystemTask.Construct_RocketTale(CurrentPosition, LastPosition, dt, 0);
                    }
                    this.EmitDT += dt;
                    // The bolt is re-emitted every 1.95 s with a lifetime capped at 2 s, so each
                    // new bolt starts before the previous one expires.
                    if (this.EmitDT >= 1.95f) {
                        needsPSEmit = true;
                    }
                    if (needsPSEmit) {
                        this.EmitDT = 0;
                        Prilerel.ParticleSystems.ParticleSystemTask.Construct_RocketBolt(CurrentPosition, Velocity, Color.Blue, Math.Min(2f, CurrentLifeTime), 0);
                        this.needsPSEmit = false;
                    }
                    break;
                case BulletType.Pick_0:
                    if (needsPSEmit) {
                        // Placed 0.3 units ahead of LastPosition, which is the origin on the first
                        // Update.
                        Prilerel.ParticleSystems.ParticleSystemTask.Construct_EmitMine_Tip(LastPosition+(Vector3.Normalize(Velocity)*0.3f), Color.Red,Color.Yellow,0.75f, 0);
                        this.needsPSEmit = false;
                    }
                    break;
                default: break;
            }
        }
        /// <summary>
        /// Renders the bullet.
        /// </summary>
        /// <param name="camera">The camera used to draw the bullet.</param>
        public void Render(Prilerel.Camera camera) {
            if(Type == BulletType.RifleBullet ) {
                // The fraction of lifetime remaining, passed to the cylinder renderer; the rifle
                // and pick branches differ only in their beam colours.
                float t0 = (this.CurrentLifeTime / this.LifeTime);
                float invLifeTime = 1.0f / this.LifeTime;
                Vector3 MSNormal = Vector3.Normalize(this.bulletEnd - this.bulletStart);

                SpaceMiner.EffectVoxMap.EffectsHelper.RenderWeaponCylinder( camera, MSNormal, this.bulletOrient, this.bulletStart, beamColor, beamPulseColor, Vector4.One, t0, 1.0f);
            } else if (Type == BulletType.Pick_0) {
                float t0 = (this.CurrentLifeTime / this.LifeTime);
                float invLifeTime = 1.0f / this.LifeTime;
                Vector3 MSNormal = Vector3.Normalize(this.bulletEnd - this.bulletStart);

                SpaceMiner.EffectVoxMap.EffectsHelper.RenderWeaponCylinder(camera, MSNormal, this.bulletOrient, this.bulletStart, beamPickColor, beamPickPulseColor, Vector4.One, t0, 1.0f);
            }
        }

        /// <summary>
        /// The bullet flies at half the base speed for twice distance/speed, so it travels exactly
        /// the distance. Example: endPoint 16 units away gives a velocity of 16 u/s and a lifetime
        /// of 1 s. origin and endPoint must differ, because the direction is divided by their
        /// distance.
        /// </summary>
        public void Init_PistolBullet(Vector3 origin, Vector3 endPoint, int level, bool hitVoxel, bool procIntersects) {
            float speed = BulletRange[1];
            Vector3 direction = endPoint - origin;
            float lengthD = direction.Length();
            direction = Vector3.Divide(direction, lengthD);
            this.Type = BulletType.PistolBullet;
            this.CurrentPosition = origin;
            this.LastPosition = origin;
            this.Velocity = (direction * speed * 0.5f);
            this.Acceleration = Vector3.Zero;
            this.CurrentLifeTime = 2 * (lengthD) / speed;
            this.LifeTime = this.CurrentLifeTime;
            this.HitVoxel = hitVoxel;
            this.needsPSEmit = true;

            this.processIntersections = procIntersects;
        }
        /// <summary>
        /// The bullet flies at full base speed, so 48 units takes 0.5 s. The stored endpoints and
        /// the 0.0125-radius cylinder transform drive the beam in Render.
        /// </summary>
        public void Init_RifleBullet(Vector3 origin, Vector3 endPoint, int level, bool hitVoxel, bool procIntersects) {
            float speed = BulletRange[2];
            this.bulletStart = origin;
            this.bulletEnd = endPoint;
            this.bulletOrient = Prilerel.Primitive.Cylinder.PointCylinder(endPoint, origin, 0.0125f);
            Vector3 direction = endPoint - origin;
            float lengthD = direction.Length();
            direction = Vector3.Divide(direction, lengthD);
            this.Type = BulletType.RifleBullet;
            this.CurrentPosition = origin;
            this.LastPosition = origin;
            this.Velocity = (direction * speed * 1.0f);
            this.Acceleration = Vector3.Zero;
            this.CurrentLifeTime = 1 * (lengthD) / speed;
            this.LifeTime = this.CurrentLifeTime;
            this.HitVoxel = hitVoxel;
            this.needsPSEmit = true;

            this.processIntersections = procIntersects;
        }
        /// <summary>
        /// The bullet flies at triple the base speed (48 u/s) for distance/48 s, so 12 units takes
        /// 0.25 s. Intersections are always turned off.
        /// </summary>
        public void Init_PickBullet(Vector3 origin, Vector3 endPoint, int level) {
            float speed = BulletRange[5];
            this.bulletStart = origin;
            this.bulletEnd = endPoint;
            this.bulletOrient = Prilerel.Primitive.Cylinder.PointCylinder(endPoint, origin, 0.05f);
            Vector3 direction = endPoint - origin;
            float lengthD = direction.Length();
            direction = Vector3.Divide(direction, lengthD);
            this.Type = BulletType.Pick_0;
            this.CurrentPosition = origin;
            this.LastPosition = origin;
            this.Velocity = (direction * speed * 3.0f);
            this.Acceleration = Vector3.Zero;
            this.CurrentLifeTime = 1 * (lengthD) / (speed*3.0f);
            this.LifeTime = this.CurrentLifeTime;
            this.needsPSEmit = true;

            this.processIntersections = false;
        }
        /// <summary>
        /// Same timing as the pistol, but with base speed 64: it moves at 32 u/s, and 32 units
        /// takes 1 s.
        /// </summary>
        public void Init_MachineGunBullet(Vector3 origin, Vector3 endPoint, int level, bool hitVoxel, bool procIntersects) {
            float speed = BulletRange[3];
            Vector3 direction = endPoint - origin;
            float lengthD = direction.Length();
            direction = Vector3.Divide(direction, lengthD);
            this.Type = BulletType.MachineGunBullet;
            this.CurrentPosition = origin;
            this.LastPosition = origin;
            this.Velocity = (direction * speed * 0.5f);
            this.Acceleration = Vector3.Zero;
            this.CurrentLifeTime = 2 * (lengthD) / speed;
            this.LifeTime = this.CurrentLifeTime;
            this.HitVoxel = hitVoxel;
            this.needsPSEmit = true;

            this.processIntersections = procIntersects;
        }
        /// <summary>
        /// The bullet flies at a quarter of the base speed (16 u/s) for four times distance/speed,
        /// so 32 units takes 2 s.
        /// </summary>
        public void Init_RocketBullet(Vector3 origin, Vector3 endPoint, int level, bool hitVoxel, bool procIntersects) {
            float speed = BulletRange[4];
            Vector3 direction = endPoint - origin;
            float lengthD = direction.Length();
            direction = Vector3.Divide(direction, lengthD);
            this.Type = BulletType.RocketBullet;
            this.CurrentPosition = origin;
            this.LastPosition = origin;
            this.Velocity = (direction * speed * 0.25f);
            this.Acceleration = Vector3.Zero;
            this.CurrentLifeTime = 4 * (lengthD) / speed;
            this.LifeTime = this.CurrentLifeTime;
            this.HitVoxel = hitVoxel;
            this.needsPSEmit = true;

            this.processIntersections = procIntersects;
        }
        /// <summary>
        /// Pistol and machine-gun bursts use density 2 and rifle bursts density 5. Rocket bursts
        /// keep density 1 but turn blue. Any other type gets a white burst of density 1.
        /// </summary>
        public void EmitBulletHit( Vector3 hitPoint, Vector3 hitNormal ) {
            Color color = Color.White;
            float density = 1;
            switch (this.Type) {
                case BulletType.PistolBullet:
                    color = Color.LimeGreen;
                    density = 2f;
                    break;
                case BulletType.RifleBullet:
                    color = Color.Red;
                    density = 5f;
                    break;
                case BulletType.MachineGunBullet:
                    color = Color.Orange;
                    density = 2f;
                    break;
                case BulletType.RocketBullet:
                    color = Color.Blue;
                    break;
            }
            Prilerel.ParticleSystems.ParticleSystemTask.Construct_EmitBulletHit(hitPoint, hitNormal, color, density, 0);
        }
        /// <summary>
        /// These are the base and pulse colours for the rifle beam, and below them the pick beam,
        /// passed to RenderWeaponCylinder.
        /// </summary>
        private static Vector4 beamColor = new Vector4(1f, 0f, 0f, 0f);
        private static Vector4 beamPulseColor = new Vector4(1f, 0.5f, 0.25f, 0.75f);

        private static Vector4 beamPickColor = new Vector4(1f, 1f, 0f, 0.1f);
        private static Vector4 beamPickPulseColor = new Vector4(1f, 1f, 0.5f, 0.75f);
    }
}

/*
 * A continuous-fire weapon that turns elapsed frame time into a whole number of bullets at a fixed
 * rate, carrying the leftover fraction between frames in LastFireDT. Each bullet's ray is the look
 * vector bent by one of 24 small random rotations built once in Initialize, then cast against
 * voxels and handed to the bullet system. Locally, EmitBlast charges power per bullet and, on the
 * first frame of a burst, flips TriggerDown through ResetTrigger. In a network game that trigger
 * change is broadcast, and Net_Fire replays a remote player's stream from a received look vector.
 */
#region Using directives

using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using System;
using Prilerel;
using Prilerel.ParticleSystems;
using Prilerel.Helpers;
using SpaceMiner.GameObjects.Bullets;
using Prilerel.Network;
using static Prilerel.Network.PrilerelNetworkHandler;
using SpaceMiner.Networking;
using Prilerel.Audio;
using SpaceMiner;
using SpaceMiner.GameObjects.Items;

#endregion

namespace SpaceMiner.GameObjects.Items
{
    public class MachineGun : Weapon
    {
        /// <summary>
        /// Divides frame time into bullets: at 10, each 0.1 s of held trigger yields one bullet.
        /// </summary>
        protected float FireRate = 10; //bullets per second
        public bool TriggerDown { get; protected set; }
        /// <summary>
        /// Seconds too few to buy a whole bullet, carried to the next frame; EmitBlast and Net_Fire
        /// share it, and every ResetTrigger call zeroes it.
        /// </summary>
        protected float LastFireDT;
        /// <summary>
        /// Filled in Initialize; both fire paths index it with a random 0..23, so it must be built
        /// before any shot.
        /// </summary>
        private Matrix[] _jitterTable;

        public MachineGun(string name, float power) : base(name, power)
        {
            TriggerDown = false;
        }

        public MachineGun()
        {
        }

        protected override BaseItem Clone()
        {
            return new MachineGun(Name, Power);
        }

        public override void Initialize()
        {
            base.Initialize();
            SetModel(BaseModel.GetModel("WEAPON_MACHINE_GUN"), new Vector3(0.75f, 0.75f, 0.75f), new Vector3(0.5f, -0.4f, -0.5f), new Vector3(-0.175f, 0.19f, 0.145f), DefaultRotation);

            // Makes Weapon.Activate call Blast on every held frame with activated set to true, so
            // power is paid per bullet in EmitBlast rather than once per press.
            ContinuousFire = true;

            // Each random angle is 2π·(0.5 − r)·(5/360) radians, so it lies within ±2.5 degrees; r
            // = 0.1 gives 0.4·2π·5/360 ≈ 0.035 rad, or 2 degrees.
            float maxTurns = 5f;
            _jitterTable = new Matrix[24];
            // Four passes of six entries fill all 24 slots; the six entries cover every order of
            // the X, Y and Z rotations, each with fresh angles.
            for (int i = 0; i < 24; i += 6)
            {
                _jitterTable[i + 0] = (Matrix.CreateRotationX((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))) *
                                     Matrix.CreateRotationY((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))) *
                                     Matrix.CreateRotationZ((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))));
                _jitterTable[i + 1] = (Matrix.CreateRotationX((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))) *
                                     Matrix.CreateRotationZ((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))) *
                                     Matrix.CreateRotationY((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))));
                _jitterTable[i + 2] = (Matrix.CreateRotationY((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))) *
                                     Matrix.CreateRotationX((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))) *
                                     Matrix.CreateRotationZ((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))));
                _jitterTable[i + 3] = (Matrix.CreateRotationY((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))) *
                                     Matrix.CreateRotationZ((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))) *
                                     Matrix.CreateRotationX((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))));
                _jitterTable[i + 4] = (Matrix.CreateRotationZ((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))) *
                                     Matrix.CreateRotationX((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))) *
                                     Matrix.CreateRotationY((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))));
                _jitterTable[i + 5] = (Matrix.CreateRotationZ((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))) *
                                     Matrix.CreateRotationY((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))) *
                                     Matrix.CreateRotationX((float)(Math.PI * 2 * (.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxTurns / 360))));
            }

            // Replaces the 200 ms recoil set by base.Initialize with a 500 ms one; it must stay
            // after that call or it would be overwritten.
            SetRecoil(0.25f, 0.05f, 500);
        }

        protected override void SetSounds()
        {
            PrimarySound = SoundType.Shot2;
            PrimaryNoSound = SoundType.NoBlast;
            SecondarySound = SoundType.Shot2;
            SecondaryNoSound = SoundType.NoPowerBeep;
        }

        protected override float GetPowerUsage(bool primary)
        {
            return base.GetPowerUsage(primary);
        }

        /// <summary>
        /// Unlike Weapon.Blast it does not play the sound first, because EmitBlast plays it only
        /// when at least one bullet is paid for.
        /// </summary>
        protected override void Blast(bool primary, bool activated, float dt)
        {
            EmitBlast(primary, activated, dt);
            Recoil();
        }

        public override void ResetTrigger(bool triggerDown)
        {
            // Messages go out only on a real change of trigger state, and only for the local
            // player's own gun when the CheckSanity test at 160 passes; if the test fails nothing
            // is sent but the local state still changes.
            if (triggerDown != TriggerDown)
            {
                if (NetworkHandler.IsNetworkGame && Owner == Player.PlayerOne)
                {
                    if (triggerDown)
                    {
                        if (SpaceMiner.GameWorld.GAMEWORLD.CheckSanity(Player.PlayerOne.Position, 160))
                        {
                            // Carries the owner id, bullet type and current look vector so peers
                            // can fire the stream on their side.
                            NetworkMessage firemsg = Networking.NetMessages.Message_FireBegin.PackMessage(Owner.UniqueId, Bullet.BulletType.MachineGunBullet, Owner.Camera.LookVector);
                            firemsg.Gamer_From = NetworkHandler.ThisGamer;
                            firemsg.Broadcast = true;
                            NetworkHandler.SendMessageIO(firemsg);
                        }
                    }
                    else if (SpaceMiner.GameWorld.GAMEWORLD.CheckSanity(Player.PlayerOne.Position, 160))
                    {
                        NetworkMessage moveMsg = Networking.NetMessages.Message_FireStop.PackMessage(Owner.UniqueId);
                        moveMsg.Gamer_From = NetworkHandler.ThisGamer;
                        moveMsg.Broadcast = true;
                        NetworkHandler.SendMessageR(moveMsg);
                    }
                }
            }
            TriggerDown = triggerDown;

            // Runs on every call, even without a state change, so a new burst starts counting time
            // from zero.
            LastFireDT = 0f;
        }

        public override void EmitBlast(bool primary, bool activated, float dt)
        {
            if (!activated) return;

            int numBullets = 0;
            if (TriggerDown)
            {
                // Example: leftover 0.09 s plus a 0.016 s frame gives 0.106 s, which is (int)1.06
                // = 1 bullet, leaving 0.006 s for the next frame.
                dt += LastFireDT;
                numBullets = (int)(dt * FireRate);
                LastFireDT = dt - (numBullets / FireRate);
            }
            else
            {
                // The first frame of a burst fires one bullet at once whatever dt is, then marks
                // the trigger down (sending FireBegin in a network game) so later frames use the
                // accumulator.
                numBullets = 1;
                LastFireDT = 0;
                ResetTrigger(true);
            }

            int bulletCount = numBullets;

            // see if player has power
            for (numBullets = 0; numBullets < bulletCount; numBullets++)
            {
                if (!Owner.UsePower(GetPowerUsage(primary))) break;
            }

            Vector3 intersectionPoint = Vector3.Zero;
            Vector3i? targetVoxel = null;
            if (numBullets > 0)
            {
                // The shot sound plays once per frame, however many bullets the frame fires.
                PlaySound(primary, activated);

                float bulletDistance = Bullet.BulletRange[(int)Bullet.BulletType.MachineGunBullet];
                for (int i = 0; i < numBullets; ++i)
                {
                    // Only the jitter's offset is kept: the rotated look vector minus the original
                    // is added back to the camera's look vector and renormalised.
                    int ir = GlobalHelpers.GlobalRandom.Next() % 24;
                    Vector3 rayDif = Vector3.Transform(Owner.Camera.LookVector, _jitterTable[ir]);
                    rayDif -= Owner.Camera.LookVector;
                    Vector3 lookVector = Vector3.Normalize(Owner.PlayerController.Camera.LookVector + rayDif);

                    // The ray starts at the camera position, while FireBullet starts the visible
                    // bullet at ToolTip, the tip computed in the last Draw; CurrentTargetVoxel
                    // ends up holding the last bullet's hit.
                    RayTarget.FindVoxelTarget(out targetVoxel, out intersectionPoint, Owner.PlayerController.Camera.position, lookVector, bulletDistance);
                    CurrentTargetVoxel = targetVoxel;
                    FireBullet(ToolTip, intersectionPoint, CurrentTargetVoxel != null, true);
                }
            }
        }

        /// <summary>
        /// Runs the same time accumulator with no trigger check and no power cost, takes the muzzle
        /// point from Net_GetToolTip, casts from Owner.Position and fires with procIntersect false.
        /// </summary>
        public override void Net_Fire(Player player, Vector3 lookVector, float dt)
        {
            int numBullets = 0;
            dt += LastFireDT;
            numBullets = (int)(dt * FireRate);
            LastFireDT = dt - (numBullets / FireRate);
            // Plays once when the frame yields any bullet.
            if (numBullets > 0) PlaySound(true, true);

            Vector3 toolTip = Vector3.Zero;
            float bulletDistance = Bullet.BulletRange[(int)Bullet.BulletType.MachineGunBullet];

            toolTip = Net_GetToolTip(player);

            Vector3 intersectionPoint = Vector3.Zero;
            Vector3i? targetVoxel = null;
            for (int i = 0; i < numBullets; ++i)
            {
                int ir = GlobalHelpers.GlobalRandom.Next() % 24;
                Vector3 rayDif = Vector3.Transform(lookVector, _jitterTable[ir]);
                rayDif -= lookVector;
                Vector3 dif = Vector3.Normalize(lookVector + rayDif);

                RayTarget.FindVoxelTarget(out targetVoxel, out intersectionPoint, Owner.Position, dif, bulletDistance);
                FireBullet(toolTip, intersectionPoint, targetVoxel != null, false);
            }
        }

        /// <summary>
        /// Used by both fire paths: hands one bullet to BulletSystem and spawns a muzzle puff aimed
        /// along the direction from the passed tip to the target point.
        /// </summary>
        protected void FireBullet(Vector3 toolTip, Vector3 targetPoint, bool hitVoxel, bool procIntersect)
        {
            BulletSystem.FireBullet(Bullet.BulletType.MachineGunBullet, toolTip, targetPoint, hitVoxel, procIntersect);
            ParticleSystemTask.Construct_MuzzlePuff(ToolTip, Vector3.Normalize(targetPoint - toolTip), 1f, 0);
        }
    }
}

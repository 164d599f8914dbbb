/*
 * A pistol weapon that fires PistolBullet shots along the camera's view and replays shots that
 * other players send in network games. EmitBlast picks the target by ray, fires locally through
 * FireBullet and, in a network game, broadcasts the shot; Net_Fire repeats the ray and the firing
 * for a remote player's look vector. FireBullet launches the bullet and then spawns the muzzle
 * flash and puff at the tool tip.
 */
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Bullets;
using Prilerel;
using Prilerel.Audio;
using Prilerel.GameObjects;
using Prilerel.Helpers;
using Prilerel.Network;
using SpaceMiner.Networking.NetMessages;
using Prilerel.ParticleSystems;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.Items
{
    public class Pistol : Weapon
    {

        public Pistol(string name, float power)
            : base(name, power)
        {
        }

        protected override BaseItem Clone()
        {
            return new Pistol(this.Name, this.Power);
        }

        public override void Initialize()
        {
            base.Initialize();
            this.SetModel(BaseModel.GetModel("WEAPON_PISTOL"), new Vector3(0.4f, 0.4f, 0.4f), new Vector3(0.5f, -0.5f, -0.5f),
                          new Vector3(-0.115f, 0.14f, 0.195f), this.DefaultRotation);
            this.CapTime = 250;
        }

        protected override void  SetSounds()
        {
            this.PrimarySound = SoundType.LaserGunSound;
            this.PrimaryNoSound = SoundType.LayZNoAmmoSound;
            this.SecondarySound = SoundType.LaserGunSound;
            this.SecondaryNoSound = SoundType.LayZaNoPowerSound;
        }

        public override void EmitBlast(bool primary, bool activated, float dt)
        {
            // Primary and secondary fire both take this path, and nothing happens unless the
            // trigger is activated.
            if (!activated)
                return;

            float xrange = Bullet.BulletRange[1];
            Vector3 xtargetPoint;
            CurrentTargetVoxel = RayTarget.FindVoxelTarget(Owner.PlayerController.Camera.position, Owner.PlayerController.Camera.LookVector, xrange, out xtargetPoint);
            // When no voxel lies in range, the target becomes the point xrange units along the
            // look vector, so the shot still travels its full range.
            if (!CurrentTargetVoxel.HasValue)
                xtargetPoint = Owner.PlayerController.Camera.LookVector * xrange + Owner.PlayerController.Camera.position;
            // Local shots pass true for procIntersects, while the replayed shots in Net_Fire pass
            // false.
            this.FireBullet(ToolTip, xtargetPoint, CurrentTargetVoxel.HasValue, true);

            // The shot is broadcast only in a network game and only when CheckSanity accepts the
            // local player's position with the value 160; the message carries the shooter id, the
            // bullet type and the look vector, not the target point.
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && GameWorld.GAMEWORLD.CheckSanity(((WorldAvatar)Player.PlayerOne).Position, 160))
            {
                NetworkMessage xmsg = Message_FireOnce.PackMessage(((WorldAvatar)Player.PlayerOne).UniqueId,
                                                         Bullet.BulletType.PistolBullet,
                                                         (Player.PlayerOne.Camera.LookVector));
                xmsg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                xmsg.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageIO(xmsg);
            }
        }

        public override void Net_Fire(Player player, Vector3 lookVector, float dt)
        {
            Vector3 toolTip = Vector3.Zero;
            float xrange = Bullet.BulletRange[1];
            toolTip = this.Net_GetToolTip(player);

            Vector3 xtargetPoint;
            // This ray starts at the remote player's controller position rather than at a camera,
            // and it uses the look vector received in the message.
            Vector3i? xblockPos = RayTarget.FindVoxelTarget(player.PlayerController.Position, lookVector, xrange, out xtargetPoint);
            this.FireBullet(toolTip, xtargetPoint, xblockPos.HasValue, false);
        }


        protected void FireBullet(Vector3 toolTip, Vector3 targetPoint, bool hitVoxel, bool procIntersects)
        {
            BulletSystem.FireBullet(Bullet.BulletType.PistolBullet, toolTip, targetPoint, hitVoxel, procIntersects);
            ParticleSystemTask.Construct_MuzzleFlash(toolTip, Color.FromNonPremultiplied(255, 160, 64, 192), 1.0f);
            ParticleSystemTask.Construct_MuzzlePuff(toolTip, Vector3.Normalize(targetPoint - toolTip), 1.0f);
        }

        public Pistol()
        {

        }
    }
}

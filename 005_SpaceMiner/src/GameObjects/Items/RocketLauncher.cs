/*
 * Fires rocket bullets by casting a ray from the shooter up to a fixed range, aiming at the first
 * voxel hit or, failing that, at the ray's end point. Local firing through EmitBlast also
 * broadcasts a fire-once message in network games, and other peers replay the shot through
 * Net_Fire with the sender's look vector. Both paths end in FireBullet, which hands the shot to
 * the bullet system, and only the local path asks it to process intersections.
 */
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Networking.NetMessages;
using Prilerel;
using Prilerel.Audio;
using Prilerel.GameObjects;
using Prilerel.Helpers;
using Prilerel.Network;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.Items
{
    public class RocketLauncher : Weapon
    {
        public RocketLauncher(string name, float power)
            : base(name, power)
        {
        }

        protected override BaseItem Clone()
        {
            return new RocketLauncher(Name, Power);
        }

        public override void Initialize()
        {
            base.Initialize();
            SetModel(BaseModel.GetModel("WEAPON_ROCKET_LAUNCHER"), new Vector3(0.8f, 0.8f, 0.8f),
                new Vector3(0.5f, -0.4f, -0.5f), new Vector3(-0.04f, 0.175f, 0f), DefaultRotation);
        }

        protected override void SetSounds()
        {
            PrimarySound = SoundType.Shoot;
            PrimaryNoSound = SoundType.EnergyEmpty_ish;

            SecondarySound = SoundType.Shoot;
            SecondaryNoSound = SoundType.Recharge;
        }

        public override void EmitBlast(bool primary, bool activated, float dt)
        {
            if (!activated)
                return;

            // Range comes from the shared bullet range table at index 4, and Net_Fire reads the
            // same entry, so local and replayed shots reach equally far.
            float blastRange = Bullet.BulletRange[4];
            Vector3 targetPoint;
            Vector3i? targetVoxel;
            RayTarget.FindVoxelTarget(out targetVoxel, out targetPoint, Owner.PlayerController.Camera.position,
                Owner.PlayerController.Camera.LookVector, blastRange);

            CurrentTargetVoxel = targetVoxel;
            // With no voxel in range, the aim falls back to the ray's end: looking along (0,0,-1)
            // from (0,0,0) with a range of 50 gives a target of (0,0,-50).
            if (!targetVoxel.HasValue)
            {
                var camera = Owner.PlayerController.Camera;
                targetPoint = camera.LookVector*blastRange + camera.position;
            }

            FireBullet(ToolTip, targetPoint, CurrentTargetVoxel.HasValue, true);

            // The shot is broadcast only in a network game and only when the world's sanity check
            // accepts the local player's position. Other peers receive the camera direction, not
            // the target point.
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame &&
                GameWorld.GAMEWORLD.CheckSanity(((WorldAvatar)Player.PlayerOne).Position, 160))
            {
                NetworkMessage msg = Message_FireOnce.PackMessage(((WorldAvatar)Player.PlayerOne).UniqueId,
                    Bullet.BulletType.RocketBullet,
                    Player.PlayerOne.Camera.LookVector);
                msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                msg.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageIO(msg);
            }
        }

        public override void Net_Fire(Player player, Vector3 lookVector, float dt)
        {
            Vector3 toolTip = Vector3.Zero;

            float blastRange = Bullet.BulletRange[4];

            toolTip = Net_GetToolTip(player);

            Vector3i? targetVoxel;
            Vector3 targetPoint;

            RayTarget.FindVoxelTarget(out targetVoxel, out targetPoint, player.PlayerController.Position, lookVector,
                blastRange);

            // Remote shots start at the player controller's position rather than at a camera, and
            // use the same ray-end fallback as EmitBlast.
            if (!targetVoxel.HasValue)
                targetPoint = lookVector*blastRange + player.PlayerController.Position;

            FireBullet(toolTip, targetPoint, targetVoxel.HasValue, false);
        }

        protected void FireBullet(Vector3 toolTip, Vector3 targetPoint, bool hitVoxel, bool procIntersects)
        {
            BulletSystem.FireBullet(Bullet.BulletType.RocketBullet, toolTip, targetPoint, hitVoxel, procIntersects);
        }
    }
}

/*
 * A ranged weapon whose primary fire goes through the base weapon and whose secondary fire toggles
 * a sniper scope. EmitBlast finds the point hit along the camera's look ray, fires a rifle bullet
 * there and, in network games, broadcasts the shot. Net_Fire replays a received shot from the
 * remote player's position. ZoomOut clears the scope both when it is toggled off and when the
 * weapon is switched.
 */
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.Screens;
using SpaceMiner.XM_TerrainSystem;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Helpers;
using Prilerel.Manager;
using Prilerel.Network;
using Prilerel.Particles;
using Prilerel.Primitive;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace SpaceMiner.GameObjects.Items
{
    /// <summary>
    /// A sniper rifle that uses standard bullets. This gives the Player some good ranged combat abilities.
    /// </summary>
    public class Rifle : Weapon
    {
        #region Fields

        /// <summary>
        /// Non-null only while the scope screen is shown; Blast and ZoomOut use its null check as
        /// the on/off state.
        /// </summary>
        private Prilerel.Screens.GameScreen _sniperScreen;

        #endregion Fields

        public Rifle(string name, float power)
            : base(name, power)
        {
        }

        protected override void Blast(bool primary, bool activated, float dt)
        {
            if (primary)
            {
                base.Blast(primary, activated, dt);
            }
            else
            {
                // The first secondary press opens the scope and zooms the owner's camera by 6; the
                // next press closes it.
                if (_sniperScreen == null)
                {
                    _sniperScreen = new SniperScreen();
                    GameWorld.AddScreen(_sniperScreen);
                    Owner.ZoomCamera(6);
                }
                else
                {
                    ZoomOut();
                }
            }
        }

        /// <summary>
        /// Does nothing when no scope is open, so Switch can call it every time.
        /// </summary>
        private void ZoomOut()
        {
            if (_sniperScreen != null)
            {
                _sniperScreen.ExitScreen();
                _sniperScreen = null;
                Owner.ResetZoom();
            }
        }

        // ReSharper disable once RedundantOverridenMember
        protected override BaseItem Clone()
        {
            return new Rifle(Name, Power);
        }

        public override void Initialize()
        {
            base.Initialize();

            //Change the default rotation to match our needs
            Vector3 defRot = DefaultRotation;
            // Copies the default X rotation into Z before the model is placed.
            defRot.Z = defRot.X;
            SetModel(BaseModel.GetModel("WEAPON_SNIPER_RIFLE"),
                new Vector3(1.6f, 1.6f, 1.6f),
                new Vector3(.3f, -.5f, -.65f),
                new Vector3(-0.006013168f, 0.1111485f, -.635465f),
                defRot);
        }

        public override void Switch(bool select)
        {
            base.Switch(select);
            // Closes the scope on both select and deselect, so it does not outlive a weapon
            // change.
            ZoomOut();
        }

        protected override void SetSounds()
        {
            PrimarySound = SoundType.FireCannon;
            PrimaryNoSound = SoundType.FireConNoTarget;
            SecondarySound = SoundType.FireCannon;
            SecondaryNoSound = SoundType.FireCannonImpact;
        }

        public override void EmitBlast(bool primary, bool activated, float dt)
        {
            // Only an activated blast fires; the range is the rifle's entry in the bullet range
            // table.
            if (!activated) return;

            float range = Bullet.BulletRange[(int)Bullet.BulletType.RifleBullet];

            //Find if we shot a voxel with the bullet
            Vector3 targetPoint;
            Vector3i? voxHit;
            RayTarget.FindVoxelTarget(out voxHit, out targetPoint, Owner.PlayerController.Camera.position, Owner.PlayerController.Camera.LookVector, range);
            // Stores the hit voxel, or null on a miss; the hit flag passed to FireBullet below is
            // read from it.
            CurrentTargetVoxel = voxHit;
            //If target point was not found along the ray then cast a ray out at the max range to find the target point.
            if (!voxHit.HasValue)
            {
                var camera = Owner.PlayerController.Camera;
                // With no voxel hit, the target is the point at full range along the look ray: a
                // camera at (0,0,0) looking along (0,0,-1) with range 100 aims at (0,0,-100).
                targetPoint = camera.LookVector * range + camera.position;
            }

            // The last argument, true, lets this local shot process intersections; Net_Fire passes
            // false.
            FireBullet(ToolTip, targetPoint, CurrentTargetVoxel.HasValue, true);

            #region Network Code

            // Broadcasts only in a network game and only when CheckSanity accepts player one's
            // position with 160. The message carries player one's id and look vector, not the
            // Owner's.
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && GameWorld.GAMEWORLD.CheckSanity(Player.PlayerOne.Position, 160))
            {
                NetworkMessage msg;

                msg = Message_FireOnce.PackMessage(Player.PlayerOne.UniqueId, Bullet.BulletType.RifleBullet,
                    Player.PlayerOne.Camera.LookVector);
                msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                msg.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageIO(msg);
            }
            #endregion
        }

        public override void Net_Fire(Player player, Vector3 lookVector, float dt)
        {
            #region Fire Effects (not need to optimize, local networkgame only)
            Vector3 toolTip = Vector3.Zero;
            float range = Bullet.BulletRange[(int)Bullet.BulletType.RifleBullet];

            //Find if we shot a voxel with the bullet
            toolTip = Net_GetToolTip(player);
            Vector3i? voxHit = null;
            Vector3 targetPoint;
            // Casts from the remote player's controller position with the received look vector,
            // not from a camera.
            RayTarget.FindVoxelTarget(out voxHit, out targetPoint, player.PlayerController.Position, lookVector, range);
            FireBullet(toolTip, targetPoint, voxHit.HasValue, false);
            #endregion Fire Effects
        }

        protected void FireBullet(Vector3 toolTip, Vector3 targetPoint, bool hitVoxel, bool procIntersects)
        {
            BulletSystem.FireBullet(Bullet.BulletType.RifleBullet, toolTip, targetPoint, hitVoxel, procIntersects);
        }

        public Rifle()
        {
        }
    }
}

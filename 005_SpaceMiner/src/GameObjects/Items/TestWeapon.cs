/*
 * A test weapon that uses the pistol model. It fires yellow bolt particles, plays light or strong
 * blaster sounds, and draws power at different rates for primary and secondary fire.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Audio;
using Prilerel.ParticleSystems;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.Items
{
    public class TestWeapon : Weapon
    {
        private const string Wurm = "oh, shit!";
       
        public TestWeapon()
            :base("Big Boom Boom", 5)
        {
            SetModel(BaseModel.GetModel("WEAPON_PISTOL"), new Vector3(.5f, .5f, .5f), new Vector3(.3f, -.75f, -.5f));
        }

        /// <summary>
        /// Clone this voxel item.
        /// </summary>
        /// <returns>Cloned item.</returns>
        protected override BaseItem Clone()
        {
            return new TestWeapon();
        }

        protected override void Blast(bool primary, bool activated, float dt)
        {
            if (Owner == null)
                return;

            // Primary fire also triggers the owner's interaction with the object in front of them.
            if (primary)
            {
                Owner.ObjectIntersect(true, InteractionType.TriggerInteract);
            }

            PlaySound(primary, activated);

            var cam = Owner.PlayerController.Camera;
            // The reach is full Power when activated and half otherwise. For example, Power 5
            // gives 5 or 2.5.
            float mult = activated ? Power : Power / 2f;
            // The target is a world point: the camera position plus the look vector scaled by that
            // reach.
            Vector3 vel = cam.LookVector * mult + cam.position;

            // A non-activated shot fires a bolt with either button. An activated shot fires a bolt
            // only on primary.
            if (!activated)
            {
                ParticleSystemTask.Construct_PistolBolt(ToolTip, vel, Color.Yellow, 2, 0);
            }
            else
            {
                if (primary)
                {
                    ParticleSystemTask.Construct_PistolBolt(ToolTip, vel, Color.Yellow, 2, 0);
                }
            }
        }




        protected override void PlaySound(bool primary, bool activated)
        {
            if (!activated)
            {
                AudioManager.PlaySound(primary?SoundType.Blaster_LightA:SoundType.Blaster_LightB);
            }
            else
            {
                AudioManager.PlaySound(primary?SoundType.Blaster_StrongA: SoundType.Blaster_StrongB);
            }
        }

        protected override float GetPowerUsage(bool primary)
        {
            
            // Secondary fire costs twice as much as primary. For example, Power 5 costs 5 for
            // primary and 10 for secondary.
            return Power * (primary ? 1 : 2);
        }

        public override bool InteractsWith(IInteractive interactive, out string text, out Color color, out bool xInteractive)
        {
            text = Wurm;
            color = Color.DarkRed;
            xInteractive = false;
            // This always reports no interaction. The out values are still assigned because the
            // method signature requires them.
            return false;
        }
    }
}

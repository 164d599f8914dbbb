/*
 * Weapon layer over the tool base: it charges power, plays shot or failure sounds, animates recoil
 * by shifting the tool transform's translation, and can cap how often a shot is allowed. Activate
 * turns press states into Blast calls, which subclasses reshape through SetSounds, GetPowerUsage,
 * EmitBlast and ResetTrigger. Power is saved and loaded as an XML attribute.
 */
#region Using directives

using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using System;
using System.Xml.Linq;
using Prilerel;
using Prilerel.ParticleSystems;
using Prilerel.Helpers;
using SpaceMiner.GameObjects.Bullets;
using Prilerel.Audio;

#endregion

namespace SpaceMiner.GameObjects.Items
{
    public abstract class Weapon : PlayerToolBase, ISwitchSelect
    {
        private DateTime? _recoilTime;
        private float _shootTime;
        public float Power { get; private set; }
        protected SoundType PrimarySound { get; set; }
        protected SoundType PrimaryNoSound { get; set; }
        protected SoundType SecondarySound { get; set; }
        protected SoundType SecondaryNoSound { get; set; }
        /// <summary>
        /// Recoil length in milliseconds and peak displacement, both set through SetRecoil.
        /// </summary>
        protected float RecoilMs { get; set; }
        protected Vector3 RecoilDistance { get; set; }
        /// <summary>
        /// Minimum milliseconds between shots; zero or less leaves the cap off.
        /// </summary>
        protected float CapTime { get; set; }

        private bool _canShoot = true;

        protected Weapon(string name, float power)
        {
            Name = name;
            Power = power;
            Crosshairs = "target";
        }

        public Weapon()
        {
        }

        public override void Initialize()
        {
            HotbarItem = true;
            SetSounds();
            SetRecoil(0.25f, 0.05f, 200);
        }

        protected virtual void SetSounds()
        {
            PrimarySound = SoundType.Shot1;
            PrimaryNoSound = SoundType.NoBlast;
            SecondarySound = SoundType.Shot2;
            SecondaryNoSound = SoundType.NoPowerBeep;
        }

        /// <summary>
        /// z is the backward kick and y the upward lift, reached in full at the middle of the
        /// recoil.
        /// </summary>
        protected void SetRecoil(float z, float y, float ms)
        {
            RecoilMs = ms;
            RecoilDistance = new Vector3(0, y, z);
        }

        public virtual void Switch(bool select)
        {
            // Falls back to the local player when no owner is set.
            if (Owner == null) Owner = Player.PlayerOne;
            if (Owner == null) return;
            Owner.SetTool(select ? this : null);
            Ready(select);
        }

        protected virtual void Recoil()
        {
            DateTime now = DateTime.Now;

            float ms = RecoilMs;
            if (_recoilTime != null)
            {
                // While a recoil is running the new end time is mirrored so the displacement does
                // not jump: 300 ms left of 500 gives 200 ms, and sin(0.6π) equals sin(0.4π).
                ms = RecoilMs - (float)(_recoilTime.Value - now).TotalMilliseconds;
            }

            _recoilTime = now.AddMilliseconds(ms);
        }

        public override void Update(GameTime gameTime)
        {
            if (_recoilTime != null)
            {
                // Remaining time maps to a phase from π down to 0, so sin rises to the full
                // RecoilDistance halfway and returns to rest; once past zero the recoil is
                // cleared.
                float bob = (float)(_recoilTime.Value - DateTime.Now).TotalMilliseconds / RecoilMs * (float)Math.PI;
                if (bob < 0)
                {
                    bob = 0;
                    _recoilTime = null;
                }
                bob = (float)Math.Sin(bob);
                _gunTransform.Translation = _originalGunTransform.Translation + RecoilDistance * bob;
            }

            CheckCap(gameTime);
        }

        public override bool Activate(Player player, GameTime gameTime, float deltaTime, bool primary, PressState pressState, out bool remove)
        {
            remove = false;

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (pressState == PressState.JustBeenReleased)
            {
                // Releasing always clears the trigger, even when the weapon cannot shoot.
                ResetTrigger(false);
            }

            if (IsReadied && _canShoot)
            {
                // Single-shot weapons pay power once per press and still call Blast when it fails,
                // so the failure sound plays; continuous weapons pass true and leave the cost to
                // EmitBlast.
                if (!ContinuousFire && pressState == PressState.JustBeenPressed)
                {
                    bool activated = player.UsePower(GetPowerUsage(primary));
                    
                    Blast(primary, activated, dt);
                    // Restarts the cap timer; only this single-shot path resets it.
                    _shootTime = 0;
                }
                else if (ContinuousFire)
                {
                    if (pressState == PressState.Pressed || pressState == PressState.JustBeenPressed)
                    {
                        Blast(primary, true, dt);
                    }
                }
            }

            return true;
        }

        private void CheckCap(GameTime gameTime)
        {
            int dt = gameTime.ElapsedGameTime.Milliseconds;
            // With CapTime 300 and 16 ms frames, shooting stays blocked until the 19th update
            // after a shot, when 304 > 300.
            if (CapTime > 0)
            {
                _shootTime += dt;
                _canShoot = _shootTime > this.CapTime;
            }
        }

        public virtual void ResetTrigger(bool triggerDown) { }

        protected virtual void Blast(bool primary, bool activated, float dt)
        {
            PlaySound(primary, activated);
            EmitBlast(primary, activated, dt);
            Recoil();
        }

        public virtual void EmitBlast(bool primary, bool activated, float dt) { }

        protected virtual void PlaySound(bool primary, bool activated)
        {
            if (!activated)
            {
                AudioManager.PlaySound(primary ? PrimaryNoSound : SecondaryNoSound);
                return;
            }
            AudioManager.PlaySound(primary ? PrimarySound : SecondarySound);
        }

        protected virtual float GetPowerUsage(bool primary)
        {
            return Power;
        }

        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);
            element.Add(new XAttribute("Power", Power));
            return element;
        }

        public override void Deserialize(XElement element)
        {
            base.Deserialize(element);
            // 5 is passed as the fallback for a missing attribute.
            Power = XmlUtils.GetFloatAttribute(element, "Power", 5f);
        }
    }
}

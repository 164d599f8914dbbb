/*
 * Body armour whose jetpack value sets the thrust applied while the ascend input is held. A value
 * above zero also registers that input. On a frame where the base class handles no interaction,
 * the owner's thrust is adjusted to zero. A reset passes the jetpack value back with zero time and
 * stops vibration and the thrust sound.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.Audio;
using Prilerel.IO;

namespace SpaceMiner.GameObjects.Items
{
    public class BodyArmor : Armor
    {
        #region Variables
        private float _jetpackSpeed;
        #endregion

        #region Properties
        public float Jetpack
        {
            get { return _jetpackSpeed; }
            set
            {
                _jetpackSpeed = value;
                
                // The ascend interaction is registered only for a value above zero, so armour with
                // 0 or −1 gets no jetpack input.
                if (value > 0)
                {
                    AddInteraction(Buttons.LeftStick, GameActions.AscendJetPack, Thrust, true);
                }
            }
        }

        protected SoundType JetpackSound { get; set; }
        #endregion

        #region Constructors
        public BodyArmor(string name, float radResistance, float damageResistance, float jetpack)
            : base(name, GearType.Body, radResistance, damageResistance)
        {
            Jetpack = jetpack;
        }
        #endregion

        protected override BaseItem Clone()
        {
            return new BodyArmor(Name, RadResistance, DamageResistance, Jetpack);
        }

        /// <summary>
        /// Thrust is applied only when the owner's JetpackThrust check passes. The jetpack value is
        /// then passed with the frame's elapsed seconds.
        /// </summary>
        void Thrust(PlayerIndex index, GameTime gameTime)
        {
            if (Owner.JetpackThrust(gameTime))
            {
                Owner.AdjustJetpackThrust(Jetpack, (float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }

        public override bool HandleInteraction(GameTime gameTime, InputState input, PlayerIndex playerIndex)
        {
            return base.HandleInteraction(gameTime, input, playerIndex) || Owner.AdjustJetpackThrust(0, 0);
        }

        public override void ResetInteraction()
        {
            Owner.AdjustJetpackThrust(Jetpack, 0);
            Owner.vibrate.StopAll();
            AudioManager.StopSound(SoundType.JETPACK_THRUST, true);
        }

        public BodyArmor() : base()
        {
        }

        #region Serialize/Deserialize
        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);
            element.Add(new XAttribute("Jetpack", Jetpack));

            return element;
        }

        public override void Deserialize(XElement element)
        {
            // −1 is returned when the attribute is missing or fails to parse. It is read before
            // base.Deserialize, and the fallback runs after it, so it can match on the Name that
            // base.Deserialize leaves.
            float value = element.GetFloatAttribute("Jetpack", -1);

            base.Deserialize(element);

            Jetpack = AdjustJetpack(value);
        }

        /// <summary>
        /// Fills in a value only when none was stored. For example, "Prospector Mk. II" with no
        /// attribute gets 0.75. An unlisted name keeps −1, which registers no jetpack input.
        /// </summary>
        private float AdjustJetpack(float jetpack)
        {
            if (jetpack == -1)
            {
                switch (Name)
                {
                    case "Emergency VacSuit":
                        jetpack = 0f;
                        break;
                    case "Prospector Mk. II":
                        jetpack = 0.75f;
                        break;
                    case "Watchtower EnviroSuit-D":
                        jetpack = 1f;
                        break;
                    case "Parhelion HazardSuit":
                        jetpack = 0.75f;
                        break;
                }
            }
            return jetpack;
        }
        #endregion
    }
}

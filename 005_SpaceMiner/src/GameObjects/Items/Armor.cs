/*
 * Armor is gear whose incoming damage is scaled by a per-item factor and whose description lists
 * name, wear and radiation resistance. The factor is saved in XML alongside Gear's attributes.
 * Boots is the armor worn in the feet slot.
 */
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Xna.Framework;
using SpaceMiner.Screens;
using Prilerel;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.World;

namespace SpaceMiner.GameObjects.Items
{
    public abstract class Armor : Gear
    {
        #region Properties

        protected float DamageResistance { get; private set; }
        #endregion
        #region Constructor
        /// <summary>
        /// Constructs an armor item
        /// </summary>
        /// <param name="name">Name of the item</param>
        /// <param name="gearType">Gear slot the item is worn in</param>
        /// <param name="radResistance">Amount of radiation resistance</param>
        /// <param name="damageResistance">Amount of bonus damage reduction per wear</param>
        protected Armor(string name, GearType gearType, float radResistance,float damageResistance) :
            base(name, gearType,radResistance)
        {
            DamageResistance = damageResistance;
        }

        public Armor()
        {
        }
        #endregion
        #region Damage
        public override void SetDamage(float amount)
        {
            // Scales before adding: with a factor of 0.5, a hit of 20 adds 10 to Damage. A factor
            // of 0, which is also the default when the attribute is missing, adds nothing.
            base.SetDamage(amount * DamageResistance);
        }
        #endregion
        #region Information

        public override string GetInformation(bool withName)
        {
            // The text is the optional name line, then the damage label, then radiation
            // resistance.
            return string.Format("{0}{1}\n{2}",
                base.GetInformation(withName),
                GetDamage(),
                GetRadiation());
        }
        #endregion
        #region Xml
        private const string XmlDamageResistance = "DamageRes";
        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);
            element.Add(new XAttribute(XmlDamageResistance, DamageResistance));
            return element;
        }

        public override void Deserialize(XElement element)
        {
            DamageResistance = XmlUtils.GetFloatAttribute(element, XmlDamageResistance, 0);
            base.Deserialize(element);
        }
        #endregion

    }

    public class Boots : Armor
    {

        #region Constructor
        public Boots(string name, float radResistance, float damageResistance):
            base(name, GearType.Feet, radResistance, damageResistance)
        {
            
        }

        public Boots()
        {
        }

        #endregion
        protected override BaseItem Clone()
        {
            // Builds new Boots from this item's Name, RadResistance and DamageResistance; the copy
            // starts with Damage 0.
            return new Boots(Name, RadResistance, DamageResistance);
        }
    }
}

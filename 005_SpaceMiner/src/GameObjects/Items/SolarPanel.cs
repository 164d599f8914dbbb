/*
 * A grid supply item whose power follows the world's radiation at its location, scaled by an
 * efficiency that falls as damage rises. PowerLevel feeds both GeneratePower and the map tint, so
 * stronger radiation means more output and a more opaque orange marker. Watts, efficiency and
 * degradation are per-panel settings that Clone copies and Serialize/Deserialize store as
 * attributes beside the base data.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Primitive;
using System.Xml.Linq;

using XmlValueParser = SpaceMiner.XmlUtils;

namespace SpaceMiner.GameObjects.Items
{
    public class SolarPanel : GridItem
    {
        private int _watts;
        private float _efficiency;
        private float _degradation;

        public SolarPanel(string name, int watts, float efficiency, float degradation, int radius, int level)
            : base(name, ZalbeTo.VoxelType.SOLAR_PANEL, GridType.Supply, radius)
        {
            this._watts = watts;
            this._efficiency = efficiency;
            this._degradation = degradation;

            this.Level = level;
        }

        public override void Initialize()
        {
            this.Scale = 0.7f;
        }

        /// <summary>
        /// Efficiency drops in proportion to Damage. With a base of 0.8 and Damage 0.25, it is 0.8
        /// − 0.2 = 0.6, and Damage 1 gives zero.
        /// </summary>
        public float Efficiency { get { return this._efficiency - this.Damage * this._efficiency; } }

        protected override BaseItem Clone()
        {
            return new SolarPanel(this.Name, this._watts, this._efficiency, this._degradation, this.Radius, this.Level);
        }

        public override Prilerel.Primitive.BaseModel Model { get { return Prilerel.Primitive.BaseModel.GetModel("SOLAR_PANEL"); } }

        public override float GeneratePower(int ms)
        {
            // Output is PowerLevel × watts × elapsed milliseconds / 120000. At PowerLevel 1 with
            // 100 watts, a 1000 ms tick yields 100 × 1000 / 120000 ≈ 0.83.
            return this.PowerLevel * this._watts * ms / (2 * 60 * 1000f);
        }

        public override float PowerLevel
        {
            // Radiation at the panel times efficiency, divided by 15. For example, radiation 15 at
            // efficiency 1 gives a PowerLevel of 1.
            get { return this.GameWorld.RadiationLevel(this.Location) * this.Efficiency / 15; }
        }

        public override Color MapColor
        {
            get 
            {
                // A panel not connected to the player always shows red, whatever its power.
                if (!this.ConnectedToPlayer)
                {
                    return Color.Red;
                }
                else
                {
                    Color c = Color.Orange;
                    // Alpha is 100 + PowerLevel × 155, so PowerLevel 0 gives 100 and PowerLevel 1
                    // gives 255.
                    return new Color((int)c.R, (int)Color.Orange.G, (int)Color.Orange.B, 100 + (byte)(this.PowerLevel * 155));
                }
            }
        }

        public override string GetInformation(bool withName)
        {
            // Reports the damage-reduced efficiency from the Efficiency property, not the stored
            // base value.
            String radiationLevel = String.Format("{0}{1}\nRange: {2} meters\nEfficiency: {3}\nDegredation: {4}",
                base.GetInformation(withName), this.GetDamage(), this.Radius, this.Efficiency, this._degradation);

            return radiationLevel;
        }

        public SolarPanel()
        {
            // Required for serialization
        }

        public override XElement Serialize(string elementName)
        {
            XElement e = base.Serialize(elementName);
            e.Add(new XAttribute("Watts", this._watts));
            e.Add(new XAttribute("Efficiency", this._efficiency));
            // These attribute names, including this spelling, must match the ones Deserialize
            // reads, or saved values will not come back.
            e.Add(new XAttribute("Degredation", this._degradation));
            return e;
        }

        public override void Deserialize(XElement element)
        {
            // The panel's own values are read before base.Deserialize runs. The values 100 and 0
            // are passed as the fallbacks for each attribute.
            this._watts = XmlValueParser.GetIntAttribute(element, "Watts", 100);
            this._efficiency = XmlValueParser.GetFloatAttribute(element, "Efficiency", 0f);
            this._degradation = XmlValueParser.GetFloatAttribute(element, "Degredation", 0f);
            base.Deserialize(element);
        }
    }
}

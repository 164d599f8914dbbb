/*
 * Abstract grid consumer that registers with its base as GridType.Load and reports a steady draw
 * through PowerUse. Setting Power also recomputes the per-millisecond rate, so the two values
 * never disagree. Power is saved as an attribute and restored through the same setter before the
 * base reads its own attributes.
 */
using ZalbeTo;
using System.Xml.Linq;

namespace SpaceMiner.GameObjects.Items
{
    public abstract class PowerSink : GridItem, ILoad
    {
        private int _power;
        private float _powerPerMs;

        protected int Power
        {
            get { return _power; }
            set
            {
                _power = value;
                // Divides by 60000, the number of milliseconds in a minute. A power of 100 gives
                // about 0.00167 per ms.
                _powerPerMs = (float) _power/60000f;
            }
        }

        #region Constructors

        /// <summary>
        /// A radius of 0 makes the sink wired rather than wireless.
        /// </summary>
        protected PowerSink(string name, VoxelType voxelType, int power) : this(name, voxelType, power, 0)
        {
        }

        protected PowerSink(string name, VoxelType voxelType, int power, int radius)
            : base(name, voxelType, GridType.Load, radius)
        {
            Power = power;
        }

        public PowerSink()
        {
        }

        #endregion

        #region Xml

        public override XElement Serialize(string elementName)
        {
            var xml = base.Serialize(elementName);
            xml.Add(new XAttribute("Power", _power));

            return xml;
        }

        public override void Deserialize(XElement element)
        {
            // A missing Power attribute becomes 0, and the setter resets the per-ms rate to match.
            Power = element.GetIntAttribute("Power", 0);

            base.Deserialize(element);
        }

        #endregion

        public bool Consume(ref float power)
        {
            return false;
        }

        public float PowerUse
        {
            get { return _powerPerMs; }
        }
    }
}

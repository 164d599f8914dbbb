/*
 * Abstract base for placed gear that belongs to a power grid. It adds a grid role and an optional
 * wireless radius to VoxelTypeGear. Radius and its cached square are always set together, so range
 * checks compare squared distances and need no square root. Serialization writes Radius and
 * GridType after the base attributes, and deserialization reads them before passing the element to
 * the base.
 */
using Microsoft.Xna.Framework;
using ZalbeTo;
using Prilerel.Audio;
using Prilerel.Primitive;
using System.Xml.Linq;

namespace SpaceMiner.GameObjects
{

    public abstract class GridItem : VoxelTypeGear
    {
        private int _radius;
        private int _radSquareed;
        
        public GridType GridType { get; private set; }

        public int Radius
        {
            get { return _radius; }

            private set
            {
                _radius = value;
                // Kept in step with _radius for the squared-distance tests in InRange; a radius of
                // 5 stores 25.
                _radSquareed = value*value;
            }
        }

        public virtual float PowerLevel { get { return 0; } }

        #region Constructor
        protected GridItem(string name, VoxelType voxelType, GridType gridType, int radius) : base(name, voxelType)
        {
            GridType = gridType;
            Radius = radius;
        }

        public GridItem()
        {
        }
        #endregion

        public override Color MapColor{ get { return Color.Gray; }}

        /// <summary>
        /// A radius of zero or less counts as wired, and any positive radius as wireless.
        /// </summary>
        public bool IsWireless { get { return Radius > 0; }}

        public bool InRange(Vector2 position)
        {
            // Measures on the X/Z plane, so height is ignored. The comparison is strict, so a
            // point exactly Radius away is out of range.
            return (position - new Vector2(Location.X, Location.Z)).LengthSquared() < _radSquareed;
        }

        public bool InRange(GridItem item)
        {
            // Two items reach each other when their distance is below the sum of both radii. Radii
            // 3 and 4 give 7, which is squared to 49 for the comparison.
            int combineRadius = item.Radius + Radius;
            combineRadius *= combineRadius;

            return (item.Location.ToVector2() - new Vector2(Location.X, Location.Z)).LengthSquared() < combineRadius;
        }

        public virtual bool ConnectedToPlayer { get; internal set; }

        public virtual float GeneratePower(int msTime) { return 0.0f; } 

        #region Xml

        public override XElement Serialize(string elementName)
        {
            var xml = base.Serialize(elementName);

            xml.Add(new XAttribute("Radius", Radius));
            xml.Add(new XAttribute("GridType", (int)GridType));
            
            return xml;
        }

        public override void Deserialize(XElement element)
        {
            Radius = element.GetIntAttribute("Radius");
            GridType = (GridType)element.GetIntAttribute("GridType");

            base.Deserialize(element);
        }

        #endregion
    }
}

/*
 * A grid item that tracks the power supplies and loads registered with it. Add and Remove sort
 * items by grid type and set Active whenever at least one supply remains. Its power level is the
 * sum of the supplies' levels, and setting its player connection passes the same value to every
 * supply. The map colour is derived from that power level, and the info text adds the relay's
 * radius.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Primitive;
using ZalbeTo;

namespace SpaceMiner.GameObjects.Items {
    public class Relay : GridItem {
        private static readonly RasterizerState Rs = new RasterizerState {
            CullMode = CullMode.None
        };

        private static readonly RasterizerState RsDef = new RasterizerState();

        private readonly List<GridItem> _powerSupplies = new List<GridItem>();
        private readonly List<GridItem> _loads = new List<GridItem>();

        public Relay(string name, int radius, int level)
            : base(name, VoxelType.RELAY, GridType.Relay, radius) {
            Level = level;
        }

        public Relay() { }

        public override void Initialize() {
            HotbarItem = true;
            Scale = 0.5f;
        }

        protected override BaseItem Clone() {
            return new Relay(Name, Radius, Level);
        }

        public override BaseModel Model {
            get { return BaseModel.GetModel("RELAY"); }
        }

        public override void Render(Camera camera, Microsoft.Xna.Framework.GameTime gameTime, float brightness) {
            // Culling is switched off for this draw only, and a default state is restored
            // afterwards so later draws keep normal culling.
            GlobalHelpers.graphicsDevice.RasterizerState = Rs;
            base.Render(camera, gameTime, brightness);
            GlobalHelpers.graphicsDevice.RasterizerState = RsDef;
        }

        public void Add(GridItem item) {
            // An item of any other grid type is ignored. Adding the same item twice lists it
            // twice, and Remove then drops only one copy.
            if (item.GridType == GridType.Supply)
                _powerSupplies.Add(item);
            if (item.GridType == GridType.Load)
                _loads.Add(item);

            Active = _powerSupplies.Any();
        }

        public void Remove(GridItem item) {
            _powerSupplies.Remove(item);
            _loads.Remove(item);

            Active = _powerSupplies.Any();
        }

        public List<GridItem> PowerSupplies {
            get { return _powerSupplies; }
        }

        /// <summary>
        /// Active is not updated here, so it keeps its last value until the next Add or Remove.
        /// </summary>
        public void Clear() {
            _loads.Clear();
            _powerSupplies.Clear();
        }

        public override float PowerLevel {
            get { return _powerSupplies.Sum(x => x.PowerLevel); }
        }

        public override bool ConnectedToPlayer {
            get { return base.ConnectedToPlayer; }
            internal set {
                base.ConnectedToPlayer = value;
                foreach (GridItem item in PowerSupplies)
                    item.ConnectedToPlayer = value;

            }
        }

        public override Microsoft.Xna.Framework.Color MapColor {
            get {
                float powerLevel = PowerLevel;
                // The gray check for an unpowered relay comes before the connection test, so a
                // disconnected relay with no power shows gray, not red. Otherwise alpha is 100
                // plus 155 times the clamped level: 0.5 gives 100 + 77 = 177, and 1.0 or more
                // gives 255.
                if (powerLevel < 0.001)
                    return Microsoft.Xna.Framework.Color.Gray;
                if (powerLevel > 1.0f)
                    powerLevel = 1.0f;
                if (!ConnectedToPlayer)
                    return Microsoft.Xna.Framework.Color.Red;
                return new Microsoft.Xna.Framework.Color(
                    Microsoft.Xna.Framework.Color.Lime.R,
                    Microsoft.Xna.Framework.Color.Lime.G,
                    Microsoft.Xna.Framework.Color.Lime.B,
                    (byte)(100 + (byte)(powerLevel * 155.0f))
                );
            }
        }

        public override string GetInformation(bool withName) {
            return base.GetInformation(withName) + string.Format("Range: {0} meters", Radius);
        }
    }
}

using Microsoft.Xna.Framework;
using ZalbeTo;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.Items
{
    public class GravPad : PowerSink
    {
        public GravPad() : base("Xenotech Gravity Platform", VoxelType.GRAVPAD, 100)
        {
            // The model is drawn at 65 percent of its normalised size.
            Scale = 0.65f;
        }

        protected override BaseItem Clone()
        {
            return new GravPad();
        }

        public override BaseModel Model
        {
            get
            {
                // Setting the normal on every Model read forces deserialized pads to lie flat on
                // the floor whatever their saved normal.
                FaceNormal = Vector3.UnitY; // Need to do this here for deserialized item since it is meant to be like this
                return BaseModel.GetModel("GRAVPAD");
            }
        }
    }
}

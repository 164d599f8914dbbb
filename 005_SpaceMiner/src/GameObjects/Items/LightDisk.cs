/*
 * Defines a fixed palette of light colors and a stackable light item that holds its color both as
 * bytes and as a 0–1 float vector. The Color setter is where both forms are written, and the
 * constructor and Deserialize both go through it. MapColor and Render read only the float form.
 * Serialize adds the color as an attribute next to the base item's data, and Deserialize restores
 * it before handing the element to the base class.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.GameObjects;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.Items
{
    public static class LightColors
    {
        /// <summary>
        /// Each preset uses 255 for its main channels and 128 for the others. After the /256
        /// conversion in the Color setter, these become about 0.996 and exactly 0.5.
        /// </summary>
        public static readonly Vector3b Red = new Vector3b(255, 128, 128);
        public static readonly Vector3b Green = new Vector3b(128, 255, 128);
        public static readonly Vector3b Blue = new Vector3b(128, 128, 255);
        public static readonly Vector3b Yellow = new Vector3b(255, 255, 128);
        public static readonly Vector3b Cyan = new Vector3b(128, 255, 255);
        public static readonly Vector3b Magenta = new Vector3b(255, 128, 255);
        public static readonly Vector3b White = new Vector3b(255, 255, 255);
    }

    public class LightDisk : PowerSink, ILightItem
    {
        private const string XmlColor = "Color";
        private Vector3b _color;
        private Vector3 _color3;

        public Vector3b Color
        {
            get { return _color; }
            private set 
            {
                this._color = value;
                // Dividing by 256 rather than 255 means a full channel of 255 maps to 0.99609375,
                // never exactly 1, while 128 maps to 0.5.
                this._color3 = new Vector3((value.X/256f), (value.Y/256f), (value.Z/256f)); 
            }
        }

        public override Color MapColor
        {
            get 
            {
                // Each channel is thresholded at 0.9, so bytes of 231 or more give 1 (231/256 ≈
                // 0.902) and 230 or less give 0. For example, Yellow (255,255,128) shows as pure
                // (1,1,0) on the map.
                float r = this._color3.X < 0.9? 0 : 1;
                float g = this._color3.Y < 0.9 ? 0 : 1;
                float b = this._color3.Z < 0.9 ? 0 : 1;
                return new Color(r, g, b);
            }
        }

        public LightDisk(string name, Vector3b color)
            : base(name, ZalbeTo.VoxelType.LIGHT, 100)
        {
            this.Color = color;
        }

        public override void Initialize()
        {
            this.CanStack = true;
            this.Scale = 0.3f;
        }

        protected override BaseItem Clone()
        {
            // Only the name and color carry over to the copy.
            return new LightDisk(this.Name, this.Color);
        }

        public override Prilerel.Primitive.BaseModel Model { get { return Prilerel.Primitive.BaseModel.GetModel("LIGHT_DISK"); } }

        public override void Render(Prilerel.Camera camera, GameTime gameTime, float brightness)
        {
            Matrix matrix = this.GetRenderMatrix(camera.position, this.Model.ScaleNorm);

            Model.m_graphicsDevice.BlendState = Model.m_blendState;
            Model.m_graphicsDevice.DepthStencilState = DepthStencilState.Default;
            // The counter runs across all meshes and is not reset per mesh, so only the very first
            // effect of the first mesh gets the tint. Later effects keep whatever ambient and
            // diffuse colors they already hold.
            int i = 0;
            foreach (ModelMesh modelMesh in Model.ms_model.Meshes)
            {
                foreach (Effect effect in modelMesh.Effects)
                {
                    BasicEffect basicEffect = (BasicEffect)effect;
                    basicEffect.EnableDefaultLighting();
                    if (i == 0)
                    {
                        basicEffect.AmbientLightColor = this._color3;
                        // Diffuse is halfway between the color and white. For Red (≈0.996, 0.5,
                        // 0.5) it comes to about (0.998, 0.75, 0.75).
                        basicEffect.DiffuseColor = 0.5f * (this._color3 + Vector3.One);
                    }
                    // The mesh's bone transform is applied before the item's render matrix, so
                    // each part keeps its place within the model.
                    basicEffect.World = Model.ms_transforms[modelMesh.ParentBone.Index] * matrix;
                    basicEffect.View = camera.viewMatrix;
                    basicEffect.Projection = camera.projectionMatrix;
                    i++;
                }
                modelMesh.Draw();
            }
        }

        public LightDisk()
        {
            // Required for serialization
        }

        public override XElement Serialize(string elementName)
        {
            XElement e = base.Serialize(elementName);
            e.Add(new XAttribute(XmlColor, this.Color.Serialize()));
            return e;
        }

        public override void Deserialize(XElement element)
        {
            // The color is restored before base.Deserialize runs, from the same attribute name
            // that Serialize writes.
            this.Color = Vector3b.Parse(SpaceMiner.XmlUtils.GetAttribute(element, XmlColor));
            base.Deserialize(element);
        }

    }
}

/*
 * Abstract base for inventory items that stand for a voxel type and can be placed, rendered, saved
 * and sent over the network. Placement either moves the item itself or splits a clone off a stack.
 * The resulting item is positioned at the adjacent cell. GetRenderMatrix turns the item's face
 * normal, yaw, scale and position into a world matrix relative to the camera. Render feeds that
 * matrix to the model together with lighting from the game world. XML and binary packing each
 * store the item's own fields next to whatever the base class stores.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects.Items;
using ZalbeTo;
using Prilerel;
using Prilerel.Audio;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.Primitive.Environments;
using Prilerel.Sky;

namespace SpaceMiner.GameObjects
{
    public abstract class VoxelTypeItem : BaseItem, IVoxelItem, INetworkObject
    {
        private VoxelType _voxelType;

        public override VoxelType VoxType
        {
            get { return _voxelType; }
            set { _voxelType = value; }
        }

        public Vector3 RenderPosition
        {
            get { return fPosition; }
            // Keeps the float render position and the integer grid Position in step, so set
            // positions only through this property.
            set
            {
                fPosition = value;
                Position = new Vector3i(value);
            }
        }

        public bool StackableRendering { get; protected set; }
        public bool InMemory { get; set; }
        public float Scale { get; set; }
        
        public virtual Vector3 FaceNormal { get; set; }
        public virtual BaseModel Model { get { return null; } }
        public int Level { get; set; }
        public bool IsWorldItem { get; protected set; }
        protected VoxelTypeItem(string name, VoxelType voxleType)
            : this()
        {
            Name = name;
            HotbarItem = true;

            // BEDROCK is never stored as an item's type; it is replaced by LIGHT_BASALT.
            if(voxleType == VoxelType.BEDROCK)
                voxleType = VoxelType.LIGHT_BASALT;

            _voxelType = voxleType;
        }

        public override bool Activate(Player player, GameTime gameTime, float deltaTime, bool isPrimary, PressState pressState, out bool remove)
        {
            var miner = player.GetTool() as BasicMinerTool;

            // Only a fresh press of the secondary button acts, and only while the player holds a
            // BasicMinerTool. Every other input leaves the item untouched.
            if(isPrimary || pressState != PressState.JustBeenPressed || miner == null)
            {
                remove = false;
                return false;
            }

            return miner.Use(this, gameTime, deltaTime, out remove);
        }

        public virtual VoxelTypeItem GetPlacementItem(Vector3i current, Vector3i adjacent, out bool remove)
        {
            VoxelTypeItem item = this;
            if(CanStack)
            {
                // For stacks, one unit is taken off and a clone is placed, and the stack is
                // removed once it reaches 0. A non-stackable item is placed itself and always
                // leaves the inventory.
                remove = --Amount == 0;
                item = CloneItem() as VoxelTypeItem;
            }
            else remove = true;

            if(item == null)
                return null;

            item.RenderPosition = adjacent.asVector3();
            return item;
        }

        public virtual Color MapColor { get { return Color.Red; } }

        /// <summary>
        /// Each offset is a point in a unit cell: the centre, or the middle of one face. It marks
        /// where the model is anchored inside its cell.
        /// </summary>
        private static readonly Vector3 Center = new Vector3(0.5f, 0.5f, 0.5f);
        private static readonly Vector3 Down = new Vector3(0.5f, 0.0f, 0.5f);
        private static readonly Vector3 Up = new Vector3(0.5f, 1.0f, 0.5f);
        private static readonly Vector3 Left = new Vector3(0.0f, 0.5f, 0.5f);
        private static readonly Vector3 Right = new Vector3(1.0f, 0.5f, 0.5f);
        private static readonly Vector3 Back = new Vector3(0.5f, 0.5f, 1.0f);
        private static readonly Vector3 Front = new Vector3(0.5f, 0.5f, 0.0f);

        private const float Rotate180 = (float)Math.PI;
        private const float Rotate90 = (float)Math.PI/2;

        protected Matrix GetRenderMatrix(Vector3 cameraPosition, float normScale)
        {
            // The per-item Scale multiplies the model's normalising scale.
            return GetRenderMatrix(cameraPosition, Matrix.CreateScale(normScale * Scale), FaceNormal, RenderPosition, Rotation);
        }

        /// <summary>
        /// Applies scale, then yaw, then a tilt for the face, then translation. Because of that
        /// order, the yaw always turns the model about its own up axis before it is laid onto a
        /// face. The anchor is the face of the new cell that touches the block it was placed
        /// against; for example, a normal of +Y anchors at the bottom face (Down). A zero normal
        /// puts the model in the cell centre.
        /// </summary>
        protected Matrix GetRenderMatrix(Vector3 cameraPosition, Matrix scaleMatrix, Vector3 faceNormal, Vector3 position, float rotation)
        {
            if (faceNormal == Vector3.Zero)
                return scaleMatrix * Matrix.CreateRotationY(rotation) * Matrix.CreateTranslation(position - cameraPosition + Center);

            if(faceNormal.Y == 1)
                return scaleMatrix * Matrix.CreateRotationY(rotation) * Matrix.CreateTranslation(position - cameraPosition + Down);

            if(faceNormal.Y == -1)
                return scaleMatrix * Matrix.CreateRotationY(rotation) * Matrix.CreateRotationX(Rotate180) * Matrix.CreateTranslation(position - cameraPosition + Up);

            if(faceNormal.X == 1)
                return scaleMatrix * Matrix.CreateRotationY(rotation) * Matrix.CreateRotationZ(-Rotate90) * Matrix.CreateTranslation(position - cameraPosition + Left);

            if(faceNormal.X == -1)
                return scaleMatrix * Matrix.CreateRotationY(rotation) * Matrix.CreateRotationZ(Rotate90) * Matrix.CreateTranslation(position - cameraPosition + Right);

            if(faceNormal.Z == 1)
                return scaleMatrix * Matrix.CreateRotationY(rotation) * Matrix.CreateRotationX(Rotate90) * Matrix.CreateTranslation(position - cameraPosition + Front);
            
                // Handles Z = -1, and also any normal that matched none of the checks above.
                return scaleMatrix * Matrix.CreateRotationY(rotation) * Matrix.CreateRotationX(-Rotate90) * Matrix.CreateTranslation(position - cameraPosition + Back);
        }

		public virtual void Render(Camera camera, GameTime gameTime, float brightness)
		{
            // Items without a model, or not yet in a game world, draw nothing.
            if (Model == null || GameWorld == null)
                return;
		    
		    if (Model.UseColor)
		    {
		        // Builds a short up vector of length 0.1 in camera space and a look direction
		        // tilted 0.2 toward the player's personal down, both taken from player one.
		        var up = Vector3.Transform(new Vector3(0.0f, 0.1f, 0.0f), Player.PlayerOne.PlayerController.Camera.cameraRotation);
		        var look = Vector3.Normalize(Player.PlayerOne.PlayerController.Camera.LookVector + Player.PlayerOne.PlayerController.PersonalDown * 0.2f);

		        float lightLevel;
                var lightColor = Player.PlayerOne.GetLightColor(out lightLevel);
                // The colour path also passes the sun level and light level sampled at the item's
                // grid cell.
                Model.Render(camera.viewMatrix, camera.projectionMatrix, GetRenderMatrix(camera.position, Model.ScaleNorm), GameWorld.LightDir, GameWorld.SunLevel(Position.asVector3()), Level, gameTime, look, up, lightColor, lightLevel, 3.0f, false, brightness, GameWorld.LightLevel(Position.asVector3()));
		    }
		    else
		    {
                Model.Render(camera.viewMatrix, camera.projectionMatrix, GetRenderMatrix(camera.position, Model.ScaleNorm), -GameWorld.LightDir, Color.White * GameWorld.DayLightLevel());
		    }
		}

        public VoxelTypeItem()
        {
        }

        #region Xml

        public override XElement Serialize(string elementName)
        {
            var xml = base.Serialize(elementName);
            // VoxelType is written as a byte, and Deserialize reads it back the same way.
            xml.Add(new XAttribute("VoxelType", (byte)_voxelType));
            xml.Add(new XAttribute("Position", RenderPosition.Serialize()));
            xml.Add(new XAttribute("FaceNormal", FaceNormal.Serialize()));
            xml.Add(new XAttribute("Scale", Scale));
            xml.Add(new XAttribute("Level", Level));
            // WorldItem is written only when true; Deserialize falls back to false when it is
            // missing.
            if(IsWorldItem)
                xml.Add(new XAttribute("WorldItem", true));
          
            return xml;
        }

        public override void Deserialize(XElement element)
        {
            // A missing VoxelType attribute becomes 0.
            _voxelType = (VoxelType)((byte)element.GetIntAttribute("VoxelType", 0));
            RenderPosition = Parse(element.GetAttribute("Position"));
            FaceNormal = Parse(element.GetAttribute("FaceNormal"));
            Scale = element.GetFloatAttribute("Scale");
            Level = element.GetIntAttribute("Level");
            IsWorldItem = element.GetBoolAttribute("WorldItem", false);

            base.Deserialize(element);
        }

        #endregion

        #region Pack & UnPack

        /// <summary>
        /// Encodes an axis-aligned unit normal as 1 to 6, checking X, then Y, then Z; a zero or
        /// non-axis normal becomes 0.
        /// </summary>
        private static byte FaceNormalToByte(Vector3 faceNormal)
        {
            if (faceNormal.X == 1.0f) return 1;
            if (faceNormal.X == -1.0f) return 2;
            if (faceNormal.Y == 1.0f) return 3;
            if (faceNormal.Y == -1.0f) return 4;
            if (faceNormal.Z == 1.0f) return 5;
            if (faceNormal.Z == -1.0f) return 6;

            //0, 1, 2, 3, 4, 5, 6
            return 0;
        }

        /// <summary>
        /// Reverses FaceNormalToByte: in XNA, Backward is (0, 0, 1) and Forward is (0, 0, -1), so
        /// code 5 returns +Z. Any other byte gives Vector3.Zero.
        /// </summary>
        private static Vector3 ByteToFaceNormal(byte b)
        {
            switch (b)
            {
                case 1: return Vector3.Right;
                case 2: return Vector3.Left;
                case 3: return Vector3.Up;
                case 4: return Vector3.Down;
                case 5: return Vector3.Backward;
                case 6: return Vector3.Forward;
                default: return Vector3.Zero;
            }
        }

        public override void Pack(DynamicCustomBinaryBuffer buffer)
        {
            // The face-normal byte follows the base data, so UnPack must read the base data first
            // and keep the same order.
            base.Pack(buffer);

            byte faceNormalValue = FaceNormalToByte(FaceNormal);

            buffer.Write(faceNormalValue);
        }

        public override void UnPack(DynamicCustomBinaryBuffer buffer)
        {
            base.UnPack(buffer);

            byte faceNormalValue = buffer.ReadByte();

            FaceNormal = ByteToFaceNormal(faceNormalValue);
        }

        #endregion

    }
}

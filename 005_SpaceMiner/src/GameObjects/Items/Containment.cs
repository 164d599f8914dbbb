using System.Collections.Generic;
using System.Xml.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SpaceMiner.Screens.Inventory;

using Prilerel;
using Prilerel.Physics;
using Prilerel.Primitive;
using Prilerel.IO;
using ZalbeTo;
namespace SpaceMiner.GameObjects.Items
{
    public class Containment : PowerSink, IInteractive, IOwnerInteractive
    {
        #region Properties
        public bool PlaceImmediately { get; set; }

        public Storage Container { get; private set; }

        /// <summary>
        /// Determines if this item is allocated to a player
        /// The purpose of this is to pass the equiping player's
        /// id when its being equiped.
        /// **Warning, do not set this from the outside.
        /// </summary>
        public int UniqueId { get; set; }
        #endregion // Properties

        #region Constructors
        /// <summary>
        /// The public constructor fixes power and radius at 15 each and gives the storage the
        /// requested number of slots.
        /// </summary>
        public Containment(string name, int slots, int level) : this(name, slots, level, 15, 15) { }
        protected Containment(
            string name,
            int slots,
            int level,
            int power,
            int radius)
            : base(name, VoxelType.CONTAINMENT, power, radius)
        {
            Container = new Storage("Container", slots);
            Scale = 0.5f;
            this.Level = level;
        }
        #endregion // Constructors

        #region Methods
        public IEnumerable<BaseItem> Items
        {
            get { return Container.Items; }
        }

        protected override BaseItem Clone()
        {
            // The clone keeps the name, slot count and level, but starts with a new, empty Storage
            // and UniqueId 0.
            return new Containment(Name, Container.Size, Level);
        }

        public override BaseModel Model
        {
            get { return BaseModel.GetModel("CONTAINMENT"); }
        }

        public bool Add(BaseItem item)
        {
            return Container.Add(item);
        }

        public bool Remove(BaseItem item)
        {
            return Container.Remove(item);
        }

        public override void Pickup(Player player)
        {
            // Without a global world the pickup does nothing, so the items stay in the container
            // and the owner id is kept.
            if (GameWorld.GAMEWORLD == null)
            {
                return;
            }
            var items = Container.RemoveAll();

            player.Drop(items);

            // Once the id is 0, PlayerInteract only opens the screen for a player whose UniqueId
            // is also 0.
            this.UniqueId = 0;
        }

        public override string GetInformation(bool withName)
        {
            // Appends the slot count, not the number of stored items, to the base text.
            return string.Format(
                "{0}Capacity: {1}",
                base.GetInformation(withName), Container.Size
            );
        }

        public override void Render(
           Camera camera,
           GameTime gameTime,
           float brightness)
        {
           
            // Draws at a matrix built from the camera position and the model's ScaleNorm, tinted
            // with the model's colour for this Level.
            Render(Model, camera, GetRenderMatrix(camera.position, Model.ScaleNorm), Model.GetModelColor(Level), camera.position);
        }

        protected void Render(
            BaseModel model,
            Camera camera, 
            Matrix viMatrix, Color bandColor, 
            Vector3 cameraPosition)
        {
            // Returns before touching the device, because the lighting below reads
            // GameWorld.LightDir.
            if (GameWorld == null)
                return;

            // Blend and depth-stencil states are set on the model's graphics device once, before
            // any mesh is drawn.
            model.m_graphicsDevice.BlendState = model.m_blendState;
            model.m_graphicsDevice.DepthStencilState = model.m_stencilState;

            foreach (ModelMesh mesh in model.ms_model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // Only the mesh named "mesh1" gets the level colour; every other mesh keeps
                    // its current diffuse colour.
                    if (mesh.Name.Equals("mesh1"))
                        effect.DiffuseColor = bandColor.ToVector3();

                    effect.LightingEnabled = true;
                    effect.SpecularColor = Vector3.Zero;
                    effect.DirectionalLight0.Direction = -GameWorld.LightDir;
                    effect.AmbientLightColor = Vector3.One * 0.3f;
                    // Each mesh's bone transform is applied before the placement matrix, so parts
                    // stay in place relative to the model.
                    effect.World = model.ms_transforms[mesh.ParentBone.Index] * viMatrix;
                    effect.View = camera.viewMatrix;
                    effect.Projection = camera.projectionMatrix;
                }
                mesh.Draw();
            }
        }

        public override void Pack(DynamicCustomBinaryBuffer buffer)
        {
            base.Pack(buffer);
            // UniqueId is written after the base fields; UnPack reads it back in the same
            // position.
            buffer.Write(this.UniqueId);
        }
        public override void UnPack(DynamicCustomBinaryBuffer buffer)
        {
            base.UnPack(buffer);
            this.UniqueId = buffer.ReadInt32();
        }

        public void PackItems(DynamicCustomBinaryBuffer buffer)
        {
            // The network id goes first and the container items follow.
            buffer.Write(NetworkId);
            Container.PackItems(buffer);
        }

        public void UnpackItems(DynamicCustomBinaryBuffer buffer, bool setId)
        {
            // When setId is false no id is read, so the buffer must already be past the id written
            // by PackItems.
            if (setId)
            {
                NetworkId = buffer.ReadInt32();
            }
            Container.UnpackItems(buffer, 0);
        }

        #endregion // Methods
        
        #region Serialization
        public Containment() {}

        public override XElement Serialize(string elementName)
        {
            // Plain serialization leaves the contents out.
            return Serialize(elementName, false);
        }
        
        public XElement Serialize(string elementName, bool includeContents)
        {
            var element = base.Serialize(elementName);
            // Slots and UniqueID are always written; the Container element is added only when
            // includeContents is true.
            element.Add(new XAttribute("Slots", Container.Size));
            element.Add(new XAttribute("UniqueID", this.UniqueId));

            if (includeContents)
            {
                element.Add(Container.Serialize("Container"));
            }

            return element;
        }

        public override void Deserialize(XElement element)
        {
            // A stored Container element wins over Slots and is rebuilt through ItemFactory. If
            // the factory returns anything other than a Storage, the as-cast leaves Container
            // null.
            var container = element.Element("Container");
            if (container != null)
            {
                Container = ItemFactory.Create(container) as Storage;
            }
            else
            {
                var slots = element.GetIntAttribute("Slots");
                Container = new Storage("Container", slots);
            }
            this.UniqueId = element.GetIntAttribute("UniqueID");

            // The base fields are read last, after Container and UniqueId are in place.
            base.Deserialize(element);
        }
        #endregion
        #region IOwnerInteractive Members
        public void PlayerInteract(Player player, bool interact)
        {
            // Calls where interact is false are ignored.
            if (!interact)
            {
                return;
            }

            // Only the owning player may open the container; any other player gets no response.
            if (this.UniqueId != player.UniqueId)
                return;

            var inv = new InventoryScreen(player) { SelectedContainment = this };

            GameWorld.AddScreen(inv);
        }
        #endregion // IOwnerInteractive Members

        #region IInteractive Members
        public bool IsInteractType(InteractionType type)
        {
            // Only the XInteract interaction type is handled by this item.
            return type == InteractionType.XInteract;
        }
        #endregion // IInteractive Members
    }
}

/*
 * Holds the state and behaviour shared by items: identity, stack amount, wear from 0 to 100, and a
 * free world position used while the item lies on the ground. While the item is dropped, Update
 * moves fPosition under gravity and Draw renders it as a crate. Position is the voxel-rounded copy
 * of fPosition, kept in step by Update and UnPack. The same fields travel two ways: Serialize and
 * Deserialize write and read XML attributes, with defaults for omitted values, and Pack and UnPack
 * move them through a binary buffer in a fixed order. Subclasses supply Clone, and Join, Combine,
 * Split and Remove move Amount between instances.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Prilerel;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Items;
using Prilerel.Primitive;
using Prilerel.Audio;
using Prilerel.World;
using Prilerel.Screens.Menu;
using SpaceMiner.Screens;

namespace SpaceMiner.GameObjects
{
    public abstract class BaseItem:INetworkObject
    {

        #region Properties
        /// <summary>
        /// Zero means no network id: Serialize writes it only when positive, and Deserialize falls
        /// back to 0.
        /// </summary>
        public int NetworkId { get; set; }

        public short ItemId { get; set; }

        public string Name { get; set; }

        public virtual string DrawName { get { return Name; } }

        public bool HotbarItem { get; protected set; }

        public bool Droppable { get; protected set; }

        public Vector3i Position { get; set; }

        public Vector3 Location { get { return Position.asVector3(); } }

        public DateTime Expiration { get; set; }

        public virtual int ExpirationMinutes { get { return 1440; } }

        /// <summary>
        /// Exact world position of a dropped item. Position is its voxel-rounded counterpart and
        /// Location converts that back, so Location loses the fractional part.
        /// </summary>
        public Vector3 fPosition { get; set; }

        public Vector3 Velocity { get; set; }

        public float Rotation { get; set; }

        public Player Owner { get; protected set; }

        public bool HasModelIcon { get; protected set; }

        public virtual float NormalizedAmount { get { return -1; } }

        /// <summary>
        /// Resolves to the static GameWorld.GAMEWORLD, and Update and ShowTutorial guard against it
        /// being null.
        /// </summary>
        protected GameWorld GameWorld { get { return GameWorld.GAMEWORLD; } }
        #endregion
        #region Constructor
        /// <summary>
        /// Defaults are droppable, non-stacking and amount 1. Subclass constructors adjust
        /// CanStack, HotbarItem and Droppable as needed.
        /// </summary>
        public BaseItem() {
            Droppable = true;
            CanStack = false;
            Amount = 1;
        }
        #endregion
        #region Virtuals
        public virtual void SetOwner(Player player)
        {
            Owner = player;
        }

        public virtual void Initialize() { }

        /// <summary>
        /// Physics step for an item lying in the world. It does nothing without a world or when the
        /// item sits in an error voxel. Velocity is first damped by 1% per call. If the point 0.15
        /// below the item is not walkable, the item is treated as resting and stopped, and the
        /// metal sound plays only on the call where it comes to rest.
        /// </summary>
        public void Update(GameTime time)
        {
            if (GameWorld == null) return;
            if (GameWorld.IsErrorVoxel(fPosition)) return;

            Vector3 accel=Velocity * 0.99f;

            if (!GameWorld.IsWalkable(fPosition +Vector3.Down*0.15f))
            {
                if (Velocity != Vector3.Zero) { AudioManager.PlayCue(SoundType.Foley_Metal); }
                Velocity = Vector3.Zero;
            }
            else
            {
                bool collide = false;
                // Otherwise a downward gravity of 0.5 is applied to the damped velocity over the
                // elapsed seconds.
                Velocity = GravityUtility.ApplyGravity(
                    new Vector3d(fPosition), accel,Vector3.Down*0.5f,
                    (float)time.ElapsedGameTime.TotalSeconds,
                    ref collide);

                // The move is tried before it is committed: if the target point is not walkable,
                // fPosition stays where it was.
                Vector3 newPosition = fPosition +
                    Velocity * (float)time.ElapsedGameTime.TotalSeconds;
                if (!GameWorld.IsWalkable(newPosition)) Velocity = Vector3.Up * 0.01f;// lift it a little to prevent it from floating away 
                else fPosition = newPosition;
            }

            // Rounded to the voxel grid after every step, so Position and Location follow
            // fPosition.
            Position = new Vector3i(fPosition);

            // Spins at 5 radians per second while moving; for example, a 0.1 s frame adds 0.5 to
            // Rotation.
            if (Velocity != Vector3.Zero)
            {
                Rotation += 5 * (float)time.ElapsedGameTime.TotalSeconds;
            }
        }

        public void Draw(Matrix mView, Matrix mProjection, Vector3 cameraPosition, GameTime gameTime,float brightness)
        {
            
            // Every item is drawn with the CRATE model at 0.2 of its normalised scale, turned by
            // Rotation. The translation is fPosition minus cameraPosition, so the world matrix is
            // camera-relative.
            BaseModel model = BaseModel.GetModel("CRATE");
            
            // World
            Matrix world = Matrix.CreateScale(0.2f * model.ScaleNorm) * Matrix.CreateRotationY(Rotation) * Matrix.CreateTranslation(fPosition - cameraPosition);

            // The up and down vectors and the light colour are taken from PlayerOne's camera and
            // light.
            Vector3 up = Vector3.Transform(new Vector3(0, 0.1f, 0), Player.PlayerOne.PlayerController.Camera.cameraRotation);
            Vector3 down = Vector3.Normalize(Player.PlayerOne.PlayerController.Camera.LookVector + Player.PlayerOne.PlayerController.PersonalDown * 2 * 0.1f);

            float shineExponent;
            Vector4 color = Player.PlayerOne.GetLightColor(out shineExponent);

            model.Render(mView, mProjection, world, GameWorld.GAMEWORLD.LightDir, GameWorld.GAMEWORLD.DayLightLevel(), 1, gameTime, down, up, color, shineExponent, 1.0f, false, brightness, GameWorld.LightLevel(Position.asVector3()));
        }
        #endregion
        #region Damage
        /// <summary>
        /// Wear on a 0 to 100 scale. SetDamage clamps it, GetDamage turns it into a label, and
        /// Gear.RadResistance shrinks as it grows.
        /// </summary>
        public float Damage { get; private set; }
        
        /// <summary>
        /// Clears wear and asks the owner to recompute radiation resistance, since
        /// Gear.RadResistance depends on Damage.
        /// </summary>
        public void Repair() {
            Damage = 0;
            if (Owner != null)
            {
                Owner.UpdateRadResistance();
            }
        }
        
        public virtual void SetDamage(float amount)
        {
            // Adds rather than sets, so negative amounts repair. The total is clamped: 95 + 10
            // gives 100, and 5 - 10 gives 0.
            Damage += amount;
            Damage = MathHelper.Clamp(Damage, 0, 100);
        }
        #endregion
        #region Activation
        /// <summary>
        /// Called when player activates a item in his hand
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="deltaTime"></param>
        /// <param name="isPrimary"></param>
        /// <returns></returns>
        public virtual bool Activate(Player player, GameTime gameTime,float deltaTime, bool isPrimary, PressState pressState, out bool remove) {
            // The default response plays a button sound and reports the action as not handled,
            // with nothing to remove.
            AudioManager.PlaySound(SoundType.UI_Button);
            remove = false;
            return false;
        }
        #endregion

        #region Picked Up
        public virtual void Pickup(Player player)
        {
        }

        #endregion
        #region Stowage
        public override string ToString()
        {
            return Name;
        }
        #endregion
        #region Cloneable

        public BaseItem CloneItem()
        {
            // Clone builds the subclass instance, Initialize runs on it, then ItemId is copied.
            // Amount is whatever the subclass constructor set, so callers such as Split set it
            // afterwards.
            BaseItem val = Clone();
            val.Initialize();
            val.ItemId = ItemId;
            return val;
        }
        
        protected abstract BaseItem Clone();

        #endregion
        #region Xml

        public const string XmlClassName = "ClassName";
        private const string XmlName = "Name";
        private const string XmlDamage = "Damage";
        private const string XmlHotbarItem = "HBItem";
        private const string XmlAmount = "Amount";
        private const string XmlRotation = "Rotation";
        private const string XmlDropPosition = "DropPosition";
        private const string XmlGenAmount = "GenAmount";
        protected string ClassName { get { return GetType().Name; } }

        public XElement Serialize()
        {
            // Uses the default element name "Item". Only the name "DropItem" also stores the drop
            // position.
            return Serialize("Item");
        }


        public virtual XElement Serialize(string elementName)
        {
            XElement element = new XElement(elementName,
                                            new XAttribute(XmlClassName, ClassName),
                                            new XAttribute(XmlName, Name),
                                            new XAttribute(XmlDamage, Damage),
                                            new XAttribute(XmlRotation, Rotation));

            if (elementName == "DropItem")
            {
                element.Add(new XAttribute(XmlDropPosition, fPosition.Serialize()));
            }
            // HBItem is written only when false, because Deserialize defaults it to true. Likewise
            // Amount is written only above 1 and NetworkId only above 0, so a round trip restores
            // the defaults.
            if (!HotbarItem)
            {
                element.Add(new XAttribute(XmlHotbarItem, HotbarItem));
            }
            if (Amount > 1)
            {
                element.Add(new XAttribute(XmlAmount, Amount));
            }

            if (NetworkId > 0)
                element.Add(new XAttribute("NetworkId", NetworkId));

            return element;
        }

        public virtual void Deserialize(XElement element)
        {


            // Reads back what Serialize wrote, using defaults for missing attributes. Damage is
            // assigned directly, without SetDamage's clamp.
            Name = XmlUtils.GetAttribute(element, XmlName, "Undefined");
            Damage = XmlUtils.GetFloatAttribute(element, XmlDamage, 0f);
            HotbarItem = XmlUtils.GetBoolAttribute(element, XmlHotbarItem, true);
            Amount = XmlUtils.GetIntAttribute(element, XmlAmount, 1);
            Rotation = XmlUtils.GetFloatAttribute(element, XmlRotation, 0);
            var dp=XmlUtils.GetAttribute(element, XmlDropPosition);
            if (!string.IsNullOrEmpty(dp))
            {
                fPosition = Parse(XmlUtils.GetAttribute(element, XmlDropPosition));
            }

            // A positive GenAmount, which Serialize never writes, overrides Amount; for example,
            // Amount 3 with GenAmount 20 loads as 20.
            int ga = XmlUtils.GetIntAttribute(element, XmlGenAmount, 0);
            if (ga > 0) Amount = ga;

            NetworkId = XmlUtils.GetIntAttribute(element, "NetworkId",0);
        }

        /// <summary>
        /// Expects "x|y|z". Anything other than exactly three parts gives the zero vector, and a
        /// part that fails float.TryParse is left at 0, so "1|a|3" gives (1, 0, 3).
        /// </summary>
        protected static Vector3 Parse(string text)
        {
            Vector3 value = new Vector3();

            if (string.IsNullOrEmpty(text))
                return value;

            string[] values = text.Split('|');
            if (values.Length == 3)
            {
                float.TryParse(values[0], out value.X);
                float.TryParse(values[1], out value.Y);
                float.TryParse(values[2], out value.Z);
            }
            return value;
        }
        #endregion
        #region Information
        /// <summary>
        /// Gets a description of the item's damage
        /// </summary>
        /// <returns></returns>
        protected string GetDamage()
        {
            // Each band's upper bound is exclusive: 0.5 is None, 19.9 Mild, 20 Moderate, 45 Major,
            // 90 Critical, and 95 or more Useless.
            string level;
            if (Damage < 1)
                level = "None";
            else if (Damage < 20)
                level = "Mild";
            else if (Damage < 40)
                level = "Moderate";
            else if (Damage < 80)
                level = "Major";
            else if (Damage < 95)
                level = "Critical";
            else level = "Useless";
            return string.Format("Damage: {0}", level);
        }

        public virtual string GetInformation(bool withName)
        {
            // The base text is only the name line; subclasses append their own lines after it.
            if (!withName)
                return string.Empty;
            return string.Format("Item: {0}\n", Name);
        }
        #endregion
        #region Tutorial
        /// <summary>
        /// Shows tutorial on demand when triggered
        /// </summary>
        /// <param name="tutorialType"></param>
        protected void ShowTutorial(TutorialTypes tutorialType)
        {
            if (GameWorld != null)
                GameWorld.ShowTutorial(tutorialType);
        }
        #endregion

        public virtual void Pack(Prilerel.IO.DynamicCustomBinaryBuffer buffer)
        {
            // Binary layout, in order: ItemId, NetworkId, fPosition, Amount as one byte, Damage as
            // one byte, Rotation. Amount therefore only travels intact within 0 to 255.
            buffer.Write(ItemId);
            buffer.Write(NetworkId);
            buffer.Write(fPosition);
            buffer.Write((byte)(Amount));
            // Damage on the 0..100 scale is mapped onto 0..255 before the byte cast, and UnPack
            // maps it back, so the value received is on the same scale as the damage kept locally.
            buffer.Write((byte)(Damage / 100f * 255));
            buffer.Write(Rotation);
        }

        public virtual void UnPack(Prilerel.IO.DynamicCustomBinaryBuffer buffer)
        {
            // Reads the fields after ItemId in Pack's order and rebuilds Position from fPosition.
            // Damage loses precision in the byte: 50 packs as 127 and unpacks as about 49.8.
            NetworkId = buffer.ReadInt32();
            fPosition = buffer.ReadVector3();
            Position = new Vector3i( fPosition);
            this.Amount = buffer.ReadByte();
            Damage = buffer.ReadByte() * 100f / 255f;
            Rotation = buffer.ReadFloat();
        }

        #region Stackable

        public bool CanStack { get; protected set; }

        public int Amount { get; set; }

        /// <summary>
        /// Capacity of one item: 100 when stackable, otherwise 1. Split uses it to size its stacks.
        /// </summary>
        public int MaxAmount { get { return CanStack ? MaxStackSize : 1; } }

        public const int MaxStackSize = 100;

        private ZalbeTo.VoxelType _voxType;

        public virtual ZalbeTo.VoxelType VoxType
        {
            get { return _voxType; }
            set { _voxType = value; }
        }
        /// <summary>
        /// Joins a stack into this one
        /// </summary>
        /// <param name="joinStack">The stack to join to this one</param>
        /// <returns>returns the joined stack, holding whatever amount did not fit</returns>
        public BaseItem Join(BaseItem joinStack)
        {
            //if its this item and stackable and not full 
            if (CanStack && Amount < BaseItem.MaxStackSize && joinStack.IsStackable() && Name==joinStack.Name)
            {
                // All of joinStack moves here first, then anything above MaxStackSize is handed
                // back; for example, 70 + 50 leaves 100 here and 20 in joinStack. When the guard
                // fails, nothing changes and joinStack comes back with its full amount.
                Amount += joinStack.Amount;
                joinStack.Amount = 0;
                if (Amount > BaseItem.MaxStackSize)
                {
                    joinStack.Amount = Amount - BaseItem.MaxStackSize;
                    Amount = BaseItem.MaxStackSize;

                }

            }
            return joinStack;
        }

        public bool Combine(BaseItem combine)
        {
            // True only when joinStack was fully absorbed. A null argument, or a partial or
            // refused join, gives false.
            return (combine != null) && (Join(combine).Amount == 0);
        }

        public IEnumerable<BaseItem> Split()
        {
            // Splits Amount into fresh clones of at most MaxAmount each, leaving this item
            // unchanged. A stackable 250 gives 100, 100 and 50, and a non-stackable 3 gives three
            // items of 1. The do-while always yields at least one item, so Amount 0 gives one
            // clone with Amount 0.
            var items = new List<BaseItem>();
            int remain = Amount;
            do
            {
                var stack = CloneItem();
                stack.Amount = Math.Min(remain, MaxAmount);
                remain -= MaxAmount;
                items.Add(stack);
            } while (remain > 0);
            return items;
        }

        /// <summary>
        /// Removes an amount from the item
        /// </summary>
        /// <param name="amount">The amount to be removed</param>
        /// <returns>Any remainder from the subtraction if less thane zero</returns>
        public int Remove(int amount)
        {
            // Only stackable items are reduced, and the return value is the shortfall that could
            // not be taken: Amount 5 with a request of 8 leaves Amount 0 and returns 3. A
            // non-stackable item keeps its amount and the full request comes back.
            if (CanStack)
            {
                if (amount > Amount)
                {
                    amount -= Amount;
                    Amount = 0;
                }
                else
                {
                    Amount -= amount;
                    amount = 0;
                }
            }
            return amount;
        }

        #endregion

    }
}

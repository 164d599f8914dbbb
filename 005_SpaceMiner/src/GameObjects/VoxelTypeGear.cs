/*
 * Base for placeable gear that lives in the world and keeps an Active flag. Placement adds checks
 * in front of VoxelTypeItem.GetPlacementItem. The target cell must touch the clicked block along
 * one axis and must be empty. A non-stackable stack item on the clicked block blocks placement and
 * plays a denied sound. An accepted item gets a yaw snapped to a quarter turn toward the owner,
 * and a face normal pointing from the clicked block to the new cell.
 */
using System;
using Microsoft.Xna.Framework;
using ZalbeTo;
using Prilerel.Audio;
using Prilerel.GameObjects;
using Prilerel.Physics;
using Prilerel.Primitive;
using System.Xml.Linq;

namespace SpaceMiner.GameObjects
{
    public abstract class VoxelTypeGear : VoxelTypeItem
    {
        private const string XmlActive = "Active";

        #region Public Properties

        public bool Active { get; set; }

        #endregion

        protected VoxelTypeGear(string name, VoxelType voxelType)
            : base(name, voxelType)
        {
            // Marks the item so Serialize writes the WorldItem attribute.
            IsWorldItem = true;
        }

        public override VoxelTypeItem GetPlacementItem(Vector3i current, Vector3i adjacent, out bool remove)
        {
            var curVec  = current.asVector3();
            var adjVec  = adjacent.asVector3();
            var faceVec = adjVec - curVec;
            // Only the six face neighbours are exactly one unit away, so diagonal or distant
            // targets are refused and nothing is removed.
            if(faceVec.LengthSquared() != 1.0f)
            {
                remove = false;
                return null;
            }

            var rot = 0.0f;
            var diff = ((WorldAvatar) Owner).Position - curVec;
            // The +405 makes the angle positive and shifts it by 45°, so the later integer
            // division by 90 snaps it to a quarter turn. For the owner along +Z: 0 becomes 405,
            // then 45 after % 360, then 0 after / 90, giving 90°. For the owner along +X: 90
            // becomes 495, then 135, then 1, giving 180°.
            var degrees = (int)(MathHelper.ToDegrees((float)Math.Atan2(diff.X, diff.Z)) + 405);
            rot = MathHelper.ToRadians(90 * ((degrees % 360) / 90) + 90);

            var adjType = (VoxelType)GameWorld.world.VoxelAt(adjVec);
            if(adjType != VoxelType.NONE)
            {
                remove = false;
                return null;
            }

            var test = GameWorld.WorldItems.ItemsInWorld.FindItem(current) as VoxelStackItem;
            if(test != null && !test.StackableRendering) {
                remove = false;
                AudioManager.PlaySound(SoundType.ActionDenied);
                return null;
            }

            // The base call can decrement Amount, so every rejection check runs before it and a
            // refused placement never uses up stock.
            VoxelTypeItem item = base.GetPlacementItem(current, adjacent, out remove);
            item.Rotation = rot;
			item.FaceNormal = faceVec;
            return item;
        }

        public VoxelTypeGear()
        {
        }

        #region Xml

        public override XElement Serialize(string elementName)
        {
            var xml = base.Serialize(elementName);
            xml.Add(new XAttribute(XmlActive, Active));

            return xml;
        }

        public override void Deserialize(XElement element)
        {
            // Items saved without the attribute load as inactive.
            Active = element.GetBoolAttribute(XmlActive, false);

            base.Deserialize(element);
        }

        #endregion
    }
}

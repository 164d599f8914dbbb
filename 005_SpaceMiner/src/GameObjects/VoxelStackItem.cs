using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.XM_TerrainSystem;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using ZalbeTo;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Prilerel;

namespace SpaceMiner.GameObjects
{
    /// <summary>
    /// An item that represents a voxel. This can be gotten by mining a voxel.
    /// </summary>
    public sealed class VoxelStackItem : VoxelTypeItem
    {
        public VoxelStackItem(VoxelType type)
            : this(type, 1)
        {
        }
        public VoxelStackItem(VoxelType type, int amount)
            : this(ItemFactory.GetName(type), type)
        {
            Amount = amount;
        }
        /// <summary>
        /// Copper, iron, aluminum and gold stacks expire after 360 minutes. Other voxel types use the
        /// base expiration time.
        /// </summary>
        readonly Dictionary<int, int> _expirationTime = new Dictionary<int, int>
        {
            { (int)VoxelType.COPPER_ORE, 360},
            { (int)VoxelType.IRON_ORE, 360},
            { (int)VoxelType.ALUMINUM_ORE, 360 },
            { (int)VoxelType.GOLD_ORE, 360 },
        };
        /// <summary>
        /// Voxel stacks can always be combined and placed on the hotbar.
        /// </summary>
        public VoxelStackItem(string name, VoxelType type)
            : base(name, type)
        {
            CanStack = true;
            HotbarItem = true;
        }

        /// <summary>
        /// If you inherent this class then you need to override clone in order to 
        /// set stats like the damage of the sword.
        /// </summary>
        /// <returns></returns>		
        // ReSharper disable once RedundantOverridenMember
        protected override BaseItem Clone()
        {
            // The clone keeps the voxel type but not the amount; the single argument constructor
            // starts it at 1.
            return new VoxelStackItem(VoxType);
        }

        public override void Initialize()
        {
            // Shows the item's model as its icon.
            HasModelIcon = true;
        }

        /// <summary>
        /// Time in minutes before item disappears.
        /// </summary>
        public override int ExpirationMinutes
        {
            get
            {
                int expirTime;
                if (!_expirationTime.TryGetValue((int) VoxType, out expirTime))
                {
                    expirTime = base.ExpirationMinutes;
                }
                return expirTime;
            }
        }

        /// <summary>
        /// Used for debugging and users
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} : {1} of {2}", Name, Amount, MaxAmount);
        }


        public override string GetInformation(bool withName)
        {
            if (withName == false)
            {
                // Returns nothing at all when the name is not requested, so no density line is
                // shown either.
                return string.Empty;
            }
            // Appends the density of the voxel type from the terrain codex to the base
            // information.
            return string.Format("{0}Density: {1}", base.GetInformation(true),
                                 VET_TerrainSystem._voxelCodex.Density[(int)VoxType]);
        }

		/// <summary>
		/// The parameterless constructor only marks the item stackable; HotbarItem is not set here.
		/// </summary>
		public VoxelStackItem() : base()
		{
			CanStack = true;
		}
    }
}

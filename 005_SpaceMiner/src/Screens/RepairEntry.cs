/*
 * Menu row for an item in a repair or reclaim list, recording whether the item is damaged and
 * whether it may be reclaimed.
 */
namespace SpaceMiner.Screens
{
    using GameObjects;

    using Microsoft.Xna.Framework.Graphics;

    public class RepairEntry : CraftEntry 
    {
        #region Constructors and Destructors

        public RepairEntry(SpriteFont font, BaseItem item, bool reclaimable)
            : base(font, item)
        {
            // Any damage above zero makes the item repairable.
            Repairable = item.Damage > 0;
            Reclaimable = reclaimable;

            if (reclaimable && item.Amount > 1)
            {
                // For example, an item named "Drill" with Amount 3 in a reclaimable list shows as
                // "Drill (3)"; single items and non-reclaimable rows keep the plain name.
                Text = string.Format("{0} ({1})", Text, item.Amount);
            }
        }

        #endregion

        #region Public Properties

        public bool Repairable { get; set; }

        public bool Reclaimable { get; private set; }

        #endregion

    }
}

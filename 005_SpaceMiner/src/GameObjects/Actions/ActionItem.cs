/*
 * Abstract base for items that act on a player a given number of times, with AdjustMax limiting
 * that count.
 */
namespace SpaceMiner.GameObjects.Actions
{
    public abstract class ActionItem : BaseItem
    {
        public abstract void Action(Player player, int count);
        public abstract int AdjustMax(Player player, int max);

        protected ActionItem(string name) : this()
        {
            Name = name;
        }

        public ActionItem() { }
    }
}

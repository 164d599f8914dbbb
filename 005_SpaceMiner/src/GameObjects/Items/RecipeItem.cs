/*
 * Pairs an item name with an amount for a recipe; the name is fixed once it is constructed.
 */
namespace SpaceMiner.GameObjects.Items
{
	public class RecipeItem
	{
		public string Item { get; private set; }
		public int Amount { get; set; }

		public RecipeItem()
		{
		}

		public RecipeItem(string item, int amount)
		{
			Item = item;
			Amount = amount;
		}
	}
}

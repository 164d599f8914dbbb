/*
 * Holds the names of the starter and developer equipment and turns them into item objects through
 * ItemFactory. The static constructor sets the default names once, before any member is first
 * used. Each property getter calls the factory on every read and casts with "as". A name the
 * factory does not map to the expected type therefore yields null instead of an exception.
 */
namespace SpaceMiner.GameObjects
{
	public static class DefaultItems
	{
		// ReSharper disable InconsistentNaming
		public const string DevSuit = "Watchtower EnviroSuit-D";
		public const string DevHelmet = "Dok Zaius";
		public const string DevBoots = "Gravity Boots";
		public const string DevBackpack = "SkyStrider Darkside";
		public const string DevPick = "Fatboy 9x";
		public const string DevTank = "RJ-45";

		/// <summary>
		/// These setters are private and are assigned only in the static constructor below.
		/// </summary>
		public static string Suit { get; private set; }
		public static string Helmet { get; private set; }
		public static string Boots { get; private set; }
		public static string Backpack { get; private set; }
		public static string Pick { get; private set; }
		public static string Battery { get; private set; }
		public static string Tank { get; private set; }
		// ReSharper restore InconsistentNaming

		public static SpaceMiner.GameObjects.Items.Backpack DefaultBackpack
		{
			get { return ItemFactory.GetItem(Backpack) as SpaceMiner.GameObjects.Items.Backpack; }
		}

		public static VoxelStackItem GetVoxelStackItem(string name, int amount)
		{
			// Precondition: name must resolve to a VoxelStackItem, because the result is used with
			// no null check.
			VoxelStackItem item = ItemFactory.GetItem(name) as VoxelStackItem;
			item.Amount = amount;
			return item;
		}

		public static SpaceMiner.GameObjects.Items.Armor DefaultHelmet
		{
			// The property is typed as Armor, but the factory result must be a Helmet or the
			// getter returns null.
			get { return ItemFactory.GetItem(Helmet) as SpaceMiner.GameObjects.Items.Helmet; }
		}

		public static SpaceMiner.GameObjects.Items.Armor DefaultSuit
		{
			get { return ItemFactory.GetItem(Suit) as SpaceMiner.GameObjects.Items.BodyArmor; }
		}

		public static SpaceMiner.GameObjects.Items.Armor TrialSuit
		{
			// Trial items read the Dev name constants instead of the defaults set in the static
			// constructor.
			get { return ItemFactory.GetItem(DevSuit) as SpaceMiner.GameObjects.Items.BodyArmor; }
		}

		public static SpaceMiner.GameObjects.Items.BasicMinerTool DefaulPick
		{
			get { return ItemFactory.GetItem(Pick) as SpaceMiner.GameObjects.Items.BasicMinerTool; }
		}

		public static SpaceMiner.GameObjects.Items.Boots DefaultBoots
		{
			get { return ItemFactory.GetItem(Boots) as SpaceMiner.GameObjects.Items.Boots; }
		}

		public static SpaceMiner.GameObjects.Items.Boots TrialBoots
		{
			get { return ItemFactory.GetItem(DevBoots) as SpaceMiner.GameObjects.Items.Boots; }
		}

		public static SpaceMiner.GameObjects.Items.Tank DefaultTank
		{
			get { return ItemFactory.GetItem(Tank) as SpaceMiner.GameObjects.Items.Tank; }
		}

		public static SpaceMiner.GameObjects.Items.Battery DefaultBattery
		{
			get { return ItemFactory.GetItem(Battery) as SpaceMiner.GameObjects.Items.Battery; }
		}

		// ReSharper disable once InconsistentNaming
		// ReSharper disable once RedundantNameQualifier
		static DefaultItems()
		{
			Suit = "Emergency VacSuit";
			Helmet = "MineXL Helmet";
			Boots = "Thickgrip Boots";
			Backpack = "DayTrek II";
			Pick = "Rezinator xJ5";
			Tank = "o24u Tank";
			Battery = "ExtreMax MultiBattery";
		}
	}
}

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
	public class BunnyAward : NorriraAward
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public BunnyAward()
		{
			this.AwardTitle = "QUICK! LIKE A BUNNY!";
			this.AwardDescription = "Jump 100 times";
			this.AwardValue = 1;
		}

		/// <summary>
		/// This method should check if the user has fulfilled an Award since it was last checked
		/// </summary>
		public override bool CheckFulfilled()
		{
			// Checks the running jump count, so the award fulfils on the 100th jump and every
			// check after it.
			return Logger.TimesJumped >= 100;
		}
	}
}

/*
 * Award worth 2, fulfilled once Logger.TotalBlocksRemoved reaches 1000 or more.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
	public class TreasureHunterAward : NorriraAward
	{
		public TreasureHunterAward()
		{
			AwardTitle = "TREASURE HUNTER";
			AwardDescription = "Dig 1000 blocks";
			AwardValue = 2;
		}

		public override bool CheckFulfilled()
		{
			return Logger.TotalBlocksRemoved >= 1000;
		}
	}
}

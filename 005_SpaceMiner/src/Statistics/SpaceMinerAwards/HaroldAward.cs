/*
 * Award worth 3, fulfilled once Logger.RadsReceived reaches 10,000 or more.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
	public class HaroldAward : NorriraAward
	{
		public HaroldAward()
		{
			AwardTitle = "HELLO HAROLD";
			AwardDescription = "Receive 10,000 units of radiation";
			AwardValue = 3;
		}

		public override bool CheckFulfilled()
		{
			return Logger.RadsReceived >= 10000.0f;
		}
	}
}

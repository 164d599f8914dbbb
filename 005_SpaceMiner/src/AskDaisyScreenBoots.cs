/*
 * A dialog screen that hands the title "Ask Daisy - Boots" to its DaisyDialog base.
 */
using Prilerel.Screens;

namespace SpaceMiner
{
    public class AskDaisyScreenBoots : DaisyDialog
	{
		private const string Boots = "Boots";
        
        #region Constructor
        public AskDaisyScreenBoots()
            : base("Ask Daisy - Boots")
        {
        }

		#endregion
	}
}

/*
 * A Daisy dialog titled for the HUD that adds nothing to its base.
 */
namespace SpaceMiner
{
    public class AskDaisyScreenHUD : DaisyDialog
    {
        private const string HUD = "HUD";
        public AskDaisyScreenHUD() : base("Ask Daisy - HUD")
        {
            
        }
    }
}

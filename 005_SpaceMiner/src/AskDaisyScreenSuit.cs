/*
 * Dialog screen that only passes its title to the base dialog.
 */
namespace SpaceMiner
{
    public class AskDaisyScreenSuit: DaisyDialog
    {
        private const string Suit = "Suit";

        public AskDaisyScreenSuit()
            : base("Ask Daisy - Suit")
        {
        }
    }
}

/*
 * Declares the Ask Daisy helmet dialog, which sets only its title.
 */
namespace SpaceMiner.Screens {
    using Prilerel;

    public class AskDaisyScreenHelmet : DaisyDialog {
        private const string Helmet = "Helmet";

        public AskDaisyScreenHelmet()
            : base("Ask Daisy - Helmet") {

        }
    }
}

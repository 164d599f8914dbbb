/*
 * Declares the Ask Daisy consumables dialog, which sets only its title; LoadContent does nothing
 * beyond the base dialog's loading.
 */
namespace SpaceMiner.Screens {
    using Microsoft.Xna.Framework;

    using Prilerel.Screens.Menu;

    public class AskDaisyScreenConsumables : DaisyDialog {
        private const string Consumables = "Consumables";

        public AskDaisyScreenConsumables()
            : base("Ask Daisy - Consumables") {

        }

        public override void LoadContent() {
            base.LoadContent();
        }
    }
}

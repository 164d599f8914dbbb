/*
 * Presents the Ask Daisy equipment menu. LoadContent adds a back hint and one button for each of
 * five equipment pieces. HandleClick matches the clicked button's text against those same label
 * constants and pushes the matching Ask Daisy sub-screen.
 */
namespace SpaceMiner.Screens {
    using GameObjects;

    using Microsoft.Xna.Framework;

    using Prilerel.Screens.Menu;

    public class AskDaisyScreenEquipment : DaisyDialog {
        private const string Equipment = "Equipment";

        private const string Helmet = "Helmet";

        private const string Boots = "Boots";

        private const string Suit = "Suit";

        private const string PICK = "P.I.C.K.";

        private const string MULE = "M.U.L.E.";

        public AskDaisyScreenEquipment()
            : base("Ask Daisy - Equipment") {

        }

        public override void LoadContent() {
            AddDisplayButton("B", "b-back");
            Player player = Player.PlayerOne;

            // The labels added here double as the cases HandleClick switches on, so a constant's
            // text sets both what is shown and where the click leads.
            AddButton(Helmet);
            AddButton(Suit);
            AddButton(Boots);
            AddButton(PICK);
            AddButton(MULE);

            base.LoadContent();
        }

        public override void HandleClick(Button button) {
            // Clicks are ignored until a controlling player is set.
            if (ControllingPlayer == null) return;
            PlayerIndex index = ControllingPlayer.Value;
            // Button text that matches none of the five labels falls through and does nothing.
            switch (button.Text) {
                case Helmet:
                    AddScreen(new AskDaisyScreenHelmet());
                    break;
                case Suit:
                    AddScreen(new AskDaisyScreenSuit());
                    break;
                case Boots:
                    AddScreen(new AskDaisyScreenBoots());
                    break;
                case PICK:
                    AddScreen(new AskDaisyScreenPICK());
                    break;
                case MULE:
                    AddScreen(new AskDaisyScreenMULE());
                    break;
            }
        }
    }
}

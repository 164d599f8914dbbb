/*
 * Shows a menu of six help topics and opens the matching topic screen when one is clicked. Each
 * button is created from one of the string constants, and HandleClick matches the clicked button's
 * text against those same constants to pick the screen to push.
 */
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.Screens;

namespace SpaceMiner
{
    public class AskDaisyScreen : ButtonDialog
    {
        /// <summary>
        /// These labels are both the button text and the switch keys in HandleClick, so changing
        /// one changes the label and what it matches.
        /// </summary>
        private const string Equipment = "Equipment";
        private const string HUD = "HUD";
        private const string Materials = "Materials";
        private const string Consumables = "Consumables";
        private const string Inventory = "Inventory";
        private const string Centriforge = "Centriforge";

        public AskDaisyScreen()
            : base("Ask Daisy")
        {
            // Six matches the six topic buttons added in LoadContent.
            MaxEntries = 6;
            SelectionScroll = true;
            YPosition = -1;
        }

        public override void LoadContent()
        {
            AddDisplayButton("B", "b-back");
            var player = GameObjects.Player.PlayerOne;
            AddButton(Centriforge);
            AddButton(Inventory);
            AddButton(HUD);
            AddButton(Equipment);
            AddButton(Materials);
            AddButton(Consumables);
            base.LoadContent();
        }

        public override void HandleClick(Button button)
        {
            // Without a controlling player no topic screen is opened.
            if (!ControllingPlayer.HasValue)
                return;
            var player = ControllingPlayer.Value;
            // Text that matches none of the six constants falls through, and no screen is added.
            switch (button.Text)
            {
                case Equipment:
                    AddScreen(new AskDaisyScreenEquipment());
                    break;
                case HUD:
                    AddScreen(new AskDaisyScreenHUD());
                    break;
                case Materials:
                    AddScreen(new AskDaisyScreenMaterials());
                    break;
                case Consumables:
                    AddScreen(new AskDaisyScreenConsumables());
                    break;
                case Inventory:
                    AddScreen(new AskDaisyScreenInventory());
                    break;
                case Centriforge:
                    AddScreen(new AskDaisyScreenCentriforge());
                    break;
            }
        }
    }
}

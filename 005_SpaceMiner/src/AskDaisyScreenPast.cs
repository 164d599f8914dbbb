/*
 * Lists the tutorials the player has already seen as buttons and replays the one that is clicked.
 * LoadContent checks each entry of the title-to-tutorial map against the world's Shown flags and
 * keeps only the seen ones. It adds a back-button display, then one button per kept title, before
 * calling the base LoadContent. HandleClick maps the clicked button's text back to its tutorial
 * type, clears that type's Shown flag and asks GameWorld to show it again.
 */
using System.Collections.Generic;
using SpaceMiner.GameObjects;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class AskDaisyScreenPast : ButtonDialog
    {
        public AskDaisyScreenPast() : base("Ask Daisy - Dialog")
        {
            MaxEntries = 6;
            SelectionScroll = true;
            YPosition = -1;
        }

        /// <summary>
        /// Each key is both a button label and the lookup key used in HandleClick, so renaming a
        /// title changes what the button shows and what it resolves to.
        /// </summary>
        private Dictionary<string, TutorialTypes> _tutorials = new Dictionary<string, TutorialTypes>()
	    {
		    {"Introduction", TutorialTypes.FirstLoad},
		    {"Nanotech Rad", TutorialTypes.FirstAidRad},
		    {"Nanotech Med", TutorialTypes.FirstAidMed},
		    {"Helmet", TutorialTypes.Helmet},
		    {"Jetpack", TutorialTypes.Jetpack},
		    {"Doors", TutorialTypes.Doors},
		    {"Ice to Air", TutorialTypes.Forge},
		    {"Build a Shelter", TutorialTypes.BuildShelter},
		    {"Seek Shelter", TutorialTypes.SeekShelter},
		    {"Radiation Poisoning", TutorialTypes.FlyYouFool},
		    {"Need to Breathe", TutorialTypes.Air},
		    {"The Sun is Rising", TutorialTypes.FirstSunRise},
		    {"Gravity Boots", TutorialTypes.Movement},
		    {"Centriforge", TutorialTypes.Crafting},
		    {"Your M.U.L.E.", TutorialTypes.Inventory},
		    {"The Bot", TutorialTypes.Bots},
		    {"Power Management", TutorialTypes.Energy},
		    {"Endurium", TutorialTypes.Endurium},
		    {"Repair and Reclaim", TutorialTypes.RepairReclaim},
	    };
        public override void LoadContent()
        {
            AddDisplayButton("B", "b-back");
            Player player = Player.PlayerOne;
            // When true, every tutorial in the map would be listed whether or not it has been
            // seen.
            bool loadAll = false;

            List<string> availableButtons = new List<string>();
            foreach (string title in _tutorials.Keys)
            {
                // Shown is indexed by the enum's integer value, so every TutorialTypes value used
                // here must be a valid index into it.
                if (GameWorld.GAMEWORLD.tutorials.Shown[(int) _tutorials[title]] || loadAll)
                {
                    availableButtons.Add(title);
                }
            }

            LoadButtons(availableButtons);
            base.LoadContent();
        }
        
        private void LoadButtons(IEnumerable<string> buttons)
        {
            foreach (string title in buttons)
            {
                AddButton(title);
            }
        }

        public override void HandleClick(Button button)
        {
            // The dictionary indexer throws KeyNotFoundException if a button's text is not one of
            // the map's titles.
            TutorialTypes type = _tutorials[button.Text];
            GameWorld.GAMEWORLD.tutorials.Shown[(int)type] = false;
            GameWorld.ShowTutorial(type);
        }
    }
}

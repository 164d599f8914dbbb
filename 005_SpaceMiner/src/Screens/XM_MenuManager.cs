/*
 * Supplies the main menu, initializing options and starting title music each time it is requested.
 */
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.IO;

namespace SpaceMiner.Screens
{
    public class XM_MenuManager : MenuManager
    {
        public override MenuScreen GetMainMenu()
        {
            OptionsIO.InitializeOptions();
            Prilerel.Audio.AudioManager.PlayTitleMusic();
            return new MainMenu();
        }
    }
}

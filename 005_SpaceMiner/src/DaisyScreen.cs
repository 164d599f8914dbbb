using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.Screens;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.GameObjects;


namespace SpaceMiner
{
    /// <summary>
    /// base class for the 'Ask Daisy' HELP display
    /// </summary>
    public class DaisyDialog : ButtonDialog
    {

        /// <summary>
        /// Sets the fixed dialog size of 550 by 400 for every help page.
        /// </summary>
        protected DaisyDialog(string title)
            : base(title)
        {
            base.SetWidth(550);
            base.SetHeight(400);

            base.YPosition = -1;
        }

        public override void LoadContent()
        {            
            // The back button must be registered before base.LoadContent, which presumably loads
            // the registered buttons.
            base.AddDisplayButton("B", "b-back");
            base.LoadContent();
        }


    }


    /// <summary>
    /// displayed HELP for player (can be used for
    /// anything like 'get more resources' GUI)
    /// </summary>
    public class AskDaisyScreenPICK : DaisyDialog
    {
        private const string PICK = "P.I.C.K.";

        /// <summary>
        /// The title is the only thing this page adds to the base dialog.
        /// </summary>
        public AskDaisyScreenPICK()
            : base("Ask Daisy - P.I.C.K.")
        {
        }
    }

}

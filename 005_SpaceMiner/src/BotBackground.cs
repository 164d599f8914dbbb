/*
 * Screen background drawn from the bot control panel texture, with its inner content area set to a
 * fixed rectangle scaled by the background's scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class BotBackground : LoadedScreenBackground
    {
        public BotBackground() : base( "BotScreen\\Alien_Control_Panel" )
        {

        }

        public override void SetBounds( int width, int height )
        {
            base.SetBounds( width, height );
            _innerBounds = new Rectangle( 205, 141, 162, 396 ).Scale ( Scale );
        }
    }
}

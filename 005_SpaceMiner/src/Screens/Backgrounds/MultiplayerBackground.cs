/*
 * Sets the networking menu background texture and places its close button and inner content area
 * using unscaled texture pixel values multiplied by Scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens.Backgrounds
{
    public class MultiplayerBackground : LoadedScreenBackground
    {
        public MultiplayerBackground() : base(@"MenuTextures\Networking\background-with-title-text")
        {
            CloseOffset = new Vector2(-79, 113) * Scale;
        }

        public override void SetBounds(int width, int height)
        {
            base.SetBounds(width, height);
            _innerBounds = new Rectangle(57, 172, 823, 218).Scale(Scale);
        }
    }
}

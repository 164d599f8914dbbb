/*
 * Creates a two-state close button (unselected and hover images from BotScreen) for a menu screen.
 * Selecting it closes that menu. The position is given unscaled and multiplied by
 * GameScreen.Scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects.Items;
using Prilerel;
using Prilerel.Audio;
using Prilerel.GameObjects;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Prilerel.VoxelData;

namespace SpaceMiner.Screens
{
    public class BotCloseButton
    {
        public static void Load(MenuScreen screen, ContentManager content, Vector2 position)
        {
            MouseButton close = MouseButton.LoadStateButton(screen, content, "BotScreen", new[] { "Alien_UI_Unselected_X", "Alien_UI_Hover_X" });
            close.OnSelected += (s, e) =>
            {
                screen.CloseMenu();
            };
            close.Position = position * GameScreen.Scale;
        }
    }
}

/*
 * Abstract base for multiplayer menus built on a scroll dialog, with a half-faded background, the
 * tiny font and a multiplayer backdrop. Scroll bounds are set before the base loads its content.
 * Buttons are stacked in a column at the right edge of the scroll area. Each frame a dim black
 * panel is drawn behind that area before the menu.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.Screens.Backgrounds;
using Prilerel;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public abstract class NetworkMenu : ScrollDialog
    {
        private Texture2D _scrollBackground;

        public NetworkMenu()
            : base(string.Empty)
        {
            FadeBackground = 0.5f;
            Font = Prilerel.Screens.GameFonts.TinyFont;
        }

        public override void LoadContent()
        {
            // Bounds must exist before base.LoadContent runs, so this call comes first.
            SetScrollBounds();
            base.LoadContent();
            _scrollBackground = Content.Load<Texture2D>("black");
        }

        protected virtual void SetScrollBounds()
        {
            ScrollBounds = XboxDisplay
                                ? new Rectangle(66, 234, 722, 370)
                                : new Rectangle(66, 234, 820, 370).Scale(Prilerel.Screens.GameScreen.Scale);
        }

        protected override BaseBackground GetBackground()
        {
            return new MultiplayerBackground();
        }

        protected override void LayoutDisplayButtons()
        {
            var buttons = ButtonList.Values.ToList();
            if (!buttons.Any())
                return;

            var bounds = ScrollBounds.Value;
            Texture2D image = buttons[0].Image;
            const int spacing = 5;
            int top = bounds.Top + spacing;
            int x = bounds.Right;
            foreach (var button in buttons)
            {
                button.Position = new Vector2(x, top);
                // Every step uses the first button's image height: with height 40 the tops are
                // Top+5, Top+50, Top+95.
                top += image.Height + spacing;
            }
        }

        protected override void DrawMenu(GameTime gameTime)
        {
            if (ScrollBounds != null)
            {
                // The panel fades with the screen transition and never exceeds 30% opacity; it is
                // drawn before the base menu so it sits behind it.
                SpriteBatch.Draw(_scrollBackground,
                    ScrollBounds.Value,
                    Color.White*TransitionAlpha*.3f);
            }
            base.DrawMenu(gameTime);
        }
    }
}

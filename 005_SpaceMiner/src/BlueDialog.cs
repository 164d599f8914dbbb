/*
 * Abstract base for HUD-tinted popup dialogs that leave the game running behind them, supply a
 * popup background and build a tinted close button that closes the menu when selected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public abstract class BlueDialog : BaseDialog
    {
        protected Color TextColor { get; set; }

        protected BlueDialog(string text)
            : base(text)
        {
            Font = GameFonts.SmallFont;
            // Title and body share the HUD color; subclasses draw their own text with TextColor.
            TitleColor = TextColor = LookAndFeel.Hud;
            IsPopup = true;
            KeepRunningGame = true;
            ShowClose = true;
        }

        protected override BaseBackground GetBackground()
        {
            return new PopupBackground();
        }

        protected override void AddCloseButton(ContentManager content)
        {
            MouseButton b = MouseButton.LoadStateButton(this, content, "MenuTextures", new[] { "x", "x-hover" });
            b.Color = GlobalHelpers.HudBlueColor;
            b.Position = Background.ClosePosition;
            b.Selected = CloseMenu;
        }
    }
}

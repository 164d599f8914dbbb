/*
 * Loads the game's font set once per instance: the base class's tiny, small, medium and large
 * fonts plus five extra fonts exposed as static properties. It also points the shared
 * look-and-feel menu, dialog-title and message-box fonts at the small and medium fonts.
 * VerifyFonts extends the base check to cover the five extra fonts.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class NorriRaFonts : GameFonts
    {
        /// <summary>
        /// These are static, so once loaded they are shared by all callers, such as the HUD and the
        /// number box.
        /// </summary>
        public static SpriteFont SmallDigitalFont { get; protected set; }
        public static SpriteFont MediumDigitalFont { get; protected set; }
        public static SpriteFont LargeDigitalFont { get; protected set; }
        public static SpriteFont AlienFontBmp { get; protected set; }
        public static SpriteFont AwardsFont { get; protected set; }

        /// <summary>
        /// An instance flag, so the guard stops repeat loads only through the same object.
        /// </summary>
        private bool _loaded;

        protected override void LoadFonts(ContentManager contentManager)
        {
            if(_loaded)
                return;
            TinyFont = contentManager.Load<SpriteFont>(@"Fonts\gamefont-tn");
            SmallFont = contentManager.Load<SpriteFont>(@"Fonts\gamefont-sm");
            MediumFont = contentManager.Load<SpriteFont>(@"Fonts\gamefont-md");
            LargeFont = contentManager.Load<SpriteFont>(@"Fonts\gamefont-lg");

            SmallDigitalFont = contentManager.Load<SpriteFont>(@"Fonts\digital-sm");
            MediumDigitalFont = contentManager.Load<SpriteFont>(@"Fonts\digital-md");
            LargeDigitalFont = contentManager.Load<SpriteFont>(@"Fonts\digital-lg");
            AlienFontBmp = contentManager.Load<SpriteFont>(@"Fonts\alienfontBMP");
            AwardsFont = contentManager.Load<SpriteFont>(@"Fonts\awardsTitleFont");

            // The look-and-feel fonts are assigned only after the fonts they reference have
            // loaded.
            LookAndFeel.MenuFont = SmallFont;
            LookAndFeel.DialogTitleFont = MediumFont;
            LookAndFeel.MessageBoxFont = MediumFont;
            _loaded = true;
        }

        protected override void VerifyFonts()
        {
            base.VerifyFonts();
            var fonts = new[] { SmallDigitalFont, MediumDigitalFont, LargeDigitalFont, AlienFontBmp, AwardsFont };
            // Passes the five extra fonts to the base verifier, which runs after the base fonts
            // have been checked.
            VerifyFonts(fonts);
        }
    }
}

/*
 * Draws a binoculars overlay: a scan-line layer, a frame over it, and two narrow animated meter
 * strips at the left and right edges. Texture paths are built from Folder in LoadContent, so
 * Folder must hold its final value before then. A timer raises a flag every 50 ms. UpdateScreen
 * uses that flag to step one frame through the sprite sheet, and Draw shows that frame in both
 * strips, fading everything by the screen's transition alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Screens;

namespace SpaceMiner.Screens
{
    public class Binoculars : CoverScreen
    {
        #region Properties

        protected string Folder { get; set; }
        protected int AnimationImages { get; set; }

        #endregion

        #region Fields

        private Texture2D _backGlass;
        private Texture2D _cover;

        private Texture2D _animationSheet;
        private Rectangle _animationBounds;
        private int _imageIndex;
        private bool _updateIndex;

        private Rectangle _leftSide;
        private Rectangle _rightSide;

        private readonly Timer _timer;

        private Texture2D _backButton;
        private Vector2 _buttonPosistion;

        #endregion

        #region Constructors

        public Binoculars()
        {
            Folder = "Binoculars/Standard";
            AnimationImages = 80;
            // The callback only raises _updateIndex, and UpdateScreen does the frame step. At most
            // one step happens per update, because the flag is a bool.
            _timer = new Timer { Delay = 50, OnTime = () => _updateIndex = true };
        }

        #endregion

        #region Methods

        public override void LoadContent()
        {
            _backGlass = Content.Load<Texture2D>(string.Format("{0}/Binoculars_Scan_Lines", Folder));
            _cover = Content.Load<Texture2D>(string.Format("{0}/Binoculars_Frame", Folder));

            _animationSheet = Content.Load<Texture2D>(string.Format("{0}/Binoc_Line_Meter_SpriteSheet", Folder));

            const int Y = 212;
            _leftSide = new Rectangle(117, Y, 30, 210);
            _rightSide = new Rectangle(1134, Y, 30, 210);

            _backButton = Content.Load<Texture2D>("ButtonTextures/b-exit");
            int x = (1280 - _backButton.Width) / 2;
            _buttonPosistion = new Vector2(x, 640);
            
            base.LoadContent();
        }

        protected override void UpdateScreen(GameTime gameTime)
        {
            _timer.Update(gameTime);

            if (_updateIndex)
            {
                _updateIndex = false;
                _imageIndex++;
                // Wraps after the last frame, so 80 frames at 50 ms give a 4-second loop.
                if (_imageIndex == AnimationImages)
                    _imageIndex = 0;
                // Frames sit side by side 30 px apart, so frame 5 starts at x = 150. The sheet
                // must be at least 30 × AnimationImages pixels wide.
                _animationBounds = new Rectangle(30 * _imageIndex, 0, 30, 210);
            }

        }

        public override void Draw(GameTime gameTime)
        {
            Color color = Color.White * TransitionAlpha;

            SpriteBatch.Begin();
            SpriteBatch.Draw(_backGlass, Vector2.Zero, Scale, color);

            SpriteBatch.Draw(_cover, Vector2.Zero, Scale, color);

            // Both strips share one source rectangle, so they animate in step. They are hidden
            // while IgnoreUpdate is set.
            if (!IgnoreUpdate)
            {
                SpriteBatch.Draw(_animationSheet, _leftSide, _animationBounds, Scale, color);
                SpriteBatch.Draw(_animationSheet, _rightSide, _animationBounds, Scale, color);
            }

            SpriteBatch.End();
        }


        #endregion
    }
}

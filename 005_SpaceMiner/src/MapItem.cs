/*
 * Draws the minimap as a HUD element that turns with the player's view. Draw projects the camera
 * look vector onto the XZ plane and turns it into an angle. It then draws the gameplay screen's
 * minimap texture twice at that angle, rotated about the texture centre: first a black copy one
 * pixel down and right as a shadow, then a white copy on top. LoadContent fills the static
 * textures, sizes the item from the background texture, puts it at a fixed screen point and
 * centres the scan-line texture inside it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.Screens.Hud;

namespace SpaceMiner
{
    public class MapItem : HudItem
    {
        /// <summary>
        /// Static, so every MapItem shares these textures; each stays null until some instance's
        /// LoadContent has run.
        /// </summary>
        public static Texture2D _background;
        public static Texture2D _mapDot;
        public static Texture2D _mapDotEmpty;
        public static Texture2D _mapArrow;
        public static Texture2D _mapRangeRing;
        public static Texture2D _mapEdgeArrow;
        Texture2D _scanLines;
        Vector2 _scanPosition;
        readonly GameplayScreen _gameScreen;
        public MapItem(GameplayScreen screen)
        {
            _gameScreen = screen;
            OffWhenFocusLost = true;
        }
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Vector2 lookVector2D = new Vector2
                (SpaceMiner.GameObjects.Player.PlayerOne.PlayerController.Camera.LookVector.X,
                SpaceMiner.GameObjects.Player.PlayerOne.PlayerController.Camera.LookVector.Z);
            // Uses atan2(X, -Z), negated. Looking along -Z gives atan2(0, 1) = 0, so there is no
            // rotation; looking along +X gives -π/2.
            float angle = -(float)System.Math.Atan2(lookVector2D.X, -lookVector2D.Y);

            // The origin is the texture centre, so the rectangle's X and Y mark where the map's
            // centre lands, not its top-left corner. The shadow is drawn first so that the white
            // copy covers it.
            spriteBatch.Draw(_gameScreen.MiniMapTexture, new Rectangle(
                        (int)Position.X + 1, (int)Position.Y + 1,
                        (int)Width, (int)Height),
                        null, Color.Black, angle,
                        new Vector2(_gameScreen.MiniMapTexture.Width / 2, _gameScreen.MiniMapTexture.Height / 2),
                        SpriteEffects.None, 0.0f);
            spriteBatch.Draw(_gameScreen.MiniMapTexture, new Rectangle(
                        (int)Position.X, (int)Position.Y,
                        (int)Width, (int)Height),
                        null, Color.White, angle,
                        new Vector2(_gameScreen.MiniMapTexture.Width / 2, _gameScreen.MiniMapTexture.Height / 2),
                        SpriteEffects.None, 0.0f);
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _background = contentManager.Load("radar-bkg");
            _scanLines = contentManager.Load("radar-scan-line");
            _mapDot = contentManager.Load("MapDot");
            _mapDotEmpty = contentManager.Load("MapDotEmpty");
            _mapArrow = contentManager.Load("MapArrow");
            _mapRangeRing = contentManager.Load("MapRangeRing");
            _mapEdgeArrow = contentManager.Load("Minimap_Home_Arrow");
            // The item takes the background's pixel size unscaled.
            Width = _background.Width * 1.0f;
            Height = _background.Height * 1.0f;
            Position = new Vector2(200, 600);

            // Centres the scan lines: a 200-pixel background with a 100-pixel scan texture gives
            // an offset of 50.
            _scanPosition = new Vector2(
                (Width - _scanLines.Width) / 2, ((Height - _scanLines.Height) / 2));

        }
    }
}

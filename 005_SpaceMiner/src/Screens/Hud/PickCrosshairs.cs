/*
 * Draws a tool reticle made of an inner ring, two outer rings that turn with the tool's jitter, a
 * text-panel plate, and four readouts: player elevation, target distance, target elevation and the
 * targeted item's name. Update sets the ring angles and passes this object to the tool's Update,
 * and the public setters fill the readouts. The name shows random letters until the same name has
 * been reported for over 0.3 s. Clear() blanks the target readouts only after 0.1 s without a name
 * report.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.GameObjects;
using Prilerel.Screens;
using ZalbeTo;
using System;
using System.Text;

namespace SpaceMiner.Screens.Hud
{
    public class PickCrosshairs : Crosshairs
    {
        #region Fields

        /// <summary>
        /// Placeholder that Clear() writes into the three target readouts.
        /// </summary>
        public const string Blank = "--";

        private const int SEALEVEL = 0;
        private const float OUTERSPEED = 12f;

        private SpriteFont _font;
        private Texture2D _innerRing;
        private Texture2D _outerRing1;
        private Texture2D _outerRing2;
        private Texture2D _textPanels;
        private Vector2 _origin;
        private Vector2 _origin2;
        private float _outer1Rot;
        private float _outer2Rot;
        /// <summary>
        /// Seconds the same name has been reported in a row; it is reset to zero when the name
        /// changes.
        /// </summary>
        private float _textUpdateSpeed;

        private string _lastName = "";
        private Vector2 _playerElevPos;
        private Vector2 _targetElevPos;
        private Vector2 _targetDistPos;
        private Vector2 _voxelTypePos;
        private readonly StringBuilder _playerElev = new StringBuilder(5);
        private readonly StringBuilder _targetElev = new StringBuilder(5);
        private readonly StringBuilder _targetDist = new StringBuilder(8);
        private readonly StringBuilder _voxelType = new StringBuilder(20);
        /// <summary>
        /// Seconds since the last SetVoxelType call.
        /// </summary>
        private double _delay;

        private readonly Random _rand = new Random();

        #endregion

        #region Constructors

        public PickCrosshairs() : base("P.I.C.K.")
        {
        }
        #endregion

        #region Methods

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _font = GameFonts.SmallFont;
            _innerRing = contentManager.Load("Inner_Rings");
            _outerRing1 = contentManager.Load("Outter_Rings1");
            _outerRing2 = contentManager.Load("Outter_Rings2");
            _textPanels = contentManager.Load("Reticle_Text_Boxes");

            Width = _innerRing.Width;
            Height = _innerRing.Height;

            _origin = new Vector2(_innerRing.Width / 2f, _innerRing.Height / 2f);
            _origin2 = new Vector2(_textPanels.Width / 2f, _textPanels.Height / 2f);

            Viewport viewport = GameWorld.GAMEWORLD.graphicsDevice.Viewport;
            int screenHeight = viewport.Height;
            int screenWidth = viewport.Width;

            // These text positions are fixed screen coordinates, not offsets from Position, so the
            // text does not follow the reticle.
            _playerElevPos = new Vector2(716, 428);
            _targetElevPos = new Vector2(556, 432);
            _targetDistPos = new Vector2(563, 292);
            _voxelTypePos = new Vector2(726, 291);

            base.LoadContent(contentManager, font);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float jitter = Tool.GetToolJitter();
            if (jitter > 0.001f)
            {
                // A random value in [-0.05, 0.05) that adds flicker to the second outer ring only.
                float inner = (float)((_rand.NextDouble() - 0.5) / 10);
                // Turns 12π radians per unit of jitter, capped at 5π/8. For example, jitter 0.01
                // gives about 0.38 rad, and the cap is reached at jitter of about 0.052.
                _outer1Rot = Math.Min(jitter * MathHelper.Pi * OUTERSPEED, MathHelper.Pi * 5f / 8f);
                // No cap here: jitter 0.01 gives between about -0.08 and 0.12 rad, depending on
                // the random term.
                _outer2Rot = (jitter + inner) * (MathHelper.Pi * 5f / 8f);
            }
            else
                _outer1Rot = _outer2Rot = 0;

            Tool.Update(this, gameTime);
            _delay += gameTime.ElapsedGameTime.TotalSeconds;
        }

        public void Clear(string blank)
        {
            SetText(_voxelType, blank);
            SetText(_targetDist, blank);
            SetText(_targetElev, blank);
        }

        public void Clear()
        {
            // Skips clearing within 0.1 s of a name report, so a brief gap between reports does
            // not blank the readouts. This also holds for the first 0.1 s, because _delay starts
            // at 0.
            if (_delay < .1f)
                return;
            Clear(Blank);
            // Owner must be a WorldAvatar; its Y position, truncated to an int, is the player's
            // elevation.
            SetPlayerElevation((int)((WorldAvatar)Owner).Position.Y);
        }

        public void SetPlayerElevation(int elevation)
        {
            SetNumber(_playerElev, elevation);
        }

        public void SetVoxelType(BaseItem bi, VoxelType voxelType, GameTime gameTime)
        {

            string name = null;
            // An item's name takes precedence over the voxel type; with neither, the name is
            // empty.
            if (bi != null)
            {
                name = bi.Name;
            }
            else if (voxelType != VoxelType.NONE)
            {
                name = ItemFactory.GetName(voxelType);
            }
            else
            {
                name = "";
            }

            _delay = 0;
            // A new name restarts the count, and a repeated name adds this frame's time. At 60
            // frames per second, the real name shows about 19 frames after it first appears.
            if (_lastName != name)
                _textUpdateSpeed = 0;
            else
                _textUpdateSpeed += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (_textUpdateSpeed > .3f)
                SetVoxelType(name);
            else
                SetRandomString();
            _lastName = name;
        }

        protected override void SetVoxelType(string text)
        {
            _voxelType.Length = 0;
            _voxelType.Append(text);
        }

        private void SetRandomString()
        {
            _voxelType.Length = 0;

            // Ten random lowercase letters a to z are regenerated on every call, so the text keeps
            // scrambling.
            for (int x = 0; x < 10; ++x)
            {
                int rand = GlobalHelpers.GlobalRandom.Next(0, 26);
                char letter = (char)(97 + rand);
                _voxelType.Append(letter);
            }

        }

        public void SetTargetElevation(int elevation)
        {
            SetNumber(_targetElev, elevation);
        }

        public void SetTargetDistance(int distance)
        {
            SetNumber(_targetDist, distance);
        }

        private void SetNumber(StringBuilder text, int value)
        {
            text.Length = 0;
            text.AppendNumber(value);
        }

        private void SetText(StringBuilder text, string value)
        {
            text.Length = 0;
            text.Append(value);
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.Draw(spriteBatch, gameTime);

            // Without a tool, only the base crosshair is drawn.
            if (Tool == null)
                return;

            //Shadow first
            Color shadowColor = Color.Black;
            // Each layer is drawn first 2 px down-right in translucent black, then again in Color
            // on top, giving a shadow. The readouts repeat this in solid black.
            shadowColor.A = 70;

            // The outer rings turn about the inner ring's centre, while the text plate uses its
            // own centre.
            spriteBatch.Draw(_innerRing, Position + Vector2.One * 2, null, shadowColor, 0f, _origin, 1f, SpriteEffects.None, 0);
            spriteBatch.Draw(_outerRing1, Position + Vector2.One * 2, null, shadowColor, _outer1Rot, _origin, 1f, SpriteEffects.None, 0);
            spriteBatch.Draw(_outerRing2, Position + Vector2.One * 2, null, shadowColor, _outer2Rot, _origin, 1f, SpriteEffects.None, 0);

            spriteBatch.Draw(_textPanels, Position + Vector2.One * 2, null, shadowColor, 0f, _origin2, 1f, SpriteEffects.None, 0);

            spriteBatch.Draw(_innerRing, Position, null, Color, 0f, _origin, 1f, SpriteEffects.None, 0);
            spriteBatch.Draw(_outerRing1, Position, null, Color, _outer1Rot, _origin, 1f, SpriteEffects.None, 0);
            spriteBatch.Draw(_outerRing2, Position, null, Color, _outer2Rot, _origin, 1f, SpriteEffects.None, 0);
            spriteBatch.Draw(_textPanels, Position, null, Color, 0f, _origin2, 1f, SpriteEffects.None, 0);

            try
            {

                // Player elevation and the name are left-aligned, and distance and target
                // elevation are right-aligned; all four are centred vertically.
                Vector2 altOrigin = new Vector2(0, _font.MeasureString(_playerElev).Y / 2f);
                spriteBatch.DrawString(_font, _playerElev, _playerElevPos + Vector2.One * 2, Color.Black, 0, altOrigin, 1f, SpriteEffects.None, 0);
                spriteBatch.DrawString(_font, _playerElev, _playerElevPos, Color, 0, altOrigin, 1f, SpriteEffects.None, 0);

                altOrigin = new Vector2(_font.MeasureString(_targetDist).X, _font.MeasureString(_targetDist).Y / 2f);
                spriteBatch.DrawString(_font, _targetDist, _targetDistPos + Vector2.One * 2, Color.Black, 0, altOrigin, 1f, SpriteEffects.None, 0);
                spriteBatch.DrawString(_font, _targetDist, _targetDistPos, Color, 0, altOrigin, 1f, SpriteEffects.None, 0);

                altOrigin = new Vector2(_font.MeasureString(_targetElev).X, _font.MeasureString(_targetElev).Y / 2f);
                spriteBatch.DrawString(_font, _targetElev, _targetElevPos + Vector2.One * 2, Color.Black, 0, altOrigin, 1f, SpriteEffects.None, 0);
                spriteBatch.DrawString(_font, _targetElev, _targetElevPos, Color, 0, altOrigin, 1f, SpriteEffects.None, 0);

                altOrigin = new Vector2(0, _font.MeasureString(_voxelType).Y / 2f);
                spriteBatch.DrawString(_font, _voxelType, _voxelTypePos + Vector2.One * 2, Color.Black, 0, altOrigin, 1f, SpriteEffects.None, 0);
                spriteBatch.DrawString(_font, _voxelType, _voxelTypePos, Color, 0, altOrigin, 1f, SpriteEffects.None, 0);

            }
            catch (Exception e)
            {
                // Errors while measuring or drawing text are logged rather than thrown, so the
                // rings already queued still draw.
                Logger.Log(e);
            }
        }


        #endregion
    }
}

/*
 * Draws two HUD readouts each frame: the game time as HH:MM centred at (400, 18), and a compass
 * strip centred at (880, 18). Each text is rebuilt into a reused StringBuilder, then measured, and
 * half its size becomes the draw origin so it is centred. The compass turns the player's forward
 * by the camera's left/right rotation, takes its signed angle from world forward, and picks one of
 * eight 45-degree sectors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.GameObjects;
using System;
using System.Text;

namespace SpaceMiner.Screens.Hud
{
    public class Clock : HudItem
    {
        #region Fields

        SpriteFont _font;
        private readonly Vector2 _datePosition = new Vector2(400, 700);
        private readonly Vector2 _compassPosition = new Vector2(910, 700);
        StringBuilder clockText = new StringBuilder();
        StringBuilder compassText = new StringBuilder();

        #endregion

        #region Constructors

        public Clock()
        {
            OffWhenFocusLost = true;
        }

        #endregion

        #region Methods

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _font = font;
            Width = 200;
            Height = 100;
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            #region Clock

            DateTime dateTime = GameWorld.GAMEWORLD.gameplayTime;
            BuildTimeString(ref clockText, dateTime.Hour, dateTime.Minute);
            Vector2 origin = _font.MeasureString(clockText);
            spriteBatch.DrawString(_font, clockText, new Vector2(400, 18), HudColor, 0, origin / 2, 1f, SpriteEffects.None, 0);

            #endregion

            #region Compass

            //Source: http://stackoverflow.com/questions/2150050/finding-signed-angle-between-vectors

            GetCompassString(ref compassText);
            origin = _font.MeasureString(compassText);
            spriteBatch.DrawString(_font, compassText, new Vector2(880, 18), HudColor, 0, origin / 2, 1f, SpriteEffects.None, 0);

            #endregion


        }

        /// <summary>
        /// Writes zero-padded 24-hour time; for example, hour 9 and minute 5 give 09:05.
        /// </summary>
        private void BuildTimeString(ref StringBuilder sb, int hour, int minute)
        {
            // Setting Length to zero empties the builder but keeps its buffer for reuse.
            sb.Length = 0;

            //Format hour
            //Can't use formatting, so add leading 0
            if (hour < 10)
                sb.Append("0");

            sb.AppendNumber(hour);

            sb.Append(":");

            //can't use formatting, so add leading 0
            if (minute < 10)
                sb.Append("0");

            sb.AppendNumber(minute);
        }

        private void GetCompassString(ref StringBuilder sb)
        {
            sb.Length = 0;
            PlayerController pc = Player.PlayerOne.PlayerController;

            // A heading is only computed when the player's down is world down; in any other
            // orientation a placeholder is shown.
            if (pc.PersonalDown != Vector3.Down)
            {
                sb.Append("??--??--??");
                return;
            }

            // Rotates the player's forward about the down axis by the negated camera
            // RightLeftRotation, giving the direction actually faced.
            Vector3 forward = Vector3.Transform(pc.PersonalForward,
                (Quaternion.CreateFromAxisAngle(pc.PersonalDown, -pc.Camera.RightLeftRotation)));

            double angle = GetSignedAngleBetween2DVectors(forward, Vector3.Forward, Vector3.Right);

            // Converts radians to degrees. The result lies in [-180, 180] and is positive when the
            // facing leans toward world right.
            angle *= 180 / Math.PI;

            // Sectors are centred on 0, ±45, ±90, ±135 and 180. For example, 30 degrees falls in
            // the 22.5 to 67.5 band and shows N--NE--E. Beyond ±157.5, both ends give the same
            // string.
            if (angle < -157.5)
                sb.Append("SE--S--SW");

            else if (angle < -112.5)
                sb.Append("S--SW--W");

            else if (angle < -67.5)
                sb.Append("SW--W--NW");

            else if (angle < -22.5)
                sb.Append("W--NW--N");

            else if (angle < 22.5)
                sb.Append("NW--N--NE");

            else if (angle < 67.5)
                sb.Append("N--NE--E");

            else if (angle < 112.5)
                sb.Append("NE--E--SE");

            else if (angle < 157.5)
                sb.Append("E--SE--S");

            else
                sb.Append("SE--S--SW");
        }

        /// <summary>
        /// Takes the acos of the dot product of the normalised vectors, then gives it the sign of
        /// the dot product with the right vector. A vector with no rightward part counts as
        /// positive.
        /// </summary>
        public static double GetSignedAngleBetween2DVectors(Vector3 FromVector, Vector3 DestVector, Vector3 DestVectorsRight)
        {

            FromVector.Normalize();
            DestVector.Normalize();
            DestVectorsRight.Normalize();

            float dotProd = Vector3.Dot(FromVector, DestVector);
            float rightProd = Vector3.Dot(FromVector, DestVectorsRight);

            // Clamping stops rounding error from pushing the dot product past ±1, where Math.Acos
            // returns NaN.
            dotProd = MathHelper.Clamp(dotProd, -1f, 1f);

            double colAng = Math.Acos(dotProd);

            if (rightProd < 0)
                colAng *= -1f;

            return colAng;
        }
        #endregion
    }
}

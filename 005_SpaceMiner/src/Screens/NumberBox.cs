/*
 * Draws a number inside a background box and reports the box's size, with the text offset and size
 * following the same scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner.Screens
{
    public static class NumberBox
    {
        /// <summary>
        /// Read once at type initialization, so StaticResources.NumberBox must already be loaded
        /// when NumberBox is first used.
        /// </summary>
        static readonly Texture2D Background = StaticResources.NumberBox;
        static readonly Vector2 Offset = new Vector2(3, 0.5f);

        public static Vector2 GetSize(float scale)
        {
            return new Vector2(Background.Width * scale, Background.Height * scale);
        }

        public static void Draw(SpriteBatch spriteBatch, Vector2 position, string text, Color color, float scale, float transitionAlpha)
        {
            spriteBatch.Draw(Background, position, null, Color.White * transitionAlpha, 0, Vector2.Zero, scale, 0, 0);
            // The offset is multiplied by scale so the text keeps its place in the box at any
            // size; the background and text fade together with transitionAlpha.
            spriteBatch.DrawString(NorriRaFonts.MediumDigitalFont, text, position + Offset * scale, color * transitionAlpha,
                                   0, Vector2.Zero, scale, 0, 0);
        }
    }
}

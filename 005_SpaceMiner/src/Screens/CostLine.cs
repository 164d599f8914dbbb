/*
 * Draws a vertical list of cost rows and returns the total height used, so the caller can place
 * what comes next. Each row shows the cost, then the available amount in green when it covers the
 * cost or red when it does not, then the label.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;

namespace SpaceMiner.Screens
{
    public static class CostLine
    {
        public static float Draw(SpriteBatch spriteBatch, IEnumerable<CostData> costData, Vector2 position, bool focus, float scale, float transitionAlpha)
        {
            var size = NumberBox.GetSize(.75f);
            float start = position.Y;
            float startX = position.X;
            float yPos = position.Y;
            Color color = (focus) ? Color.White : Color.Gray;
            foreach (var data in costData)
            {
                position = new Vector2(startX, yPos);

                NumberBox.Draw(spriteBatch, position, data.Cost, color, .75f * scale, transitionAlpha);

                // A negative AvailableValue hides the available box, and the label moves left into
                // its place.
                if (data.AvailableValue >= 0)
                {
                    position.X += (size.X + 6) * scale;
                    NumberBox.Draw(spriteBatch, position, data.Available, data.CostValue <= data.AvailableValue ? Color.Green : Color.Red, .75f * scale, transitionAlpha);
                }
                position.X += (size.X + 6) * scale;
                spriteBatch.DrawShadowString(GameFonts.SmallFont, data.Text, position, .75f * scale, Prilerel.GlobalHelpers.HudBlueColor, transitionAlpha);

                // Row pitch is box height plus 2, times scale. For example, a box 20 high at scale
                // 1 gives 22 per row, so three rows return 66.
                yPos += (size.Y + 2) * scale;
            }
            return yPos - start;
        }
    }
}

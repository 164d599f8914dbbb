/*
 * Defines a nine-slice menu background cut from the shared menu texture. The constructor hands the
 * source rectangles to the base class and sets the scaled title and close-button offsets.
 * SetDefault fills in sizes given as zero, and SetBounds widens the inner area after the base
 * layout.
 */
using Microsoft.Xna.Framework;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class DefaultBackground : BaseBackground
    {
        /// <summary>
        /// Three columns sit at x 0, 22 and 272 with widths 22, 250 and 59, meeting edge to edge.
        /// Three rows sit at y 0, 59 and 354 with heights 55, 289 and 23. The rows leave gaps of 4
        /// and 6 texture pixels, at 55 to 59 and 348 to 354, that no rectangle covers.
        /// </summary>
        private static readonly Rectangle[] ImageBounds = new Rectangle[]
            {
                new Rectangle(0, 0, 22, 55), // Top Left
                new Rectangle(22, 0, 250, 55), // Top Middle
                new Rectangle(272, 0, 59, 55), // Top Right
                new Rectangle(0, 59, 22, 289), // Middle Left
                new Rectangle(22, 59, 250, 289), // Middle
                new Rectangle(272, 59, 59, 289), // Middle Right
                new Rectangle(0, 354, 22, 23), // Bottom Left
                new Rectangle(22, 354, 250, 23), // Bottom Middle
                new Rectangle(272, 354, 59, 23) // Bottom Right
            };

        public DefaultBackground()
            : base(StaticResources.MenuBackground)
        {
            SetSourceBounds(ImageBounds);
            TitlePosition = new Vector2(30, 15) * Scale;
            CloseOffset = new Vector2(-54, 9) * Scale;
        }

        public override BaseBackground Clone()
        {
            return new DefaultBackground();
        }

        public override void SetBounds(int width, int height)
        {
            base.SetBounds(width, height);
            // Runs after base.SetBounds, so the extra 30 * Scale pixels are added to whatever
            // inner width the base has set.
            _innerBounds.Width += (int)(30 * Scale);
        }

        protected override void SetDefault(ref int width, ref int height)
        {
            // Zero means no size was given: width falls back to the scaled backplate width, and
            // height to 380 scaled.
            if (width == 0)
            {
                width = ScaleValue(Backplate.Width);
            }
            if (height == 0)
            {
                height = ScaleValue(380);
            }
        }
    }
}

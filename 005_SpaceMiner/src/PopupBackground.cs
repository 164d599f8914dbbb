/*
 * Configures the dialog-texture background used for popups, with a small centered title. The
 * constructor registers a fixed three-by-three grid of source regions. SetBounds runs the base
 * layout first and then adjusts the inner width and the close-button offset, so those two values
 * always come from the base results.
 */
using Microsoft.Xna.Framework;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class PopupBackground : BaseBackground
    {

        /// <summary>
        /// Columns are 25, 480 and 40 pixels wide, so the right edge is wider than the left. Rows
        /// are 40, 162 and 40 tall, covering 545 by 242 pixels.
        /// </summary>
        private static readonly Rectangle[] ImageBounds = new Rectangle[]
            {
                new Rectangle(0, 0, 25, 40),
                new Rectangle(25, 0, 480, 40),
                new Rectangle(505, 0, 40, 40),
                new Rectangle(0, 40, 25, 162),
                new Rectangle(25, 40, 480, 162),
                new Rectangle(505, 40, 40, 162),
                new Rectangle(0, 202, 25, 40),
                new Rectangle(25, 202, 480, 40),
                new Rectangle(505, 202, 40, 40)
            };

        #region Constructor
		/// <summary>
		/// Sets up the Popup Background
		/// </summary>
        public PopupBackground()
            : base(StaticResources.Dialog)
        {
            SetSourceBounds(ImageBounds);

            TitleFont = GameFonts.SmallFont;

            CenterTitle = true;
        }
        #endregion

        //--------------------------------------------
        #region Public Methods
        /// <summary>
        /// Sets all the background layout values.
        /// </summary>
        /// <param name="width">The new width.</param>
        /// <param name="height">The new height.</param>
        public override void SetBounds(int width, int height)
        {
            base.SetBounds(width, height);

            // This must follow base.SetBounds, which computes _innerBounds; applied earlier, the
            // extra 31 pixels would be overwritten.
            _innerBounds.Width += 31;

            // Scales with the background. At Scale 1.5, for example, the offset becomes (-60, 15).
            CloseOffset = new Vector2(-40f, 10f) * Scale;
        }

        /// <summary>
        /// Generates a clone of this background.
        /// </summary>
        /// <returns></returns>
        public override BaseBackground Clone()
        {
            // Creates a new instance through the constructor. Layout applied to this instance by
            // SetBounds is not carried over.
            return new PopupBackground();
        }
        #endregion
    }
}

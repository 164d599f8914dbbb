/*
 * Configures a menu background drawn from the computer-screen texture, with no title shown. It
 * passes the texture to the base background, registers a fixed grid of source regions from that
 * texture, and turns the title off.
 */
using Microsoft.Xna.Framework;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class ComputerBackground : BaseBackground
    {

        /// <summary>
        /// Nine regions in a three-by-three grid. Columns are 28, 581 and 28 pixels wide, rows 27,
        /// 147 and 27 tall, covering 637 by 201 pixels.
        /// </summary>
        private static readonly Rectangle[] ImageBounds = new Rectangle[]
            {
                new Rectangle(0, 0, 28, 27),
                new Rectangle(28, 0, 581, 27),
                new Rectangle(609, 0, 28, 27),
                new Rectangle(0, 27, 28, 147),
                new Rectangle(28, 27, 581, 147),
                new Rectangle(609, 27, 28, 147),
                new Rectangle(0, 174, 28, 27),
                new Rectangle(28, 174, 581, 27),
                new Rectangle(609, 174, 28, 27)
            };

        #region Constructor
		/// <summary>
		/// Sets up the Computer Background
		/// </summary>
        public ComputerBackground()
            : base(StaticResources.ComputerScreen)
        {
            SetSourceBounds(ImageBounds);

            // Set after the source bounds so that this background always starts with its title
            // hidden.
            ShowTitle = false;
        }
        #endregion

        //--------------------------------------------
        #region Public Methods
        /// <summary>
        /// Generates a clone of this background.
        /// </summary>
        /// <returns></returns>
        public override BaseBackground Clone()
        {
            // Builds a fresh instance through the constructor; no state is copied from this one.
            return new ComputerBackground();
        }
        #endregion
    }
}

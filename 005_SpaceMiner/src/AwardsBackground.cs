/*
 * Supplies the award-plate backdrop for the awards screen, with the title hidden and the close
 * control offset. SetBounds lets the base size the screen, then sets the inner content rectangle
 * from fixed plate coordinates times Scale.
 */
namespace SpaceMiner
{
    #region

    using Microsoft.Xna.Framework;

    using Prilerel.Screens.Menu;

    #endregion

    public class AwardsBackground : ScreenBackground
    {
        #region Constructors and Destructors

        public AwardsBackground()
            : base(StaticResources.AwardBackplate)
        {
            ShowTitle = false;
            CloseOffset = new Vector2(-64, 32) * Scale;
        }

        #endregion

        #region Public Methods and Operators

        public override void SetBounds(int width, int height)
        {
            base.SetBounds(width, height);

            // Plate units are multiplied by Scale and truncated to whole pixels; at Scale 0.5 the
            // rectangle becomes (15, 17, 176, 183), since 35 * 0.5 = 17.5 truncates to 17.
            _innerBounds = new Rectangle(
                (int)(30 * Scale), 
                (int)(35 * Scale), 
                (int)(352 * Scale), 
                (int)(366 * Scale));
        }

        #endregion
    }
}

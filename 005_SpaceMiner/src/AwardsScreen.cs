/*
 * Lists every award from the award manager as a scrolling menu sorted by title, and draws the
 * focused award's title and wrapped description beside the list. LoadContent builds the rows and
 * fills the detail text. MoveUp and MoveDown refresh that cached text only when the selection
 * really moves, and DrawScreen draws whatever is cached. AwardEntry colours each row by whether
 * the award is earned and whether it has focus.
 */
namespace SpaceMiner
{
    using System.Linq;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using Prilerel.AwardSystem;
    using Prilerel.Screens;
    using Prilerel.Screens.Menu;

    public class AwardsScreen : ScrollDialog
    {
        #region Fields

        /// <summary>
        /// Cached, already wrapped description of the focused award; null whenever the focused
        /// entry is not an AwardEntry.
        /// </summary>
        private string _description;

        private string _title;

        #endregion

        #region Constructors and Destructors

        public AwardsScreen()
            : base("AWARDS")
        {
            YPosition = -1;
            MaxEntries = 15;
            SelectionScroll = true;
        }

        #endregion

        #region Methods

        protected override BaseBackground GetBackground()
        {
            return new AwardsBackground();
        }

        public override void LoadContent()
        {
            AddDisplayButton("B", "b-back");
            // Sorting by title gives a stable alphabetical list whatever order the lookup
            // dictionary holds its values in.
            var awards = GameWorld.GAMEWORLD.AwardManager.AwardLookup.Values.OrderBy(x => x.AwardTitle);
            foreach (Awards award in awards)
            {
                MenuEntries.Add(new AwardEntry(Font, award));
            }

            // Fills the detail fields for whichever entry CurrentEntry reports once the list is
            // built, so the panel has text before any movement.
            UpdateAward();

            base.LoadContent();
        }

        protected override bool MoveDown()
        {
            // Word wrapping is redone only when the base reports a real move, not on every press
            // at either end of the list.
            bool change = base.MoveDown();
            if (change) UpdateAward();
            return change;
        }

        protected override bool MoveUp()
        {
            bool change = base.MoveUp();
            if (change) UpdateAward();
            return change;
        }

        private void UpdateAward()
        {
            var award = CurrentEntry as AwardEntry;
            if (award != null)
            {
                var a = award.Awards;
                _title = a.AwardTitle;
                // An award with AwardValue 3 that has not been earned shows "???" instead of its
                // description; for example, an unearned MOON MARATHON (value 3) reads "???", while
                // awards with any other value always show their text. Wrapping is to 300 units
                // scaled by GameScreen.Scale.
                _description = a.AwardValue != 3 || a.Awarded
                   ? WordWrapper.WrapText(Font, a.AwardDescription, 300 * GameScreen.Scale, GameScreen.Scale)
                   : "???";
            }
            else
            {
                // Clearing both fields makes DrawScreen skip the detail panel, for example when
                // the award list is empty.
                _title = _description = null;
            }
        }

        #endregion

        #region Implementation of ...
        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            // Title and description are always set or cleared together, so testing the title
            // covers both.
            if (_title != null)
            {
                SpriteBatch.DrawShadowString(
                    Font,
                    _title,
                    new Vector2(670, 200) * GameScreen.Scale,
                    GameScreen.Scale,
                    LookAndFeel.Normal,
                    TransitionAlpha);
                SpriteBatch.DrawShadowString(
                    Font,
                    _description,
                    new Vector2(670, 300) * GameScreen.Scale,
                    GameScreen.Scale,
                    Color.LightGray,
                    TransitionAlpha);
            }
        }

        #endregion
    }

    public class AwardEntry : Text
    {
        #region Constructors and Destructors

        public AwardEntry(SpriteFont font, Awards award)
            : base(font, award.AwardTitle)
        {
            Awards = award;
        }

        #endregion

        #region Public Properties

        public Awards Awards { get; set; }

        #endregion

        #region Public Methods and Operators

        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            // Earned awards use the Hud colour and unearned ones Normal; focus overrides either
            // with Highlight.
            var color = Awards.Awarded ? LookAndFeel.Hud : LookAndFeel.Normal;
            if (HasFocus)
            {
                color = LookAndFeel.Highlight;
            }

            SpriteBatch batch = screen.SpriteBatch;
            batch.DrawShadowString(Font, Text, Position, Scale, color, screen.TransitionAlpha);
        }

        #endregion
    }
}

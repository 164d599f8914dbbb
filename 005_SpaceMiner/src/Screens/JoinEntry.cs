/*
 * A join-menu row for one network session. Each row draws the session's join tag, a difficulty
 * label in a fixed-width second column, and a player count aligned to the right edge of the given
 * width. The difficulty comes from the session's SinglePlayerSeed property when it has one, and
 * otherwise stays "Normal". Column widths are measured once in the constructor with the entry's
 * font.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class JoinEntry : Text
    {
        private const int Gap = 16;

        private readonly StringBuilder _count = new StringBuilder(3);
        /// <summary>
        /// Holds the maximum gamer count as text, so it can be drawn without building a new string
        /// each frame.
        /// </summary>
        private readonly StringBuilder _max = new StringBuilder(PrilerelNetworkHandler.MaxGamers.ToString());

        private readonly float _width;
        private readonly float _maxWidth;
        private readonly float _nameWidth;

        private readonly string _difficulty = "Normal";

        private int _currentCount;
        private float _countWidth;

        #region Public Properties

        public NetworkSessionInfo Session { get; private set; }

        #endregion

        public JoinEntry(SpriteFont font, NetworkSessionInfo session, float width)
            : base(font, session.JoinTag)
        {
            Session = session;

            var result = session.Properties(SessionProperties.SinglePlayerSeed);
            if (result != null)
                _difficulty = PlayerOptions.GetDifficultyMode(result.Value);

            _width = width;
            _maxWidth = Font.MeasureString(_max).X;
            // Twenty wide 'M' glyphs size the name column, so the difficulty column starts at the
            // same x on every row.
            _nameWidth = Font.MeasureString("MMMMMMMMMMMMMMMMMMMM").X;
            Width = width;
        }

        public override void Update(MenuScreen screen, bool hasFocus, GameTime gameTime)
        {
            base.Update(screen, hasFocus, gameTime);
        }

        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            var sb = screen.SpriteBatch;

            var color = TextColor;
            var position = this.Position;
            var alpha = screen.TransitionAlpha;

            sb.DrawShadowString(Font, Text, position, Scale, color, alpha);

            // GetDifficultyMode can return null, and then no difficulty is drawn.
            if(_difficulty != null)
            {
                sb.DrawShadowString(Font, _difficulty, position + new Vector2(_nameWidth, 0), Scale, color, alpha);
            }

            // The maximum is drawn flush with the right edge. The count is drawn to its left,
            // offset by the count's width plus the 16-pixel gap.
            position.X += _width - _maxWidth;
            sb.DrawShadowString(Font, _max, position, Scale, color, alpha);
            position.X -= _countWidth + Gap;
            sb.DrawShadowString(Font, _count, position, Scale, color, alpha);

        }
    }
}

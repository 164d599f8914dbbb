/*
 * A timed on-screen award notice. The award level chooses a gold, silver or bronze background, and
 * the title and wrapped description are laid out below it. Update adds elapsed seconds to
 * duration. Draw plays a sound on its first call, then draws once duration exceeds playStart by
 * more than 2.15 seconds. While drawn, alpha fades in and out over half a second at each end of a
 * five-second window.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;
using Prilerel.AwardSystem;

using SpaceMiner.Screens;
using SpaceMiner.Screens.Hud;

namespace SpaceMiner.Statistics
{
    public class AwardPopup
    {
        private float _scale = GlobalHelpers.GameScale;
        private const float TOTALDURATION = 5f;
        private const float FADEDURATION = 0.5f;

        private Texture2D _background = StaticResources.BronzeAward;
        public string AwardDescription;
        public string AwardTitle;
        public Vector2 AwardPosition;
        public Vector2 TitlePosition;
        public Vector2 DescriptionPosition;

        public float duration;

        public bool playedSound;
        public float playStart;

        private readonly SpriteFont _sFont = GameFonts.SmallFont;
        private readonly SpriteFont _awardTitleFont = NorriRaFonts.AwardsFont;

        public AwardPopup(Awards award, Vector2 pos)
        {
            // Only the background position is scaled here. The title and description positions
            // come from the unscaled pos and get _scale as the draw scale.
            AwardPosition = pos * _scale;

            AwardTitle = award.AwardTitle;
            AwardValue = award.AwardValue;

            // The title is centred on a 1280-wide layout and placed 170 below pos.
            TitlePosition = new Vector2((1280 - _awardTitleFont.MeasureString(AwardTitle).X) / 2.0f, pos.Y + 170f);
            DescriptionPosition = pos + new Vector2(30f, 210);
            // The description is wrapped to a 400-wide column.
            AwardDescription = WordWrapper.WrapText(_sFont, award.AwardDescription, 400f);
        }

        public int AwardValue
        {
            set
            {
                // Level 3 gives gold, 2 gives silver, and any other value, including 0 or
                // negative, gives bronze.
                switch (value)
                {
                    case 3:
                        _background = StaticResources.GoldAward;
                        break;
                    case 2:
                        _background = StaticResources.SilverAward;
                        break;
                    default:
                        _background = StaticResources.BronzeAward;
                        break;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (!playedSound)
            {
                // playStart takes the length of the first drawn frame, about 0.017 s at 60 fps, so
                // drawing begins once duration passes about 2.17 s.
                playStart = (float)gameTime.ElapsedGameTime.TotalSeconds;
                playedSound = true;
                AudioManager.PlaySound(SoundType.SCORABLE_EVENT_SELECTED);
            }
            if (duration - playStart > 2.15)
            {
                float alpha = 1;
                // Alpha rises from 0 to 1 over the first half second and falls over the last, e.g.
                // duration 4.75 gives (5 − 4.75) / 0.5 = 0.5.
                if (duration < FADEDURATION)
                    alpha = (duration / FADEDURATION);
                if (duration > (TOTALDURATION - FADEDURATION))
                    alpha = ((TOTALDURATION - duration) / FADEDURATION);

                Color color = Color.White * alpha;
                spriteBatch.Draw(_background, AwardPosition, null, _scale, color);
                spriteBatch.DrawString(_awardTitleFont, AwardTitle, TitlePosition, _scale, color);
                spriteBatch.DrawString(_sFont, AwardDescription, DescriptionPosition, _scale, color);
            }
        }

        public void Update(GameTime gameTime)
        {
            // Duration advances only here; Draw never changes it.
            duration += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }
    }
}

/*
 * Typing P then R plays a menu sound cue and sets the world's pressure-release timer and its total
 * to 4; the egg resets, so it can repeat.
 */
namespace SpaceMiner
{
    #region

    using Microsoft.Xna.Framework.Input;

    using Prilerel.Audio;

    #endregion

    public class PressureReleaseEgg : InputEasterEgg
    {
        public PressureReleaseEgg() : base(true, new[] { Keys.P, Keys.R }, new Buttons[0]) { }

        public override void Award()
        {
            AudioManager.PlayCue(SoundType.Menu30, null, true);
            GameWorld.GAMEWORLD.prTime = 4;
            GameWorld.GAMEWORLD.totalPRTime = GameWorld.GAMEWORLD.prTime;
        }
    }
}

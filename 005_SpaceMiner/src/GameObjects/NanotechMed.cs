/*
 * Single-use item whose activation plays the medipac sound, restores the player's hitpoints and
 * then requests the radiation first-aid tutorial. Spending one unit is left to the
 * ActivateGeneralItem base.
 */
using SpaceMiner.GameObjects.Items;
using Prilerel;
using Prilerel.Audio;

namespace SpaceMiner.GameObjects {
    public class NanotechMed : ActivateGeneralItem {
        public NanotechMed()
            : base("Nanotech Med") { }
        protected override BaseItem Clone() {
            return new NanotechMed();
        }
        protected override void Activate(Player player)
        {
            AudioManager.PlaySound(SoundType.Medipac);
            player.ResetHitpoints();
            GameWorld.ShowTutorial(TutorialTypes.FirstAidRad);
        }
    }
}

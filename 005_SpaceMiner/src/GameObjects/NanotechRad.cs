/*
 * Defines a usable item whose activation plays its sound, resets the player's radiation level,
 * then asks the world to show both mining tutorials in order.
 */
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using Prilerel.Audio;
using Prilerel.IO;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.GameObjects
{
	public class NanotechRad : ActivateGeneralItem
	{
		public NanotechRad() : base("Nanotech Rad") { }

		protected override BaseItem Clone()
		{
			return new NanotechRad();
		}

		protected override void Activate(Player player)
		{
		    AudioManager.PlaySound(SoundType.NanotekRad);
			player.ResetRadLevel();

		    GameWorld.ShowTutorial(TutorialTypes.Mining1);
		    GameWorld.ShowTutorial(TutorialTypes.Mining2);
		}
	}
}

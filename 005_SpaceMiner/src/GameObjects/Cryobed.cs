/*
 * Defines a placeable hotbar grid item drawn with the "CRYOBED" model that answers an X
 * interaction by opening an OK message box asking whether to sleep.
 */
using Prilerel.Primitive;
using Prilerel.Screens.Menu;

namespace SpaceMiner.GameObjects
{
	public class CryoBed : GridItem, IInteractive
	{
		public CryoBed()
		{
			Name = "Cryobed";
			Scale = 1.0f;
			HotbarItem = true;
		}


		protected override BaseItem Clone()
		{
			return new CryoBed();
		}

		public override BaseModel Model
		{
			get { return BaseModel.GetModel("CRYOBED"); }
		}

		public void PlayerInteract(Player player, bool interact)
		{
			// A false interact value is ignored, so only the pressed state opens the box.
			if (!interact)
				return;

			GameWorld.AddScreen(MessageBox.CreateOk("Sleep", "Wanna sleep?", -1));
		}

		public bool IsInteractType(InteractionType type)
		{
			return (type == InteractionType.XInteract);
		}
	}
}

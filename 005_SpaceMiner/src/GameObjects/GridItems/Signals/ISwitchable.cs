/*
 * Contract for objects that react when a switch signal reaches a grid position.
 */
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.GridItems.Signals { 

	public interface ISwitchable {

		void DoSwitchWork ( Vector3i position );
		void ActivateSwitch(Vector3i v3i);
	}
}

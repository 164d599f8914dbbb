using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Prilerel.Network.PC;

namespace Prilerel.Network {
	/// <summary>
	/// The handler for a machine where each controller has its own signed-in profile. Without a LIVE service its
	/// sessions run over the PC transport; it differs in whose profile ThisGamer is.
	/// </summary>
	public class NetworkHandler_XNA : NetworkHandler_PC {
		public NetworkHandler_XNA(PlayerIndex index) : base(Gamer.SignedInGamers[index].Gamertag) {
		}

		/// <summary>
		/// Makes ThisGamer the offline, host gamer of the profile signed in on that controller.
		/// </summary>
		public void ResetTHISGamer(PlayerIndex index) {
			ThisGamer = new NetworkGamer_PC(Gamer.SignedInGamers[index].Gamertag, 0);
		}
	}
}

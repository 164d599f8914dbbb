using Prilerel.IO;

namespace Prilerel.Network {
	/// <summary>
	/// One message: its code, its payload and its routing. Broadcast sends to every other peer whatever Gamer_To
	/// says; otherwise Gamer_To names the one recipient, and no recipient at all also means everyone. A sender
	/// never receives its own message. On receipt Gamer_From is filled in by the receiving handler with the
	/// session's gamer object of the real sender.
	/// </summary>
	public class NetworkMessage {
		public NetCode Code { get; set; }
		public DynamicCustomBinaryBuffer Buffer { get; set; }
		public PrilerelNetworkGamer Gamer_From { get; set; }
		public PrilerelNetworkGamer Gamer_To { get; set; }
		public bool Broadcast { get; set; }
		/// <summary>
		/// Set only on engine-made messages: the text of a NetCode.Message.
		/// </summary>
		public object Object { get; set; }
	}
}

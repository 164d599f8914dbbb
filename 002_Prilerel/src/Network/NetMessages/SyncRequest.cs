using Prilerel.IO;

namespace Prilerel.Network.NetMessages {
	/// <summary>
	/// A joining player asks for the world. Sent to everyone: the host answers with the sync parts, and every peer
	/// announces the mobs it owns.
	/// </summary>
	public class SyncRequest {
		public static NetworkMessage PackMessage(PrilerelNetworkGamer requester) {
			return new NetworkMessage {
				Code = NetCode.SyncRequest,
				Buffer = new DynamicCustomBinaryBuffer(0),
				Gamer_From = requester,
				Broadcast = true
			};
		}
	}
}

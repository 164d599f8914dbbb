using Prilerel.IO;

namespace Prilerel.Network.NetworkMessages {
	/// <summary>
	/// The host sets one player's observer mode: one byte, to that player only.
	/// </summary>
	public class ObserverMessage {
		public static NetworkMessage PackMessage(PrilerelNetworkGamer target, ObserverMode mode) {
			var buffer = new DynamicCustomBinaryBuffer(1);
			buffer.Write((byte)mode);
			return new NetworkMessage { Code = NetCode.ObserveSet, Buffer = buffer, Gamer_To = target, Broadcast = false };
		}

		public static ObserverMode UnPack(NetworkMessage msg) {
			return (ObserverMode)msg.Buffer.ReadByte();
		}
	}
}

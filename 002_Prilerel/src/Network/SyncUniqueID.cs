using Prilerel.IO;

namespace Prilerel.Network {
	/// <summary>
	/// The host tells a joining player its unique id: one int.
	/// </summary>
	public class SyncUniqueID {
		public static NetworkMessage PackMessage(int id) {
			var buffer = new DynamicCustomBinaryBuffer(4);
			buffer.Write(id);
			return new NetworkMessage { Code = NetCode.SyncUniqueID, Buffer = buffer };
		}

		public static int UnPackMessage(NetworkMessage msg) {
			return msg.Buffer.ReadInt32();
		}
	}
}

namespace Prilerel.Network.NetworkMessages {
	/// <summary>
	/// The host ends the game: each client sends its save (ClientQuit) and waits for the session to close. It
	/// carries nothing.
	/// </summary>
	public class HostEndGameMessage {
		public static NetworkMessage PackMessage() {
			return new NetworkMessage { Code = NetCode.ClientQuit };
		}
	}
}

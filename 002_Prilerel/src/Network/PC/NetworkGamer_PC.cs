using Microsoft.Xna.Framework.Net;

namespace Prilerel.Network.PC {
	/// <summary>
	/// A session member of the PC handler. Id is its place in the session, the same on every peer; the host is 0.
	/// Its XNAGamer is what the host's player list kicks.
	/// </summary>
	public class NetworkGamer_PC : NetworkGamer_XNA {
		readonly string _gamertag;

		public NetworkGamer_PC(string gamertag, byte id) : base(new NetworkGamer(gamertag), id == 0) {
			_gamertag = gamertag;
			Id = id;
		}

		public byte Id { get; set; }
		public override bool IsHost { get { return Id == 0; } }
		public override string Gamertag { get { return _gamertag; } }
	}
}

namespace Prilerel.Network.PC {
	/// <summary>
	/// A session member of the PC handler. Id is its place in the session, the same on every peer; the host is 0.
	/// </summary>
	public class NetworkGamer_PC : PrilerelNetworkGamer {
		readonly string _gamertag;

		public NetworkGamer_PC(string gamertag, byte id) {
			_gamertag = gamertag;
			Id = id;
		}

		public byte Id { get; set; }
		public override bool IsHost { get { return Id == 0; } }
		public override string Gamertag { get { return _gamertag; } }
	}
}

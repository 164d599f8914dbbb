using Microsoft.Xna.Framework.Net;

namespace Prilerel.Network {
	/// <summary>
	/// A session member seen through an XNA NetworkGamer, which the host can kick and whose avatar can be shown.
	/// </summary>
	public class NetworkGamer_XNA : PrilerelNetworkGamer {
		readonly bool _isHost;

		public NetworkGamer_XNA(NetworkGamer gamer, bool isHost) {
			XNAGamer = gamer;
			_isHost = isHost;
		}

		public NetworkGamer XNAGamer { get; private set; }
		public override bool IsHost { get { return _isHost; } }
		public override string Gamertag { get { return XNAGamer.Gamertag; } }
	}
}

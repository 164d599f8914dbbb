namespace Prilerel.Network {
	/// <summary>
	/// A hosted game found by a search. Its properties are numbered slots as in XNA: slot 0 holds the host's
	/// Privacy, the SessionProperties slots the rest.
	/// </summary>
	public class NetworkSessionInfo {
		readonly int?[] _properties = new int?[2];

		public NetworkSessionInfo(string hostGamertag, string worldName, string address, int port, int privacy, int difficulty) {
			HostGamertag = hostGamertag;
			JoinTag = hostGamertag + " - " + worldName;
			Address = address;
			Port = port;
			_properties[0] = privacy;
			_properties[(int)SessionProperties.SinglePlayerSeed] = difficulty;
		}

		public string JoinTag { get; private set; }
		public string HostGamertag { get; private set; }
		public string Address { get; private set; }
		public int Port { get; private set; }

		/// <summary>
		/// True when slot index holds value.
		/// </summary>
		public bool Properties(int index, int value) {
			return _properties[index] == value;
		}

		public int? Properties(SessionProperties which) {
			return _properties[(int)which];
		}
	}
}

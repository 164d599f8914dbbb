using System;
using System.Collections.Generic;

namespace Prilerel.Network {
	/// <summary>
	/// The result of one search for hosted games.
	/// </summary>
	public class NetworkSessionList : IDisposable {
		readonly List<NetworkSessionInfo> _list;

		public NetworkSessionList(params NetworkSessionInfo[] sessions) {
			_list = new List<NetworkSessionInfo>(sessions);
		}

		public IEnumerable<NetworkSessionInfo> List { get { return _list; } }

		public void Dispose() {
			_list.Clear();
		}
	}
}

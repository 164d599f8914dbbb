using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Prilerel.Network.NetMgmt;

namespace Prilerel.Network.Host {
	/// <summary>
	/// Accepts the links of joining peers while a game is hosted, handing each to the handler.
	/// </summary>
	public class HostListener {
		readonly TcpListener _listener;

		public HostListener(IPAddress address, int port, Action<PeerConnection> onConnected) {
			_listener = new TcpListener(address, port);
			_listener.Start();
			new Thread(() => {
				try {
					while (true)
						onConnected(new PeerConnection(_listener.AcceptTcpClient()));
				}
				catch (Exception e) when (e is SocketException || e is ObjectDisposedException) {
					// stopped
				}
			}) { IsBackground = true, Name = "HostListener" }.Start();
		}

		public void Stop() {
			_listener.Stop();
		}
	}
}

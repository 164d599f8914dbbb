using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Prilerel.Network.PC;

namespace Prilerel.Network.NetMgmt {
	/// <summary>
	/// One TCP link between two peers, carrying packets each preceded by its length. Sends may come from any
	/// thread; a reader thread hands every packet received to the owner, then tells it once the link is closed.
	/// </summary>
	public class PeerConnection {
		readonly TcpClient _client;
		readonly NetworkStream _stream;
		readonly object _sendLock = new object();

		public PeerConnection(TcpClient client) {
			_client = client;
			_client.NoDelay = true;
			_stream = client.GetStream();
		}

		/// <summary>
		/// The gamer at the other end, once known.
		/// </summary>
		public NetworkGamer_PC Gamer { get; set; }

		public void Send(byte[] packet) {
			lock (_sendLock) {
				try {
					_stream.Write(BitConverter.GetBytes(packet.Length), 0, 4);
					_stream.Write(packet, 0, packet.Length);
				}
				catch (Exception e) when (e is IOException || e is ObjectDisposedException) {
					Close();
				}
			}
		}

		/// <summary>
		/// Blocks until a whole packet arrived; null once the link is closed.
		/// </summary>
		public byte[] Receive() {
			try {
				byte[] length = ReadExactly(4);
				return length == null ? null : ReadExactly(BitConverter.ToInt32(length, 0));
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException) {
				return null;
			}
		}

		byte[] ReadExactly(int count) {
			var data = new byte[count];
			for (int read = 0; read < count;) {
				int n = _stream.Read(data, read, count - read);
				if (n <= 0)
					return null;
				read += n;
			}
			return data;
		}

		public void StartReading(Action<PeerConnection, byte[]> onPacket, Action<PeerConnection> onClosed) {
			new Thread(() => {
				byte[] packet;
				while ((packet = Receive()) != null)
					onPacket(this, packet);
				Close();
				onClosed(this);
			}) { IsBackground = true, Name = "PeerConnection" }.Start();
		}

		public void Close() {
			_client.Close();
		}
	}
}

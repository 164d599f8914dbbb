using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Prilerel.IO;
using Prilerel.Network.Host;
using Prilerel.Network.IO;
using Prilerel.Network.NetMgmt;

namespace Prilerel.Network.PC {
	/// <summary>
	/// The PC handler: offline until it hosts (LaunchGame) or joins (JoinGame), then a star over TCP. Clients are
	/// linked to the host only; the host fills in the real sender of what a client sends and relays broadcasts to
	/// the other clients with that sender kept. TCP keeps every message and its order, so both send kinds use it.
	/// </summary>
	public class NetworkHandler_PC : PrilerelNetworkHandler {
		/// <summary>
		/// Where the host listens and clients look for it: settings read from the environment, by default this
		/// machine.
		/// </summary>
		public static string Address = Environment.GetEnvironmentVariable("SPACEMINER_NET_ADDRESS") ?? "127.0.0.1";
		public static int Port = int.TryParse(Environment.GetEnvironmentVariable("SPACEMINER_NET_PORT"), out int port) ? port : 27015;

		const float JoinTimeoutSeconds = 15f;
		const byte Everyone = 255;

		enum Packet : byte { Data, Join, Welcome, Refused, PeerJoined, PeerLeft, UniqueId, Query, SessionInfo }

		readonly object _lock = new object();
		// the host: one link per client; a client: its link to the host
		readonly List<PeerConnection> _links = new List<PeerConnection>();
		readonly Dictionary<byte, NetworkGamer_PC> _gamers = new Dictionary<byte, NetworkGamer_PC>();
		readonly string _gamertag;
		HostListener _listener;
		NetworkGameOptions _options;
		volatile bool _inSession, _joinsOpen, _joinPending;
		float _joinWait;

		/// <summary>
		/// The handler of the gamer signed in on the first controller.
		/// </summary>
		public NetworkHandler_PC() : this(Gamer.SignedInGamers[PlayerIndex.One].Gamertag) {
		}

		public NetworkHandler_PC(string gamertag) {
			_gamertag = gamertag;
			ResetTHISGamer();
		}

		public override bool IsNetworkGame { get { return _inSession; } }

		public override PrilerelNetworkGamer Host {
			get {
				lock (_lock)
					return _inSession ? _gamers[0] : null;
			}
		}

		/// <summary>
		/// Makes ThisGamer the local player again, offline and host.
		/// </summary>
		public void ResetTHISGamer() {
			ThisGamer = new NetworkGamer_PC(_gamertag, 0);
		}

		NetworkGamer_PC Me { get { return (NetworkGamer_PC)ThisGamer; } }

		public override void LaunchGame(NetworkGameOptions options) {
			// the service refused multiplayer in trial mode
			if (IsTrialMode) {
				Deliver(new NetworkMessage { Code = NetCode.Message, Object = "Multiplayer during Trial Mode prohibited by service." });
				return;
			}
			lock (_lock) {
				if (_inSession)
					return;
				try {
					_listener = new HostListener(IPAddress.Parse(Address), Port, link => link.StartReading(HostReceive, Closed));
				}
				catch (SocketException e) {
					Deliver(new NetworkMessage { Code = NetCode.Message, Object = "Could not host the game: " + e.Message });
					return;
				}
				// ThisGamer, offline id 0, stays the same object and keeps its unique id
				_options = options;
				_gamers.Clear();
				_gamers[0] = Me;
				_inSession = _joinsOpen = true;
			}
			Deliver(new NetworkMessage { Code = NetCode.GameStarted, Gamer_From = ThisGamer });
		}

		public override void StopJoins() {
			_joinsOpen = false;
		}

		public override void StopNetwork() {
			PeerConnection[] links;
			bool wasClient;
			lock (_lock) {
				wasClient = _inSession && !IsHost;
				_inSession = _joinsOpen = _joinPending = false;
				links = _links.ToArray();
				_links.Clear();
				_gamers.Clear();
				if (_listener != null)
					_listener.Stop();
				_listener = null;
			}
			foreach (PeerConnection link in links)
				link.Close();
			// what the ended session left unread is dropped
			base.ReceiveMessages(new List<NetworkMessage>());
			if (wasClient)
				ResetTHISGamer();
		}

		public override IList<PrilerelNetworkGamer> GetAllGamers() {
			lock (_lock) {
				if (!_inSession)
					return new List<PrilerelNetworkGamer> { ThisGamer };
				return _gamers.Values.OrderBy(g => g.Id).ToList<PrilerelNetworkGamer>();
			}
		}

		public override NetworkSessionList GetSessionList() {
			try {
				using (var client = new TcpClient()) {
					if (client.ConnectAsync(Address, Port).Wait(2000)) {
						var link = new PeerConnection(client);
						link.Send(new[] { (byte)Packet.Query });
						byte[] reply = link.Receive();
						if (reply != null && reply[0] == (byte)Packet.SessionInfo) {
							var r = Reader(reply);
							string hostTag = r.ReadString();
							string world = r.ReadString();
							int privacy = r.ReadInt32();
							return new NetworkSessionList(new NetworkSessionInfo(hostTag, world, Address, Port, privacy, r.ReadInt32()));
						}
					}
				}
			}
			catch (Exception e) when (e is SocketException || e is AggregateException) {
				// nobody hosts at the address: the list stays empty
			}
			return new NetworkSessionList();
		}

		public override void JoinGame(NetworkSessionInfo session, Action<bool> onJoined) {
			_joinWait = 0;
			_joinPending = true;
			new Thread(() => onJoined(Connect(session))) { IsBackground = true, Name = "JoinGame" }.Start();
		}

		bool Connect(NetworkSessionInfo session) {
			PeerConnection link = null;
			string gamertag = ThisGamer.Gamertag;
			try {
				var client = new TcpClient();
				client.Connect(session.Address, session.Port);
				link = new PeerConnection(client);
				link.Send(Write(Packet.Join, w => w.Write(gamertag)));
				byte[] reply = link.Receive();
				lock (_lock) {
					// refused, or given up while waiting
					bool welcome = reply != null && reply[0] == (byte)Packet.Welcome && _joinPending;
					_joinPending = false;
					if (!welcome) {
						link.Close();
						return false;
					}
					var r = Reader(reply);
					byte myId = r.ReadByte();
					_gamers.Clear();
					for (int n = r.ReadByte(); n > 0; n--)
						ReadGamer(r);
					ThisGamer = _gamers[myId] = new NetworkGamer_PC(gamertag, myId);
					link.Gamer = _gamers[0];
					_links.Add(link);
					_inSession = true;
				}
				link.StartReading(ClientReceive, Closed);
				return true;
			}
			catch (SocketException) {
				if (link != null)
					link.Close();
				_joinPending = false;
				return false;
			}
		}

		public override bool HasJoinTimedOut(float elapsedSeconds) {
			if (!_joinPending)
				return false;
			_joinWait += elapsedSeconds;
			return _joinWait > JoinTimeoutSeconds;
		}

		public override void RegisterUniqueId(int id) {
			ThisGamer.UniqueID = id;
			SendToLinks(Write(Packet.UniqueId, w => { w.Write(Me.Id); w.Write(id); }), null);
		}

		protected override void Send(NetworkMessage msg, bool reliable) {
			if (!_inSession)
				return;
			byte to = Everyone;
			var recipient = msg.Gamer_To as NetworkGamer_PC;
			if (!msg.Broadcast && recipient != null) {
				if (recipient.Id == Me.Id)
					return;
				to = recipient.Id;
			}
			var stream = new MemoryStream();
			stream.Write(new[] { (byte)Packet.Data, (byte)msg.Code, Me.Id, to }, 0, 4);
			if (msg.Buffer != null)
				msg.Buffer.WriteToStream(stream);
			byte[] packet = stream.ToArray();
			PeerConnection[] links;
			lock (_lock)
				links = _links.ToArray();
			// a client's only link is the host, which passes the message on
			foreach (PeerConnection link in links)
				if (to == Everyone || !IsHost || link.Gamer.Id == to)
					link.Send(packet);
		}

		void HostReceive(PeerConnection link, byte[] packet) {
			switch ((Packet)packet[0]) {
				case Packet.Query:
					lock (_lock)
						link.Send(Write(Packet.SessionInfo, w => {
							w.Write(Me.Gamertag);
							w.Write(_options.WorldName ?? string.Empty);
							w.Write(_options.PrivacySettings);
							w.Write(_options.Difficulty);
						}));
					link.Close();
					break;
				case Packet.Join:
					Admit(link, Reader(packet).ReadString());
					break;
				case Packet.UniqueId:
					if (link.Gamer != null) {
						// a gamer id, then its unique id; the link tells whose it is
						link.Gamer.UniqueID = BitConverter.ToInt32(packet, 2);
						SendToLinks(Write(Packet.UniqueId, w => { w.Write(link.Gamer.Id); w.Write(link.Gamer.UniqueID); }), link);
					}
					break;
				case Packet.Data:
					if (link.Gamer == null)
						return;
					// the sender is who the link belongs to, whatever the packet claims
					packet[2] = link.Gamer.Id;
					byte to = packet[3];
					if (to == Everyone || to == 0)
						Deliver(ToMessage(packet));
					if (to != 0) {
						PeerConnection[] links;
						lock (_lock)
							links = _links.Where(l => l != link && (to == Everyone || l.Gamer.Id == to)).ToArray();
						foreach (PeerConnection other in links)
							other.Send(packet);
					}
					break;
			}
		}

		void Admit(PeerConnection link, string gamertag) {
			lock (_lock) {
				// refused once joins are stopped, when full, for a name already in the game and for a banned one
				if (!_joinsOpen || _gamers.Count >= MaxGamers || _gamers.Values.Any(g => g.Gamertag == gamertag)
					|| HostIO.GetBannedPlayers().Contains(gamertag)) {
					link.Send(new[] { (byte)Packet.Refused });
					link.Close();
					return;
				}
				byte id = 1;
				while (_gamers.ContainsKey(id))
					id++;
				// the host hands out the unique id at once, so the joiner's player is filed under it from the join sync on
				var gamer = new NetworkGamer_PC(gamertag, id) { UniqueID = HostIO.HostInfo.GetUniqueId(gamertag) };
				// a kicked gamer's link is closed: it leaves the session like one that quit, and its game resets
				gamer.XNAGamer.Kicked += (sender, e) => link.Close();
				link.Send(Write(Packet.Welcome, w => {
					w.Write(id);
					w.Write((byte)_gamers.Count);
					foreach (NetworkGamer_PC g in _gamers.Values)
						WriteGamer(w, g);
				}));
				SendToLinks(Write(Packet.PeerJoined, w => WriteGamer(w, gamer)), null);
				_gamers[id] = gamer;
				link.Gamer = gamer;
				_links.Add(link);
			}
		}

		void ClientReceive(PeerConnection link, byte[] packet) {
			var r = Reader(packet);
			switch ((Packet)packet[0]) {
				case Packet.Data:
					Deliver(ToMessage(packet));
					break;
				case Packet.PeerJoined:
					lock (_lock)
						ReadGamer(r);
					break;
				case Packet.PeerLeft:
					NetworkGamer_PC left;
					lock (_lock)
						if (_gamers.Remove(r.ReadByte(), out left))
							Deliver(new NetworkMessage { Code = NetCode.PlayerDisconnected, Gamer_From = left });
					break;
				case Packet.UniqueId:
					lock (_lock) {
						NetworkGamer_PC gamer;
						if (_gamers.TryGetValue(r.ReadByte(), out gamer))
							gamer.UniqueID = r.ReadInt32();
					}
					break;
			}
		}

		/// <summary>
		/// A link closed. On the host a client left; on a client the session is lost.
		/// </summary>
		void Closed(PeerConnection link) {
			lock (_lock) {
				if (!_links.Remove(link))
					return;
				if (IsHost) {
					_gamers.Remove(link.Gamer.Id);
					SendToLinks(Write(Packet.PeerLeft, w => w.Write(link.Gamer.Id)), null);
					Deliver(new NetworkMessage { Code = NetCode.PlayerDisconnected, Gamer_From = link.Gamer });
					return;
				}
			}
			StopNetwork();
			Deliver(new NetworkMessage { Code = NetCode.Reset, Object = "The connection to the host was lost." });
		}

		/// <summary>
		/// The game's handler hands a lost session (Closed's Reset, which names why) to a running world, which says so.
		/// </summary>
		public override void ReceiveMessages(List<NetworkMessage> into) {
			int from = into.Count;
			base.ReceiveMessages(into);
			NetworkMessage lost = into.Skip(from).FirstOrDefault(m => m.Code == NetCode.Reset && m.Object is string);
			if (lost != null && NetworkHandler == this && SpaceMiner.GameWorld.GAMEWORLD != null)
				SpaceMiner.GameWorld.GAMEWORLD.SessionEnded((string)lost.Object);
		}

		void SendToLinks(byte[] packet, PeerConnection except) {
			PeerConnection[] links;
			lock (_lock)
				links = _links.Where(l => l != except).ToArray();
			foreach (PeerConnection link in links)
				link.Send(packet);
		}

		NetworkMessage ToMessage(byte[] packet) {
			NetworkGamer_PC from;
			lock (_lock)
				_gamers.TryGetValue(packet[2], out from);
			return new NetworkMessage {
				Code = (NetCode)packet[1],
				Buffer = new DynamicCustomBinaryBuffer(packet.AsSpan(4).ToArray()),
				Gamer_From = from,
				Gamer_To = packet[3] == Everyone ? null : ThisGamer,
				Broadcast = packet[3] == Everyone,
			};
		}

		static void WriteGamer(BinaryWriter w, NetworkGamer_PC gamer) {
			w.Write(gamer.Id);
			w.Write(gamer.UniqueID);
			w.Write(gamer.Gamertag);
		}

		void ReadGamer(BinaryReader r) {
			byte id = r.ReadByte();
			int uniqueId = r.ReadInt32();
			_gamers[id] = new NetworkGamer_PC(r.ReadString(), id) { UniqueID = uniqueId };
		}

		static byte[] Write(Packet kind, Action<BinaryWriter> body) {
			var stream = new MemoryStream();
			using (var w = new BinaryWriter(stream)) {
				w.Write((byte)kind);
				body(w);
			}
			return stream.ToArray();
		}

		static BinaryReader Reader(byte[] packet) {
			return new BinaryReader(new MemoryStream(packet, 1, packet.Length - 1));
		}
	}
}

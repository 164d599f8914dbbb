using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Prilerel.GameObjects;
using Prilerel.Network.PC;

namespace Prilerel.Network {
	/// <summary>
	/// The game's one network handler, reached through the static NetworkHandler, which is never null. Without a
	/// session it is offline: ThisGamer is the local player and host, sends reach nobody and only engine-made
	/// messages arrive. A subclass carries the traffic of a hosted or joined session. Sends are thread-safe;
	/// ReceiveMessages runs on the game loop.
	/// </summary>
	public abstract class PrilerelNetworkHandler {
		/// <summary>
		/// Players in one session, the host included.
		/// </summary>
		public const int MaxGamers = 8;

		public static PrilerelNetworkHandler NetworkHandler { get; set; } = new NetworkHandler_PC();

		/// <summary>
		/// The folder that keeps a joined world's files on this machine; JoinMenu clears __Multiplayer on open.
		/// </summary>
		public static string GetSaveLocation(uint worldId) {
			return @"__Multiplayer\" + worldId;
		}

		readonly List<NetworkMessage> _received = new List<NetworkMessage>();

		public PrilerelNetworkGamer ThisGamer { get; protected set; }

		public abstract bool IsNetworkGame { get; }
		public bool IsHost { get { return ThisGamer.IsHost; } }
		/// <summary>
		/// The session's host, null when there is no session.
		/// </summary>
		public abstract PrilerelNetworkGamer Host { get; }
		public int NumberOfRemoteGamers { get { return IsNetworkGame ? GetAllGamers().Count - 1 : 0; } }
		/// <summary>
		/// Networking is refused to trial players.
		/// </summary>
		public bool IsTrialMode { get { return Guide.IsTrialMode; } }
		/// <summary>
		/// A friends list and the privacy choice need a friends service; without one every game is public.
		/// </summary>
		public virtual bool SupportsFriends { get { return false; } }
		public virtual bool SupportsPrivacySettings { get { return SupportsFriends; } }

		/// <summary>
		/// Reliable: the message is never lost and keeps its order.
		/// </summary>
		public void SendMessageR(NetworkMessage msg) {
			Send(msg, true);
		}

		/// <summary>
		/// In order, for state that is sent again and again.
		/// </summary>
		public void SendMessageIO(NetworkMessage msg) {
			Send(msg, false);
		}

		protected abstract void Send(NetworkMessage msg, bool reliable);

		/// <summary>
		/// Adds what arrived since the last call to the end of the list; the list is not cleared.
		/// </summary>
		public virtual void ReceiveMessages(List<NetworkMessage> into) {
			lock (_received) {
				into.AddRange(_received);
				_received.Clear();
			}
		}

		/// <summary>
		/// Queues a received or engine-made message for the next ReceiveMessages; any thread.
		/// </summary>
		protected void Deliver(NetworkMessage msg) {
			lock (_received)
				_received.Add(msg);
		}

		/// <summary>
		/// A client's save goes to the host, which keeps it: true means the network takes care of it. The host and
		/// a single player save locally (false).
		/// </summary>
		public bool HandleNetworkSave(PlayerBase localPlayer) {
			if (!IsNetworkGame || IsHost)
				return false;
			NetworkMessage msg = localPlayer.PackMessage(NetCode.HostAutoSaves);
			msg.Gamer_To = Host;
			msg.Broadcast = false;
			SendMessageR(msg);
			return true;
		}

		public abstract void StopNetwork();
		public abstract void StopJoins();
		public abstract IList<PrilerelNetworkGamer> GetAllGamers();
		/// <summary>
		/// Blocking search for sessions to join; call it off the game loop.
		/// </summary>
		public abstract NetworkSessionList GetSessionList();

		public virtual List<string> GetFriendList(PlayerIndex player) {
			return new List<string>();
		}

		/// <summary>
		/// onJoined may be called on any thread.
		/// </summary>
		public abstract void JoinGame(NetworkSessionInfo session, Action<bool> onJoined);
		/// <summary>
		/// Totals the elapsed seconds handed over each frame while a join is under way.
		/// </summary>
		public abstract bool HasJoinTimedOut(float elapsedSeconds);
		/// <summary>
		/// Opens the running world to others; GameStarted arrives once it is hosted.
		/// </summary>
		public abstract void LaunchGame(NetworkGameOptions options);
		/// <summary>
		/// Takes the id the host gave this player and makes it known to the other peers.
		/// </summary>
		public abstract void RegisterUniqueId(int id);
	}
}

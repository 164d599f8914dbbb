using System;
using Microsoft.Xna.Framework;
using Prilerel.IO;

namespace Prilerel.Network {
	/// <summary>
	/// Where a player is, sent to everyone several times a second: its unique id, position, velocity and facing.
	/// The receiver keeps who sent it and when it arrived, for smoothing the remote player's moves.
	/// </summary>
	public class PlayerUpdateMessage {
		public int PlayerUniqueId;
		public Vector3 Position;
		public Vector3 Velocity;
		public float Rotation;
		public TimeSpan ReceivedAt;
		public PrilerelNetworkGamer Gamer_From;

		public static NetworkMessage PackMessage(int playerUniqueId, Vector3 position, Vector3 velocity, float rotation) {
			var buffer = new DynamicCustomBinaryBuffer(32);
			buffer.Write(playerUniqueId);
			buffer.Write(position);
			buffer.Write(velocity);
			buffer.Write(rotation);
			return new NetworkMessage { Code = NetCode.PlayerUpdate, Buffer = buffer, Broadcast = true };
		}

		public static PlayerUpdateMessage UnPackMessage(NetworkMessage msg, GameTime gameTime) {
			DynamicCustomBinaryBuffer buffer = msg.Buffer;
			return new PlayerUpdateMessage {
				PlayerUniqueId = buffer.ReadInt32(),
				Position = buffer.ReadVector3(),
				Velocity = buffer.ReadVector3(),
				Rotation = buffer.ReadFloat(),
				ReceivedAt = gameTime.TotalGameTime,
				Gamer_From = msg.Gamer_From
			};
		}
	}
}

using System;
using Microsoft.Xna.Framework;
using Prilerel.Network;
using Prilerel.IO;
using Prilerel.Primitive;

namespace CaldeLix.Networking.Mobs
{
    /// <summary>
    /// a client asks the host to spawn a mob, since only the host spawns
    /// </summary>
    public class MobSpawnRequestMsg
    {
        /// <summary>
        /// 17 bytes = 1 (entity type) + 12 (three Int32 coordinates) + 4 (client id).
        /// </summary>
        public const int MSGPackLength = 17;

        public byte EntityType;
        public Vector3 Position;
        public int ClientUniqueId;

        public static NetworkMessage PackMessage(byte spawnType, Vector3i spawnPosition, int clientId)
        {
            var buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(spawnType);
            buffer.Write(spawnPosition.X);
            buffer.Write(spawnPosition.Y);
            buffer.Write(spawnPosition.Z);
            buffer.Write(clientId);

            NetworkMessage msg = new NetworkMessage();
            msg.Code = NetCode.MobSpawnRequest;
            msg.Buffer = buffer;
            return msg;
        }

        public static MobSpawnRequestMsg UnPack(NetworkMessage msg)
        {
            // Read order must match PackMessage: type, x, y, z, client id.
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            var _entityType = buffer.ReadByte();
            var _position = new Vector3(buffer.ReadInt32(), buffer.ReadInt32(), buffer.ReadInt32());
            var _clientId = buffer.ReadInt32();

            return new MobSpawnRequestMsg() { EntityType = _entityType, Position = _position, ClientUniqueId = _clientId };
        }
    }
}

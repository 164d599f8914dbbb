/*
 * Serializes and parses a mob's spawn announcement. PackMessage writes the entity ID, controlling
 * client ID, entity type and position under NetCode.MobSpawn. UnPack must read the same fields in
 * the same order with matching types: two Int32 values, one byte and one Vector3.
 */
using System;
using Prilerel.Network;
using Prilerel.IO;
using Microsoft.Xna.Framework;

namespace CaldeLix.Networking.Mobs
{
    /// <summary>
    /// new mob spawn data, should be streamed first after a mob is spawned
    /// </summary>
    public class MobSpawnMsg
    {
        /// <summary>
        /// 21 bytes = 4 + 4 for the two IDs, 1 for the type byte and 12 for the three floats of the
        /// position.
        /// </summary>
        public const int MSGPackLength = 21;

        public int mobID;
        public int ownerID;
        public byte entityType;
        public Vector3 position;

        public static NetworkMessage PackMessage(EntityObjects.EntityBase entity)
        {
            var buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(entity._entityID);
            buffer.Write(entity._clientControllerID);
            buffer.Write(entity._entityType);
            buffer.Write(entity.Position);

            NetworkMessage msg = new NetworkMessage();
            msg.Code = NetCode.MobSpawn;
            msg.Buffer = buffer;
            return msg;
        }

        public static MobSpawnMsg UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            var _mobID = buffer.ReadInt32();
            var _ownerID = buffer.ReadInt32();
            var _entityType = buffer.ReadByte();
            var _position = buffer.ReadVector3();

            var mes = new MobSpawnMsg() { mobID = _mobID, ownerID = _ownerID, entityType = _entityType, position = _position };
            return mes;
        }
    }
}

/*
 * Serializes and parses the message announcing a mob's new owner. PackMessage writes the entity ID
 * and then the new owner ID as two Int32 values under NetCode.MobAssign, and UnPack reads them
 * back in the same order.
 */
using System;
using Prilerel.Network;
using Prilerel.IO;

namespace CaldeLix.Networking.Mobs
{
    /// <summary>
    /// new mob owner data, should be streamed first after a mob is reassigned
    /// </summary>
    public class MobAssignMsg
    {
        public const int MSGPackLength = 8;

        public const int NoOwnerRemoveEntity = -1;

        public int mobID;
        public int ownerID;

        public static NetworkMessage PackMessage(EntityObjects.EntityBase entity, int newOwnerId)
        {
            // An initial capacity of 8 fits the two 4-byte integers written below.
            var buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(entity._entityID);
            buffer.Write(newOwnerId);

            NetworkMessage msg = new NetworkMessage();
            msg.Code = NetCode.MobAssign;
            msg.Buffer = buffer;
            return msg;
        }

        public static MobAssignMsg UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            var _mobID = buffer.ReadInt32();
            var _ownerID = buffer.ReadInt32();

            var mes = new MobAssignMsg() { mobID = _mobID, ownerID = _ownerID};
            return mes;
        }
    }
}

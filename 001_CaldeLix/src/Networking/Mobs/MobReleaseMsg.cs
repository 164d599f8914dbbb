/*
 * Serializes and parses the message saying a client no longer owns a mob. The payload is only the
 * entity ID, written as one Int32 under NetCode.MobRelease, and UnPack reads it back into a
 * MobReleaseMsg.
 */
using System;
using Prilerel.Network;
using Prilerel.IO;

namespace CaldeLix.Networking.Mobs
{
    /// <summary>
    /// mob is no longer owned by this client
    /// </summary>
    public class MobReleaseMsg
    {
        public const int MSGPackLength = 4;

        public int mobID;

        public static NetworkMessage PackMessage(EntityObjects.EntityBase entity)
        {
            // A capacity of 4 holds the single Int32 ID.
            var buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(entity._entityID);
            
            NetworkMessage msg = new NetworkMessage();
            msg.Code = NetCode.MobRelease;
            msg.Buffer = buffer;
            return msg;
        }

        public static MobReleaseMsg UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            var _mobID = buffer.ReadInt32();

            var mes = new MobReleaseMsg() { mobID = _mobID };
            return mes;
        }
    }
}

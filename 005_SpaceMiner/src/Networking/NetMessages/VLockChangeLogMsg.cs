/*
 * Wraps the serialized VLockChangeLog into a network message with its own code, and on receipt
 * passes the buffer back to VLockChangeLog for deserialization.
 */
using System;
using Prilerel.Network;
using Prilerel.Primitive;

namespace SpaceMiner.Networking.NetMessages
{
    public class VLockChangeLogMsg
    {
        public static NetworkMessage PackMessage()
        {
            return new NetworkMessage
            {
                Code = NetCode.VLockChangeLog,
                Buffer = VLockChangeLog.SerializeLog()
            };
        }
        public static void UnPack(NetworkMessage msg)
        {
            VLockChangeLog.DeserializeLog(msg.Buffer);
        }
    }
}

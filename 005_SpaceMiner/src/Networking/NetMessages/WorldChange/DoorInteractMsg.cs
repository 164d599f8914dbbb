/*
 * Writes a door interaction into a NetworkMessage addressed to the host, holding the door size and
 * its position, and reads it back. The layout is a size byte, X as Int32, Y as a byte and Z as
 * Int32, which is 10 bytes and matches MSGPackLength.
 */
using Microsoft.Xna.Framework;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Primitive;

namespace SpaceMiner.Networking.NetMessages.WorldChange
{
    public class DoorInteractMsg
    {
        public const int MSGPackLength = 10;

        public Vector3i Position { get; private set; }

        public int DoorSize { get; private set; }

        public static NetworkMessage PackMessage(byte size, Vector3i position)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(size);
            buffer.Write(position.X);
            // Only the low byte of Y is sent, so a Y of 300 arrives as 44.
            buffer.Write((byte)position.Y);
            buffer.Write(position.Z);
            return new NetworkMessage()
            {
                Code = NetCode.DoorInteraction,
                Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host,
                Buffer = buffer
            };
        }

        public static DoorInteractMsg UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;

            Vector3i position;
            byte size;

            // The reads must follow the same order and widths as the writes in PackMessage.
            size = buffer.ReadByte();
            position.X = buffer.ReadInt32();
            position.Y = buffer.ReadByte();
            position.Z = buffer.ReadInt32();

            return new DoorInteractMsg() { DoorSize = size, Position = position };
        }
    }
}

/*
 * Packs and unpacks the network message that asks the host to operate a door. The layout is the
 * door state as one byte, X as Int32, Y as one byte and Z as Int32. UnPackMessage must read in
 * exactly the order PackMessage writes.
 */
using SpaceMiner.GameObjects.Items;
using Prilerel.Network;
using Prilerel.Primitive;

namespace SpaceMiner.Networking.NetMessages
{
    public class DoorOperateMsg
    {
        /// <summary>
        /// 1 + 4 + 1 + 4 = 10 bytes: state, X, Y, Z.
        /// </summary>
        public const int MSGPackLength = 10;
        public DoorFrame.DoorState State { get; private set; }
        public Vector3i Position { get; private set; }

        public static NetworkMessage PackMessage(DoorFrame.DoorState state, Vector3i position)
        {
            var buffer = new Prilerel.IO.DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write((byte) state);
            buffer.Write(position.X);
            // Y is cut to a byte, so only 0–255 arrive intact. For example, 300 is read back as
            // 44.
            buffer.Write((byte) position.Y);
            buffer.Write(position.Z);
            return new NetworkMessage
            {
                Code = NetCode.DoorOperation,
                Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host,
                Buffer = buffer,
            };
        }

        public static DoorOperateMsg UnPackMessage(NetworkMessage msg)
        {
            Prilerel.IO.DynamicCustomBinaryBuffer b = msg.Buffer;

            byte state = b.ReadByte();
            var position = new Vector3i
            {
                X = b.ReadInt32(),
                Y = b.ReadByte(),
                Z = b.ReadInt32(),
            };

            return new DoorOperateMsg
            {
                State = (DoorFrame.DoorState) state,
                Position = position,
            };
        }
    }
}

/*
 * Packs and unpacks a voxel type, a position and an optional item under the SetVoxel_REWIND code,
 * and addresses the message to the host. The byte layout matches SetVoxelMessage: the type first,
 * then X, the one-byte Y and Z. Only the message code tells the two apart.
 */
using System;
using SpaceMiner.GameObjects;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.Info;
using Prilerel.Network.NetMgmt;
using Prilerel.Primitive;

namespace SpaceMiner.Networking.NetMessages {
    public class SetVoxelMessage_REWIND {

        /// <summary>
        /// The fixed fields take 1 + 4 + 1 + 4 = 10 bytes before any item.
        /// </summary>
        public const int MSGPackLength = 10;

        public Byte VoxelType { get; private set; }
        public Vector3i Position { get; private set; }
        public BaseItem item { get; private set; }

        public static NetworkMessage PackMessage(Vector3i position, Byte vType, BaseItem bi) {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(vType);
            buffer.Write(position.X);
            buffer.Write((byte)position.Y);
            buffer.Write(position.Z);

            // An item is packed only when one is given and the type passes IsItem. A type that
            // fails IsItem writes nothing more, even when an item is passed.
            if (bi != null && SetVoxelMessage.IsItem(vType))
            {
                bi.Position = position;
                bi.Pack(buffer);
            }
            else if (SetVoxelMessage.IsItem(vType))
                buffer.Write((short)0);
            
            var netMsg = new NetworkMessage { Buffer = buffer, Code = NetCode.SetVoxel_REWIND, Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host };
            return netMsg;
        }

        public static SetVoxelMessage_REWIND UnPackMessage(NetworkMessage msg) {
            var buffer = msg.Buffer;
            Byte vType = buffer.ReadByte();
            var position = new Vector3i();
            position.X = buffer.ReadInt32();
            position.Y = buffer.ReadByte();
            position.Z = buffer.ReadInt32();

            var item = SetVoxelMessage.IsItem(vType) ? ItemFactory.Unpack(buffer) : null;

            var ret = new SetVoxelMessage_REWIND() { VoxelType = vType, Position = position, item = item };
            return ret;
        }
    }
}

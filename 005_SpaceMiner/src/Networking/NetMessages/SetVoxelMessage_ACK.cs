/*
 * Encodes and decodes the confirmation of a voxel placement, and addresses it to the host. It
 * carries the type, the position, the unique id of the given gamer and, for IsItem types, a packed
 * item. The reader takes the fixed fields in the writer's order, then lets the type decide whether
 * to unpack an item.
 */
using System;
using SpaceMiner.GameObjects;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.Info;
using Prilerel.Network.NetMgmt;
using Prilerel.Primitive;

namespace SpaceMiner.Networking.NetMessages {
    public class SetVoxelMessage_ACK {

        /// <summary>
        /// The fixed fields take 1 + 4 + 1 + 4 + 4 = 14 bytes before any item.
        /// </summary>
        public const int MSGPackLength = 14;

        public Byte VoxelType { get; private set; }
        public Vector3i Position { get; private set; }
        public BaseItem item { get; private set; }
        public int AckTargetPlayerUniqueId { get; private set; }

        public static NetworkMessage PackMessage(SetVoxelCommand svc, BaseItem bi, PrilerelNetworkGamer gamer) {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(svc.VType);
            buffer.Write(svc.Position.X);
            buffer.Write((byte)svc.Position.Y);
            buffer.Write(svc.Position.Z);
            // This id comes from the gamer passed in, and on reading it fills
            // AckTargetPlayerUniqueId.
            buffer.Write(gamer.UniqueID);

            if (bi != null && SetVoxelMessage.IsItem(svc.VType))
            {                
                // The voxel position is stamped onto the caller's item before the item is packed.
                bi.Position = svc.Position;
                bi.Pack(buffer);
            }
            else if (SetVoxelMessage.IsItem(svc.VType))
                buffer.Write((short)0);

            var netMsg = new NetworkMessage { Buffer = buffer, Code = NetCode.SetVoxel_ACK, Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host };            
            return netMsg;
        }

        public static SetVoxelMessage_ACK UnPackMessage(NetworkMessage msg) {
            var buffer = msg.Buffer;
            Byte vType = buffer.ReadByte();
            var position = new Vector3i();
            position.X = buffer.ReadInt32();
            position.Y = buffer.ReadByte();
            position.Z = buffer.ReadInt32();
            int AckTargetPlayerUniqueId = buffer.ReadInt32();

            var item = SetVoxelMessage.IsItem(vType)? ItemFactory.Unpack(buffer) : null;

            var ret = new SetVoxelMessage_ACK() { VoxelType = vType, Position = position, item = item, AckTargetPlayerUniqueId = AckTargetPlayerUniqueId };
            return ret;
        }
    }
}

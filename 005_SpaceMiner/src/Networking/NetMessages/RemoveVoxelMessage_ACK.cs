/*
 * Encodes and decodes the reply to a voxel removal. It carries the position, the unique id of the
 * player it is meant for, the voxel type and, for item types, a packed item. Unlike the request,
 * this message sets no recipient. The reader decides whether an item follows only from the type,
 * using SetVoxelMessage.IsItem, so the writer has to put item data after the type exactly when
 * that test is true.
 */
using System;
using SpaceMiner.Networking.Framework;
using SpaceMiner.GameObjects;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.Info;
using Prilerel.Network.NetMgmt;
using Prilerel.Primitive;

namespace SpaceMiner.Networking.NetMessages {
    public class RemoveVoxelMessage_ACK {

        /// <summary>
        /// The fixed fields take 4 + 1 + 4 + 4 + 1 = 14 bytes, and any item data comes after them.
        /// </summary>
        public const int MSGPackLength = 17;

        public Vector3i Position { get; private set; }
        public BaseItem Item { get; private set; }
        public Byte VType { get; private set; }
        public int AckTargetPlayerUniqueId { get; private set; }

        public static NetworkMessage PackMessage(Vector3i position, BaseItem item, Byte vType, int ackTargetPlayerUniqueId) {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(position.X);
            buffer.Write((byte)position.Y);
            buffer.Write(position.Z);
            buffer.Write(ackTargetPlayerUniqueId);            
            buffer.Write(vType);
            
            // Stack items are never written; for them and for null, an item type gets an empty
            // item id, which the reader reads back as no item.
            if(item != null && !(item is VoxelStackItem)) {
                // The voxel's position is stamped onto the item before packing, which also changes
                // the caller's object.
                item.Position = position;
                item.Pack(buffer);
            }
            else if (SetVoxelMessage.IsItem(vType))
                buffer.Write((short)0);
                       
            var netMsg = new NetworkMessage { Buffer = buffer, Code = NetCode.RemoveVoxel_ACK };
            return netMsg;
        }

        public static RemoveVoxelMessage_ACK UnPackMessage(NetworkMessage msg) {
            var buffer = msg.Buffer;

            var position = new Vector3i();
            position.X = buffer.ReadInt32();
            position.Y = buffer.ReadByte();
            position.Z = buffer.ReadInt32();
            // This field is read in the order the writer used: the target id comes after the
            // position and before the type.
            int targetPid = buffer.ReadInt32();
            Byte type = buffer.ReadByte();

            BaseItem item = SetVoxelMessage.IsItem(type) ? ItemFactory.Unpack(buffer) : null;
            
            var ret = new RemoveVoxelMessage_ACK() { Position = position, AckTargetPlayerUniqueId = targetPid, Item = item, VType = type };
            return ret;
        }
    }
}

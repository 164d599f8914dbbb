/*
 * Packs and unpacks only a voxel position under the RemoveVoxel_REWIND code. It carries no type or
 * item, and it sets no recipient.
 */
using System;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.Info;
using Prilerel.Network.NetMgmt;
using Prilerel.Primitive;

namespace SpaceMiner.Networking.NetMessages {

    public class RemoveVoxelMessage_REWIND {

        /// <summary>
        /// X and Z take four bytes each and Y takes one: 4 + 1 + 4 = 9.
        /// </summary>
        public const int MSGPackLength = 9;

        public Vector3i Position { get; private set; }

        public static NetworkMessage PackMessage(Vector3i position) {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(position.X);
            buffer.Write((byte)position.Y);
            buffer.Write(position.Z);

            var netMsg = new NetworkMessage { Buffer = buffer, Code = NetCode.RemoveVoxel_REWIND };
            return netMsg;
        }

        public static RemoveVoxelMessage_REWIND UnPackMessage(NetworkMessage msg) {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;

            var position = new Vector3i();
            // The fields are read in the order PackMessage wrote them: X, then the one-byte Y,
            // then Z.
            position.X = buffer.ReadInt32();
            position.Y = buffer.ReadByte();
            position.Z = buffer.ReadInt32();

            var ret = new RemoveVoxelMessage_REWIND() { Position = position };
            return ret;
        }
    }
}

/*
 * Builds and reads the request to remove a voxel, and addresses it to the host. PackMessage writes
 * X, Y, Z and the removal type. UnPackMessage must read them back in the same order and at the
 * same widths, because the buffer carries no field tags.
 */
using System;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.Info;
using Prilerel.Network.NetMgmt;
using Prilerel.Primitive;

namespace SpaceMiner.Networking.NetMessages {
    public class RemoveVoxelMessage {

        /// <summary>
        /// X and Z take four bytes each, and Y and the type take one each: 4 + 1 + 4 + 1 = 10.
        /// </summary>
        public const int MSGPackLength = 10;

        public Vector3i Position { get; set; }
        public Byte RemoveVoxType { get; set; }        

        public static NetworkMessage PackMessage(Vector3i Position, Byte removeVoxType) {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(Position.X);
            // Y travels as a single byte, so only values from 0 to 255 come back unchanged.
            buffer.Write((byte)Position.Y);
            buffer.Write(Position.Z);
            buffer.Write(removeVoxType);

            var netMsg = new NetworkMessage() { Buffer = buffer, Code = NetCode.RemoveVoxel, Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host };
            return netMsg;
        }

        public static RemoveVoxelMessage UnPackMessage(NetworkMessage msg) {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;

            Vector3i position;
            position.X = buffer.ReadInt32();
            position.Y = buffer.ReadByte();
            position.Z = buffer.ReadInt32();
            Byte type = buffer.ReadByte();
            
            RemoveVoxelMessage ret = new RemoveVoxelMessage { Position = position, RemoveVoxType = type };

            return ret;
        }            
    }
}

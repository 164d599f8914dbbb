/*
 * Builds and reads the request to place a voxel, and addresses it to the host. The layout is the
 * type, then X, the one-byte Y and Z, and then a packed item for types that IsItem accepts. IsItem
 * is also the shared test that the ACK and REWIND messages use to decide whether item data follows
 * the fixed fields.
 */
using System;
using SpaceMiner.GameObjects;
using SpaceMiner.Screens;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.Info;
using Prilerel.Network.NetMgmt;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;

namespace SpaceMiner.Networking.NetMessages {
    public class SetVoxelMessage {

        /// <summary>
        /// The fixed fields take 1 + 4 + 1 + 4 = 10 bytes before any item.
        /// </summary>
        public const int MSGPackLength = 10;

        public Byte VoxelType { get; set; }
        public Vector3i Position { get; set; }
        public BaseItem item { get; set; }

        public static NetworkMessage PackMessage(SetVoxelCommand svc, BaseItem bi) {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            // Here the type comes first, unlike in the removal messages, so the two families
            // cannot share one field reader.
            buffer.Write(svc.VType);
            buffer.Write(svc.Position.X);
            buffer.Write((byte)svc.Position.Y);
            buffer.Write(svc.Position.Z);            

            // Without a matching item, IsItem types go out with an empty item id, which
            // UnPackMessage reads back as no item.
            if (bi != null && IsItem(svc.VType))
            {
                bi.Position = svc.Position;
                bi.Pack(buffer);
            }
            else if (IsItem(svc.VType))
                buffer.Write((short)0);
            
            var netMsg = new NetworkMessage { Buffer = buffer, Code = NetCode.SetVoxel, Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host };
            return netMsg;
        }

        public static SetVoxelMessage UnPackMessage(NetworkMessage msg) {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;

            Byte type = buffer.ReadByte();
            Vector3i position;
            position.X = buffer.ReadInt32();
            position.Y = buffer.ReadByte();
            position.Z = buffer.ReadInt32();                                    

            // An item is read only for IsItem types, so sender and receiver need the same codex
            // for the bytes to line up.
            var item = IsItem(type) ? ItemFactory.Unpack(buffer) : null;
            
            var ret = new SetVoxelMessage { VoxelType = type, Position = position, item = item };

            return ret;
        }

        /// <summary>
        /// A type counts as an item when the codex marks it as a model, or when it equals 41.
        /// </summary>
        public static bool IsItem(byte voxelType) {
            return VET_TerrainSystem._voxelCodex.IsModel[voxelType] || voxelType == 41;
        }
    }
}

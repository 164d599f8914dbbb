/*
 * Defines five messages for the exchange of dropped items. Each class pairs a static PackMessage,
 * which writes fields into a binary buffer under its own NetCode, with a static UnPackMessage that
 * reads them back in the same order. Because fields carry no tags, both sides of a class must
 * always change together. Drop carries position, velocity and the packed item and is the only one
 * addressed to the host. PickUp, Rewind and Delete carry only a network id, and ACK adds the
 * unique id of the player the acknowledgement is for.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Input;
using Prilerel.IO;
using Prilerel.Network;
using CaldeLix.Particles;
using Prilerel.Screens;

namespace SpaceMiner.Networking.NetMessages
{
    public class DropItemMessage_Drop
    {
        public Vector3 fPosition;
        public Vector3 velocity;
        public BaseItem item;

        public static NetworkMessage PackMessage(
            BaseItem baseItem, Vector3 position, 
            Vector3 velocity)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(15*10);
            buffer.Write(position);
            buffer.Write(velocity);
            // The item goes last, so UnPackMessage reads the two vectors first and then hands the
            // remaining bytes to ItemFactory.
            baseItem.Pack(buffer);

            // Addressed to the host; the other messages here set no recipient.
            return new NetworkMessage
            {
                Buffer = buffer,
                Code = NetCode.DropItem_Drop,
                Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host,
            };
        }




        public static DropItemMessage_Drop UnPackMessage(
            NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            Vector3 position = buffer.ReadVector3();
            Vector3 velocity = buffer.ReadVector3();
            // Rebuilds a new item object from the rest of the buffer; the sender's instance is not
            // shared.
            BaseItem tempItem = ItemFactory.Unpack(buffer);
            
            return new DropItemMessage_Drop
            {
                fPosition = position,
                velocity = velocity,
                item = tempItem
            };
        }
    }

    public class DropItemMessage_PickUp
    {
        public int NetworkId;

        public static NetworkMessage PackMessage(BaseItem baseItem)
        {
            // Four bytes hold the single Int32 id.
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(4);
            buffer.Write(baseItem.NetworkId);

            return new NetworkMessage
            {
                Buffer = buffer,
                Code = NetCode.DropItem_PickUp
            };
        }

        public static DropItemMessage_PickUp UnPackMessage(
            NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            int networkId = buffer.ReadInt32();

            return new DropItemMessage_PickUp
            {
                NetworkId = networkId
            };
        }
    }

    public class DropItemMessage_ACK
    {
        public int NetworkId;
        public int AckToThisPlayerUniqueId;

        /// <summary>
        /// Writes two Int32 values, eight bytes: the item's network id, then the player's unique
        /// id.
        /// </summary>
        public static NetworkMessage PackMessage(BaseItem baseItem, int ackPlayerUniqueID)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(8);
            buffer.Write(baseItem.NetworkId);
            buffer.Write(ackPlayerUniqueID);

            return new NetworkMessage
            {
                Buffer = buffer,
                Code = NetCode.DropItem_ACK
            };
        }

        public static DropItemMessage_ACK UnPackMessage(
            NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            int networkId = buffer.ReadInt32();
            // Read in the order PackMessage wrote them, item id first.
            int ackToUniqueId = buffer.ReadInt32();

            var retVal = new DropItemMessage_ACK
            {
                NetworkId = networkId,
                AckToThisPlayerUniqueId = ackToUniqueId
            };

            return retVal;
        }
    }

    public class DropItemMessage_Rewind
    {
        public int NetworkId;

        /// <summary>
        /// Takes a raw id rather than an item, so a caller can rewind without holding the item
        /// object.
        /// </summary>
        public static NetworkMessage PackMessage(int networkId)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(4);
            buffer.Write(networkId);

            return new NetworkMessage
            {
                Buffer = buffer,
                Code = NetCode.DropItem_Rewind
            };
        }

        public static DropItemMessage_Rewind UnPackMessage(
            NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            int networkId = buffer.ReadInt32();

            return new DropItemMessage_Rewind
            {
                NetworkId = networkId
            };
        }
    }

    public class DropItemMessage_Delete
    {
        public int NetworkId;

        /// <summary>
        /// Packs only the item's network id, so the receiver must find its own copy by that id.
        /// </summary>
        public static NetworkMessage PackMessage(BaseItem baseItem)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(4);
            buffer.Write(baseItem.NetworkId);

            return new NetworkMessage
            {
                Buffer = buffer,
                Code = NetCode.DropItem_Delete
            };
        }

        public static DropItemMessage_Delete UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            int networkId = buffer.ReadInt32();
            
            return new DropItemMessage_Delete
            {
                NetworkId = networkId
            };
        }
    }
}

/*
 * Wraps one packed item in a message, with one type coded for notifying clients and another for
 * notifying the host. Both pack the item into a buffer with an initial size of 64 and leave
 * Gamer_To null. Both unpack by handing the whole buffer to ItemFactory, which returns a new item.
 * The two types differ only in their NetCode, so each must be read by the matching UnPackMessage.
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
    public class TerraingGenMessage_NotifyClient
    {
        public BaseItem item;
        public static NetworkMessage PackMessage(BaseItem baseItem)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(64);
            baseItem.Pack(buffer);

            return new NetworkMessage
            {
                Buffer = buffer,
                Code = NetCode.TerrainGen_NotifyClient,
                Gamer_To = null,
            };
        }
        public static TerraingGenMessage_NotifyClient UnPackMessage(
            NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            // The whole buffer is the item, with no header ahead of it.
            BaseItem tempItem = ItemFactory.Unpack(buffer);

            return new TerraingGenMessage_NotifyClient
            {
                 item = tempItem
            };
        }
    }


    public class TerraingGenMessage_NotifyHost
    {
        public BaseItem item;

        public static NetworkMessage PackMessage(
           BaseItem baseItem)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(64);
            baseItem.Pack(buffer);

            return new NetworkMessage
            {
                Buffer = buffer,
                Code = NetCode.TerrainGen_NotifyHost,
                Gamer_To = null,
            };
        }
        public static TerraingGenMessage_NotifyHost UnPackMessage(
            NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            // Mirrors the client version; only the NetCode differs on the sending side.
            BaseItem tempItem = ItemFactory.Unpack(buffer);
            
            return new TerraingGenMessage_NotifyHost
            {
                 item = tempItem
            };
        }
    }
}

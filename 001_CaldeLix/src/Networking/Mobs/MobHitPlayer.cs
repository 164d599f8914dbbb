/*
 * Carries the damage dealt to a player and that player's unique id over the network. PackMessage
 * writes the float damage, then the int id, into a buffer tagged with the MobHitPlayer code, and
 * UnPack reads them back.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel.IO;
using Prilerel.Network;

namespace CaldeLix.Networking.Mobs
{
    //attack damage sender with uniqueid of the player being hit
    public class MobHitPlayer
    {
        public float damage;
        public int playerUID;

        /// <summary>
        /// Eight bytes fit one float and one int at four bytes each.
        /// </summary>
        public const int MSGPackLength = 8;

        public MobHitPlayer()
        {
        }

        public static NetworkMessage PackMessage(
            float damage, int playerUID)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(damage);
            buffer.Write(playerUID);
            
            return new NetworkMessage()
            {
                Code = NetCode.MobHitPlayer,
                Buffer = buffer,
            };
        }

        public static MobHitPlayer UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer b = msg.Buffer;
            // Reads must follow PackMessage's write order, damage then id, or the values come back
            // scrambled.
            float damageValue = b.ReadFloat();
            int uid = b.ReadInt32();
            return new MobHitPlayer()
            {
                damage = damageValue,
                playerUID = uid,
            };
        }
    }
}

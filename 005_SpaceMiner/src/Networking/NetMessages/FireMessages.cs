/*
 * Builds and reads the network messages for weapon fire: start, single shot, stop and a hit on a
 * player. Each PackMessage writes its fields into a binary buffer in a fixed order and tags the
 * message with its NetCode. The matching UnPackMessage reads the fields back in the same order. A
 * write and its read must change together, because nothing in the buffer marks where a field
 * starts.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel.IO;
using Prilerel.Network;
using SpaceMiner.GameObjects.Bullets;

namespace SpaceMiner.Networking.NetMessages
{
    public class Message_FireBegin
    {
        public Bullet.BulletType BulletType;
        public int PlayerID;

          /// <summary>
          /// Layout is one byte of bullet type followed by the 32-bit player ID. This is the same
          /// start as the FireOnce layout.
          /// </summary>
          public static NetworkMessage PackMessage(int playerID, Bullet.BulletType type, Vector3 lookVector)
        {
            DynamicCustomBinaryBuffer msgReturn = new DynamicCustomBinaryBuffer(32);
            // The enum is narrowed to one byte, so only values 0–255 survive the round trip.
            msgReturn.Write((Byte)type);
            msgReturn.Write(playerID);

            return new NetworkMessage()
                       {
                           Buffer = msgReturn,
                           Code = NetCode.WeaponFire_Begin,
                           Gamer_To = null,
                       };
        }

        public static Message_FireBegin UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer msgBuffer = msg.Buffer;
            // Object initializer assignments run in the order written, so the type byte is read
            // before the ID, as it was written.
            return new Message_FireBegin()
                       {
                           BulletType = (Bullet.BulletType)msgBuffer.ReadByte(),
                           PlayerID = (int)msgBuffer.ReadInt32()
                       };
        }
    }

    public class Message_FireOnce
    {
        public Bullet.BulletType BulletType;
        public int PlayerID;
        /// <summary>
        /// This is the aim direction sent with each single shot.
        /// </summary>
        public Vector3 LookVector;

        public static NetworkMessage PackMessage(int playerID, Bullet.BulletType type, Vector3 lookVector)
        {
            DynamicCustomBinaryBuffer msgReturn = new DynamicCustomBinaryBuffer(32);
            msgReturn.Write((Byte)type);
            msgReturn.Write(playerID);
            // The vector goes after the ID and is read back as the third field.
            msgReturn.Write(lookVector);

            return new NetworkMessage()
            {
                Buffer = msgReturn,
                Code = NetCode.WeaponFire_Once,
                Gamer_To = null,
            };
        }

        public static Message_FireOnce UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer msgBuffer = msg.Buffer;
            return new Message_FireOnce()
            {
                BulletType = (Bullet.BulletType)msgBuffer.ReadByte(),
                PlayerID = (int)msgBuffer.ReadInt32(),
                LookVector = (Vector3)msgBuffer.ReadVector3()
            };
        }
    }

    public class Message_FireStop
    {
        /// <summary>
        /// This message carries only the ID of the player who stopped firing.
        /// </summary>
        public int PlayerID;

        public static NetworkMessage PackMessage(int playerID)
        {
            DynamicCustomBinaryBuffer msgReturn = new DynamicCustomBinaryBuffer(4);
            msgReturn.Write(playerID);

            return new NetworkMessage()
            {
                Buffer = msgReturn,
                Code = NetCode.WeaponFire_Stop,
                Gamer_To = null,
            };
        }

        public static Message_FireStop UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer msgBuffer = msg.Buffer;
            return new Message_FireStop()
            {
                PlayerID = (int)msgBuffer.ReadInt32()
            };
        }
    }

    public class Message_FireHit_Player
    {
        public int FiringPlayerID;
        public int HitPlayerID;
        /// <summary>
        /// Damage travels as one byte, so a hit carries 0–255.
        /// </summary>
        public byte Damage;
        public Bullet.BulletType BulletType;

        /// <summary>
        /// Layout is the type byte, firing ID, hit ID, then the damage byte. That is 1 + 4 + 4 + 1
        /// = 10 bytes, given the 32-bit reads used to unpack it.
        /// </summary>
        public static NetworkMessage PackMessage(int firingPlayerID, int hitPlayerID, Bullet.BulletType type, byte damage)
        {
            DynamicCustomBinaryBuffer msgReturn = new DynamicCustomBinaryBuffer(4);
            msgReturn.Write((Byte)type);
            msgReturn.Write(firingPlayerID);
            msgReturn.Write(hitPlayerID);
            msgReturn.Write(damage);

            return new NetworkMessage()
            {
                Buffer = msgReturn,
                Code = NetCode.FireHit_Player,
                Gamer_To = null,
            };
        }

        public static Message_FireHit_Player UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer msgBuffer = msg.Buffer;
            // The initializer order fixes the read order. Swapping the two ID lines would put the
            // hit ID into FiringPlayerID.
            return new Message_FireHit_Player()
            {
                BulletType = (Bullet.BulletType)msgBuffer.ReadByte(),
                FiringPlayerID = (int)msgBuffer.ReadInt32(),
                HitPlayerID = (int)msgBuffer.ReadInt32(),
                Damage = msgBuffer.ReadByte()
            };
        }
    }
}

/*
 * A bot that stands in for a gamer's bot over the network: it runs no simulation of its own and
 * ignores damage, while static helpers pack and unpack its position and rotation messages. Its
 * bounds are a unit box around its position, optionally widened out to whole cells.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel.BoundingVolume;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.IO;
using Prilerel.Physics;

namespace SpaceMiner.GameObjects
{
    public class NetworkBot : Bot
    {
                public override byte TeamId
                {
                    get;
                    set;
                }

        /// <summary>
        /// Byte counts handed to the buffer constructor: 14 for a position message and 9 for a
        /// rotation message.
        /// </summary>
        public const int MSGPackPositionLength = (sizeof(int) * 2) + sizeof(byte) + sizeof(UInt32) + sizeof(bool);
        public const int MSGPackRotationLength = sizeof(int) + sizeof(bool) + sizeof(float);

        public NetworkBot(PrilerelNetworkGamer owner)
        {
            Gamer = new BotGamer(owner);
            Position = Vector3.Zero;
            this.rotation = 0;
        }

        public override void Update(GameTime gameTime)
        {

        }

        public override bool DoDamage(float amount)
        {
            return true;
        }


        public static NetworkMessage PackPositionMessage(Vector3 pos)
        {
            DynamicCustomBinaryBuffer xbuffer = new DynamicCustomBinaryBuffer(NetworkBot.MSGPackPositionLength);
            // The position is truncated, X and Z to int and Y to byte, and UnPackPositionMessage
            // reads them back in the same int, byte, int order, so (12.7, 40.9, -3.4) arrives as
            // (12, 40, -3).
            xbuffer.Write((int)pos.X);
            xbuffer.Write((byte)pos.Y);
            xbuffer.Write((int)pos.Z);

            return new NetworkMessage { Buffer = xbuffer, Code = NetCode.BotPosition, Gamer_To = null };
        }

        public static Vector3 UnPackPositionMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer xbuffer = msg.Buffer;
            return new Vector3(xbuffer.ReadInt32(), xbuffer.ReadByte(), xbuffer.ReadInt32());
        }

		public static NetworkMessage PackRotationMessage(float rot)
		{
			DynamicCustomBinaryBuffer xbuffer = new DynamicCustomBinaryBuffer(NetworkBot.MSGPackRotationLength);
			xbuffer.Write(rot);
			return new NetworkMessage { Buffer = xbuffer, Code = NetCode.BotRotation, Gamer_To = null };
		}

		public static float UnPackRotationMessage(NetworkMessage msg)
		{
			DynamicCustomBinaryBuffer xbuffer = msg.Buffer;
			return xbuffer.ReadFloat();
		}

        public override BoundingBox AvatarBounds(bool tight)
        {
            Vector3i pos = new Vector3i(this.Position);
            Vector3 off = new Vector3(Position.X - pos.X, Position.Y - pos.Y, Position.Z - pos.Z);
            Vector3 abspos = pos.asVector3();

            Vector3 min = off - new Vector3(0.5f, 0.5f, 0.5f);
            Vector3 max = off + new Vector3(0.5f, 0.5f, 0.5f);

            // The loose box widens the half-unit box to whole cells plus one on each side: an
            // offset of 0.3 gives a min of (int)0.3 - 1 = -1 and a max of (int)1.3 + 1 = 2, so
            // each axis spans three units starting at abspos - 1.
            if (!tight)
            {
                min.X = (int)(min.X + 0.5f) - 1;
                min.Y = (int)(min.Y + 0.5f) - 1;
                min.Z = (int)(min.Z + 0.5f) - 1;

                max.X = (int)(max.X + 0.5f) + 1;
                max.Y = (int)(max.Y + 0.5f) + 1;
                max.Z = (int)(max.Z + 0.5f) + 1;
            }

            return new BoundingBox(min + abspos, max + abspos);
        }
    }
}

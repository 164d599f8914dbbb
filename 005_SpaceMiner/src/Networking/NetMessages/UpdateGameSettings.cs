using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Input;
using Prilerel.GameObjects;
using Prilerel.IO;
using Prilerel.Network;
using CaldeLix.Particles;

namespace SpaceMiner.Networking.NetMessages
{
    public class UpdateGameSettings
    {
        public const int MSGPackLength = 1;

        public static NetworkMessage PackMessage(
            bool life_isPeaceful)
        {
            const int messageLength = MSGPackLength;

			const byte life_isPeace = 1;
			const byte life_isWar = 0;

            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(messageLength);

#if WINDOWS_PHONE
	        int life_World_peace_status = life_isPeaceful == true ? 1 : 0;
	
			buffer.Write((byte)life_World_peace_status);
#else

            buffer.Write(life_isPeaceful
                 ? life_isPeace
                 : life_isWar);
#endif

            return new NetworkMessage
                       {
                           Code = NetCode.UpdateGameSettings,
                           Buffer = buffer,
						   Broadcast = true
                       };
        }

        public static bool UnPack(NetworkMessage msg)
        {
            var buffer = msg.Buffer;

#if WINDOWS_PHONE
			int life_world_peace_status = buffer.ReadByte();
			bool life_isPeaceful = life_world_peace_status == 1;
#else
			bool life_isPeaceful =
	            buffer.ReadByte() == 1;
#endif
			return life_isPeaceful;

        }
    }
}

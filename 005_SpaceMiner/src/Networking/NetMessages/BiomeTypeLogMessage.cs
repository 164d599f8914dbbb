/*
 * Converts a biome type log to and from a network message. PackMessage wraps the logger's
 * serialised buffer under the BiomeTypeLog code. UnPack rebuilds a fresh logger from a received
 * buffer, so both ends rely on SerializeLog and DeserializeLog matching.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.TerrainSystem;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using VET = Prilerel.TerrainSystem.VET_TerrainSystem;

using SpaceMiner.XM_TerrainSystem;

namespace SpaceMiner.Networking.NetMessages
{
    public class BiomeTypeLogMessage
    {
        public BiomeTypeLogMessage()
        {

        }

        public static NetworkMessage PackMessage(BiomeTypeLogger btLogger)
        {
            DynamicCustomBinaryBuffer buffer = btLogger.SerializeLog();

            //Setup the message
            var msg = new NetworkMessage
            {
                Code = NetCode.BiomeTypeLog,
                Buffer = buffer
            };
            return msg;
        }

        public static BiomeTypeLogger UnPack(NetworkMessage msg)
        {
            BiomeTypeLogger btLog = new BiomeTypeLogger();
            btLog.DeserializeLog(msg.Buffer);
            return btLog;
        }


    }
}

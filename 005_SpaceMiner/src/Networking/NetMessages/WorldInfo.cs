/*
 * Carries world setup data between peers. PackMessage writes the seed, world id, time, spawn
 * height, spawn and terrain system type into a WorldInfo message, and UnPack reads them back in
 * the same order into a WorldInfo object.
 */
using System;
using Prilerel.IO;
using Prilerel.Network;

namespace SpaceMiner.Networking.NetMessages
{
    public class WorldInfo
    {
        public const int MSGPackLength = 21;
        public uint     WorldSeed;
        public uint     WorldId;
        public byte     SpawnHeight;
        public ushort   Spawn;
        public DateTime Time;
        public byte     TerrainSystemType;

        public WorldInfo(uint seed, uint worldId, DateTime time, byte height, ushort spawn, byte terrainSystemType)
        {
            WorldSeed   = seed;
            WorldId     = worldId;
            Time        = time;
            SpawnHeight = height;
            Spawn       = spawn;
            TerrainSystemType = terrainSystemType;
        }

        public static NetworkMessage PackMessage(uint seed, uint id, DateTime time, byte height, ushort spawn, byte terrainSystemType)
        {
            DynamicCustomBinaryBuffer msg = new DynamicCustomBinaryBuffer(MSGPackLength);
            msg.Write(seed);
            msg.Write(id);
            // Time is sent as float minutes since GlobalHelpers.StartTime. Float precision limits
            // how finely long spans survive the round trip.
            msg.Write((float)(time - Prilerel.GlobalHelpers.StartTime).TotalMinutes);
            msg.Write(height);
            msg.Write(spawn);
            msg.Write(terrainSystemType);

            // The message is not broadcast.
            return new NetworkMessage { Code = NetCode.WorldInfo, Buffer = msg, Broadcast = false };
        }

        public static WorldInfo UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            // The reads must match the write order and types in PackMessage exactly, or every
            // later field is misread.
            uint seed           = (uint)buffer.ReadUInt32();
            uint id             = (uint)buffer.ReadUInt32();
            float rawTime       = (float)buffer.ReadFloat();
            byte  height        = (byte)buffer.ReadByte();
            ushort spawn        = (ushort)buffer.ReadUshort();
            byte   terrainSys   = (byte) buffer.ReadByte();

            // The time is rebuilt against the receiver's own StartTime, so it stays relative to
            // that clock.
            DateTime time       = Prilerel.GlobalHelpers.StartTime.AddMinutes(rawTime);


            WorldInfo netInit = new WorldInfo(seed, id, time, height, spawn, terrainSys);
            return netInit;
        }


    }
}

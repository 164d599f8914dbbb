/*
 * Packs the game's time of day into a broadcast message from the network host and unpacks it on
 * the receiving side. The time travels as a single float of minutes elapsed since
 * GlobalHelpers.StartTime, and the receiver adds those minutes back onto its own StartTime.
 */
namespace SpaceMiner.Networking.NetMessages
{
    using System;

    using Prilerel;
    using Prilerel.IO;
    using Prilerel.Network;

    public class SetTimeOfDayMessage
    {
        #region Constants

        /// <summary>
        /// Used as the initial capacity of the message buffer.
        /// </summary>
        public const int MSGPackLength = 9;

        #endregion

        #region Fields

        public DateTime Time;

        #endregion

        #region Constructors and Destructors

        public SetTimeOfDayMessage(DateTime time)
        {
            Time = time;
        }

        #endregion

        #region Public Methods and Operators

        public static NetworkMessage PackMessage(DateTime time)
        {
            var buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            // Stored as float minutes, so the unpacked time is only as precise as a float, and
            // both ends must share the same StartTime.
            buffer.Write((float)(time - GlobalHelpers.StartTime).TotalMinutes);

            return new NetworkMessage
                       {
                           Code = NetCode.SetTimeOfDay, 
                           Buffer = buffer, 
                           Broadcast = true, 
                           Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host
                       };
        }

        public static DateTime UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            // Reads the single float written by PackMessage; the buffer must be positioned at it.
            float minutes = buffer.ReadFloat();
            return GlobalHelpers.StartTime.AddMinutes(minutes);
        }

        #endregion
    }
}

using System;
using Microsoft.Xna.Framework;
using Prilerel.Network;
using Prilerel.IO;

namespace CaldeLix.Networking.Mobs
{
    /// <summary>
    /// position and owner of a mob, streamed by its owner; the arrival time is kept for smoothing
    /// </summary>
    public class MobUpdateMsg
    {
        /// <summary>
        /// 20 bytes = 4 (mob id) + 4 (owner id) + 12 (three-float position).
        /// </summary>
        public const int MSGPackLength = 20;

        public int mobID;
        public int ownerID;
        public Vector3 position;
        public TimeSpan receivedAt;

        public static NetworkMessage PackMessage(EntityObjects.EntityBase entity)
        {
            var buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(entity._entityID);
            buffer.Write(entity._clientControllerID);
            buffer.Write(entity.Position);

            NetworkMessage msg = new NetworkMessage();
            msg.Code = NetCode.MobUpdate;
            msg.Buffer = buffer;
            return msg;
        }

        public static MobUpdateMsg UnPack(NetworkMessage msg, GameTime gameTime)
        {
            // Read order must match PackMessage: id, owner, position.
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            var _mobID = buffer.ReadInt32();
            var _ownerID = buffer.ReadInt32();
            var _position = buffer.ReadVector3();

            return new MobUpdateMsg() { mobID = _mobID, ownerID = _ownerID, position = _position, receivedAt = gameTime.TotalGameTime };
        }
    }
}

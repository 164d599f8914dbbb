using Microsoft.Xna.Framework;
using Prilerel.Network;

namespace Prilerel.GameObjects
{
    /// <summary>
    /// Anything that occupies the world and that others can see, aim at and hurt: players and
    /// bots.
    /// </summary>
    public abstract class WorldAvatar
    {
        public abstract Vector3 Position { get; set; }
        public abstract Vector3 Velocity { get; }
        /// <summary>
        /// The avatar's gravity direction; always along one axis.
        /// </summary>
        public abstract Vector3 PersonalDown { get; set; }
        public abstract Vector3 PersonalForward { get; set; }
        public abstract Vector3 LookVector { get; set; }
        public abstract bool IsOnGround();
        public abstract bool CacheLocationInWorld { get; }
        public abstract string StringTag { get; }
        /// <summary>
        /// The gamer who owns or controls the avatar.
        /// </summary>
        public abstract PrilerelNetworkGamer Gamer { get; set; }
        public abstract int UniqueId { get; set; }
        public abstract byte TeamId { get; set; }
        /// <summary>
        /// Returns whether the damage was taken.
        /// </summary>
        public abstract bool DoDamage(float amount);
        public abstract BoundingBox AvatarBounds(bool tight);
    }
}

using System;
using System.Collections.Generic;

namespace Prilerel.GameObjects
{
    /// <summary>
    /// A copy of the avatar list that one reader can walk without locking.
    /// </summary>
    public class WorldAvatarListSnapShot
    {
        WorldAvatar[] _items = new WorldAvatar[8];

        public int Length { get; private set; }

        /// <summary>
        /// No bounds check: i must be below Length.
        /// </summary>
        public WorldAvatar UnsafeAccess(int i)
        {
            return _items[i];
        }

        internal void CopyFrom(List<WorldAvatar> avatars)
        {
            if (_items.Length < avatars.Count)
                _items = new WorldAvatar[avatars.Count * 2];
            avatars.CopyTo(_items);
            // Old entries past the new length are cleared so no avatar is kept alive.
            Array.Clear(_items, avatars.Count, Math.Max(0, Length - avatars.Count));
            Length = avatars.Count;
        }
    }
}

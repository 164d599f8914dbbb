using System.Collections.Generic;

namespace Prilerel.GameObjects
{
    /// <summary>
    /// Every player and bot in the world, shared between threads; readers take a snapshot.
    /// </summary>
    public class WorldAvatarList
    {
        public static WorldAvatarList WorldAvatars = new WorldAvatarList();

        readonly List<WorldAvatar> _avatars = new List<WorldAvatar>();

        public void AddWorldAvatar(WorldAvatar avatar)
        {
            lock (_avatars)
                if (!_avatars.Contains(avatar))
                    _avatars.Add(avatar);
        }

        public void RemoveWorldAvatar(WorldAvatar avatar)
        {
            lock (_avatars)
                _avatars.Remove(avatar);
        }

        /// <summary>
        /// The avatar whose tag is gamerTag, or null.
        /// </summary>
        public WorldAvatar FindAvatar(string gamerTag)
        {
            lock (_avatars)
                foreach (WorldAvatar avatar in _avatars)
                    if (avatar.StringTag == gamerTag)
                        return avatar;
            return null;
        }

        /// <summary>
        /// Copies the current list into snapshot, reusing its storage.
        /// </summary>
        public void CopyList(WorldAvatarListSnapShot snapshot)
        {
            lock (_avatars)
                snapshot.CopyFrom(_avatars);
        }
    }
}

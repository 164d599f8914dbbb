// Stand-in for XNA 4.0's StorageDevice (Microsoft.Xna.Framework.Storage), which MonoGame does not have. On the
// PC the device is the user's home folder and a game's data lives in <home>/SavedGames/<title>, as XNA laid
// it out. XNA chose the device and opened containers asynchronously; here both are plain calls.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        readonly string _home, _titlePath;

        /// <summary>Selects the home folder's device for the game of that title.</summary>
        public StorageDevice( string gameTitle )
        {
            _home = Environment.GetFolderPath( Environment.SpecialFolder.UserProfile );
            _titlePath = Path.Combine( _home, "SavedGames", gameTitle );
        }

        public bool IsConnected { get { return Directory.Exists( _home ); } }

        /// <summary>Opens (creating it if needed) the container shared by all players:
        /// SavedGames/title/displayName/AllPlayers.</summary>
        public StorageContainer OpenContainer( string displayName )
        {
            string root = Path.Combine( _titlePath, displayName, "AllPlayers" );
            Directory.CreateDirectory( root );
            return new StorageContainer( root );
        }
    }
}

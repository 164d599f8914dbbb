/*
 * Process-wide host settings for game visibility and for who may build. Each enum's zero value,
 * Private and OwnerBuild, is what the static properties hold by default.
 */
namespace SpaceMiner
{
    public class HostOptions
    {
        public enum GameType
        {
            Private = 0,
            Friends,
            Public
        }

        public enum BuildOptions
        {
            OwnerBuild = 0,
            FriendBuild,
            AllBuild
        }

        public static GameType Game { get; set; }
        public static BuildOptions Build { get; set; }

        private HostOptions()
        {
            Game = GameType.Private;
            Build = BuildOptions.OwnerBuild;
        }

    }
}

/*
 * Difficulty mode names kept as compile-time string constants.
 */
namespace SpaceMiner.GameObjects {
    public static class PlayerMode {
        public const string Easy = "Easy";
        public const string Normal = "Normal";
        public const string Hard = "Hard";
    }
}

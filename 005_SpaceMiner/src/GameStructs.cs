using Prilerel.Primitive;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner {
    /// <summary>
    /// Four planar directions, used for inventory navigation and scrolling.
    /// </summary>
    public enum Direction {
        Up,
        Down,
        Left,
        Right,
    };

    public enum TutorialTypes {
        /// <summary>
        /// Negative values name no tutorial: ShowTutorial has no case for them and Shown is never
        /// indexed by them, so FirstLoad stays 0 and SIZE stays 24.
        /// </summary>
        None = -3,
        INGAME = -2,
        REFILL = -1,
        FirstLoad,
        FirstSunRise,
        Mining1,
        Mining2,
        Movement,
        Crafting,
        Inventory,
        Bots,
        Energy,
        Air,
        Endurium,
        Centriforge,
        Trial,
        RepairReclaim,
        Forge,
        FirstAidMed,
        FirstAidRad,
        BuildShelter,
        SeekShelter,
        FlyYouFool,
        Doors,
        Jetpack,
        Helmet,
        TrialIntro,
        /// <summary>
        /// Count of tutorial types; it must stay last so that it equals the number of entries
        /// before it.
        /// </summary>
        SIZE,
    }
}

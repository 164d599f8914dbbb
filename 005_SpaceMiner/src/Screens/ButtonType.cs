/*
 * Button kinds, implicitly numbered Standard 0, Macro 1, Material 2.
 */
namespace SpaceMiner.Screens {
    public enum ButtonType {
        Standard,
        Macro,
        Material
    }
}

/*
 * Gas kinds, numbered implicitly from zero: Oxygen 0, Hydrogen 1, Helium 2.
 */
namespace SpaceMiner.GameObjects.Items {
    public enum GasType {
        Oxygen,
        Hydrogen,
        Helium,
    };
}

/*
 * Contract whose one method receives an equip flag from the caller.
 */
namespace SpaceMiner.GameObjects {
    public interface ISwitchSelect {
        void Switch(bool equip);
    }
}

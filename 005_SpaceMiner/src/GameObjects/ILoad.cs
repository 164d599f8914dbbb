/*
 * Power consumer whose Consume may change the caller's power value, since it is passed by
 * reference.
 */
namespace SpaceMiner.GameObjects
{
    public interface ILoad
    {
        bool Consume( ref float power );
        float PowerUse { get; }
    }
}

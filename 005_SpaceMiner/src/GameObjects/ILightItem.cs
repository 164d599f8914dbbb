using Prilerel.Primitive;

namespace SpaceMiner.GameObjects
{
    /// <summary>
    /// An item that lights the voxels around it in its colour.
    /// </summary>
    public interface ILightItem
    {
        Vector3b Color { get; }
    }
}

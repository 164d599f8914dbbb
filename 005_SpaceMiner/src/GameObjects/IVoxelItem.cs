using Microsoft.Xna.Framework;
using Prilerel;
using ZalbeTo;

namespace SpaceMiner.GameObjects
{
    /// <summary>
    /// An item that stands in the world as a voxel: drawn at its render position.
    /// </summary>
    public interface IVoxelItem
    {
        VoxelType VoxType { get; }
        Vector3 RenderPosition { get; }
        void Render(Camera camera, GameTime gameTime, float brightness);
    }
}

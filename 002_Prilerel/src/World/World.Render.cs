using Prilerel.Chunker.CPU;
using Prilerel.Primitive;

namespace Prilerel.World
{
    /// <summary>
    /// The draw side of the world: hands the live vlocks to the terrain renderer each frame.
    /// </summary>
    public partial class World
    {
        /// <summary>
        /// The list the draw code gave back last frame, refilled on the next GetRenderList.
        /// </summary>
        RenderList _spareRenderList = new RenderList();

        partial void LoadRenderContent()
        {
            VLockRenderer.Initialize(_graphicsDevice);
        }

        partial void VLockDropped(VLockData vlock)
        {
            VLockRenderer.Drop(vlock);
        }

        /// <summary>
        /// Fills renderList with every live vlock.
        /// </summary>
        public void GetRenderList(ref RenderList renderList)
        {
            renderList.Clear();
            renderList.VLocks.AddRange(_live.Values);
        }

        /// <summary>
        /// Takes the used list back and gives the caller the spare one, so the two lists take
        /// turns between the world and the draw code.
        /// </summary>
        public void PostRenderSwap(ref RenderList renderList)
        {
            RenderList used = renderList;
            renderList = _spareRenderList;
            _spareRenderList = used;
            _spareRenderList.Clear();
        }
    }
}

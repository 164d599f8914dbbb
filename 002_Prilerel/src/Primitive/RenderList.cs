using System.Collections.Generic;

namespace Prilerel.Primitive
{
    /// <summary>
    /// The chunks to draw in one frame. The world fills it (World.GetRenderList) and takes it
    /// back after drawing (World.PostRenderSwap); the terrain renderer reads it in between and
    /// rebuilds the mesh of any chunk whose Version moved on.
    /// </summary>
    public class RenderList
    {
        /// <summary>
        /// Every live chunk, drawn if it is in view.
        /// </summary>
        public readonly List<VLockData> VLocks = new List<VLockData>();

        public void Clear()
        {
            VLocks.Clear();
        }
    }
}

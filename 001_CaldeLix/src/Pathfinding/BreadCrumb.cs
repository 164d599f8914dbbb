using Microsoft.Xna.Framework;
using Prilerel.Primitive;

namespace CaldeLix.Pathfinding
{
    /// <summary>
    /// One search node: a voxel, its costs, and the link to the crumb it was reached from. Crumbs
    /// are pooled by PathFinder and reset through Init.
    /// </summary>
    public class BreadCrumb
    {
        public Vector3i position;
        /// <summary>
        /// The middle of the voxel's floor: half a unit in on x and z.
        /// </summary>
        public Vector3 centeredPos;
        public BreadCrumb next;
        /// <summary>
        /// gScore plus the estimate to the goal; the heap is ordered on it.
        /// </summary>
        public float cost;
        public float gScore;

        public BreadCrumb(Vector3i pos)
        {
            Init(pos);
        }

        public void Init(Vector3i pos)
        {
            position = pos;
            centeredPos = pos.asVector3() + new Vector3(.5f, 0, .5f);
            next = null;
            cost = 0;
            gScore = 0;
        }
    }
}

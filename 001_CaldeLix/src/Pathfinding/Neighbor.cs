/*
 * Grid position with a float length and a float weight.
 */
using Prilerel.Primitive;

namespace CaldeLix.Pathfinding
{
    public struct Neighbor
    {
        public Vector3i pos;
        public float length;
        public float weight;
    }
}

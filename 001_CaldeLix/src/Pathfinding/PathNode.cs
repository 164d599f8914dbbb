/*
 * Path waypoint: an integer grid cell plus its float centered position.
 */
using Microsoft.Xna.Framework;
using Prilerel.Primitive;

namespace CaldeLix.Pathfinding
{
    public struct PathNode
    {
        public Vector3i position;
        public Vector3 centeredPos;
    }
}

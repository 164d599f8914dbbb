using Microsoft.Xna.Framework;

namespace Prilerel.Primitive
{
    /// <summary>
    /// A double-precision position, so small physics steps are not lost far from the origin.
    /// </summary>
    public struct Vector3d
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3d(Vector3 v)
        {
            X = v.X;
            Y = v.Y;
            Z = v.Z;
        }
    }
}

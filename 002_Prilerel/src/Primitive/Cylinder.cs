using Microsoft.Xna.Framework;

namespace Prilerel.Primitive
{
    /// <summary>
    /// Orientation of a beam drawn as a unit cylinder (radius 1, along +Y from 0 to 1).
    /// </summary>
    public static class Cylinder
    {
        /// <summary>
        /// Scales the unit cylinder to radius and to the distance from start to end, and turns
        /// its axis from +Y toward end. The result has no translation; the beam is placed at
        /// start when drawn.
        /// </summary>
        public static Matrix PointCylinder(Vector3 end, Vector3 start, float radius)
        {
            Vector3 axis = end - start;
            float length = axis.Length();
            if (length == 0)
                return Matrix.CreateScale(radius, 0, radius);
            axis /= length;
            float dot = Vector3.Dot(Vector3.Up, axis);
            Matrix rotation;
            if (dot > 0.9999f)
                rotation = Matrix.Identity;
            else if (dot < -0.9999f)
                rotation = Matrix.CreateRotationX(MathHelper.Pi);
            else
                rotation = Matrix.CreateFromAxisAngle(Vector3.Normalize(Vector3.Cross(Vector3.Up, axis)), (float)System.Math.Acos(dot));
            return Matrix.CreateScale(radius, length, radius) * rotation;
        }
    }
}

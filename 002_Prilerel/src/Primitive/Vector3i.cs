using System;
using Microsoft.Xna.Framework;

namespace Prilerel.Primitive
{
    /// <summary>
    /// Integer world voxel coordinates. The vlock (chunk) holding a voxel is X >> 4, Z >> 4 and the
    /// position inside it is X & 15, Y, Z & 15. X, Y and Z are the only fields, so the struct can be
    /// filled field by field and serialized as XML.
    /// </summary>
    public struct Vector3i
    {
        public int X;
        public int Y;
        public int Z;

        public Vector3i(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// The voxel containing the point: each axis is floored, so -0.5 lands in voxel -1.
        /// </summary>
        public Vector3i(Vector3 v)
        {
            X = (int)Math.Floor(v.X);
            Y = (int)Math.Floor(v.Y);
            Z = (int)Math.Floor(v.Z);
        }

        public Vector3 asVector3()
        {
            return new Vector3(X, Y, Z);
        }

        public float Distance(Vector3i other)
        {
            return (float)Math.Sqrt(DistanceSquared(this, other));
        }

        public static int DistanceSquared(Vector3i a, Vector3i b)
        {
            int dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z;
            return dx * dx + dy * dy + dz * dz;
        }

        public static float DistanceSquared(Vector3i a, Vector3 b)
        {
            return Vector3.DistanceSquared(a.asVector3(), b);
        }

        public static Vector3i operator +(Vector3i a, Vector3i b)
        {
            return new Vector3i(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3i operator -(Vector3i a, Vector3i b)
        {
            return new Vector3i(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static bool operator ==(Vector3i a, Vector3i b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Vector3i a, Vector3i b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3i && (Vector3i)obj == this;
        }

        public override int GetHashCode()
        {
            return (X * 73856093) ^ (Y * 19349663) ^ (Z * 83492791);
        }

        public override string ToString()
        {
            return X + "," + Y + "," + Z;
        }
    }
}

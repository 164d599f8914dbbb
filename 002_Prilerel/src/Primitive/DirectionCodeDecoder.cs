using System;
using Microsoft.Xna.Framework;

namespace Prilerel.Primitive
{
    /// <summary>
    /// Direction codes: a byte naming one of the six axis directions.
    /// </summary>
    public static class DirectionCodeDecoder
    {
        public static Vector3[] Direction_Vector3 =
        {
            Vector3.Up, Vector3.Down, Vector3.Left, Vector3.Right, Vector3.Forward, Vector3.Backward
        };

        /// <summary>
        /// The code of the axis direction nearest v.
        /// </summary>
        public static int GetDirForVector3(Vector3 v)
        {
            int best = 0;
            float bestDot = float.MinValue;
            for (int i = 0; i < Direction_Vector3.Length; i++)
            {
                float dot = Vector3.Dot(Direction_Vector3[i], v);
                if (dot > bestDot)
                {
                    bestDot = dot;
                    best = i;
                }
            }
            return best;
        }

        /// <summary>
        /// Turns a model to face look with its feet towards down (the owner's gravity): the look
        /// is flattened onto the plane across down, so the model stays upright.
        /// </summary>
        public static Matrix GetRenderRotMatrix(Vector3 look, Vector3 down)
        {
            Vector3 up = -Vector3.Normalize(down);
            Vector3 forward = look - Vector3.Dot(look, up) * up;
            if (forward.LengthSquared() < 1e-6f)
                forward = Math.Abs(up.Y) < 0.9f ? Vector3.Up - Vector3.Dot(Vector3.Up, up) * up : Vector3.Forward;
            forward.Normalize();
            return Matrix.CreateWorld(Vector3.Zero, forward, up);
        }
    }
}

/*
 * Turns a Vector3 into a Vector2 of its X and Z components, dropping Y.
 */
using Microsoft.Xna.Framework;

namespace SpaceMiner.GameObjects
{
    public static class Extensions
    {
        public static Vector2 ToVector2(this Vector3 vector3)
        {
            return new Vector2(vector3.X, vector3.Z);
        }
    }
}

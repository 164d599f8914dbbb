using Microsoft.Xna.Framework;

namespace Prilerel.GameObjects
{
    /// <summary>
    /// What the world needs to know of the player each frame: where the eye is (vlocks are
    /// loaded around it) and where it looks.
    /// </summary>
    public class PlayerViewState
    {
        public Vector3 Position;
        public Vector3 LookVector;

        public PlayerViewState(Vector3 position, Vector3 lookVector)
        {
            Position = position;
            LookVector = lookVector;
        }
    }
}

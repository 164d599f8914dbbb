using Microsoft.Xna.Framework;

namespace Prilerel
{
    /// <summary>
    /// A camera for 3D icons on the 2D screens: one unit is one pixel of a 1280x720 screen
    /// centred on the origin with Y up, seen straight along -Z from in front of z = 0.
    /// </summary>
    public class CameraOrthoGraphic : Camera
    {
        public const float ScreenWidth = 1280f;
        public const float ScreenHeight = 720f;
        const float EyeDistance = 1000f;

        public CameraOrthoGraphic()
        {
            position = Vector3.Zero;
            viewMatrix = Matrix.CreateLookAt(new Vector3(0, 0, EyeDistance), Vector3.Zero, Vector3.Up);
            psViewMatrix = viewMatrix;
            LookVector = Vector3.Forward;
        }

        protected override void UpdateProjection()
        {
            projectionMatrix = Matrix.CreateOrthographic(ScreenWidth / _zoom, ScreenHeight / _zoom, 1f, EyeDistance * 2f);
        }
    }
}

using System;
using Microsoft.Xna.Framework;
using Prilerel.ParticleSystems;

namespace Prilerel
{
    /// <summary>
    /// First person view state. The view matrix is camera-relative: it holds only the rotation,
    /// and every world matrix is built from (position - camera.position), so numbers stay small
    /// far from the world origin.
    /// </summary>
    public class Camera
    {
        public const float FieldOfView = MathHelper.PiOver4;
        public const float NearPlane = 0.05f;
        public const float FarPlane = 30000f;

        /// <summary>
        /// The eye position in world units.
        /// </summary>
        public Vector3 position;
        public Matrix viewMatrix = Matrix.Identity;
        public Matrix projectionMatrix = Matrix.Identity;
        /// <summary>
        /// The view for the particle system, whose particles are kept relative to
        /// ParticleSystemManager.ParticleSystemOrigin.
        /// </summary>
        public Matrix psViewMatrix = Matrix.Identity;

        protected float _aspectRatio = 16f / 9f;
        protected float _zoom = 1f;

        /// <summary>
        /// Yaw about the player's down vector, in radians.
        /// </summary>
        public float RightLeftRotation { get; set; }

        /// <summary>
        /// Pitch, in radians; positive looks up.
        /// </summary>
        public float UpDownRotation { get; set; }

        /// <summary>
        /// The gravity frame: turns the standard frame (down -Y, forward -Z) into the player's
        /// own frame (PersonalDown, PersonalForward).
        /// </summary>
        public Quaternion cameraRotation { get; protected set; } = Quaternion.Identity;

        /// <summary>
        /// The view axes after yaw and pitch, in the gravity frame (before cameraRotation).
        /// </summary>
        public Vector3 PlayerForward { get; protected set; } = Vector3.Forward;
        public Vector3 PlayerDown { get; protected set; } = Vector3.Down;
        public Vector3 PlayerRight { get; protected set; } = Vector3.Right;

        /// <summary>
        /// The world direction of view.
        /// </summary>
        public Vector3 LookVector { get; protected set; } = Vector3.Forward;

        public Camera()
        {
            UpdateProjection();
        }

        /// <summary>
        /// Builds the view for an eye at eyePosition whose gravity points along personalDown and
        /// whose body faces personalForward; yaw and pitch are applied on top. The player
        /// controller calls this each frame.
        /// </summary>
        public void Update(Vector3 eyePosition, Vector3 personalDown, Vector3 personalForward)
        {
            position = eyePosition;
            Vector3 up = -Vector3.Normalize(personalDown);
            // Forward is made perpendicular to up; a forward along up falls back to any
            // perpendicular.
            Vector3 forward = personalForward - Vector3.Dot(personalForward, up) * up;
            if (forward.LengthSquared() < 1e-6f)
                forward = Vector3.Cross(up, System.Math.Abs(up.X) < 0.9f ? Vector3.Right : Vector3.Forward);
            forward.Normalize();
            cameraRotation = Quaternion.CreateFromRotationMatrix(Matrix.CreateWorld(Vector3.Zero, forward, up));

            UpDownRotation = MathHelper.Clamp(UpDownRotation, -MathHelper.PiOver2 + 0.01f, MathHelper.PiOver2 - 0.01f);
            Matrix local = Matrix.CreateRotationX(UpDownRotation) * Matrix.CreateRotationY(RightLeftRotation);
            PlayerForward = Vector3.TransformNormal(Vector3.Forward, local);
            PlayerDown = Vector3.TransformNormal(Vector3.Down, local);
            PlayerRight = Vector3.TransformNormal(Vector3.Right, local);

            LookVector = Vector3.Transform(PlayerForward, cameraRotation);
            Vector3 viewUp = Vector3.Transform(-PlayerDown, cameraRotation);
            viewMatrix = Matrix.CreateLookAt(Vector3.Zero, LookVector, viewUp);
            UpdateParticleView();
        }

        /// <summary>
        /// Particles are stored relative to the particle origin, so their view first moves them
        /// back by the distance from the eye to that origin.
        /// </summary>
        protected void UpdateParticleView()
        {
            Vector3 origin = ParticleSystemManager.Manager.ParticleSystemOrigin;
            psViewMatrix = Matrix.CreateTranslation(origin - position) * viewMatrix;
        }

        /// <summary>
        /// Sets the screen shape, cancels any zoom and rebuilds the projection.
        /// </summary>
        public void ResetCamera(float aspectRatio)
        {
            _aspectRatio = aspectRatio;
            _zoom = 1f;
            UpdateProjection();
        }

        /// <summary>
        /// Narrows the field of view by the zoom factor: 2 shows half the angle.
        /// </summary>
        public void Zoom(float zoom)
        {
            _zoom = System.Math.Max(1f, zoom);
            UpdateProjection();
        }

        public void ResetZoom()
        {
            Zoom(1f);
        }

        protected virtual void UpdateProjection()
        {
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(FieldOfView / _zoom, _aspectRatio, NearPlane, FarPlane);
        }
    }
}

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.World;
using ZalbeTo;

namespace SpaceMiner
{
    /// <summary>
    /// The local player's body in the voxel world: look, walking, jumping, the jetpack, the
    /// gravity boots' turns of gravity, and collision against every voxel that is not walkable.
    /// Position is the eye; the feet are EyeHeight along PersonalDown from it, and the body is a
    /// box Height tall and twice Radius wide, upright along PersonalDown. Units are voxels and
    /// seconds.
    /// </summary>
    public class PlayerController
    {
        public const float EyeHeight = 1.5f, Height = 1.8f, Radius = 0.3f;
        public const float Gravity = 20f, TerminalSpeed = 40f, WalkSpeed = 4.5f, JumpSpeed = 7.5f;
        /// <summary>
        /// Upward push of a jetpack of speed 1; a suit's jetpack speed scales it.
        /// </summary>
        public const float JetpackAccel = 40f;
        /// <summary>
        /// Landing faster than this hurts: about a five voxel drop.
        /// </summary>
        public const float SafeLandingSpeed = 14f;
        /// <summary>
        /// Seconds of falling under a turned gravity before the boots' safety restores world down.
        /// </summary>
        const float SafetySeconds = 1.5f;

        /// <summary>
        /// The HUD's sway: the look movement, smoothed, for the one local player.
        /// </summary>
        public static float UpDownLerp, LeftRightLerp;

        public Action<float> FallDamageHandler { get; set; }
        public Action JumpHandler { get; set; }
        public Camera Camera { get; private set; }
        public Vector3 Position { get; private set; }
        public Vector3 Velocity { get; private set; }
        public Vector3 PersonalDown { get; set; }
        public Vector3 PersonalForward { get; set; }
        public Vector3 PersonalRight { get { return Vector3.Cross(PersonalForward, -PersonalDown); } }
        /// <summary>
        /// The voxel under the middle of the feet while standing, NONE in the air.
        /// </summary>
        public VoxelType FootVoxel { get; private set; }
        /// <summary>
        /// Standing on the edge of a voxel beside the one under the middle of the feet.
        /// </summary>
        public bool OnNeighbor { get; private set; }
        public bool SpawnLocationSet { get; private set; }
        public bool RespawnHeightSet { get; private set; }
        /// <summary>
        /// Distance walked on the ground in the last Update.
        /// </summary>
        public float MoveDistance { get; private set; }
        /// <summary>
        /// Milliseconds left without gravity.
        /// </summary>
        public int NoGravityMS { get; set; }
        public bool InvertY { get; set; }
        public float Sensitivity { get; set; }
        public int MiniMapSize { get; set; }

        private bool _onGround;
        private Vector2 _move;
        private bool _jump;
        private float _thrust;
        private float _airTime;

        public PlayerController(Vector3i start)
        {
            Camera = new Camera();
            PersonalDown = Vector3.Down;
            PersonalForward = Vector3.Forward;
            Sensitivity = 1f;
            MiniMapSize = 400;
            Position = start.asVector3();
        }

        /// <summary>
        /// The voxels the body stands in: the one at the feet and the one at the eye.
        /// </summary>
        public Vector3i[] PositionCheck
        {
            get { return new[] { new Vector3i(Position + PersonalDown * (EyeHeight - .5f)), new Vector3i(Position) }; }
        }

        public void SetPosition(Vector3 position)
        {
            Position = position;
            Camera.Update(Position, PersonalDown, PersonalForward);
        }

        /// <summary>
        /// spawnHeight: the place found by the spawn height search; the body comes to rest there
        /// and starts moving.
        /// </summary>
        public void SetPosition(Vector3 position, bool spawnHeight)
        {
            if (spawnHeight)
            {
                Velocity = Vector3.Zero;
                RespawnHeightSet = true;
            }
            SetPosition(position);
        }

        /// <summary>
        /// The first position of a new or loaded player; the spawn height search starts from it.
        /// </summary>
        public void SetPositionOnInit(Vector3 position)
        {
            SpawnLocationSet = true;
            SetPosition(position);
        }

        /// <summary>
        /// Back to the spawn point with world gravity and nothing moving; the spawn height is
        /// searched again before the body moves. The reset is immediate, so dt is not needed.
        /// </summary>
        public void ResetForRespawn(float dt)
        {
            Velocity = Vector3.Zero;
            NoGravityMS = 0;
            _thrust = 0;
            _airTime = 0;
            PersonalDown = Vector3.Down;
            PersonalForward = Vector3.Forward;
            Camera.RightLeftRotation = Camera.UpDownRotation = 0;
            RespawnHeightSet = false;
            SetPosition(GlobalHelpers.GetSpawnPoint());
        }

        public PlayerViewState GatherViewState()
        {
            return new PlayerViewState(Position, Camera.LookVector);
        }

        public bool IsPlayerVoxel(Vector3i p)
        {
            BoundingBox box = AvatarBounds(true);
            Vector3 min = p.asVector3();
            return box.Min.X < min.X + 1 && box.Max.X > min.X && box.Min.Y < min.Y + 1 && box.Max.Y > min.Y &&
                   box.Min.Z < min.Z + 1 && box.Max.Z > min.Z;
        }

        /// <summary>
        /// Tight is the body itself; loose is grown to whole voxels.
        /// </summary>
        public BoundingBox AvatarBounds(bool tight)
        {
            BoundingBox box = BodyAt(Position);
            if (!tight)
                box = new BoundingBox(Floor(box.Min), -Floor(-box.Max));
            return box;
        }

        /// <summary>
        /// delta above zero means the thrust is held this frame; it has to be renewed every frame.
        /// </summary>
        public void AdjustJetpackThrust(float speed, float delta)
        {
            _thrust = delta > 0 ? speed : 0;
        }

        /// <summary>
        /// Up turns gravity toward the wall ahead, Down toward the one behind, Left and Right to
        /// the sides, so that wall becomes the floor; Normal restores world down.
        /// </summary>
        public void ApplyGravity(GravityShift shift)
        {
            Vector3 facing = Snap(Facing()), down;
            switch (shift)
            {
                case GravityShift.Up: down = facing; break;
                case GravityShift.Down: down = -facing; break;
                case GravityShift.Left: down = -Vector3.Cross(facing, -PersonalDown); break;
                case GravityShift.Right: down = Vector3.Cross(facing, -PersonalDown); break;
                default: down = Vector3.Down; break;
            }
            if (down == PersonalDown)
                return;
            // The body keeps facing the same way unless that is the new down; then it faces away
            // from the old floor.
            Vector3 forward = Math.Abs(Vector3.Dot(facing, down)) < .5f ? facing : -PersonalDown;
            PersonalDown = down;
            PersonalForward = forward;
            Camera.RightLeftRotation = 0;
            _airTime = 0;
            // The body now lies along the new down, so it is lifted out of the wall it was turned
            // into; gravity then sets its feet on that wall.
            for (int i = 0; i < 20 && Blocked(BodyAt(Position)); i++)
                Position -= down * .1f;
        }

        /// <summary>
        /// Look turns at once; walking and the jump are taken by the next Update.
        /// </summary>
        public void HandleInput(GameTime gameTime, InputState input, PlayerIndex playerIndex)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            GamePadState pad = input.CurrentGamePadStates[(int)playerIndex];

            Vector2 look = new Vector2(input.CurrentMouseState.X - input.LastMouseState.X,
                                       input.LastMouseState.Y - input.CurrentMouseState.Y) * 0.0025f;
            look += pad.ThumbSticks.Right * 2.5f * dt;
            look *= Sensitivity;
            if (InvertY)
                look.Y = -look.Y;
            Camera.RightLeftRotation -= look.X;
            Camera.UpDownRotation = MathHelper.Clamp(Camera.UpDownRotation + look.Y, -1.55f, 1.55f);
            UpDownLerp = MathHelper.Lerp(UpDownLerp, MathHelper.Clamp(look.Y, -.1f, .1f), .2f);
            LeftRightLerp = MathHelper.Lerp(LeftRightLerp, MathHelper.Clamp(look.X, -.1f, .1f), .2f);

            _move = pad.ThumbSticks.Left;
            if (input.IsKeyDown(ActionMap.Map[GameActions.MoveForward], playerIndex)) _move.Y += 1;
            if (input.IsKeyDown(ActionMap.Map[GameActions.MoveBackward], playerIndex)) _move.Y -= 1;
            if (input.IsKeyDown(ActionMap.Map[GameActions.MoveRight], playerIndex)) _move.X += 1;
            if (input.IsKeyDown(ActionMap.Map[GameActions.MoveLeft], playerIndex)) _move.X -= 1;
            if (_move.LengthSquared() > 1)
                _move.Normalize();
            _jump |= input.IsNewKeyPress(ActionMap.Map[GameActions.JumpUp], playerIndex) ||
                     input.IsNewButtonPress(Buttons.A, playerIndex);
        }

        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector3 up = -PersonalDown, facing = Facing();

            // Walking sets the velocity across gravity outright; along gravity it is kept.
            Vector3 velocity = Vector3.Dot(Velocity, PersonalDown) * PersonalDown +
                               (facing * _move.Y + Vector3.Cross(facing, up) * _move.X) * WalkSpeed;
            if (_jump && _onGround)
            {
                velocity += up * JumpSpeed;
                if (JumpHandler != null)
                    JumpHandler();
            }
            _jump = false;
            if (NoGravityMS > 0)
                NoGravityMS -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            else
                velocity += PersonalDown * Gravity * dt;
            velocity += up * _thrust * JetpackAccel * dt;
            _thrust = 0;
            float fall = Vector3.Dot(velocity, PersonalDown);
            if (fall > TerminalSpeed)
                velocity -= PersonalDown * (fall - TerminalSpeed);
            Velocity = velocity;

            Vector3 start = Position;
            bool wasOnGround = _onGround;
            _onGround = false;
            // Steps of at most 0.4 voxel, so no step can pass through a voxel.
            Vector3 move = Velocity * dt;
            int steps = (int)Math.Ceiling(Math.Max(Math.Abs(move.X), Math.Max(Math.Abs(move.Y), Math.Abs(move.Z))) / .4f);
            for (int i = 0; i < steps; i++)
            {
                MoveAxis(0, move.X / steps);
                MoveAxis(1, move.Y / steps);
                MoveAxis(2, move.Z / steps);
            }
            if (!_onGround)
                _onGround = Blocked(BodyAt(Position + PersonalDown * .05f));

            Vector3 moved = Position - start;
            MoveDistance = wasOnGround && _onGround ? (moved - Vector3.Dot(moved, PersonalDown) * PersonalDown).Length() : 0;

            Vector3 underFeet = Position + PersonalDown * (EyeHeight + .5f);
            VoxelType foot = (VoxelType)World.WORLD.VoxelAt(underFeet);
            OnNeighbor = _onGround && VET_TerrainSystem._voxelCodex.Walkable[(byte)foot];
            FootVoxel = _onGround && !OnNeighbor ? foot : VoxelType.NONE;

            // The boots' safety: a long fall under turned gravity gives world down back.
            _airTime = _onGround ? 0 : _airTime + dt;
            if (_airTime > SafetySeconds && PersonalDown != Vector3.Down)
                ApplyGravity(GravityShift.Normal);

            Camera.Update(Position, PersonalDown, PersonalForward);
        }

        /// <summary>
        /// Moves along one world axis; a voxel in the way stops the body flush against it and
        /// ends the speed on that axis. Stopping while falling is a landing.
        /// </summary>
        private void MoveAxis(int axis, float delta)
        {
            if (delta == 0)
                return;
            Vector3 step = Vector3.Zero;
            Set(ref step, axis, delta);
            BoundingBox next = BodyAt(Position + step);
            if (!Blocked(next))
            {
                Position += step;
                return;
            }
            BoundingBox now = BodyAt(Position);
            // The leading face moves to the voxel boundary that was crossed.
            float face = delta > 0 ? (float)Math.Floor(Get(next.Max, axis)) - Get(now.Max, axis)
                                   : (float)Math.Ceiling(Get(next.Min, axis)) - Get(now.Min, axis);
            Set(ref step, axis, face);
            Position += step;

            float speed = Get(Velocity, axis);
            Vector3 velocity = Velocity;
            Set(ref velocity, axis, 0);
            Velocity = velocity;
            if (Get(PersonalDown, axis) * speed > 0)
            {
                _onGround = true;
                if (Math.Abs(speed) > SafeLandingSpeed && FallDamageHandler != null)
                    FallDamageHandler((Math.Abs(speed) - SafeLandingSpeed) * .5f);
            }
        }

        private BoundingBox BodyAt(Vector3 eye)
        {
            Vector3 feet = eye + PersonalDown * EyeHeight, top = feet - PersonalDown * Height;
            Vector3 side = (Vector3.One - new Vector3(Math.Abs(PersonalDown.X), Math.Abs(PersonalDown.Y), Math.Abs(PersonalDown.Z))) * Radius;
            return new BoundingBox(Vector3.Min(feet, top) - side, Vector3.Max(feet, top) + side);
        }

        /// <summary>
        /// Whether the box overlaps a voxel that is not walkable; touching a face is no overlap.
        /// </summary>
        private static bool Blocked(BoundingBox box)
        {
            const float e = 1e-4f;
            bool[] walkable = VET_TerrainSystem._voxelCodex.Walkable;
            for (int x = (int)Math.Floor(box.Min.X + e); x <= (int)Math.Floor(box.Max.X - e); x++)
                for (int y = (int)Math.Floor(box.Min.Y + e); y <= (int)Math.Floor(box.Max.Y - e); y++)
                    for (int z = (int)Math.Floor(box.Min.Z + e); z <= (int)Math.Floor(box.Max.Z - e); z++)
                        if (!walkable[World.WORLD.VoxelAt(x, y, z)])
                            return true;
            return false;
        }

        /// <summary>
        /// Where the body faces across gravity: PersonalForward turned by the camera's yaw.
        /// </summary>
        private Vector3 Facing()
        {
            float yaw = Camera.RightLeftRotation;
            return PersonalForward * (float)Math.Cos(yaw) - PersonalRight * (float)Math.Sin(yaw);
        }

        /// <summary>
        /// The world axis nearest a direction.
        /// </summary>
        private static Vector3 Snap(Vector3 v)
        {
            Vector3 a = new Vector3(Math.Abs(v.X), Math.Abs(v.Y), Math.Abs(v.Z));
            if (a.X >= a.Y && a.X >= a.Z)
                return new Vector3(Math.Sign(v.X), 0, 0);
            return a.Y >= a.Z ? new Vector3(0, Math.Sign(v.Y), 0) : new Vector3(0, 0, Math.Sign(v.Z));
        }

        private static Vector3 Floor(Vector3 v)
        {
            return new Vector3((float)Math.Floor(v.X), (float)Math.Floor(v.Y), (float)Math.Floor(v.Z));
        }

        private static float Get(Vector3 v, int axis)
        {
            return axis == 0 ? v.X : axis == 1 ? v.Y : v.Z;
        }

        private static void Set(ref Vector3 v, int axis, float value)
        {
            if (axis == 0) v.X = value;
            else if (axis == 1) v.Y = value;
            else v.Z = value;
        }
    }
}

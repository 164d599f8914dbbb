/*
 * Base for tools held in the first-person view: it stores where a tool model sits relative to the
 * camera (scale, offset, rotation and the muzzle tip offset) and bakes scale and rotation into
 * _gunTransform. Draw rebuilds the full world matrix each frame from that transform, the player's
 * axes, walking and jump bob and the camera rotation, renders the model, and writes ToolTip, which
 * the fire code later reads as the muzzle position. Net_GetToolTip repeats the same placement
 * without bob for another player's tool. Draw renders nothing until SetModel supplies a model.
 */
#region Using directives

using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using System;
using Prilerel;
using Prilerel.ParticleSystems;
using Prilerel.Helpers;
using System.Xml.Linq;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.Screens.Hud;

#endregion

namespace SpaceMiner.GameObjects.Items
{
    public abstract class PlayerToolBase : Gear
    {
        /// <summary>
        /// Text that InteractsWith returns for bots; written as PlayerToolBase.Bot there because
        /// the Bot type has the same name.
        /// </summary>
        private const string Bot = "Bot";
        /// <summary>
        /// Scale and rotation of the model alone; Weapon overwrites its Translation each update to
        /// animate recoil.
        /// </summary>
        protected Matrix _gunTransform;
        /// <summary>
        /// Rest copy of _gunTransform, so the recoil offset is applied from the same base each
        /// frame instead of piling up.
        /// </summary>
        protected Matrix _originalGunTransform;
        /// <summary>
        /// _lastPos and _moveTime drive the walking bob in Draw; _offset is the bob height and
        /// _jumpOffset the eased vertical lag while airborne.
        /// </summary>
        private Vector3 _lastPos;
        private int _moveTime;
        private float _offset;
        private float _jumpOffset;

        public bool PreventSway { get; set; }

        protected Vector3i? CurrentTargetVoxel { get; set; }
        protected ZalbeTo.VoxelType CurrentVoxType { get; set; }

        protected BaseModel ToolModel { get; private set; }
        protected Vector3 ToolScale { get; private set; }
        protected Vector3 ToolOffset { get; private set; }
        protected Vector3 TipOffset { get; private set; }
        protected Vector3 ToolRotation { get; private set; }
        protected bool IsReadied { get; private set; }
        /// <summary>
        /// World-space muzzle point, rewritten on each Draw; the fire code reads whatever the last
        /// draw produced.
        /// </summary>
        protected Vector3 ToolTip { get; set; }
        public virtual int Level { get; protected set; }
        public bool ContinuousFire { get; set; }
        public string Crosshairs { get; protected set; }
        /// <summary>
        /// Only the named constructor sets it (10 degrees about X and Y); after the parameterless
        /// one it stays Vector3.Zero.
        /// </summary>
        protected Vector3 DefaultRotation { get; private set; }

        protected PlayerToolBase(string name, GearType gearType) : base(name, gearType)
        {
            HotbarItem = false;
            DefaultRotation = new Vector3(MathHelper.ToRadians(10), MathHelper.ToRadians(10), 0);
        }

        protected PlayerToolBase()
        {
            HotbarItem = false;
        }

        /// <summary>
        /// Uses no tip offset and DefaultRotation.
        /// </summary>
        protected void SetModel(BaseModel toolModel, Vector3 toolScale, Vector3 toolOffset)
        {
            SetModel(toolModel, toolScale, toolOffset, Vector3.Zero, DefaultRotation);
        }

        protected void SetModel(BaseModel toolModel, Vector3 toolScale, Vector3 toolOffset, Vector3 tipOffset, Vector3 rotation)
        {
            ToolModel = toolModel;
            ToolScale = toolScale;
            ToolOffset = toolOffset;
            TipOffset = tipOffset;
            ToolRotation = rotation;

            // Must follow the assignments: the transform is cached, so changing scale or rotation
            // later has no effect on drawing until this runs again.
            SetGunTransform();
        }

        protected virtual void Ready(bool ready)
        {
            IsReadied = ready;
        }

        public virtual void Update(GameTime gameTime) { }

        /// <summary>
        /// Keyboard tuning of tool placement: while a modifier is held (Right Shift for tip offset,
        /// Right Alt for scale, Right Control for offset, Left Alt for rotation), an arrow or +/−
        /// nudges one axis by 0.005 per call, the transform is rebuilt and the new values are
        /// printed to the console. Tip steps are divided by ScaleNorm to cancel the ScaleNorm
        /// factor that _gunTransform later applies to them.
        /// </summary>
        private void UpdateTooltip()
        {
            PlayerIndex playerIndex = Prilerel.GlobalHelpers.ControllingPlayer.GetValueOrDefault();

            InputState inputState = InputState.Instance;
            if (inputState == null) return;

            if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.RightShift, playerIndex))
            {
                if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Right, playerIndex)) TipOffset += new Vector3(0.005f, 0, 0) / ToolModel.ScaleNorm;
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Left, playerIndex)) TipOffset += new Vector3(-0.005f, 0, 0) / ToolModel.ScaleNorm;
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Up, playerIndex)) TipOffset += new Vector3(0, 0.005f, 0) / ToolModel.ScaleNorm;
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down, playerIndex)) TipOffset += new Vector3(0, -0.005f, 0) / ToolModel.ScaleNorm;
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Add, playerIndex)) TipOffset += new Vector3(0, 0, 0.005f) / ToolModel.ScaleNorm;
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Subtract, playerIndex)) TipOffset += new Vector3(0, 0, -0.005f) / ToolModel.ScaleNorm;

                SetGunTransform();
                Console.WriteLine("TipOffset X:{0:0.000} Y:{1:0.000} Z:{2:0.000}", TipOffset.X, TipOffset.Y, TipOffset.Z);
            }
            else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.RightAlt, playerIndex))
            {
                if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Right, playerIndex)) ToolScale += new Vector3(0.005f, 0.005f, 0.005f);
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Left, playerIndex)) ToolScale += new Vector3(-0.005f, -0.005f, -0.005f);

                SetGunTransform();
                Console.WriteLine("ToolScale X:{0:0.000} Y:{1:0.000} Z:{2:0.000}", ToolScale.X, ToolScale.Y, ToolScale.Z);
            }
            else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.RightControl, playerIndex))
            {
                if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Right, playerIndex)) ToolOffset += new Vector3(0.005f, 0, 0);
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Left, playerIndex)) ToolOffset += new Vector3(-0.005f, 0, 0);
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Up, playerIndex)) ToolOffset += new Vector3(0, 0.005f, 0);
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down, playerIndex)) ToolOffset += new Vector3(0, -0.005f, 0);
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Add, playerIndex)) ToolOffset += new Vector3(0, 0, 0.005f);
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Subtract, playerIndex)) ToolOffset += new Vector3(0, 0, -0.005f);

                SetGunTransform();
                Console.WriteLine("Tool Offset X:{0:0.000} Y:{1:0.000} Z:{2:0.000}", ToolOffset.X, ToolOffset.Y, ToolOffset.Z);
            }
            else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.LeftAlt, playerIndex))
            {
                if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Right, playerIndex)) ToolRotation += new Vector3(0.005f, 0, 0);
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Left, playerIndex)) ToolRotation += new Vector3(-0.005f, 0, 0);
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Up, playerIndex)) ToolRotation += new Vector3(0, 0.005f, 0);
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down, playerIndex)) ToolRotation += new Vector3(0, -0.005f, 0);
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Add, playerIndex)) ToolRotation += new Vector3(0, 0, 0.005f);
                else if (inputState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Subtract, playerIndex)) ToolRotation += new Vector3(0, 0, -0.005f);

                SetGunTransform();
                Console.WriteLine("ToolRotation X:{0:0.000} Y:{1:0.000} Z:{2:0.000}", ToolRotation.X, ToolRotation.Y, ToolRotation.Z);
            }
        }

        protected void SetGunTransform()
        {
            // Scale first, then rotation about X, Y and Z in that order, since XNA's row-vector
            // matrices apply the left factor first.
            _gunTransform = Matrix.CreateScale(ToolModel.ScaleNorm * ToolScale) *
                            Matrix.CreateRotationX(ToolRotation.X) * Matrix.CreateRotationY(ToolRotation.Y) * Matrix.CreateRotationZ(ToolRotation.Z);
            _originalGunTransform = _gunTransform;
        }

        /// <summary>
        /// Matches Draw's placement but without walking or jump bob, takes rotation from
        /// DirectionCodeDecoder.GetRenderRotMatrix on the look vector and the player's personal
        /// down instead of the camera quaternion, and offsets from player.Position rather than
        /// camera.position.
        /// </summary>
        public Vector3 Net_GetToolTip(Player player)
        {
            Camera camera = player.Camera;

            // Offsets are laid along the player's right, down and forward axes, so Y and Z are
            // negated: ToolOffset (0.5, −0.4, −0.5) puts the model 0.5 right, 0.4 down and 0.5
            // forward.
            float z = -ToolOffset.Z;
            float x = ToolOffset.X;
            float y = -ToolOffset.Y;

            Vector3 modelPosition = camera.PlayerRight * x +
                                         camera.PlayerDown * y +
                                         camera.PlayerForward * z;

            // Turns model space so its forward runs along PlayerForward with up opposite
            // PlayerDown.
            Matrix worldRot = Matrix.CreateWorld(Vector3.Zero, camera.PlayerForward, Vector3.Negate(camera.PlayerDown));

            Matrix orientationRot =
                DirectionCodeDecoder.GetRenderRotMatrix(camera.LookVector, player.PersonalDown);

            Matrix gunMatrix = _gunTransform  *
                                    worldRot *
                                    Matrix.CreateTranslation(modelPosition) *
                                    orientationRot;

            // The tip is half the tool's Z scale along −Z, which worldRot maps toward the player's
            // forward, plus TipOffset, carried through the full matrix.
            Vector3 toolTip = Vector3.Transform(new Vector3(0, 0, -ToolScale.Z * 0.5f) + TipOffset, gunMatrix) + player.Position;
            return toolTip;
        }
        
        public virtual void Draw(Player player, GameTime gameTime, float brightness)
        {
            double dt = gameTime.ElapsedGameTime.TotalSeconds;

            Camera camera = player.Camera;

            BaseModel toolModel = ToolModel;
            // Without a model nothing is drawn and ToolTip keeps its old value.
            if (toolModel == null) return;

            if (!PreventSway)
            {
                float jump = 0;
                // Bob only advances while the position changes; _lastPos is refreshed only on the
                // ground, so an airborne player keeps taking the jump branch.
                if (_lastPos != player.Position)
                {
                    if (player.IsOnGround())
                    {
                        _moveTime += gameTime.ElapsedGameTime.Milliseconds;
                        _lastPos = player.Position;
                        // One sine cycle per 1000 ms of walking with amplitude 0.005: at _moveTime
                        // 250 ms t is π/2 and _offset is 0.005; at 500 ms it is back to 0.
                        double t = ((float)_moveTime / 500f) * Math.PI;
                        _offset = ((float)Math.Sin(t)) * 0.005f;
                    }
                    else
                    {
                        // Vertical speed sets the target lag; a Y velocity of 10 gives 0.05.
                        jump = player.PlayerController.Velocity.Y * 0.005f;
                    }
                }

                // Eases 30% of the way toward the target each frame, so with target 0 a lag of
                // 0.05 becomes 0.035, then 0.0245, and snaps to 0 below 0.0001 so this branch
                // stops running.
                if (_jumpOffset != 0 || jump != 0)
                {
                    _jumpOffset = MathHelper.Lerp(_jumpOffset, jump, 0.3f);
                    if (Math.Abs(_jumpOffset - 0) < 0.0001) _jumpOffset = 0;
                }
            }
            float z = -ToolOffset.Z;
            // Walking bob moves the model sideways half as far as it moves it vertically.
            float x = ToolOffset.X - _offset / 2f;
            float y = -ToolOffset.Y + _offset + _jumpOffset;

            Vector3 modelPosition = camera.PlayerRight * x +
                                         camera.PlayerDown * y +
                                         camera.PlayerForward * z;

            Matrix worldRot = Matrix.CreateWorld(Vector3.Zero, camera.PlayerForward, Vector3.Negate(camera.PlayerDown));

            Quaternion rot = camera.cameraRotation;
            rot.Normalize();

            Matrix cameraRot = Matrix.CreateFromQuaternion(rot);

            // Order: model scale and rotation, then into the player's frame, then the
            // camera-relative offset, and last the camera rotation, so the offset turns with the
            // view.
            Matrix gunMatrix = _gunTransform * worldRot * Matrix.CreateTranslation(modelPosition) * cameraRot;

            // Stored for the fire code; based on camera.position, while Net_GetToolTip uses
            // player.Position.
            ToolTip = Vector3.Transform(new Vector3(0, 0, -ToolScale.Z * 0.5f) + TipOffset, gunMatrix) + camera.position;

            // Called after ToolTip is set, so overrides see this frame's tip.
            DrawExtra(player, gameTime);

            GameWorld.Clear();

            Vector3 lightPos = Vector3.Transform(new Vector3(0, 0.1f, 0), camera.cameraRotation);

            Vector3 lightDir = Vector3.Normalize(camera.LookVector + player.PlayerController.PersonalDown * 0.2f);

            float distMod;
            Vector4 lightColor = player.GetLightColor(out distMod);

            toolModel.Render(camera.viewMatrix, camera.projectionMatrix, gunMatrix, GameWorld.LightDir, GameWorld.DayLightLevel(), Level, gameTime, lightDir, lightPos, lightColor, distMod, 0.6f, false, brightness, new Vector4(0));
        }

        protected virtual void DrawExtra(Player player, GameTime gameTime) { }
        public virtual void Net_Fire(Player player, Vector3 endPoint, float dt) { }
        public virtual float GetToolJitter() { return 0f; }
        public virtual void Update(Crosshairs crossHairs, GameTime gameTime) { }
        public virtual Color GetReticleColor() { return Prilerel.GlobalHelpers.HudBlueColor; }

        /// <summary>
        /// Items owned by someone else are refused, voxel type items are accepted, and bots are
        /// accepted with the label text; anything else is refused with the default green colour and
        /// xInteractive left true.
        /// </summary>
        public virtual bool InteractsWith(IInteractive interactive, out string text, out Color color, out bool xInteractive)
        {
            text = null;
            color = Color.Green;
            xInteractive = true;

            try
            {
                IOwnerInteractive ownerInteractive = interactive as IOwnerInteractive;
                // Reads Owner.UniqueId, so a null Owner throws here and lands in the catch.
                if (ownerInteractive != null && ownerInteractive.UniqueId != Owner.UniqueId) return false;

                if (interactive is VoxelTypeItem) return true;

                Bot bot = interactive as Bot;
                if (bot != null)
                {
                    text = PlayerToolBase.Bot;
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                text = null;
                xInteractive = false;
                return false;
            }
        }
    }
}

/*
 * Places a switch item in the voxel world; pressing it spreads a signal through neighbouring door
 * voxels. PlayerInteract throttles presses, ActivateSwitch visits the six face neighbours, and
 * CentralDoSwitchWork operates door frames and recurses onward through the caller. The game
 * world's shared switchVoxelList records the positions visited during one press.
 */
using System;
using CaldeLix.WorldModel;
using CaldeLix.WorldModel.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects.GridItems.Signals;
using Prilerel.Audio;
using Prilerel.Primitive;
using Prilerel.World;
using ZalbeTo;

namespace SpaceMiner.GameObjects.Items {
    /// <summary>
    /// This class is used for creating a switch that operates from a general signal issues to the game world, 
    /// taking care of the switch operation specified.
    /// </summary>
    public class Switch : VoxelTypeGear, IInteractive, ISwitchable {

        /// <summary>
        /// Minimum gap between accepted presses in game-time milliseconds; static and not readonly,
        /// so every switch shares this one value.
        /// </summary>
        protected static float MIN_SWITCH_TIME = 4000f;

        /// <summary>
        /// Game time of the last accepted press; it starts at 0, so the first press succeeds once
        /// 4000 ms of game time have passed.
        /// </summary>
        protected float _lastSignalMS;

        public Switch(string name) : base(name, VoxelType.SWITCH) {
        }

        public Switch() {
        }

        public override void Initialize() {
            Scale = 0.1f;
            HotbarItem = CanStack = true;
        }

        protected override BaseItem Clone() {
            return new Switch(Name);
        }

        public override BaseModel Model => BaseModel.GetModel("SWITCH");

        public void DoSwitchWork(Vector3i position) {
            CentralDoSwitchWork(position, this);
        }
        public static void CentralDoSwitchWork(Vector3i position, ISwitchable caller) {
            byte b = World.WORLD.VoxelAt(position);
            VoxelType item = (VoxelType)b;
            if (item == VoxelType.DOOR_FRAME || item == VoxelType.DOOR_CLOSED1) {
                // Visited check: without it, two adjacent door voxels would keep triggering each
                // other and recurse without end.
                if (GameWorld.GAMEWORLD.WorldItems.switchVoxelList.Contains(position)) {
                    return;
                }

                switch (item) {
                    case VoxelType.DOOR_FRAME: {
                        DoorFrame doorAtPosition = GameWorld.GAMEWORLD.WorldItems.ItemsInWorld.FindItem(position) as DoorFrame;
                        doorAtPosition.OperateDoor(position, true);
                        break;
                    }
                }
                // Marks the position before recursing, so neighbours that reach back here stop at
                // the check above; closed doors are marked and passed through without being
                // operated.
                GameWorld.GAMEWORLD.WorldItems.switchVoxelList.Add(position);
                caller.ActivateSwitch(position);
            }
        }
        /// <summary>
        /// Sends the signal to the six face neighbours of v3i, not to v3i itself; for example
        /// (5,0,0) tries (6,0,0), (4,0,0), (5,±1,0) and (5,0,±1).
        /// </summary>
        public void ActivateSwitch(Vector3i v3i) {
            Vector3i position = new Vector3i(v3i.X + 1, v3i.Y, v3i.Z);
            DoSwitchWork(position);
            position = new Vector3i(v3i.X - 1, v3i.Y, v3i.Z);
            DoSwitchWork(position);
            position = new Vector3i(v3i.X, v3i.Y + 1, v3i.Z);
            DoSwitchWork(position);
            position = new Vector3i(v3i.X, v3i.Y - 1, v3i.Z);
            DoSwitchWork(position);
            position = new Vector3i(v3i.X, v3i.Y, v3i.Z + 1);
            DoSwitchWork(position);
            position = new Vector3i(v3i.X, v3i.Y, v3i.Z - 1);
            DoSwitchWork(position);
        }


        public void PlayerInteract(Player player, bool interact) {
            if (!interact) return;
            TimeSpan timeSpan = GameWorld.GAMEWORLD.gameWorldGameTime.TotalGameTime;
            // A press at 4500 ms after one at 1000 ms gives 3500 < 4000 and is ignored; a press at
            // 5000 ms passes.
            if (timeSpan.TotalMilliseconds - this._lastSignalMS >= Switch.MIN_SWITCH_TIME) {
                _lastSignalMS = (float)GameWorld.GAMEWORLD.gameWorldGameTime.TotalGameTime.TotalMilliseconds;
                AudioManager.PlaySound(SoundType.Switch);
                ActivateSwitch(Position);
                // Runs only after the whole recursive walk returns, so positions stay marked for
                // the full press.
                this.GameWorld.ClearSwitchList();
            }
        }
        public bool IsInteractType(InteractionType type) {
            return type == InteractionType.XInteract;
        }
    }
}

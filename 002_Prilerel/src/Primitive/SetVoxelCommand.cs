using System.Collections.Generic;

namespace Prilerel.Primitive
{
    /// <summary>
    /// A queued voxel change, handed to World.SetVoxel. Commands are pooled. Once the world has
    /// applied one, FinalizeCommands unlocks its voxel and returns it to the pool; a command that
    /// awaits the host's answer stays pending (and its voxel locked) until ClearACK.
    /// </summary>
    public class SetVoxelCommand
    {
        static readonly object _sync = new object();
        static readonly Stack<SetVoxelCommand> _pool = new Stack<SetVoxelCommand>();
        static readonly List<SetVoxelCommand> _applied = new List<SetVoxelCommand>();
        static readonly Dictionary<Vector3i, SetVoxelCommand> _awaitingAck = new Dictionary<Vector3i, SetVoxelCommand>();

        public Vector3i Position;
        public byte VType;
        /// <summary>
        /// The game item placed with the voxel, or null.
        /// </summary>
        public object Item;
        public bool AwaitAck;
        /// <summary>
        /// Set for changes made only on this machine (a door moving), which are never sent.
        /// </summary>
        public bool isForcedLocal;

        public static SetVoxelCommand AllocateCommand(Vector3i position, byte vType, object item = null, bool awaitAck = false)
        {
            SetVoxelCommand cmd;
            lock (_sync)
                cmd = _pool.Count != 0 ? _pool.Pop() : new SetVoxelCommand();
            cmd.Position = position;
            cmd.VType = vType;
            cmd.Item = item;
            cmd.AwaitAck = awaitAck;
            cmd.isForcedLocal = false;
            return cmd;
        }

        /// <summary>
        /// Called by the world once the change is in the voxel data.
        /// </summary>
        internal static void Applied(SetVoxelCommand cmd)
        {
            lock (_sync)
                _applied.Add(cmd);
        }

        /// <summary>
        /// Once a frame: finishes every applied command.
        /// </summary>
        public static void FinalizeCommands()
        {
            lock (_sync)
            {
                foreach (SetVoxelCommand cmd in _applied)
                {
                    if (cmd.AwaitAck)
                        _awaitingAck[cmd.Position] = cmd;
                    else
                        Release(cmd);
                }
                _applied.Clear();
            }
        }

        /// <summary>
        /// The host answered (ACK or REWIND) a change this client made at position.
        /// </summary>
        public static void ClearACK(Vector3i position)
        {
            lock (_sync)
            {
                SetVoxelCommand cmd;
                if (_awaitingAck.TryGetValue(position, out cmd))
                {
                    _awaitingAck.Remove(position);
                    Release(cmd);
                }
                else
                {
                    // An answer that beats FinalizeCommands: the command is released there.
                    foreach (SetVoxelCommand applied in _applied)
                        if (applied.Position == position)
                            applied.AwaitAck = false;
                }
            }
        }

        static void Release(SetVoxelCommand cmd)
        {
            VoxelLock.UnLockVoxel(VoxelLock.GetLockKey(cmd.Position));
            cmd.Item = null;
            _pool.Push(cmd);
        }
    }
}

using System;
using Microsoft.Xna.Framework;
using CaldeLix.EntityObjects;
using CaldeLix.WorldModel;
using CaldeLix.Pathfinding;
using static Prilerel.GlobalHelpers;
using Prilerel.Primitive;
using Prilerel.World;
using VoxelType = ZalbeTo.VoxelType;
using TerrainSystem = Prilerel.TerrainSystem.VET_TerrainSystem;

namespace CaldeLix.StateMachines.States.ActionStates
{
    /// <summary>
    /// Runs to a random nearby walkable spot, roughly FLEE_DIST_SCAN voxels away.
    /// </summary>
    public class FleeState : NeedMachines.States.State
    {
        public const int FLEE_DIST_SCAN = 7;
        public const int FLEE_TIME_MAX = 5;

        public static new ActionStateType TYPE = ActionStateType.FLEE;

        public static new void Update(EntityBase caller)
        {
            // check for a path and act accordingly
            if (caller.thePath != null)
            {
                caller.currentSpeed = caller.RunSpeed;
                caller.CurrentAnimation = EntityBase.AnimationType.Run;
            }

            if (caller.errorDelay > 0) // wait for a while if we didn't get a decent path to our target
            {
                caller.errorDelay -= (float)(LifeManager.LastDTsec);
                return;
            }

            caller.retryDelay -= (float)(LifeManager.LastDTsec); // decriment path finder visitation timeout

            // A new flee point is picked when there is no path or the creature has reached its
            // target voxel.
            if (caller.thePath == null || (new Vector3i(caller.Position) == caller._stateMachine.MoveTarget))
            {
                // if the state (movement) failed, then continue
                if (!ChooseNextFleePoint(caller))
                {
                    caller.errorDelay = FLEE_TIME_MAX;
                    return;
                }

                // A negative retryDelay lets CalculatePath search right away.
                caller.retryDelay = -1;
            }
            
            // calculate the path if we can
            CalculatePath(caller);
        }

        public static new void Enter(EntityBase caller) { }

        public static new void Exit(EntityBase caller) { }

        protected static void CalculatePath(EntityBase caller)
        {
            StateMachineBase baseStateMachine = caller._stateMachine; // make life easier
            // Pathfinding runs only without a path and once the retry timeout has expired.
            if (caller.thePath == null && caller.retryDelay <= 0) // did we NOT have a path?
            {
                caller.thePath = PathFinder.FindPath(World.WORLD, new Vector3i(caller.Position), baseStateMachine.MoveTarget);

                if (caller.thePath != null) // did that work?
                {
                    caller.thePath.Next();
                    if (caller.thePath.PastEnd())
                    {// we already got there...
                        caller.thePath.ReleasePath();
                        caller.thePath = null;
                    }
                    else
                        caller.retryDelay = Math.Max(.3f, caller.thePath.NodesRemaining() * (2 / caller.WalkSpeed)); // wait some seconds
                }
                else
                {
                    caller.errorDelay = FLEE_TIME_MAX; // set cooldown
                }
            }
        }

        protected static bool ChooseNextFleePoint(EntityBase caller)
        {
            int x = 0, z = 0;
            // Repeats until x*x + z*z reaches 7; x falls in -3..6 and z in -6..7.
            while ((x * x) + (z * z) < FLEE_DIST_SCAN)
            {
                x = (GlobalRandom.Next(FLEE_DIST_SCAN * 3) - FLEE_DIST_SCAN) / 2;
                z = (FLEE_DIST_SCAN) - GlobalRandom.Next(FLEE_DIST_SCAN * 2);
            }

            // calculate the pseudorandom position to go to
            Matrix forwardVec = Matrix.CreateFromAxisAngle(caller.Rotation, 0);
            var fleePos = new Vector3i(caller.Position + (forwardVec.Forward * x) + (forwardVec.Left * z));
            return FindFleePoint(caller, fleePos);
        }

        protected static bool FindFleePoint(EntityBase caller, Vector3i target)
        {
            // The voxel under the target is the starting point of the upward scan.
            VoxelType posVoxel = (VoxelType)World.WORLD.VoxelAt(target.X, target.Y - 1, target.Z);
            if (posVoxel == VoxelType.ERROR) // out of range
                return false;

            // 9999 means no walkable level was found upward.
            int upyeet = 9999;
            for (int i = 0; i < FLEE_DIST_SCAN; i++)
            {
                // Heights above 125 are not scanned.
                if (target.Y + i > 125) // ceiling is above current pos
                    break;

                VoxelType vox = (VoxelType)World.WORLD.VoxelAt(target.X, target.Y + i, target.Z);
                if (vox == VoxelType.ERROR) // out of range
                    return false;

                // did we find a walkable area, and did the old spot NOT count as walkable...
                if (TerrainSystem._voxelCodex.Walkable[(int)vox] && !TerrainSystem._voxelCodex.Walkable[(int)posVoxel])
                {
                    upyeet = i;
                    break;
                }
                else
                {
                    posVoxel = vox;
                }
            }

            // DOWN:
            posVoxel = (VoxelType)World.WORLD.VoxelAt(target.X, target.Y, target.Z);
            if (posVoxel == VoxelType.ERROR) // out of range
                return false;

            int downyeet = 9999;
            for (int i = 0; i < FLEE_DIST_SCAN; i++)
            {
                if (target.Y - i <= 0) // floor is below current pos
                    break;

                VoxelType vox = (VoxelType)World.WORLD.VoxelAt(target.X, target.Y - i, target.Z);

                // did we find a walkable area, and did the old spot NOT count as walkable...
                if (TerrainSystem._voxelCodex.Walkable[(int)posVoxel] && !TerrainSystem._voxelCodex.Walkable[(int)vox])
                {
                    // i - 1 is the last walkable level above the first non-walkable one below.
                    downyeet = i - 1;
                    break;
                }
                else
                {
                    posVoxel = vox;
                }
            }

            // The nearer of the two results wins; on a tie the upward one is used.
            if (downyeet < 9999 && downyeet < upyeet)
            {
                caller.retryDelay = -1;
                target.Y = target.Y - downyeet;
                caller._stateMachine.SetMoveTarget(target);
                return true;
            }
            else if (upyeet < 9999)
            {
                caller.retryDelay = -1;
                target.Y = target.Y + upyeet;
                caller._stateMachine.SetMoveTarget(target);
                return true;
            }

            return false;
        }
    }
}

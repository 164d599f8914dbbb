using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using CaldeLix.NeedMachines.States;
using CaldeLix.Networking.Mobs;
using CaldeLix.Pathfinding;
using CaldeLix.StateMachines;
using CaldeLix.WorldModel;
using Prilerel.Audio;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.World;

namespace CaldeLix.EntityObjects
{
    /// <summary>
    /// A creature in the voxel world, run by its state machine on the life manager's thread, or a
    /// wrapper around a player's avatar so the creatures can target it. Ranges are squared
    /// distances, times are in seconds unless named MS.
    /// </summary>
    public class EntityBase
    {
        /// <summary>
        /// Also the index into an animated entity's frame tables, which hold one slot per value.
        /// </summary>
        public enum AnimationType
        {
            Idle,
            Prowl,
            Run,
            Attack,
            Death
        }

        /// <summary>
        /// Prototypes indexed by the entity type byte; spawns clone them.
        /// </summary>
        public static List<EntityBase> entityTypes = new List<EntityBase>();
        private static int _lastID;

        public StateMachineBase _stateMachine;
        public WorldAvatarListSnapShot _worldAvatarSnap = new WorldAvatarListSnapShot();
        /// <summary>
        /// Set only on avatar wrappers; mobs have none.
        /// </summary>
        public WorldAvatar worldAvatar;
        public int _entityID;
        public int _clientControllerID;
        public byte _entityType;

        private Vector3 _position;
        /// <summary>
        /// A wrapper is where its avatar is. A position set here is also where an entity moved by
        /// the network rests until the next update arrives.
        /// </summary>
        public Vector3 Position
        {
            get { return worldAvatar != null ? worldAvatar.Position : _position; }
            set { _position = Net_LastPositon = Net_TargetPosition = value; }
        }
        /// <summary>
        /// The facing, kept level.
        /// </summary>
        public Vector3 Rotation = Vector3.Forward;
        public Vector3 TargetRotation = Vector3.Forward;

        /// <summary>
        /// Nothing clears it: a creature that cannot move has to say so.
        /// </summary>
        public bool isMobile = true;
        public float Health = 10;
        public float DyingTimer;
        public int HostileRangeSq = 400;
        public float MeleeRangeSq = 4;
        public int RangedRangeSq;
        public float AttackSpeedMS = 900;
        public float LastAttackDelta;
        public bool AttackDidDamage;
        public AnimationType CurrentAnimation { get; set; }
        protected bool LoopAnimation = true;
        protected float _clipLength_sec;

        public Path thePath;
        public float errorDelay, retryDelay;
        /// <summary>
        /// Units per second.
        /// </summary>
        public float WalkSpeed = 2, RunSpeed = 6, currentSpeed;

        protected Vector3 Net_LastPositon, Net_TargetPosition;

        /// <summary>
        /// A creature: it starts in the idle goal.
        /// </summary>
        public EntityBase()
        {
            StartStateMachine();
        }

        /// <summary>
        /// A wrapper for an avatar (or a soul, which brings its own machine): no state machine.
        /// </summary>
        public EntityBase(Vector3 position)
        {
            Position = position;
        }

        private void StartStateMachine()
        {
            _stateMachine = new StateMachineBase(this);
            StateMachineBase.InitStateMachine(this);
        }

        public static int GetNextID()
        {
            return Interlocked.Increment(ref _lastID);
        }

        /// <summary>
        /// The nearest avatar inside the caller's hostile range, bots left out; null if none.
        /// </summary>
        public static WorldAvatar FindKillTarget(EntityBase caller)
        {
            WorldAvatar target = null;
            float nearest = caller.GetHostileRange();
            for (int i = 0; i < caller._worldAvatarSnap.Length; i++)
            {
                WorldAvatar avatar = caller._worldAvatarSnap.UnsafeAccess(i);
                if ((object)avatar == null || avatar.Gamer.IsBot)
                    continue;
                float distSq = Vector3.DistanceSquared(caller.Position, avatar.Position);
                if (distSq < nearest)
                {
                    nearest = distSq;
                    target = avatar;
                }
            }
            return target;
        }

        /// <summary>
        /// Chase path to the kill target's voxel. Like FleeState's, it searches only without a
        /// path and once the retry timeout has run out; a failed search waits errorDelay. A target
        /// already in reach needs none.
        /// </summary>
        public static void CalculatePath(EntityBase caller)
        {
            StateMachineBase sm = caller._stateMachine;
            if (caller.thePath != null || caller.retryDelay > 0 ||
                Vector3.DistanceSquared(caller.Position, sm.KillTarget.Position) <= caller.MeleeRangeSq)
                return;
            // The goal is the open voxel the target stands in, found down from its position (a
            // player's position is at the eye).
            Vector3i goal = new Vector3i(sm.KillTarget.Position);
            while (goal.Y > 0 && VET_TerrainSystem._voxelCodex.Walkable[World.WORLD.VoxelAt(goal.X, goal.Y - 1, goal.Z)])
                goal.Y--;
            sm.SetMoveTarget(goal);
            caller.thePath = PathFinder.FindPath(World.WORLD, new Vector3i(caller.Position), sm.MoveTarget);
            if (caller.thePath == null)
            {
                caller.errorDelay = 1;
                return;
            }
            caller.thePath.Next(); // the first node is where the creature stands
            caller.retryDelay = Math.Max(.3f, caller.thePath.NodesRemaining() / caller.RunSpeed);
            caller.currentSpeed = caller.RunSpeed;
            caller.CurrentAnimation = AnimationType.Run;
        }

        public void AttachWorldAvatar(WorldAvatar avatar)
        {
            worldAvatar = avatar;
        }

        public void AssignClientController(int uniqueId)
        {
            _clientControllerID = uniqueId;
        }

        public void ReleasePath()
        {
            if (thePath == null)
                return;
            thePath.ReleasePath();
            thePath = null;
        }

        public void CancelTarget()
        {
            if (_stateMachine != null)
                _stateMachine.SetKillTarget(null);
            ReleasePath();
        }

        public void Clean()
        {
            ReleasePath();
        }

        /// <summary>
        /// One pass of the life manager's thread. A dead creature only counts down its removal;
        /// one owned by another client is moved by the network instead.
        /// </summary>
        public void Update(WorldAvatarListSnapShot snapshot)
        {
            _worldAvatarSnap = snapshot;
            if (Health <= 0)
            {
                DyingTimer += LifeManager.LastDTsec;
                return;
            }
            if (_stateMachine == null || _clientControllerID != LifeManager.ClientID)
                return;

            _stateMachine.Update();

            // The attack clip plays out after its hit; the creature then stands until the next
            // strike starts it again.
            if (CurrentAnimation == AnimationType.Attack && AttackDidDamage && LastAttackDelta > _clipLength_sec * 1000)
                CurrentAnimation = AnimationType.Idle;

            if (thePath != null)
            {
                // Walk toward the current node; reaching it moves on to the next, at most one a pass.
                Vector3 toNode = thePath.CenteredPosition() - _position;
                float step = currentSpeed * LifeManager.LastDTsec;
                float dist = toNode.Length();
                if (dist <= step)
                {
                    Position = thePath.CenteredPosition();
                    thePath.Next();
                    if (thePath.PastEnd())
                        ReleasePath();
                }
                else
                {
                    Position = _position + toNode * (step / dist);
                }
                if (toNode.X != 0 || toNode.Z != 0)
                    Rotation = Vector3.Normalize(new Vector3(toNode.X, 0, toNode.Z));
            }
            // Without a path the creature stands, so a walk or run ends with it.
            if (thePath == null && (CurrentAnimation == AnimationType.Run || CurrentAnimation == AnimationType.Prowl))
                CurrentAnimation = AnimationType.Idle;
        }

        public void UpdateFromNetwork(MobUpdateMsg msg)
        {
            Net_LastPositon = Net_TargetPosition;
            Net_TargetPosition = msg.position;
        }

        /// <summary>
        /// Glides toward the last position the owner sent, covering most of the gap in a tenth
        /// of a second.
        /// </summary>
        public virtual void UpdatePositionNetwork(GameTime gameTime)
        {
            Vector3 toTarget = Net_TargetPosition - _position;
            _position += toTarget * Math.Min(1f, (float)gameTime.ElapsedGameTime.TotalSeconds * 10);
            if (toTarget.X != 0 || toTarget.Z != 0)
                Rotation = Vector3.Normalize(new Vector3(toTarget.X, 0, toTarget.Z));
        }

        /// <summary>
        /// Die runs once, on the hit that takes Health to zero; a creature that lives reacts to
        /// the attacker.
        /// </summary>
        public void DoDamage(LifeManager.DamageType type, byte amount, int attackerID)
        {
            if (Health <= 0)
                return;
            Health -= amount;
            if (Health <= 0)
                Die();
            else if (_stateMachine != null)
                IdleGoalState.HandleDamageReaction(this, type, amount, attackerID);
        }

        /// <summary>
        /// A copy of this prototype with its own id, position and state machine.
        /// </summary>
        public virtual EntityBase Clone(int id, Vector3 pos)
        {
            EntityBase entity = (EntityBase)MemberwiseClone();
            entity._entityID = id;
            entity.Position = pos;
            entity.thePath = null;
            entity.StartStateMachine();
            return entity;
        }

        public virtual EntityBase Clone()
        {
            return Clone(_entityID, Position);
        }

        public virtual int GetHostileRange()
        {
            return HostileRangeSq;
        }

        /// <summary>
        /// One hit point, for entities that do not roll their own.
        /// </summary>
        public virtual float GetAttackDamage()
        {
            return 1;
        }

        public virtual void Die()
        {
            CurrentAnimation = AnimationType.Death;
            LoopAnimation = false;
        }

        /// <summary>
        /// A one-unit column two units high standing on the position.
        /// </summary>
        public virtual BoundingBox Bounds()
        {
            return new BoundingBox(Position - new Vector3(.5f, 0, .5f), Position + new Vector3(.5f, 2, .5f));
        }

        /// <summary>
        /// The ray is relative to the player, like the box tested here.
        /// </summary>
        public virtual bool Intersect(Ray ray, Vector3 playerPosition, float rayLength, ref Vector3 hitPoint, ref Vector3 hitNormal)
        {
            BoundingBox box = Bounds();
            float? dist = ray.Intersects(new BoundingBox(box.Min - playerPosition, box.Max - playerPosition));
            if (!dist.HasValue || dist.Value > rayLength)
                return false;
            hitPoint = ray.Position + ray.Direction * dist.Value;
            hitNormal = -ray.Direction;
            return true;
        }

        /// <summary>
        /// A plain entity is silent; creatures with sounds queue them here.
        /// </summary>
        public virtual void TriggerSound(AnimationType aniType) { }

        public virtual void TriggerSound(SoundType soundType) { }

        public virtual void UpdateSound() { }
    }
}

/*
 * Idle goal state for an entity. Each Update looks for a non-bot player avatar to kill; when it
 * finds one, it resolves or registers that avatar's entity, sets it as the kill target and
 * switches to KILLENEMY with MOVEANDATTACK. Damage taken while no kill target is set looks the
 * attacker up by player ID or in the caller's avatar snapshot, then fights back if close or flees.
 * Entering picks WANDER for mobile entities and IDLEACTION otherwise.
 */
using CaldeLix.EntityObjects;
using Prilerel.GameObjects;
using CaldeLix.WorldModel;

namespace CaldeLix.NeedMachines.States
{
    public class IdleGoalState : State
    {
        #region Constants or Readonlys
        public static new StateMachines.GoalStateType TYPE = StateMachines.GoalStateType.IDLE;
        #endregion

        public static new void Update(EntityBase caller)
        {
            var stateMachine = caller._stateMachine;

            WorldAvatar targetWorldAvatar = EntityBase.FindKillTarget(caller);

            // The object cast compares by reference, bypassing any overloaded ==; bot avatars are
            // never picked.
            if (((object)targetWorldAvatar != null) && (!targetWorldAvatar.Gamer.IsBot)) // if we haven't targeted a target and we found one
            {
                // store the target as a local reference
                EntityBase scanForEntity = MaybeMakeAnEntity(caller, targetWorldAvatar);

                // The target is set before the state changes, since MOVEANDATTACK exits KILLENEMY
                // whenever it finds no kill target.
                stateMachine.SetKillTarget(scanForEntity);
                stateMachine.ChangeGoalState(StateMachines.GoalStateType.KILLENEMY);
                stateMachine.ChangeActionState(StateMachines.ActionStateType.MOVEANDATTACK);
            }
        }

        /// <summary>
        /// Returns the entity already registered for the avatar. Otherwise it creates one at the
        /// avatar's position, attaches the avatar and registers it so later lookups reuse it.
        /// </summary>
        protected static EntityBase MaybeMakeAnEntity(EntityBase caller, WorldAvatar targetWorldAvatar)
        {
            var stateMachine = caller._stateMachine; // shorthand
            EntityBase scanForEntity = LifeManager.LifeSystem.GetEntityFromWorldAvatar(targetWorldAvatar);
            if (scanForEntity == null)
            {
                scanForEntity = new EntityBase(targetWorldAvatar.Position);
                scanForEntity.AttachWorldAvatar(targetWorldAvatar);
                LifeManager.LifeSystem.AddEntity(scanForEntity);
            }
            return scanForEntity;
        }

        public static new void HandleDamageReaction(EntityBase caller, LifeManager.DamageType type, byte amount, int attackerId)
        {
            // Only reacts while no kill target is set; an entity already fighting ignores further
            // hits here.
            if (caller._stateMachine.KillTarget == null)
            {
                EntityBase scanForEntity = LifeManager.LifeSystem.GetEntityFromPlayerUniqueID(attackerId);
                if (scanForEntity == null)
                {
                    // we didnt find it
                    WorldAvatar targetWorldAvatar = null;
                    // No entity is registered for this ID, so scan the caller's avatar snapshot
                    // for a non-bot avatar with the matching unique ID.
                    for (int k = 0; k < caller._worldAvatarSnap.Length; k++)
                    {
                        var testWorldAvatar = caller._worldAvatarSnap.UnsafeAccess(k);
                        if (((object)testWorldAvatar != null) && (!testWorldAvatar.Gamer.IsBot))
                        {
                            if (testWorldAvatar.UniqueId == attackerId)
                            {
                                targetWorldAvatar = testWorldAvatar;
                                break;
                            }
                        }
                    }

                    if ((object)targetWorldAvatar != null) // if we haven't targeted a target and we found one
                    {
                        // store the target as a local reference
                        scanForEntity = MaybeMakeAnEntity(caller, targetWorldAvatar);
                    }
                }

                if (scanForEntity != null) // we still didn't find, then lol nvm
                {
                    var proximityCheckSq = Microsoft.Xna.Framework.Vector3.DistanceSquared(caller.Position, scanForEntity.worldAvatar.Position);
                    // A squared distance below 1.5 × GetHostileRange() turns to melee: a range of
                    // 16 gives 24, which a squared distance of 20 meets. Otherwise only the action
                    // changes to FLEE and no target is stored.
                    if (proximityCheckSq < (caller.GetHostileRange() * 1.5f)) // store the target as a local reference
                    {
                        caller._stateMachine.SetKillTarget(scanForEntity);
                        caller._stateMachine.ChangeGoalState(StateMachines.GoalStateType.KILLENEMY);
                        caller._stateMachine.ChangeActionState(StateMachines.ActionStateType.ATTACKMELEE);
                    }
                    else
                    {
                        caller._stateMachine.ChangeActionState(StateMachines.ActionStateType.FLEE);
                    }
                }
            }
        }

        public static new void Enter(EntityBase caller)
        {
            if (caller.isMobile)
            {
                caller._stateMachine.ChangeActionState(StateMachines.ActionStateType.WANDER);
            }
            else
            {
                caller._stateMachine.ChangeActionState(StateMachines.ActionStateType.IDLEACTION);
            }
        }

        public static new void Exit(EntityBase caller) { }


        protected static void DetermineNextNeed() { }
    }
}

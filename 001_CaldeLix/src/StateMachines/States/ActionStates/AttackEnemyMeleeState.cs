/*
 * Static handlers for the melee-attack action state; each update times melee attacks on the kill
 * target while it is within melee range.
 */
using CaldeLix.NeedMachines.States;
using CaldeLix.StateMachines;
using CaldeLix.WorldModel;
using Microsoft.Xna.Framework;
using Prilerel.GameObjects;
using CaldeLix.EntityObjects;

namespace CaldeLix.StateMachines.States.ActionStates
{
    public class AttackEnemyMeleeState : State
    {
        public static ActionStateType TYPE = ActionStateType.ATTACKMELEE;
        public static void Update(EntityBase caller)
        {
            StateMachineBase sm = caller._stateMachine;

            // With no target, this sends an exit event to whichever goal state is current, without
            // changing that state.
            if (sm.KillTarget == null)
            {
                sm.HandleGoal(GoalStateType.KILLENEMY, HandleType.EXIT);
                return;
            }

            float distToEnemeySquared = Vector3.DistanceSquared(sm.Owner.Position, sm.KillTarget.Position);
            // Both sides are squared distances, so no square root is taken.
            if (distToEnemeySquared <= sm.Owner.MeleeRangeSq)
            {
                AttackTarget(caller);
            }
        }
        public static void Enter(EntityBase caller)
        {

        }
        public static void Exit(EntityBase caller)
        {

        }

        protected static void AttackTarget(EntityBase caller)
        {
            if (caller == null || 
                caller._stateMachine.KillTarget == null)
            {
                return;
            }

            // The attack timer counts milliseconds. At LastDTsec 0.016 it gains 16 per update, so
            // with AttackSpeedMS 500 it passes 500 on the 32nd update (512) and resets to 0.
            caller.LastAttackDelta += LifeManager.LastDTsec * 1000;
            if (caller.LastAttackDelta > caller.AttackSpeedMS)
            {
                caller.LastAttackDelta = 0;
            }
        }
    }
}

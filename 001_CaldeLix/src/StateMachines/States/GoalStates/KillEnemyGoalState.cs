/*
 * Static handlers for the kill-enemy goal; each update checks the kill target and either picks the
 * action state or leaves the goal.
 */
using CaldeLix.StateMachines;
using CaldeLix.NeedMachines.States;
using Microsoft.Xna.Framework;
using CaldeLix.EntityObjects;
using CaldeLix.WorldModel;

namespace CaldeLix.StateMachines.States.GoalStates
{
    public class KillEnemyGoalState : State
    {
        public static GoalStateType TYPE = GoalStateType.KILLENEMY;
        public static void Update(EntityBase caller)
        {
            StateMachineBase sm = caller._stateMachine;

            // A missing or dead target drops both levels to idle, goal first; for a dead target
            // the caller's CancelTarget runs before that.
            if(sm.KillTarget == null)
            {
                sm.ChangeGoalState(GoalStateType.IDLE);
                sm.ChangeActionState(ActionStateType.IDLEACTION); 
                return;
            }
            if (sm.KillTarget.Health <= 0)
            {
                caller.CancelTarget();
                sm.ChangeGoalState(GoalStateType.IDLE);
                sm.ChangeActionState(ActionStateType.IDLEACTION); 
                return;
            }

            // Measured to the target's worldAvatar position and compared as a squared distance
            // against GetHostileRange.
            float distToEnemeySquared = Vector3.DistanceSquared(sm.Owner.Position, sm.KillTarget.worldAvatar.Position);
            if (distToEnemeySquared < sm.Owner.GetHostileRange())
            {
                if (sm.Owner.isMobile)
                {
                    // Changing only when not already in MOVEANDATTACK avoids rerunning its exit
                    // and enter handlers on every update.
                    if(sm.CurrentActionState != ActionStateType.MOVEANDATTACK)
                        sm.ChangeActionState(ActionStateType.MOVEANDATTACK);
                }
            }
            else
            {
                // Out of range, a non-idle action is switched to NONE, which HandleAction treats
                // as a no-op state, and the goal reverts to the previous one.
                if (sm.CurrentActionState != ActionStateType.IDLEACTION)
                    sm.ChangeActionState(ActionStateType.NONE);
                sm.RevertToPreviousGoal();
            }
        }
        public static void Enter(EntityBase caller)
        {

        }
        public static void Exit(EntityBase caller)
        {

        }
        public static void HandleDamageReaction(EntityBase caller, LifeManager.DamageType type, byte amount)
        {
            
        }
    }
}

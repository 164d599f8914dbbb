/*
 * Action state that chases the kill target and strikes it. Update leaves KILLENEMY once the target
 * is gone and waits out errorDelay; otherwise it counts down retryDelay, repaths through
 * EntityBase.CalculatePath and tries to attack. A hit lands at once while running, or starts an
 * Attack animation whose damage applies once after 1000 ms. Hits on players other than the local
 * client are also broadcast as MobHitPlayer messages.
 */
using Microsoft.Xna.Framework;
using CaldeLix.EntityObjects;
using Prilerel.Network;
using CaldeLix.Networking.Mobs;
using CaldeLix.Pathfinding;
using CaldeLix.Networking;
using CaldeLix.WorldModel;

namespace CaldeLix.StateMachines.States.ActionStates
{
    class MoveAndAttackState : NeedMachines.States.State
    {
        public static new ActionStateType TYPE = ActionStateType.MOVEANDATTACK;

        public static new void Update(EntityBase caller)
        {
            StateMachineBase baseStateMachine = caller._stateMachine; // make life easier

            if (baseStateMachine.KillTarget == null) // if the target is already dead, go back to doin noffin
            {
                baseStateMachine.HandleGoal(GoalStateType.KILLENEMY, HandleType.EXIT);
                return;
            }

            // Delays are in seconds and are reduced by LastDTsec; while errorDelay is positive,
            // neither pathing nor attacking runs.
            if (caller.errorDelay > 0) // wait for a while if we didn't get a decent path to our target
            {
                caller.errorDelay -= (float)(LifeManager.LastDTsec);
                return;
            }

            caller.retryDelay -= (float)(LifeManager.LastDTsec); // decriment path finder visitation timeout
            EntityBase.CalculatePath(caller);
            MaybeAttackTarget(caller);
        }

        public static new void Enter(EntityBase caller) { }
        public static new void Exit(EntityBase caller) { }

        protected static void MaybeAttackTarget(EntityBase caller)
        {
            if ((caller == null) || (caller._stateMachine.KillTarget == null)) { return; }
            var stateMachine = caller._stateMachine; // shorthand name for the state machine

            // handles timing for attacks
            caller.LastAttackDelta += (LifeManager.LastDTsec * 1000);
            if (caller.CurrentAnimation == EntityBase.AnimationType.Attack)
            {
                // Damage lands once per Attack animation: AttackTarget resets LastAttackDelta and
                // clears AttackDidDamage when the animation starts, and 1000 ms must pass here
                // before the hit.
                if (!caller.AttackDidDamage && caller.LastAttackDelta > 1000) // in the middle of the attack frame
                {
                    caller._stateMachine.KillTarget.worldAvatar.DoDamage(caller.GetAttackDamage());
                    caller.AttackDidDamage = true;

                    // send damage to that kittehs id
                    if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && (caller._stateMachine.KillTarget.worldAvatar.UniqueId != LifeManager.ClientID))
                    {
                        // Hits on remote players are broadcast to every peer; the local client's
                        // avatar only gets the DoDamage call.
                        var msgrtosend = MobHitPlayer.PackMessage(2, caller._stateMachine.KillTarget.worldAvatar.UniqueId);
                        msgrtosend.Gamer_To = null;
                        msgrtosend.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                        msgrtosend.Broadcast = true;
                        PrilerelNetworkHandler.NetworkHandler.SendMessageR(msgrtosend);
                    }
                }
            }
            else if (stateMachine.KillTarget != null)
            {
                // check to make sure our target is within our melee range before doin noffin
                Vector3 ray = (stateMachine.Owner.Position - stateMachine.KillTarget.worldAvatar.Position);

                // Height gaps within ±1.5 are ignored, so a target 2 across and 1 up gives distSq
                // 4 rather than 5; larger gaps count fully.
                if (ray.Y >= -1.5f && ray.Y <= 1.5f)
                {
                    ray.Y = 0;
                }

                var distSq = ray.LengthSquared();

                // if we wouldn't hurt ourself by hitting, then attack
                if (distSq <= stateMachine.Owner.MeleeRangeSq) { AttackTarget(caller); }
            }
        }

        protected static void AttackTarget(EntityBase caller)
        {
            // Rate limit: with AttackSpeedMS at 800, a new attack needs more than 800 ms of
            // accumulated LastAttackDelta.
            if (caller.LastAttackDelta > caller.AttackSpeedMS) // do our check for an attack
            {
                caller.LastAttackDelta = 0;
                // While running, damage is dealt at once without the Attack animation; otherwise
                // the animation starts and MaybeAttackTarget deals the damage later.
                if (caller.CurrentAnimation == EntityBase.AnimationType.Run)
                {
                    caller._stateMachine.KillTarget.worldAvatar.DoDamage(caller.GetAttackDamage());
                    caller.AttackDidDamage = true;

                    if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && (caller._stateMachine.KillTarget.worldAvatar.UniqueId != LifeManager.ClientID))
                    {
                        var msgrtosend = MobHitPlayer.PackMessage(2, caller._stateMachine.KillTarget.worldAvatar.UniqueId);
                        msgrtosend.Gamer_To = null;
                        msgrtosend.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                        msgrtosend.Broadcast = true;
                        PrilerelNetworkHandler.NetworkHandler.SendMessageR(msgrtosend);
                    }

                    if (caller.thePath != null)
                    {
                        // The path is released after a hit only if the current and previous
                        // waypoints differ in height by at most 1. CenteredPosition(-1) needs the
                        // path to have advanced at least once.
                        var delt = caller.thePath.CenteredPosition().Y - caller.thePath.CenteredPosition(-1).Y;
                        if (delt >= -1 && delt <= 1)
                        {
                            caller.ReleasePath();
                        }
                    }
                }
                else
                {
                    caller.CurrentAnimation = EntityBase.AnimationType.Attack;
                    caller.AttackDidDamage = false;
                }
                // The sound plays on every attempt that passes the rate check, whether the damage
                // is immediate or deferred.
                caller.TriggerSound(EntityBase.AnimationType.Attack);
            }
        }
    }
}

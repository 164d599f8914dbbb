/*
 * Holds an entity's two-level AI state: a goal state and an action state, each keeping its
 * previous value for reverting, plus a kill target, a move target and a flee timer. HandleGoal and
 * HandleAction send an enter, update or exit event to the static handlers of whichever state is
 * currently stored. Update sends the update event to the goal first and then to the action.
 * ChangeGoalState and ChangeActionState record the previous value, exit the old state, store the
 * new one and enter it, in that order.
 */
using System;

using Microsoft.Xna.Framework;
using CaldeLix.NeedMachines.States;
using CaldeLix.EntityObjects;
using CaldeLix.WorldModel;
using CaldeLix.StateMachines.States.ActionStates;
using CaldeLix.StateMachines.States.GoalStates;
using Prilerel.Primitive;

namespace CaldeLix.StateMachines
{
    public class StateMachineBase
    {
        /// <summary>
        /// Starts at the origin until SetMoveTarget is called.
        /// </summary>
        protected Vector3i _moveTarget = new Vector3i(Vector3.Zero);
        public Vector3i MoveTarget
        {
            get { return _moveTarget; }
        }

        protected EntityBase _owner;
        public EntityBase Owner
        {
            get { return _owner; }
        }

        protected ActionStateType _curActionState;
        public ActionStateType CurrentActionState
        {
            get { return _curActionState; }
        }

        protected ActionStateType _prevActionState;
        public ActionStateType PreviousActionState
        {
            get { return _prevActionState; }
        }

        protected GoalStateType _goalState;
        public GoalStateType GoalState
        {
            get { return _goalState; }
        }

        protected GoalStateType _prevGoalState;
        public GoalStateType PreviousGoalState
        {
            get { return _prevGoalState; }
        }
        protected EntityBase _killTarget;
        public EntityBase KillTarget
        {
            get { return _killTarget; }
        }

        /// <summary>
        /// Seconds accumulated while fleeing; reset to zero when the flee ends.
        /// </summary>
        protected double _fleeTime;

        /// <summary>
        /// Both levels start idle, with their previous values also idle, and no enter handler runs
        /// here.
        /// </summary>
        public StateMachineBase(EntityBase owner)
        {
            _owner = owner;
            _curActionState = ActionStateType.IDLEACTION;
            _prevActionState = ActionStateType.IDLEACTION;
            _goalState = GoalStateType.IDLE;
            _prevGoalState = GoalStateType.IDLE;
        }
      
        /// <summary>
        /// Runs an IDLE-to-IDLE goal change on the owner's state machine, so IdleGoalState.Exit and
        /// then Enter both run, and the previous goal becomes IDLE.
        /// </summary>
        public static void InitStateMachine(EntityBase owner)
        {
            owner._stateMachine.ChangeGoalState(GoalStateType.IDLE);
        }
        
        public void SetKillTarget(EntityBase entity)
        {
            _killTarget = entity;
        }
        public void SetMoveTarget(Vector3i pos)
        {
            _moveTarget = pos;
        }
        
        /// <summary>
        /// Dispatches on the stored _goalState rather than the goal argument; goal states other
        /// than KILLENEMY and IDLE get no handler.
        /// </summary>
        public void HandleGoal(GoalStateType goal, HandleType handleType)
        {
            switch (_goalState)
            {
                case GoalStateType.KILLENEMY:
                    switch (handleType)
                    {
                        case HandleType.UPDATE:
                            KillEnemyGoalState.Update(Owner);
                            break;
                        case HandleType.ENTER:
                            KillEnemyGoalState.Enter(Owner);
                            break;
                        case HandleType.EXIT:
                            KillEnemyGoalState.Exit(Owner);
                            break;
                    }
                    break;
                case GoalStateType.IDLE:
                    switch (handleType)
                    {
                        case HandleType.UPDATE:
                            IdleGoalState.Update(Owner);
                            break;
                        case HandleType.ENTER:
                            IdleGoalState.Enter(Owner);
                            break;
                        case HandleType.EXIT:
                            IdleGoalState.Exit(Owner);
                            break;
                    }
                    break;
            }
        }
        public void HandleAction(ActionStateType action, HandleType handleType)
        {
            // Dispatch uses the stored _curActionState; IDLEACTION, and any type not listed such
            // as NONE, does nothing for every event.
            switch (_curActionState)
            {
                case ActionStateType.MOVEANDATTACK:
                    switch (handleType)
                    {
                        case HandleType.UPDATE:
                             MoveAndAttackState.Update(Owner);
                            break;
                        case HandleType.ENTER:
                             MoveAndAttackState.Enter(Owner);
                            break;
                        case HandleType.EXIT:
                            MoveAndAttackState.Exit(Owner);
                            break;
                    }
                    break;
                case ActionStateType.WANDER:
                    switch (handleType)
                    {
                        case HandleType.UPDATE:
                            WanderState.Update(Owner);
                            break;
                        case HandleType.ENTER:
                            WanderState.Enter(Owner);
                            break;
                        case HandleType.EXIT:
                            WanderState.Exit(Owner);
                            break;
                    }
                    break;
                case ActionStateType.FLEE:
                    switch (handleType)
                    {
                        case HandleType.UPDATE:
                            // Flee lasts five seconds of LastDTsec time. At about 0.016 s per
                            // update that is 313 updates, after which the timer resets and the
                            // state changes back, and FleeState.Update is skipped on that final
                            // update.
                            _fleeTime += LifeManager.LastDTsec;
                            if(_fleeTime >= 5.0)
                            {
                                _fleeTime = 0;
                                // ChangeActionState records FLEE as the previous action before
                                // leaving it, so a later revert returns to FLEE.
                                ChangeActionState(_prevActionState);
                                break;
                            }
                            FleeState.Update(Owner);
                            break;
                        case HandleType.ENTER:
                            FleeState.Enter(Owner);
                            break;
                        case HandleType.EXIT:
                            FleeState.Exit(Owner);
                            break;
                    }
                    break;
                case ActionStateType.IDLEACTION:
                    switch (handleType)
                    {
                        case HandleType.UPDATE:
                            break;
                        case HandleType.ENTER:
                            break;
                        case HandleType.EXIT:
                            break;
                    }
                    break;
                default:
                    switch (handleType)
                    {
                        case HandleType.UPDATE:
                            break;
                        case HandleType.ENTER:
                            break;
                        case HandleType.EXIT:
                            break;
                    }
                    break;
            }

            
        } 

        public void Update()
        {
            // The goal handler runs first, so any action change it makes is picked up by this same
            // update's action dispatch.
            HandleGoal(GoalState, HandleType.UPDATE);
            HandleAction(_curActionState, HandleType.UPDATE);
        }

        public void ChangeActionState(ActionStateType newState)
        {
            // The previous value is saved before the exit handler runs, and handlers called during
            // exit still see the old state as current.
            _prevActionState = _curActionState;
            HandleAction(_curActionState, HandleType.EXIT);
            _curActionState = newState;
            HandleAction(_curActionState, HandleType.ENTER);
        }
        public void ChangeGoalState(GoalStateType newState)
        {
            _prevGoalState = _goalState;
            HandleGoal(_goalState, HandleType.EXIT);
            _goalState = newState;
            HandleGoal(_goalState, HandleType.ENTER);
        }
        /// <summary>
        /// Changes back to the stored previous action, which then becomes the previous one itself,
        /// so two reverts in a row return to the starting state.
        /// </summary>
        public void RevertToPreviousAction()
        {
            ChangeActionState(_prevActionState);
        }
        public void RevertToPreviousGoal()
        {
            ChangeGoalState(_prevGoalState);
        }
        public bool isInState(State state)
        {
            return state.Equals(_curActionState);
        }
    }
}

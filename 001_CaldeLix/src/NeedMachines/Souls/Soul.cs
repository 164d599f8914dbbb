/*
 * Models an entity that owns a fixed set of needs, a state machine bound to itself and a queue of
 * need actions. The constructor places it at Vector3.One and runs Initialize, which fills both
 * need arrays. Update then ticks every survival need before every basic need, passing each the
 * same game and simulation times.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CaldeLix.StateMachines;
using CaldeLix.NeedMachines.Souls;
using CaldeLix.NeedMachines.Needs;
using CaldeLix.EntityObjects.EntityModel.Actions.NeedActions;
using MachineAIGame.WorldModel;
using CaldeLix.EntityObjects;
namespace CaldeLix.NeedMachines.Souls
{
    public class Soul : EntityBase
    {
        /// <summary>
        /// Five survival needs, which Initialize fills with NeedTypes values 0 through 4.
        /// </summary>
        protected Need[] _survivalNeeds = new Need[5];
        public Need[] SurvivalNeeds { get { return _survivalNeeds; } }

        /// <summary>
        /// Six basic needs; Initialize numbers them after the survival needs, so they take
        /// NeedTypes values 5 through 10.
        /// </summary>
        protected Need[] _basicNeeds = new Need[6];
        public Need[] BasicNeeds { get { return _basicNeeds; } }
        
        protected StateMachineBase _stateManager;
        public StateMachineBase StateManager
        {
            get { return _stateManager; }
        }

        protected System.Collections.Generic.List<NeedActionBase> ActionQueue = new System.Collections.Generic.List<NeedActionBase>();

        public Soul()
            : base(Vector3.One)
        {
            Initialize();
        }

        public void Initialize()
        {
            // Calling Initialize again replaces the state machine and every need with fresh
            // objects.
            _stateManager = new StateMachineBase(this);

            for (int i = 0; i < _survivalNeeds.Length; i++)
            {
                _survivalNeeds[i] = new SurvivalNeed(this, (NeedTypes)i);
            }
            for (int i = 0; i < _basicNeeds.Length; i++)
            {
                // Offsetting by the survival array length keeps the two type ranges apart: basic
                // index 0 becomes NeedTypes 5 and index 5 becomes 10.
                _basicNeeds[i] = new BasicNeed(this, (NeedTypes)(i + _survivalNeeds.Length));
            }
        }

        public void AddActions(System.Collections.Generic.List<NeedActionBase> actions)
        {
            // When the queue is empty, the caller's list object itself becomes the queue instead
            // of being copied, so both refer to the same list afterwards; otherwise the actions
            // are appended in their given order.
            if (ActionQueue.Count == 0)
            {
                ActionQueue = actions;
            }
            else
            {
                foreach (NeedActionBase action in actions)
                {
                    ActionQueue.Add(action);
                }
            }
        }

        public void Update(GameTime gameTime, SimulTime polisTime)
        {
            foreach (Need need in _survivalNeeds)
            {
                need.Update(gameTime, polisTime);
            }
            foreach (Need need in _basicNeeds)
            {
                need.Update(gameTime, polisTime);
            }
        } 
    }
}

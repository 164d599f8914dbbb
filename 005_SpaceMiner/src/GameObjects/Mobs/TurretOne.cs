/*
 * A turret mob built on its own AnimatedModel made from the shared VENATOR model, which queues a
 * spawn sound when created. Its hostile range shrinks during the hours from dawn start to dusk
 * start. Its attack damage is a random multiplier with a rare boosted hit. Its sounds are chosen
 * at random by animation type and only queued; the base class's UpdateSound plays them later.
 * Bounds return a smaller offset box while idle and a larger box centred on the position's integer
 * cell otherwise.
 */
#region Usings

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CaldeLix.EntityObjects;
using CaldeLix.WorldModel;

using Prilerel;
using Prilerel.Primitive;
using Prilerel.Primitive.Animated;
using Prilerel.Audio;

using SpaceMiner.GameObjects;

#endregion

namespace SpaceMiner.GameObjects.Mobs
{
    public class TurretOne : AnimatedEntity
    {
        #region Constructors
        public TurretOne(int id, Vector3 pos)
        {
            Position = pos;
            _entityID = id;

            // Each turret wraps the shared VENATOR model in its own AnimatedModel instance.
            _model = new AnimatedModel((AnimatedModel)BaseModel.GetModel("VENATOR"));
            _entityType = (byte)SMEntityType.TURRET_ONE;
            (_model as AnimatedModel).setAnimationModel((_model as AnimatedModel), (_model as AnimatedModel).Clips[0]);
            // The spawn sound plays on the first UpdateSound after construction.
            queuedSound = SoundType.VENATOR_SPAWN;

            InitBaseStats();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets up the init stats for this mob.
        /// This stuff can change at runtime!
        /// </summary>
        public void InitBaseStats()
        {
            // GetHostileRange scales HostileRangeSq during the day, so changing this value changes
            // both the day and night ranges.
            HostileRangeSq = 625;
            RangedRangeSq = 400;
        }

        /// <summary>
        /// Make a new clone
        /// </summary>
        /// <returns></returns>
        public override EntityBase Clone()
        {
            // The constructor call already builds a new model and queues the spawn sound. The
            // initializer then swaps in this turret's model and shares the same frame arrays by
            // reference.
            TurretOne turretOne = new TurretOne(_entityID, Position)
            {
                CurrentAnimation = this.CurrentAnimation,
                LastAnimation = this.LastAnimation,
                LoopAnimation = this.LoopAnimation,
                AniFrameEnd = this.AniFrameEnd,
                AniFrameStart = this.AniFrameStart,
                DyingTimer = this.DyingTimer,
                TargetRotation = this.TargetRotation,
                _model = this._model,
            };
            return turretOne;
        }

        /// <summary>
        /// Make a new clone with a new position
        /// </summary>
        /// <param name="pos">POsition of the new clone</param>
        /// <returns></returns>
        public override EntityBase Clone(int id, Vector3 pos)
        {
            // The new turret gets default animation state and its own new model.
            TurretOne turretOne = new TurretOne(id, pos);
            return turretOne;
        }

        public override int GetHostileRange()
        {
            int hostileRange = HostileRangeSq;
            // The hour is truncated and both bounds are inclusive. During those hours 625 becomes
            // (int)(625 × 0.35) = 218.
            int thisTime = (int)GameWorld.GAMEWORLD.gameplayTime.TimeOfDay.TotalHours;
            if (thisTime >= GameWorld.DAWNSTART && thisTime <= GameWorld.DUSKSTART)
            {
                hostileRange = (int)((float)HostileRangeSq * 0.35f);
            }
            return hostileRange;
        }

        public override float GetAttackDamage()
        {
            // Next(80, 203) returns 80 to 202. Only 201 and 202 become 300 and queue the shoot
            // sound, so the result is 0.80 to 2.00, or 3.00 with a 2-in-123 chance.
            int chanceToHit = GlobalHelpers.GlobalRandom.Next(80, 203);
            if (chanceToHit > 200)
            {
                chanceToHit = 300;
                TriggerSound(SoundType.VENATOR_SHOOT);
            }
            return chanceToHit * 0.01f;
        }

        /// <summary>
        /// Mob has been killed
        /// </summary>
        public override void Die()
        {
            // Death is set not to loop, so the clip plays through once.
            CurrentAnimation = AnimationType.Death;
            TriggerSound(AnimationType.Death);
            LoopAnimation = false;
            // The kill is always credited to player one's logger.
            Player.PlayerOne.Logger.AddKill();
        }

        public override void TriggerSound(SoundType soundType)
        {
            // Only queues the sound; a sound already waiting is replaced.
            queuedSound = soundType;
        }

        public override void TriggerSound(AnimationType aniType)
        {
            // Attack: 25% scanning and 25% active, otherwise no sound. Run: 15% scanning and 10%
            // active. Death always queues one of three sounds. Other animation types queue
            // nothing.
            if (aniType == AnimationType.Attack)
            {
                int chanceToPlay = GlobalHelpers.GlobalRandom.Next(100);
                if (chanceToPlay < 25)
                    TriggerSound(SoundType.FX_SCANNING);
                else if (chanceToPlay < 50)
                    TriggerSound(SoundType.VENATOR_ACTIVE);
            }
            else if (aniType == AnimationType.Run)
            {
                int chanceToPlay = GlobalHelpers.GlobalRandom.Next(100);
                if (chanceToPlay < 15)
                    TriggerSound(SoundType.FX_SCANNING);
                else if (chanceToPlay < 25)
                    TriggerSound(SoundType.VENATOR_ACTIVE);
            }
            else if (aniType == AnimationType.Death)
            {
                int chanceToPlay = GlobalHelpers.GlobalRandom.Next(100);
                if (chanceToPlay < 25)
                    TriggerSound(SoundType.FX_SCANNING);
                else if (chanceToPlay < 50)
                    TriggerSound(SoundType.VENATOR_DESTROY);
                else
                    TriggerSound(SoundType.VENATOR_ACTIVE);
            }
        }

        public override BoundingBox Bounds()
        {
            BoundingBox box = new BoundingBox();

            if (CurrentAnimation == AnimationType.Idle)
            {
                // When idle, the box runs from the integer cell minus 0.2 to plus 1.2 on each
                // axis.
                box.Min = new Vector3i(Position).asVector3() - (Vector3.One * 0.2f);
                box.Max = box.Min + (Vector3.One * 1.4f);
            }
            else
            {
                // Otherwise the box is 2.2 wide, from the integer cell minus 1.1 to plus 1.1.
                box.Min = new Vector3i(Position).asVector3();
                box.Max = box.Min + (Vector3.One * 1.1f);
                box.Min = box.Min - (Vector3.One * 1.1f);
            }
            return box;
        }

        #endregion // Methods
    }
}

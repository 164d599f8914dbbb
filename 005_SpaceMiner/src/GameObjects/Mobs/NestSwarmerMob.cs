/*
 * An alien mob whose constructor loads its model, queues a breathing sound and sets a hostile
 * range of 20 stored squared. The range shrinks during day hours. Bites deal random damage with a
 * rare heavy hit. Death starts the death animation, picks a random death sound and counts a kill
 * for player one. TriggerSound only stores the chosen sound in queuedSound.
 */
#region Using Statements

using CaldeLix.EntityObjects;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Statistics;
using Prilerel.Audio;
using Prilerel.GameObjects;
using static Prilerel.GlobalHelpers;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.Util;

#endregion

namespace SpaceMiner.GameObjects.Mobs
{
    public class NestSwarmerMob : NonAnimatedEntity
    {
        public NestSwarmerMob(int id, Vector3 pos)
        {
            Position = pos; _entityID = id;
            _model = BaseModel.GetModel("NESTSWARMER");
            _entityType = (byte)SMEntityType.NESTSWARMER;

            queuedSound = SoundType.Alien_RoarBreath;
            InitBaseStats();
        }

        public void InitBaseStats()
        {
            // Stored squared, so 400 here means a distance of 20.
            HostileRangeSq = 20 * 20;//Higher value = further distance away
        }

        public override EntityBase Clone()
        {
            // Animation, dying timer, rotation and model are copied onto a mob with the same id
            // and position. The queued sound and hostile range come fresh from the constructor
            // instead.
            return new NestSwarmerMob(_entityID, Position)
                   {
                       CurrentAnimation = CurrentAnimation,
                       LastAnimation = LastAnimation,
                       LoopAnimation = LoopAnimation,
                       DyingTimer = DyingTimer,
                       TargetRotation = TargetRotation,
                       _model = _model,
                   };
        }

        /// <summary>
        /// This overload builds a fresh NestSwarmerMob with the given id and
        /// position.
        /// </summary>
        public override EntityBase Clone(int id, Vector3 pos)
        {
            return new NestSwarmerMob(id, pos);
        }


        //different values for day night

        public override int GetHostileRange()
        {

            int p = HostileRangeSq;
            int w = (int)GameWorld.GAMEWORLD.gameplayTime.TimeOfDay.TotalHours;
            // Whole hours are compared inclusively, so both the dawn-start and dusk-start hours
            // count as day.
            if (w >= GameWorld.DAWNSTART && w <= GameWorld.DUSKSTART)//time of day = day
            {
                // By day the squared range becomes 0.35 · 400 = 140, a distance of about 11.8
                // instead of 20.
                p = (int)(HostileRangeSq * 0.35f);
            }

            return p;
        }

        public override float GetAttackDamage()
        {
            // Next(80, 203) gives 80 to 202. Only 201 and 202 exceed 200, so about 2 rolls in 123
            // become a 300 hit that also queues the bite sound.
            int damage = GlobalRandom.Next(80, 203);
            if (damage > 200)
            {
                damage = 300;
                TriggerSound(SoundType.Alien_BiteAttack);
            }

            // Scaled by 0.01, so normal damage is 0.80 to 2.02 and the heavy hit is 3.00.
            return damage * 0.01f;
        }

        public override void Die()
        {
            CurrentAnimation = AnimationType.Death;
            TriggerSound(AnimationType.Death);
            LoopAnimation = false;
            Player.PlayerOne.Logger.AddKill();
        }

        public override void TriggerSound(SoundType soundType)
        {
            queuedSound = soundType;
        }

        public override void TriggerSound(AnimationType aniType)
        {
            if (aniType == AnimationType.Prowl)
            {
                int r = GlobalRandom.Next(100);
                // Prowl gives a 25% chance for each of two sounds, otherwise nothing. Attack uses
                // 15% and 10%. Death always queues one of three sounds, at 25%, 25% and 50%.
                if (r < 25) TriggerSound(SoundType.Alien_BackgroundChit0);
                else if (r < 50) TriggerSound(SoundType.Alien_ResponseNoise1);
            }
            else if (aniType == AnimationType.Attack)
            {
                int r = GlobalRandom.Next(100);
                if (r < 15) TriggerSound(SoundType.Alien_BackgroundChit0);
                else if (r < 25) TriggerSound(SoundType.Alien_ResponseNoise1);
            }
            else if (aniType == AnimationType.Death)
            {
                int r = GlobalRandom.Next(100);
                if (r < 25) TriggerSound(SoundType.Alien_BackgroundChit0);
                else if (r < 50) TriggerSound(SoundType.Alien_ResponseNoise2);
                else TriggerSound(SoundType.Alien_ResponseNoise1);
            }
        }

        public override BoundingBox Bounds()
        {
            BoundingBox bounds = new BoundingBox();
            if (CurrentAnimation == AnimationType.Idle)
            {
                // Position is converted to integer cell coordinates first. The idle box is a 1.4
                // cube running from 0.2 below to 1.2 above that corner on each axis.
                bounds.Min = new Vector3i(Position).asVector3() - (Vector3.One * 0.2f);
                bounds.Max = bounds.Min + (Vector3.One * 1.4f);
            }
            else
            {
                bounds.Min = new Vector3i(Position).asVector3();
                bounds.Max = bounds.Min + (Vector3.One * 2.2f);
                // Max is set from the corner before Min is moved, so the box runs from -1.1 to
                // +2.2 around the corner. That is 3.3 per side, much larger than the idle box.
                bounds.Min = bounds.Min - (Vector3.One * 1.1f);//changed for jump
            }

            return bounds;
        }

    }
}

/*
 * An animated hostile creature whose texture is picked from the biome at its spawn position and
 * whose ranges and animation frame spans are set in InitBaseStats. Sound works through a single
 * queued SoundType: the animation-based TriggerSound rolls random chances and funnels into the
 * SoundType overload, which overwrites queuedSound. Detection range shrinks during daytime hours,
 * and attack damage is a random multiplier with a rare heavy hit. UpdatePositionNetwork picks
 * Idle, Prowl or Run from how far the entity moved between network positions, then hands over to
 * the base update.
 */
using System;
using System.Linq;
using CaldeLix.EntityObjects;
using CaldeLix.WorldModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using static SpaceMiner.GameObjects.Player;
using static SpaceMiner.GameWorld;
using Prilerel.Primitive.Animated;
using Prilerel.Primitive.Animated.Primitive;
using Prilerel.Audio;
using SpaceMiner.XM_TerrainSystem;
using Prilerel.Primitive;
using static Prilerel.GlobalHelpers;

namespace SpaceMiner.GameObjects.Mobs
{
    public class HunterMob : AnimatedEntity
    {
        public HunterMob(int id, Vector3 pos)
        {
            Position = pos;
            _entityID = id;
			// A new AnimatedModel is built from the shared VENATOR model for this mob, and the
			// texture below is set on that instance.
			_model = new AnimatedModel((AnimatedModel)Prilerel.Primitive.BaseModel.GetModel("VENATOR"));
			// A zero position skips texturing, leaving m_texture as the new model has it.
			if (pos != Vector3.Zero)
			{
				NorriraBiome_TerrainSystem terrain = GameWorld.GAMEWORLD._terrainSystem as NorriraBiome_TerrainSystem; 
				if (terrain != null)
				{
					// Shifting by 4 turns world coordinates into the cell coordinates that
					// SelectBiome takes, with a range of 4 so IDs normally fall in 0–3.
					int biomeID = terrain.SelectBiome((int)pos.X >> 4, (int)pos.Z >> 4, 4);
					// The clamp keeps the index inside VenatorsByBiome even when SelectBiome
					// returns a negative ID, which C#'s % produces for negative keys.
					biomeID = Math.Max(0, Math.Min(biomeID, (int)NorriraBiome_TerrainSystem.BiomeType.Count-1));
					_model.m_texture = StaticResources.VenatorsByBiome[biomeID];
				}
				else
				{
					// Any terrain system other than the biome one gets the Craters texture.
					_model.m_texture = StaticResources.VenatorsByBiome[(int)NorriraBiome_TerrainSystem.BiomeType.Craters];
				}
			}

            _entityType = (byte)SMEntityType.HUNTER;
            (_model as AnimatedModel).setAnimationModel((_model as AnimatedModel), (_model as AnimatedModel).Clips[0]);
            queuedSound = SoundType.Venator;
            InitBaseStats();
        }

        public void InitBaseStats()
        {
            // Both ranges are squared distances: 625 is 25 units, and 3.5 is about 1.87 units.
            HostileRangeSq = 625;

            MeleeRangeSq = 3.5f;

            // Both arrays are indexed by AnimationType and sized for these five entries. Each pair
            // gives a start and end frame; for example, Attack runs from frame 80 to 130.
            AniFrameStart = new int[5];
            AniFrameStart[(int)AnimationType.Attack] = 80;
            AniFrameStart[(int)AnimationType.Death] = 450;
            AniFrameStart[(int)AnimationType.Idle] = 310;
            AniFrameStart[(int)AnimationType.Prowl] = 0;
            AniFrameStart[(int)AnimationType.Run] = 50;

            AniFrameEnd = new int[5];
            AniFrameEnd[(int)AnimationType.Attack] = 130;
            AniFrameEnd[(int)AnimationType.Death] = 500;
            AniFrameEnd[(int)AnimationType.Idle] = 450;
            AniFrameEnd[(int)AnimationType.Prowl] = 40;
            AniFrameEnd[(int)AnimationType.Run] = 70;     
        }

        public override EntityBase Clone()
        {
            // Builds a fresh mob, which makes a new model and reruns InitBaseStats, then
            // overwrites its animation state, timer, rotation, frame arrays and _model with this
            // instance's. The clone therefore shares the arrays and the model object with the
            // original.
            return new HunterMob(_entityID, Position) { CurrentAnimation = CurrentAnimation, LastAnimation = LastAnimation, LoopAnimation = LoopAnimation, AniFrameEnd = AniFrameEnd, AniFrameStart = AniFrameStart, DyingTimer = DyingTimer, TargetRotation = TargetRotation, _model = _model };
        }


        public override EntityBase Clone(int id, Vector3 pos)
        {
            // Unlike the parameterless Clone, this one returns a fresh mob that shares no state
            // with this instance.
            return new HunterMob(id, pos);
        }

        public override int GetHostileRange()
        {
            int range = HostileRangeSq;
            // Day is any whole hour from DAWNSTART through DUSKSTART inclusive. In that window the
            // squared range drops to 35%: 625 becomes 218, about 14.8 units instead of 25.
            int hour = (int)GameWorld.GAMEWORLD.gameplayTime.TimeOfDay.TotalHours;
            if (hour >= GameWorld.DAWNSTART && hour <= GameWorld.DUSKSTART)
                range = (int)(HostileRangeSq * 0.35f); // If Day, reduce the range of detection

            return range;
        }

        public override float GetAttackDamage()
        {
            // Next(80, 203) yields 80–202. The two values above 200 (2 of 123 outcomes) become 300
            // and queue an Ouch sound. All other rolls give a multiplier from 0.80 to 2.00 after
            // the 0.01 scale.
            int dmg = GlobalRandom.Next(80, 101 + 102);
            if (dmg > 200)
            {
                dmg = 300;
                TriggerSound(SoundType.Ouch);
            }
            return (float)dmg * .01f;
        }

        public override void Die()
        {
            // The death animation is set not to loop. Each call also counts one kill on
            // PlayerOne's logger.
            CurrentAnimation = AnimationType.Death;
            TriggerSound(AnimationType.Death);
            LoopAnimation = false;
            Player.PlayerOne.Logger.AddKill();
        }

        public override void TriggerSound(SoundType soundType)
        {
            // Only one sound is held, so this replaces any sound already queued.
            queuedSound = soundType;
        }

        public override void TriggerSound(AnimationType aniType)
        {
            // Only Attack, Run and Death can queue a sound; any other animation type queues
            // nothing.
            if (aniType == AnimationType.Attack)
            {
                int roll = GlobalRandom.Next(100);
                // 25% chance of a growl, 25% chance of an idle sound
                if (roll < 25)
                {
                    TriggerSound(SoundType.VenatorGrowl);
                }
                else if (roll < 50)
                {
                    TriggerSound(SoundType.VenatorIdle);
                }
            }
            else if (aniType == AnimationType.Run)
            {
                int roll = GlobalRandom.Next(100);
                // 15% chance of a growl, 10% chance of an idle sound
                if (roll < 15)
                {
                    TriggerSound(SoundType.VenatorGrowl);
                }
                else if (roll < 25)
                {
                    TriggerSound(SoundType.VenatorIdle);
                }
            }
            else if (aniType == AnimationType.Death)
            {
                // Death always queues a sound: growl on 0–24, death on 25–49, idle on 50–99.
                int roll = GlobalRandom.Next(100);
                // 25% chance of a growl, 25% chance of the death sound
                if (roll < 25)
                {
                    TriggerSound(SoundType.VenatorGrowl);
                }
                else if (roll < 50)
                {
                    TriggerSound(SoundType.VenatorDeath);
                }
                else
                {
                    TriggerSound(SoundType.VenatorIdle);
                }
            }
        }

        public override BoundingBox Bounds()
        {
            BoundingBox box = new BoundingBox();
            // The box is built around the integer point from Vector3i, not the exact position.
            // Idle gets a 1.4 cube starting 0.2 below that point; every other animation gets a 2.2
            // cube centred on it.
            if (CurrentAnimation == AnimationType.Idle)
            {
                box.Min = new Vector3i(Position).asVector3() - (Vector3.One * 0.2f);
                box.Max = box.Min + (Vector3.One * 1.4f);
            }
            else
            {
                box.Min = new Vector3i(Position).asVector3();
                box.Max = box.Min + (Vector3.One * 2.2f);
                box.Min = box.Min - (Vector3.One * 1.1f);
            }
            return box;
 
        }

        public override void UpdatePositionNetwork(GameTime gameTime)
        {
            // Calculate distance traveled since last update
            float dist = Vector3.DistanceSquared(Net_LastPositon, Net_TargetPosition);

            // Squared distance 0 means no movement, so Idle. A squared distance of 0.2 or more
            // (about 0.45 units) means Run, and anything in between means Prowl.
            if (dist <= 0)
            {
                // If the networked position is the same - then idle the entity
                if (CurrentAnimation != AnimationType.Idle)
                {
                    CurrentAnimation = AnimationType.Idle;
                }
            }
            else if (dist >= 0.2f)
            {
                // If the networked position is greater than the run distance threshold - then run the entity
                if (CurrentAnimation != AnimationType.Run)
                {
                    CurrentAnimation = AnimationType.Run;
                }
            }
            else
            {
                // Prowl the entity on every other condition
                if (CurrentAnimation != AnimationType.Prowl)
                {
                    CurrentAnimation = AnimationType.Prowl;
                }
            }

            // The base update runs only after the animation has been chosen from the same pair of
            // network positions.
            base.UpdatePositionNetwork(gameTime);
        }
    }
}

using System;
using System.Collections.Generic;
using CaldeLix.EntityObjects;
using static CaldeLix.WorldModel.LifeManager;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.GameObjects;
using Prilerel.Network;
using static Prilerel.Network.PrilerelNetworkHandler;
using Prilerel.ParticleSystems;

namespace SpaceMiner.GameObjects.Bullets
{
    /// <summary>
    /// System/manager for handling bullet creation, updates,
    /// and incremental destruction.
    /// </summary>
    class BulletSystem
    {
        /// <summary>
        /// Collection of active bullet objects.
        /// </summary>
        private static List<Bullet> _active_bullets = new List<Bullet>();

        /// <summary>
        /// Collection of bullet objects that were fired
        /// this update cycle.
        /// </summary>
        private static List<Bullet> _just_fired_bullets = new List<Bullet>();

        /// <summary>
        /// Collection of bullet objects that are no longer
        /// in the world and have been destroyed this update
        /// cycle. They remain static, to be used again.
        /// </summary>
        private static List<Bullet> _free_bullets = new List<Bullet>();

        /// <summary>
        /// Temporary collection each update cycle of entity
        /// objects which may be intersecting with some
        /// currently active bullet.
        /// </summary>
        private static EntityBase[] _mobIntersects = new EntityBase[100];

        /// <summary>
        /// Get a bullet object from the established
        /// queue or, if the queue is empty, create a
        /// new bullet object.
        /// </summary>
        /// <returns>One bullet object ready for use.</returns>
        private static Bullet GetBullet()
        {
            // Reuses pooled bullets before allocating new ones, to cut down on garbage.
            Bullet b = null;
            lock (_free_bullets)
            {
                if (_free_bullets.Count > 0)
                {
                    b = _free_bullets[0];
                    // Taking from the front shifts the whole list; the pool is small enough for
                    // this.
                    _free_bullets.RemoveAt(0);
                }
            }

            if (b == null)
            {
                b = new Bullet();
            }
            return b;
        }

        public static void FireBullet(
            Bullet.BulletType type,
            Vector3 start, Vector3 end_or_vel,
            bool hitVoxel, bool procIntersects)
        {
            var bullet = GetBullet();

            // Types not listed here are still queued, with whatever state the pooled object
            // already had.
            switch (type)
            {
                case Bullet.BulletType.PistolBullet:
                    bullet.Init_PistolBullet(start, end_or_vel, 1, hitVoxel, procIntersects);
                    break;
                case Bullet.BulletType.RifleBullet:
                    bullet.Init_RifleBullet(start, end_or_vel, 1, hitVoxel, procIntersects);
                    break;
                case Bullet.BulletType.MachineGunBullet:
                    bullet.Init_MachineGunBullet(start, end_or_vel, 1, hitVoxel, procIntersects);
                    break;
                case Bullet.BulletType.RocketBullet:
                    bullet.Init_RocketBullet(start, end_or_vel, 1, hitVoxel, procIntersects);
                    break;
                case Bullet.BulletType.Pick_0:
                    bullet.Init_PickBullet(start, end_or_vel, 1);
                    break;
            }

            lock (_just_fired_bullets)
            {
                // Bullets only become active on the next Update; a separate locked queue allows
                // firing from other threads.
                _just_fired_bullets.Add(bullet);
            }
            
        }


        public static void Update(
            GameTime gameTime,
            List<EntityBase> AIRenderList, 
            Vector3 playerPosition)
        {
            // With zero dt, bullets are not moved or expired, but intersections are still checked.
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            //If we have just fired bullets to add, do that.
            //This check is done so as to not pause the
            //update cycle for the duration of "lazy" methods
            //such as AIRenderList.Add/Enumeration.
            if (_just_fired_bullets.Count > 0)
            {
                lock (_just_fired_bullets)
                {
                    for (int i = 0; i < _just_fired_bullets.Count; i++)
                    {
                        _active_bullets.Add(_just_fired_bullets[i]);
                    }

                    //Done with the queue
                    _just_fired_bullets.Clear();
                }
            }

            //if we have been active for at some amount of
            //time, update the bullet logic.
            if (dt > 0)
            {
                //Loop through all bullets
                for (int i = 0; i < _active_bullets.Count; i++)
                {
                    _active_bullets[i].Update(dt);

                    //Bullet has been destroyed by the
                    //expiration of its life timer.
                    if (_active_bullets[i].CurrentLifeTime <= 0)
                    {
                        lock (_free_bullets)
                        {
                            _free_bullets.Add(_active_bullets[i]);
                        }
                        // Steps the index back so the element that shifted into slot i is not
                        // skipped.
                        _active_bullets.RemoveAt(i);
                        i--;
                    }
                }
            }

            //Now check for bullet-mob intersections.
            //This method has further early-escape
            //logic that saves on performance in
            //case there are no active bullets or
            //none that should illicit a hit from
            //a mob.
            BulletAIEntityIntersect(AIRenderList, playerPosition);
        }

        protected static void BulletAIEntityIntersect(
            List<EntityBase> AIRenderList,
            Vector3 playerPosition)
        {
            //If there are no active bullets, none of which
            //may want to generate a mob hit anyway.
            if (_active_bullets.Count == 0)
            {
                return;
            }

            //We'll be using these to mark positive
            //entity-intersect regions in terms
            //of world coordinate space. This will
            //allow us to only check for intersections
            //against SOME mobs.
            Vector3 min = Vector3.Zero, max = Vector3.Zero;
            // The box covers the whole path of every bullet that can hit mobs, from LastPosition
            // to CurrentPosition.
            bool set = false;

            //loop through all active bullets.
            foreach (var bullet in _active_bullets)
            {
                //Mobs don't HAVE to be intersected with.
                if (bullet.processIntersections)
                {
                    if (!set)
                    {
                        set = true;
                        min = max = bullet.CurrentPosition;
                    }

                    min = Vector3.Min(bullet.LastPosition,
                            Vector3.Min(min, bullet.CurrentPosition));
                    max = Vector3.Max(bullet.LastPosition,
                            Vector3.Max(max, bullet.CurrentPosition));
                }
            }

            //A bit of extra measure.
            min -= Vector3.One * 2.0f;
            // The 2-unit margin lets mobs whose center is just outside a path still be tested.
            max += Vector3.One * 2.0f;

            //No bullets that process mob intersections,
            //so break early.
            if (!set)
            {
                return;
            }
            
            //Now, loop through entities and note which
            //are within the intersection bounds. Limit our
            //search against them, then.
            int j = 0;
            // Only X and Z are tested; entities with a worldAvatar are excluded.
            foreach (var entity in AIRenderList)
            {
                if (entity.Position.X > min.X &&
                    entity.Position.X < max.X &&
                    entity.Position.Z > min.Z &&
                    entity.Position.Z < max.Z &&
                    entity.worldAvatar == null)
                {
                    // The array starts with 100 entries and doubles when it is full.
                    if (j == _mobIntersects.Length)
                    {
                        Array.Resize(ref _mobIntersects, j * 2);
                    }
                    _mobIntersects[j] = entity;
                    j++;
                }
            }

            //No mobs in the region, so break early.
            if (j == 0)
            {
                return;
            }

            //Declare a temporary raycast object.
            Ray                     r = new Ray();
            //Declare temporary normal and collision
            //intersection point.
            Vector3                 n = Vector3.Zero,
                                    c = Vector3.Zero,
                                    dif = Vector3.Zero;
            //Declare temporary variables for raycast
            //parameters.
            float                   d;
            //Flag second-level mobs intersect loop
            //to bullet hit generation.
            bool                    hitMob;

            //loop through all bullets
            foreach (var bullet in _active_bullets)
            {
                //If bullet wants to intersect with
                //any mobs.
                if (bullet.processIntersections)
                {
                    //Set the direction-of-travel
                    //for this bullet.
                    r.Position = bullet.LastPosition - playerPosition;
                    dif = bullet.CurrentPosition - bullet.LastPosition;
                    //And find the distance-of-travel.
                    d = dif.Length();
                    // A bullet that did not move gives d = 0, which makes the direction NaN.
                    r.Direction = dif / d;

                    //Flag second-level mob ray intersect
                    //loop to hit generation on successful
                    //intersect.
                    hitMob = false;

                    //Loop affected mobs that were found
                    //earlier.
                    for (int k = 0; k < j; k++)
                    {
                        // A bullet hits at most one mob per frame, the first one found in list
                        // order, not the closest.
                        var mob = _mobIntersects[k];

                        //If this bullet intersects
                        //the mob.
                        if (mob.Intersect(r, playerPosition, d, ref c, ref n))
                        {
                            //Inflict damage on the mob.
                            LifeSystem.DamageEntity(mob._entityID,
                                bullet.DType, bullet.DamageAmount,
                                Player.PlayerOne.UniqueId);

                            //Send hit info to the server or
                            //remote gamers.
                            if (NetworkHandler.IsNetworkGame)
                            {
                                var msg =
                                    SpaceMiner.Networking.NetMessages.Message_FireHit_Mob
                                        .PackMessage(
                                            Player.PlayerOne.UniqueId,
                                            mob._entityID, bullet.Type, 2);

                                // The message is sent reliably and broadcast to all players.
                                msg.Gamer_From = NetworkHandler.ThisGamer;
                                msg.Broadcast = true;

                                NetworkHandler.SendMessageR(msg);
                            }

                            hitMob = true;
                            break;
                        }
                    }

                    //If we hit the mob, then we
                    //should generate a bullet 
                    //hit.
                    if (hitMob)
                    {
                        //We don't want to search
                        //against this bullet next
                        //intersection pass.
                        bullet.processIntersections = false;
                        //As it already intersected
                        //with a mob, it should not
                        //be allowed to intersect with
                        //voxels.
                        bullet.HitVoxel = false;

                        //Generate bullet hit emitter.
                        bullet.EmitBulletHit(
                            c + playerPosition, n);

                        
                    }
                }
            }

            //Not necessary, but nice to clean up
            //array from this pass.
            Array.Clear(_mobIntersects, 0, j);
        }




        /// <summary>
        /// render all the bullets!
        /// </summary>
        public static void Render(Camera camera)
        {
            for (int i = 0; i < _active_bullets.Count; i++)
            {
                _active_bullets[i].Render(camera);
            }
        }


        /// <summary>
        /// Clear all the bulltes
        /// </summary>
        public static void Flush()
        {
            // Makes new lists instead of clearing them, dropping pooled bullets as well as active
            // ones.
            _active_bullets = new List<Bullet>();
            _just_fired_bullets = new List<Bullet>();
            _free_bullets = new List<Bullet>();
        }

    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Messaging;
using Prilerel.Primitive;
using Prilerel.Network;
using Prilerel.ContentProcessing;
using Prilerel.GameObjects;
using Prilerel.Logic.Encounters;

using CaldeLix.EntityObjects;
using CaldeLix.WorldSpace;

using CaldeLix.Networking.Mobs;

using CaldeLix.WorldModel.MenuSystem;

using CaldeLix.Audio;


namespace CaldeLix.WorldModel
{
    public class LifeManager : ManagerBase
    {   
        #region enums
        public enum DamageType
        {
            Pistol,
            MachineGun,
            Rifle,
            Rocket,
        }
        #endregion
        public static LifeManager LifeSystem = null;

        public static Vector3 ClientPos = new Vector3();

        public static int ClientID = 0;

        public static float LastDTsec = 0f;

        protected MobSpawnContainer _mobSpawnPointContainer = new MobSpawnContainer();

        private MobSpawnContainerSnapShot _mobSpawnSnapShot = new MobSpawnContainerSnapShot();

        private WorldAvatarListSnapShot _worldAvatarSnapShot = new WorldAvatarListSnapShot();

        public static bool PeacefulMode { get; set; }

        #region MobData

        protected List<EntityBase> Entities = new List<EntityBase>();

        public const float RELEASE_MOB_DISTANCE_SQR = 70*70;
        public const float SPAWN_MOB_DISTANCE_SQR = 50*50;

        protected List<EntityBase> RenderEntities = new List<EntityBase>();

        //turns to true if the RenderEntities list has been called to access since the last update
        //if this is true: content up in RenderEntities needs to get resent for a skin thread access
        protected bool _renderListAccessed = true;
        //mob direcotry an empty list indicates that we dont have a system running
        protected Dictionary<int, int> EntityOwnerDirectory = new Dictionary<int, int>();



        public int MOB_EntitiesSize = 0;
        #endregion

        private double _lastFlushSpawnsDT = 0.0;
        private const double FLUSH_MOB_SPAWN_INTERVAL_SEC = 60;
        //this is called by other threads, so we present it as a special object
        // we are assuming that we are doing ok with the asignment of this 
        // immutable collection
        #region mob spawning point control
        public void AddMobSpawnPoints(List< MobSpawnPoint> spawnPoints)
        {
            //we assume that another thread has double checked these positions
            this._mobSpawnPointContainer.InsertSpawnPoints(spawnPoints);
        }

        public void RemoveMobSpawnPoint(Vector3i spawnPointPosition)
        {
            this._mobSpawnPointContainer.RemoveSpawnPoint(spawnPointPosition);
        }
        #endregion


        #region Lifecycle
        public static void StartLifeSystem(int ownerId, Vector3 ownerPos, List<EntityBase> mobs)
        {
            LifeSystem = new LifeManager(true, ownerId, ownerPos, mobs);
            LifeSystem.Start(); //start regardless of local or not
        }

        public static void StopLifeSystem()
        {
            if (LifeSystem == null)
                return;
            LifeSystem.Stop();
            LifeSystem = null;
        }

        public LifeManager(bool threaded, int ownerId, Vector3 centerPos, List<EntityBase> mobs)
            : base("Life", threaded, 3)
        {
            ClientID = ownerId;
            ClientPos = centerPos;
            EntityBase.entityTypes = mobs;
        }

        public void Start()
        {
            base.StartManager(true);
            this._mobSpawnSnapShot = this._mobSpawnPointContainer.GetSnapShot();
        }

        public void Stop()
        {
            StopManager();
            this._mobSpawnPointContainer = null;
            this._mobSpawnSnapShot = null;
            this._worldAvatarSnapShot = null;
            lock (_renderEntitiesLock)
            {
                Entities = new List<EntityBase>();
                MOB_EntitiesSize = 0;
                RenderEntities = new List<EntityBase>();
                RenderEntitiesWild = new List<EntityBase>();
                _renderListAccessed = false;
                EntityOwnerDirectory = new Dictionary<int, int>();
            }
        }

        protected override bool DoWork()
        {
            try 
            {                    
                #region Process the AI state machines
              

                //create a copy of the actor system
                WorldAvatarList.WorldAvatars.CopyList(this._worldAvatarSnapShot);
                FlushMobSpawn();

                UpdateMobs();

                SpawnMobs();

                #endregion



                // LastDTsec was used by SpawnMobs above and is zeroed here. Imp_Update tasks run
                // below add the time that passed, so the next pass sees only the time since this
                // point.
                LastDTsec = 0;

                //swap task queue
                List<Action> swap;
                int i;

                // Swapping the two queues under the lock lets other threads keep queuing tasks
                // while this batch runs without the lock held. Tasks queued during the run wait
                // for the next DoWork.
                lock(_taskQueueLock)
                {
                    swap = _activeQueue;
                    _activeQueue = _taskQueue;
                    _taskQueue = swap;
                }
                for (i = 0; i < _activeQueue.Count; i++)
                {
                    try
                    {
                        _activeQueue[i]();
                    }
                    catch (Exception taskEx)
                    {
                        Console.WriteLine("Exception Caught in Life Manager {0}", taskEx.ToString());
                    }
                }
                _activeQueue.Clear();

            }
            catch (Exception e)
            {
                // Any exception outside a queued task ends this pass only. A task that throws is
                // logged and the remaining tasks still run before the queue is cleared.
                Console.WriteLine("Exception Caught in Life Manager {0}", e.ToString());
            }

            // The wait event is reset after each pass, so the thread sleeps until Update sets it
            // again.
            m_arEvent.Reset();
            return false;
        }

        // a temp list allocated on the stack of method UpdateMobs
        // this here is the swap
        private List<EntityBase> tempEntsSwap;
        private List<EntityBase> renderEntsSwap;
        private void UpdateMobs()
        {
            // In peaceful mode all mobs are dropped once, and the check on Count keeps this from
            // happening again every pass. The owner directory is replaced, not cleared, so other
            // code still holding the old dictionary does not see it change.
            if (PeacefulMode)
            {
                //we need to do one memory move to make sure no one is pointing to this data
                if (this.Entities.Count != 0)
                {
                    this.Entities.Clear();
                    MOB_EntitiesSize = 0;
                    lock (_renderEntitiesLock)
                    {
                        RenderEntities.Clear();
                        RenderEntitiesWild.Clear();
                    }
                    EntityOwnerDirectory = new Dictionary<int, int>();
                }
            }
            else
            {
                bool sendEntitiesBool = CheckSendEntities();

                int  count = 0;

                for (int i = 0; i < Entities.Count; i++)
                {

                    if (Entities[i].worldAvatar == null)
                    {
                        // The count covers only mobs with no worldAvatar, meaning mobs that are
                        // not player avatars, so MOB_EntitiesSize can be smaller than
                        // Entities.Count.
                        count++; //a work based count

                        Entities[i].Update(this._worldAvatarSnapShot);

                        // Only mobs this client controls are moved away or sent out. Mobs owned by
                        // others are updated from the network instead.
                        if (Entities[i]._clientControllerID == ClientID)
                        {
                            // The check uses the squared distance, so 4900 means 70 units. Beyond
                            // that, a client hands the mob back to the host, and the host hands it
                            // to another player or removes it.
                            if (Vector3.DistanceSquared(ClientPos, Entities[i].Position) > RELEASE_MOB_DISTANCE_SQR)
                            {
                                //pass up away if we are not the network game host;
                                if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame &&
                                    !PrilerelNetworkHandler.NetworkHandler.IsHost)
                                {
                                    NetworkMessage msg = MobReleaseMsg.PackMessage(Entities[i]);
                                    msg.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;
                                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
                                    //deregister entity
                                    Entities[i]._clientControllerID = 0;
                                }
                                else //we are the host. assign this entity a new home
                                {
                                    //ask the host to find a new owner for this mob
                                    //this routine will check for network games
                                    Imp_HostFindNewOwner(Entities[i]._entityID);
                                    // Stepping back makes the next pass revisit this same index,
                                    // because the owner change or removal above can shift or
                                    // replace the entity at i.
                                    i--; //this will reset the loop in case a new owner had to be designated
                                    //sinced a temp thread will return, and change the owner, look for staleness
                                    continue;
                                }
                            }
                            else if (sendEntitiesBool)
                            {
                                //send position and controller update
                                NetworkMessage msg = MobUpdateMsg.PackMessage(Entities[i]);
                                msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                                msg.Broadcast = true;
                                PrilerelNetworkHandler.NetworkHandler.SendMessageIO(msg);
                            }
                        }
                    }

                    // Entities whose DyingTimer has reached 2 are dropped here: they are cleaned
                    // and removed from the owner directory instead of being carried into the next
                    // list.
                    if (Entities[i].DyingTimer < 2)
                    {
                        tempEnts.Add(Entities[i]);
                    }
                    else
                    {
                        Entities[i].Clean();
                        Imp_DeRegisterEntity(Entities[i]._entityID);
                    }
                    
                }

                // Swap rather than copy: surviving entities become the live list and the old list
                // is recycled as the next pass's scratch list, so no new list is allocated per
                // update.
                tempEntsSwap = Entities;
                Entities = tempEnts;
                tempEnts = tempEntsSwap;
                tempEnts.Clear();
                tempEntsSwap = null;

                MOB_EntitiesSize = count;

                // The send flag is cleared only after a pass that actually sent. A request made
                // offline or with no remote gamers stays set until a send happens.
                if (sendEntitiesBool)
                {
                    sendEntities = false;
                }
            }

            // The render snapshot is rebuilt only after the render thread has taken the previous
            // one through GetRenderList, so the same lists are not swapped repeatedly while nobody
            // reads them.
            if (!this._renderListAccessed)
                return;
            this._renderListAccessed = false;
            for (int i = 0; i < this.Entities.Count; i++)
            {
                renderEntsTemp.Add(Entities[i]);
            }
            // Only the reference swap happens under the lock; the copy above is built outside it
            // so the render thread waits as little as possible.
            lock (_renderEntitiesLock)
            {
                renderEntsSwap = this.RenderEntities;
                this.RenderEntities = renderEntsTemp;
            }
            // The list the render thread no longer holds becomes the next scratch list, so the
            // three render lists keep rotating between the render and worker threads.
            renderEntsTemp = renderEntsSwap;
            renderEntsTemp.Clear();
            renderEntsSwap = null;
        }

        private void SpawnMobs()
        {
            this._mobSpawnPointContainer.UpdateSnapShot(this._mobSpawnSnapShot);
            for (int i = 0; i < this._mobSpawnSnapShot.MobSpawnPoints.Count; i++)
            {
                if (!PeacefulMode)
                {
                    // The LastDTsec value is in seconds and is converted here to milliseconds for
                    // the spawn point update.
                    this._mobSpawnSnapShot.MobSpawnPoints[i].Update((float)LastDTsec * 1000, this._worldAvatarSnapShot);
                }
            }
        }

        //if we ask to send entities, and we are online,
        //we will send them this round
        public void SendMobPositions()
        {
            sendEntities = true;
        }

        private bool sendEntities = false;
        private bool CheckSendEntities()
        {
            //if this is not a network game, return false
            if (!PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
                return false;
            //if there are not gamers we dont need to send entities
            if (PrilerelNetworkHandler.NetworkHandler.NumberOfRemoteGamers == 0)
                return false;
            //check if a thread pushed a flag
            return sendEntities;
        }

        private void FlushMobSpawn()
        {
            // Every 60 seconds or more of time gathered through Update, spawn points are culled
            // around the current client position.
            if (this._lastFlushSpawnsDT > FLUSH_MOB_SPAWN_INTERVAL_SEC)
            {
                this._mobSpawnPointContainer.CullSpawnPoints(new Vector3i(ClientPos));
                this._lastFlushSpawnsDT = 0;
            }
        }

        #endregion



        #region Rendering
        protected object _renderEntitiesLock = new object(); //our special lock
        //if we are going to do this more that 10 times per second (aka when the graphics is more than 10fps)
        //  its not possible for the life manager to run that fast
        //  thus there is no point in swapping back and forth
        // a second thread lock object will be used to prevent this crazyness
        protected List<EntityBase> RenderEntitiesWild = new List<EntityBase>();




        // a temp list allocated on the stack of method UpdateMobs
        // this here is the swap
        private List<EntityBase> renderEntsTemp = new List<EntityBase>();
        private List<EntityBase> tempEnts = new List<EntityBase>();
        private List<EntityBase> swap;
        /// <summary>
        /// this routine presents the render thread  with a copy of all 
        /// critical data from the life manager
        /// </summary>
        /// <returns>a list of entity base objects!</returns>
        public List<EntityBase> GetRenderList()
        {
            lock (_renderEntitiesLock)
            {
                //indicate gfx thread has received this data
                _renderListAccessed = true;
                // Handing back RenderEntitiesWild after the swap gives the caller the newest list,
                // and the other list becomes the worker's spare. The returned list must be treated
                // as read-only, because the worker swaps it back into use later.
                swap = RenderEntitiesWild;
                RenderEntitiesWild = RenderEntities;
                RenderEntities = swap;
                return RenderEntitiesWild;
            }
        }

        #endregion

        #region API

        /// <summary>
        /// searches for an EntityBase that controls the given gamer
        /// </summary>
        public EntityBase GetEntityFromWorldAvatar(WorldAvatar avatar)
        {
            //this.Entities list is only managed by the work thread so its thread safe
            for (int i = 0; i < this.Entities.Count; i++)
            {
                if (this.Entities[i].worldAvatar != null && this.Entities[i].worldAvatar == avatar)
                {
                    return this.Entities[i];
                }
            }
            return null;
        }

        public EntityBase GetEntityFromPlayerUniqueID(int uniqueId)
        {
            for (int i = 0; i < this.Entities.Count; i++)
            {
                if (this.Entities[i].worldAvatar != null && this.Entities[i].worldAvatar.UniqueId == uniqueId)
                {
                    return this.Entities[i];
                }
            }
            return null;
        }
        #endregion

        #region Task Methods

        private object _taskQueueLock = new object();
        private List<Action> _taskQueue = new List<Action>();
        private List<Action> _activeQueue = new List<Action>();
        public void Update(GameTime gameTime, Vector3 centerPos)
        {

            lock (_taskQueueLock)
            {
                _taskQueue.Add(() =>
                {
                    Imp_Update(gameTime.ElapsedGameTime.TotalSeconds, centerPos);
                });
            }
            m_arEvent.Set();
        }

        /// <summary>
        /// called by an external thread
        /// </summary>
        public void HostFindNewOwner(int entityID)
        {
            // A call made on the worker thread itself runs right away, because queuing it would
            // delay it by a whole pass. Calls from any other thread are queued.
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == this.m_threadID)
            {
                this.Imp_HostFindNewOwner(entityID);
                return;
            }
            lock (this._taskQueueLock)
            {
                this._taskQueue.Add(delegate
                {
                    this.Imp_HostFindNewOwner(entityID);
                });
            }
        }

        public void RemoveEntity(int entityID)
        {
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == this.m_threadID)
            {
                this.Imp_RemoveEntity(entityID);
                return;
            }
            lock (this._taskQueueLock)
            {
                this._taskQueue.Add(delegate
                {
                    this.Imp_RemoveEntity(entityID);
                });
            }
        }

        public void AddEntity(EntityBase entity)
        {
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == this.m_threadID)
            {
                this.Imp_AddEntity(entity);
                return;
            }
            lock (this._taskQueueLock)
            {
                this._taskQueue.Add(delegate
                {
                    this.Imp_AddEntity(entity);
                });
            }
        }

        public void NetworkUpdateEntity(MobUpdateMsg msg)
        {
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == this.m_threadID)
            {
                this.Imp_NetworkUpdateEntity(msg);
                return;
            }
            lock (this._taskQueueLock)
            {
                this._taskQueue.Add(delegate
                {
                    this.Imp_NetworkUpdateEntity(msg);
                });
            }
        }

        public void RegisterEntity(EntityBase entity)
        {
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == this.m_threadID)
            {
                this.Imp_RegisterEntity(entity);
                return;
            }
            lock (this._taskQueueLock)
            {
                this._taskQueue.Add(delegate
                {
                    this.Imp_RegisterEntity(entity);
                });
            }
        }

        public void ChangeEntityOwner(int entityId, int newOwnerId)
        {
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == this.m_threadID)
            {
                this.Imp_ChangeEntityOwner(entityId, newOwnerId);
                return;
            }
            lock (this._taskQueueLock)
            {
                this._taskQueue.Add(delegate
                {
                    this.Imp_ChangeEntityOwner(entityId, newOwnerId);
                });
            }
        }

        public void HostHandleSpawnRequest(byte eType, Vector3 pos, int uniqueId)
        {
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == this.m_threadID)
            {
                this.Imp_HostHandleSpawnRequest(eType, pos, uniqueId);
                return;
            }
            lock (this._taskQueueLock)
            {
                this._taskQueue.Add(delegate
                {
                    this.Imp_HostHandleSpawnRequest(eType, pos, uniqueId);
                });
            }
        }

        /// <summary>
        /// This one is always queued, even on the worker thread, so the mob appears only when the
        /// next batch runs.
        /// </summary>
        public void NetworkSpawnMob(int eType, Vector3 pos, int mobId, int uniqueId)
        {
            lock (this._taskQueueLock)
            {
                this._taskQueue.Add(delegate
                {
                    this.Imp_NetworkSpawnMob(eType, pos, mobId, uniqueId);
                });
            }
        }

        public void NetworkHitMob(int mobID, byte damage, int attackerID)
        {
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == this.m_threadID)
            {
                this.Imp_NetworkHitMob(mobID, damage, attackerID);
                return;
            }
            lock (this._taskQueueLock)
            {
                this._taskQueue.Add(delegate
                {
                    this.Imp_NetworkHitMob(mobID, damage, attackerID);
                });
            }
        }

        public void DamageEntity(int targetEntityID, DamageType type, byte amount, int attackerID)
        {
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == this.m_threadID)
            {
                this.Imp_DamageEntity(targetEntityID, type, amount, attackerID);
                return;
            }
            lock (this._taskQueueLock)
            {
                this._taskQueue.Add(delegate
                {
                    this.Imp_DamageEntity(targetEntityID, type, amount, attackerID);
                });
            }
        }

        public void BroadcastMobs()
        {
            lock (this._taskQueueLock)
            {
                this._taskQueue.Add(delegate
                {
                    this.Imp_BroadcastMobs();
                });
            }
        }

        public void RemovePlayer(WorldAvatar player)
        {
            lock (this._taskQueueLock)
            {
                this._taskQueue.Add(delegate
                {
                    this.Imp_RemovePlayer(player);
                });
            }
        }




        #endregion


        #region ray tracing
        public bool IntersectsWithMobs(Vector3 source, Vector3 direction, float _maxDistance
            , WorldAvatar caller)
        {
            bool hit = false;
            // Only the list last handed to the renderer is read here, and without a lock, so hits
            // are tested against that snapshot. The first box closer than _maxDistance ends the
            // search; it is not the nearest hit.
            for (int i = 0; i < this.RenderEntitiesWild.Count; i++)
            {
                BoundingBox bounds = RenderEntitiesWild[i].Bounds();
                Ray r = new Ray(source, direction);
                float? result = r.Intersects(bounds);
                if (result.HasValue)
                {
                    if (result.Value < _maxDistance)
                    {
                        _maxDistance = result.Value;
                        hit = true;
                        break;
                    }
                }
            }

            return hit;
        }
        #endregion



        #region Imp_Methods
        private void Imp_Update(double elapsed, Vector3 centerPos)
        {
            ClientPos = centerPos;
            this._lastFlushSpawnsDT += elapsed;
            LastDTsec += (float)elapsed;
        }
        /// <summary>
        /// creates a mob on this system.
        /// this manager has already determined that we are the host
        /// </summary>
        /// <returns>the entity base if successful</returns>
        private EntityBase Imp_NetworkSpawnMob(int eType, Vector3 pos, int mobId, int uniqueId)
        {

            //ignore this mob if we already know about it
            int test;
            // A mob ID already in the directory is ignored, so repeated spawn messages do not
            // create copies of the same mob.
            if (EntityOwnerDirectory.TryGetValue(mobId, out test))
                return null;

            EntityBase newMob;
            // An unknown type index makes this return null, and it throws only when a debugger is
            // attached.
            if (eType < EntityBase.entityTypes.Count)
            {
                newMob = EntityBase.entityTypes[eType].Clone(mobId, pos);
            }
            else
            {
                //cant handle the request
                if (System.Diagnostics.Debugger.IsAttached)
                    throw new IndexOutOfRangeException("eType specified for Mob Spawn was out of range of EntityBase._entityTypes"); 
                
                return null;
            }
            newMob.AssignClientController(uniqueId);
            this.Imp_AddEntity(newMob);
            return newMob;
        }






        #region imp EntityMethods





        public EntityBase Imp_FindEnity(int entityID)
        {
            for (int i = 0; i < this.Entities.Count; i++)
            {
                if (this.Entities[i]._entityID == entityID)
                {
                    return this.Entities[i];
                }
            }
            return null;
        }

        private void Imp_RemoveEntity(int entityId)
        {
            int temp;
            if (EntityOwnerDirectory.TryGetValue(entityId, out temp))
            {
                EntityOwnerDirectory.Remove(entityId);
            }
            for (int i = 0; i < Entities.Count; i++)
            {
                if (Entities[i]._entityID == entityId)
                {
                    Entities.Remove(Entities[i]);
                    return;
                }
            }
        }

        private void Imp_NetworkUpdateEntity(MobUpdateMsg msg)
        {
            int owner;
            EntityOwnerDirectory.TryGetValue(msg.mobID, out owner);
            //since we are assigned as owner for this entity,we do not need this network msg
            //the entity manager will be the source of truth for this entity untill we give it back
            if (owner == ClientID)
            {
                return;
            }


            for (int i = 0; i < Entities.Count; i++)
            {
                if (Entities[i]._entityID == msg.mobID)
                {
                    Entities[i].UpdateFromNetwork(msg);
                    return;
                }
            }
        }
        #endregion




        /// <summary>
        /// this method is called whenever a mob is released from a player or we need to find a new owner
        /// </summary>
        /// <param name="entityID"></param>
        /// <returns>true if a new controller was found, false if the entity was removed</returns>
        private bool Imp_HostFindNewOwner(int entityID)
        {
            EntityBase ent = Imp_FindEnity(entityID);
            if (ent == null)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    throw new Exception("trying to find a new owner for a non-existent entity");
                return false;
            }
            
            WorldAvatar closest = null;
            float closestDist = float.MaxValue;

            // Only players that are not bots and are inside the 70-unit release radius can become
            // owners; the closest one wins.
            for (int i = 0; i < this._worldAvatarSnapShot.Length; i++)
            {
                WorldAvatar a = this._worldAvatarSnapShot.UnsafeAccess(i);
                //we give this mob to a network player
                if (a != null && !a.Gamer.IsBot)
                {
                    float dis = Vector3.DistanceSquared(ent.Position, a.Position);
                    //get a player that is within the network bubble
                    if (dis < RELEASE_MOB_DISTANCE_SQR && dis < closestDist)
                    {
                        //this player is closer to the mob
                        closestDist = dis;
                        closest = a;
                    }
                }
            }

            // The new owner is recorded locally before the assign message goes out, so the next
            // pass already uses it.
            if (closest != null)
            {
                //this entity is within range of a network player, assign it to him
                this.Imp_ChangeEntityOwner(ent._entityID, closest.UniqueId);
                //send an assign message
                if (PrilerelNetworkHandler.NetworkHandler.NumberOfRemoteGamers > 0)
                {
                    NetworkMessage msg = MobAssignMsg.PackMessage(ent, closest.UniqueId);
                    msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                    msg.Gamer_To = null;
                    msg.Broadcast = true;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
                }
                return true;
            }

            //dissapear by default
            this.Imp_RemoveEntity(ent._entityID);
            //this should be executed in localconnection mode or single player

            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && 
                PrilerelNetworkHandler.NetworkHandler.NumberOfRemoteGamers > 0)
            {
                //send a message to have owner and host remove this entity
                NetworkMessage msg = MobAssignMsg.PackMessage(ent, -1);
                msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                msg.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
            }

            return false;
        }


        #region imp Entity Movement across space
        private void Imp_AddEntity(EntityBase entity)
        {
            Entities.Add(entity);
            Imp_RegisterEntity(entity);
        }

        private void Imp_RegisterEntity(EntityBase entity)
        {
            // Registration never overwrites an existing owner; Imp_ChangeEntityOwner is the one
            // that replaces it.
            if (!EntityOwnerDirectory.ContainsKey(entity._entityID))
            {
                EntityOwnerDirectory.Add(entity._entityID, entity._clientControllerID);
            }
        }

        private void Imp_DeRegisterEntity(int entityId)
        {
            int temp;
            if (EntityOwnerDirectory.TryGetValue(entityId, out temp))
            {
                EntityOwnerDirectory.Remove(entityId);
            }
        }

        private void Imp_ChangeEntityOwner(int entityId, int newOwnerId)
        {
            int temp;
            if (EntityOwnerDirectory.TryGetValue(entityId, out temp))
            {
                EntityOwnerDirectory.Remove(entityId);
            }
            // The entry is removed and then added again, so this works whether the ID was present
            // or not, and Add never throws for a duplicate.
            EntityOwnerDirectory.Add(entityId, newOwnerId);

            for (int i = 0; i < Entities.Count; i++)
            {
                if (Entities[i]._entityID == entityId)
                {
                    Entities[i].AssignClientController(newOwnerId);
                    return;
                }
            }
        }


        private void Imp_HostHandleSpawnRequest(byte eType, Vector3 pos, int uniqueId)
        {
            // Adding half a unit on x and z moves a block corner position to the middle of the
            // block.
            pos += new Vector3(.5f, 0, .5f);
            EntityBase ent = Imp_NetworkSpawnMob(eType, pos, EntityBase.GetNextID(), uniqueId);
            if (ent != null && PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
            {
                NetworkMessage msg = MobSpawnMsg.PackMessage(ent);
                msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                msg.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
            }
        }
        #endregion



        /// <summary>
        /// Hits from the network carry no weapon kind, so they are all treated as pistol damage.
        /// </summary>
        private void Imp_NetworkHitMob(int entityID, byte amount, int attackerID)
        {
            this.Imp_DamageEntity(entityID, DamageType.Pistol, amount, attackerID);
        }

        private void Imp_DamageEntity(int entityID, DamageType type, byte amount, int attackerID)
        {
            for (int i = 0; i < Entities.Count; i++)
            {
                if (Entities[i]._entityID == entityID)
                {
                    Imp_DamageEntity(Entities[i], type, amount, attackerID);
                    return;
                }
            }
        }

        private void Imp_DamageEntity(EntityBase eb, DamageType type, byte amount, int attackerID)
        {
            eb.DoDamage(type, amount, attackerID);
        }

        private void Imp_BroadcastMobs()
        {
            for (int i = 0; i < Entities.Count; i++)
            {
                if (Entities[i]._clientControllerID == ClientID)
                {
                    NetworkMessage msg = MobSpawnMsg.PackMessage(Entities[i]);
                    msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                    msg.Broadcast = true;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
                }
            }
        }

        private void Imp_RemovePlayer(WorldAvatar player)
        {
            int i;
            // Only the first avatar that matches is removed, and the loop stops there.
            for (i = 0; i < Entities.Count; i++)
            {
                if (Entities[i].worldAvatar != null)
                {
                    if (Entities[i].worldAvatar.UniqueId == player.UniqueId)
                    {
                        this.Imp_RemoveEntity(Entities[i]._entityID);
                        break; //we should never have an isntance where the player is controlling 2 avatars
                    }
                }
            }

            //scan through entities, any targeting this entity, tell them to retarget
            for (i = 0; i < Entities.Count; i++)
            {
                if (Entities[i]._stateMachine != null)
                {
                    if(Entities[i]._stateMachine.KillTarget != null)
                    {
                        // This assumes every kill target has a worldAvatar; a target without one
                        // would throw here.
                        if (Entities[i]._stateMachine.KillTarget.worldAvatar.UniqueId == player.UniqueId)
                        {
                            Entities[i].CancelTarget();
                        }
                    }
                }
            }

            // The loop goes over a copy, because Imp_HostFindNewOwner can remove entities from
            // Entities while it runs.
            List<EntityBase> aim_homeless = new List<EntityBase>();
            for (int j = 0; j < Entities.Count; j++)
            {
                 aim_homeless.Add(Entities[j]);
            }
            //find any entities that this player is controlling, and have another player gamer pick them up
            for (int j = 0; j < aim_homeless.Count; j++)
            {
                if (aim_homeless[j]._clientControllerID == player.UniqueId)
                {
                    this.Imp_HostFindNewOwner(aim_homeless[j]._entityID);
                }
            }
        }
        #endregion

    }
}

/*
 * Keeps placed and dropped items consistent between the local world and networked peers. Placing
 * and removing voxels go through SetVoxel and RemoveVoxel, which split into local-game, host and
 * client paths. The host applies a change and broadcasts it. A client applies the change at once,
 * asks the host, and gets back an ACK or a REWIND. Dropped items sit in a list that Update ages,
 * expires and animates, and pickups are confirmed by the host through a pending list. Edits that
 * arrive while their voxel is locked are queued and retried by NetworkReplay on each Update, and
 * items made by terrain generation on other threads are handed over under a lock and added to the
 * grid there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpaceMiner.GameObjects;
using Microsoft.Xna.Framework;
using Prilerel.Network;
using SpaceMiner.Networking.NetMessages;
using CaldeLix.WorldModel;
using Prilerel.RenderProcessors;
using Prilerel.TerrainSystem;
using Prilerel.Audio;
using Prilerel.Primitive;
using ZalbeTo;
using static Prilerel.GlobalHelpers;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.World;
using SpaceMiner.GameObjects.Items;
using VOXWorld = Prilerel.World.World;
using NetMessages = SpaceMiner.Networking.NetMessages;
using Items = SpaceMiner.GameObjects.Items;


namespace SpaceMiner
{
    /// <summary>
    /// Owns the item grid, the power grid, door frames, light colours and dropped items for one
    /// world. The network ID counter it hands out is static, so every instance shares it.
    /// </summary>
    public class WorldItems
    {

        /// <summary>
        /// Resets ID generation for a joining client: later IDs carry this player's UniqueId in the
        /// top bits and count up from 1.
        /// </summary>
        public void InitNetworkGameAsClient(Player player)
        {
            lock (_itemIDLock)
            {
                _playerID = player.UniqueId;
                _currentItemID = 1;
            }
        }


        /// <summary>
        /// Gives every dropped item already in the world a new network ID before hosting, so IDs
        /// from a local game don't clash with IDs that peers generate. The ID lock is held
        /// throughout so GetItemNetworkID can't interleave.
        /// </summary>
        public void InitNetworkGameAsHost(Player player)
        {
            lock (_itemIDLock)
            {
                _playerID = player.UniqueId;
                GameWorld.GAMEWORLD._bots.InitNetworkGameAsHost(player);
                _currentItemID = 1;
                foreach (BaseItem item in _droppedItems)
                {
                    // The top bits hold the owner player ID. An item made while _playerID was 0,
                    // for example in a local game, shows 0 here and is adopted by the host. E.g.
                    // host 3, counter 5: (3 << 24) + 5 = 50331653.
                    int itemId = item.NetworkId >> 24;
                    if (itemId == 0)
                    {
                        item.NetworkId = (_playerID << 24) + _currentItemID;
                    }
                    else
                    {
                        // Items that already name an owner keep it and only get a fresh counter
                        // value.
                        item.NetworkId = (itemId << 24) + _currentItemID;
                    }
                    _currentItemID++;
                }
            }
            // Called outside the ID lock, after the dropped items are renumbered.
            PowerGrid.ResetItemIDs_Host(_playerID);
        }

        /// <summary>
        /// Registers a placed item in the grid and the power grid, plus the door-frame and light
        /// bookkeeping. Null is ignored.
        /// </summary>
        private void AddItemToWorldGridItems(BaseItem item)
        {
            if(item == null) return;
            if (item is VoxelStackItem){ //The world only wants block types, and ignores stack items
                return;
            }
            ItemsInWorld.InsertItem(item);
            PowerGrid.Add(item);
            if (item.VoxType == VoxelType.DOOR_FRAME)
            {
                doorFrameList.Add(item as Items.DoorFrame);
            }

            if (item.VoxType == VoxelType.LIGHT)
            {
                lock (_itemLightsLock)
                {
                    // Light colours are keyed by the same key VoxelLock uses, so SyncLights can
                    // look them up from voxel positions.
                    long key = VoxelLock.GetLockKey(item.Position);
                    itemLights[key] = (item as LightDisk).Color;
                }
            }
        }

        /// <summary>
        /// Undoes AddItemToWorldGridItems for whatever item sits at the position and returns it.
        /// Returns null when the grid has none, so callers can fall back to ItemFactory.
        /// </summary>
        private BaseItem RemoveItemInGrid(Prilerel.Primitive.Vector3i position, PrilerelNetworkGamer actingGamer)
        {
            BaseItem item = ItemsInWorld.FindItem(position);
            if (item != null)
            {
                ItemsInWorld.RemoveItem(item);
                PowerGrid.Remove(item);
                if (item.VoxType == VoxelType.DOOR_FRAME)
                {
                    Items.DoorFrame dfitem = item as Items.DoorFrame;
                    if (dfitem != null)
                    {
                        // The flag tells ClearDoor whether this machine's own gamer did the
                        // removal rather than a remote one.
                        dfitem.ClearDoor(actingGamer.UniqueID == PrilerelNetworkHandler.NetworkHandler.ThisGamer.UniqueID);
                        doorFrameList.Remove(dfitem);
                    }
                }

                if (item.VoxType == VoxelType.LIGHT)
                {
                    lock (_itemLightsLock)
                    {
                        long key = VoxelLock.GetLockKey(item.Position);
                        itemLights.Remove(key);
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Registers a nest-hunter spawn point when the codex flags the voxel type as a mob spawn;
        /// other types do nothing. The byte indexes IsMobSpawn directly.
        /// </summary>
        private void AddMobSpawn(Prilerel.Primitive.Vector3i position, byte voxelType)
        {
            if (VET_TerrainSystem._voxelCodex.IsMobSpawn[voxelType])
            {
                
                MobSpawnPoint msp = new MobSpawnPointNestHunter(position, false);
                LifeManager.LifeSystem.AddMobSpawnPoints(new List<MobSpawnPoint>() { msp });
            }
        }

        /// <summary>
        /// Mirror of AddMobSpawn: removes the spawn point only when the codex flags the type.
        /// Callers must pass the type that was there, not NONE.
        /// </summary>
        private void RemoveMobSpawn(Prilerel.Primitive.Vector3i position, byte voxelType)
        {
            if (VET_TerrainSystem._voxelCodex.IsMobSpawn[voxelType])
            {
                LifeManager.LifeSystem.RemoveMobSpawnPoint(position);
            }
        }


        /// <summary>
        /// Used when loading a save: placed items go straight into the grid with no locks, change
        /// log or network traffic.
        /// </summary>
        public void LoadItem_FromDeserializedList(BaseItem item)
        {
            AddItemToWorldGridItems(item);
        }

        public void LoadDroppedItem_FromDeserializeList(BaseItem item)
        {
            // Expiration is recomputed from the current gameplay time, so a loaded dropped item
            // gets its full lifetime again rather than the saved one.
            item.Expiration = GameWorld.GAMEWORLD.gameplayTime.AddMinutes(item.ExpirationMinutes);
            _droppedItems.Add(item);
        }


        public int DroppedItemCount
        {
            get { return _droppedItems.Count;}
        }

        public BaseItem DroppedItem(int index)
        {
            // The index points into the live list and is valid only until the dropped items next
            // change.
            return _droppedItems[index];
        }

        /// <summary>
        /// Returns a new list holding the same item references, so callers can iterate while
        /// _droppedItems changes.
        /// </summary>
        public List<BaseItem> GetDroppedItemsAsList()
        {
            List<BaseItem> items = new List<BaseItem>();
            foreach (BaseItem itm in _droppedItems)
            {
                items.Add(itm);
            }
            return items;
        }
        
        public void MaybePickupItem(Player player, DateTime gameplayTime)
        {
            int count = _droppedItems.Count;
            // Walks the dropped items backwards so RemoveAt(i) doesn't shift items still to be
            // visited.
            for (int i = count-1; i >= 0; i--)
            {
                BaseItem item = _droppedItems[i];
                // Pickup needs the player within sqrt(3), about 1.73 units (squared distance below
                // 3), and the item must have lain more than five gameplay minutes. Expiration is
                // drop time plus ExpirationMinutes, so the test reduces to drop time + 5 minutes <
                // gameplayTime. With 10 minutes and a drop at 12:00, expiration is 12:10. At 12:03
                // the bound is 12:08 and fails; at 12:06 it is 12:11 and passes.
                if (Vector3.DistanceSquared(item.fPosition, player.Position) < 3
                    && item.Expiration < gameplayTime.AddMinutes(item.ExpirationMinutes - 5))
                {
                    if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
                    {
                        if (PrilerelNetworkHandler.NetworkHandler.IsHost)
                        {
                            // The host decides by itself: the item leaves the list only if the
                            // inventory accepts it, otherwise it stays on the ground.
                            if (player.AddToInventory(item))
                            {
                                AudioManager.PlaySound(SoundType.DigUp);
                                _droppedItems.RemoveAt(i);
                                //picked up by the host: the joiners delete their copy
                                NetworkMessage deleteMessage = NetMessages.DropItemMessage_Delete.PackMessage((BaseItem)item);
                                deleteMessage.Broadcast = true;
                                deleteMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                                PrilerelNetworkHandler.NetworkHandler.SendMessageR(deleteMessage);
                                // Items held in an inventory carry ID 0. A new ID is assigned by
                                // Drop or SetVoxel when the item leaves it.
                                item.NetworkId = 0;
                            }
                        }
                        else
                        {
                            //send pickup message to host as pending
                            _droppedItems.RemoveAt(i);
                            // The item is parked in _pickupPending rather than given to the
                            // player. It reaches the inventory only through
                            // DropItem_ACK_FromNetwork, and a rewind or delete removes it from the
                            // pending list.
                            _pickupPending.Add((BaseItem)item);
                            NetworkMessage takeItemMessage = NetMessages.DropItemMessage_PickUp.PackMessage((BaseItem)item);
                            takeItemMessage.Gamer_From = player.Gamer;
                            takeItemMessage.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;
                            PrilerelNetworkHandler.NetworkHandler.SendMessageR(takeItemMessage);
                        }
                    }
                    else
                    {
                        // In a local game the ID is cleared before trying the inventory. If the
                        // inventory refuses, the item stays on the ground with ID 0.
                        item.NetworkId = 0;
                        if (player.AddToInventory(item))
                        {
                            AudioManager.PlaySound(SoundType.DigUp);
                            _droppedItems.RemoveAt(i);
                        }
                    }
                }
            }
        }

        public void DropList(IEnumerable<BaseItem> items, Vector3 position, Vector3 launchVector, DateTime gameplayTime)
        {
            // Drops each item in turn; Drop gives each its own ID and its own random lift and
            // speed.
            foreach (BaseItem item in items)
            {
                Drop(item, position, launchVector, gameplayTime);
            }
        }

        public void Drop(BaseItem item, Vector3 position, Vector3 launchVector, DateTime gameplayTime)
        {
            if (item == null) return;
            // Every drop takes a fresh network ID first, even in a local game, so the host and
            // peers can match later delete, pickup and ACK messages by ID.
            item.NetworkId = GetItemNetworkID();

            // Adds a random lift of 0 to 0.5 upward and scales the launch vector by a random
            // factor between 2 and 5. The randomised values are what get sent, so every peer sees
            // the same arc.
            position += Vector3.Up * (float)(GlobalRandom.NextDouble() / 2.0);
            launchVector *= (float)(2.0 + GlobalRandom.NextDouble() * 3.0);
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
            {
                if (PrilerelNetworkHandler.NetworkHandler.IsHost)
                {
                    // The host broadcasts the drop, then adds its own copy.
                    NetworkMessage dropMessage = NetMessages.DropItemMessage_Drop.PackMessage(item, position, launchVector);
                    dropMessage.Broadcast = true;
                    dropMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                    dropMessage.Gamer_To = null;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(dropMessage);

                    DropItem_Local(item, position, launchVector, gameplayTime);
                }
                else
                {
                    // A client only sends the drop to the host and adds nothing locally. Its list
                    // gains the item when a drop message is handled by DropItem_DROP_FromNetwork.
                    NetworkMessage dropMessage = NetMessages.DropItemMessage_Drop.PackMessage(item, position, launchVector);
                    dropMessage.Broadcast = false;
                    dropMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                    dropMessage.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(dropMessage);
                }
            }
            else
            {
                DropItem_Local(item, position, launchVector, gameplayTime);
            }
        }
        /// <summary>
        /// Turns the item into a free world object: no owner, a new expiry from gameplayTime, a
        /// random spin between 0 and pi, and a grid position taken from the float position.
        /// </summary>
        private void DropItem_Local(BaseItem item, Vector3 position, Vector3 velocity, DateTime gameplayTime)
        {
                if (item == null) return;
                item.SetOwner(null);
                item.Expiration = gameplayTime.AddMinutes(item.ExpirationMinutes);

                item.Velocity = velocity;
                item.fPosition = position;
                item.Rotation = (float)GlobalRandom.NextDouble() * (float)Math.PI;
                // Position holds the voxel-grid copy of fPosition, which DrawWorldItems uses for
                // culling.
                item.Position = new Prilerel.Primitive.Vector3i(item.fPosition);
                _droppedItems.Add(item);
        }
        /// <summary>
        /// On the host, a client's drop is relayed to everyone before being added locally. On a
        /// client, the host's broadcast is simply added.
        /// </summary>
        public void DropItem_DROP_FromNetwork(DropItemMessage_Drop dropMsg, PrilerelNetworkGamer from, DateTime gameplayTime)
        {
            if(PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                NetworkMessage dropMessage = NetMessages.DropItemMessage_Drop.PackMessage(dropMsg.item, dropMsg.fPosition, dropMsg.velocity);
                dropMessage.Broadcast = true;
                dropMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                dropMessage.Gamer_To = null;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(dropMessage);
            }
            DropItem_Local(dropMsg.item, dropMsg.fPosition, dropMsg.velocity, gameplayTime);
        }


        /// <summary>
        /// Removes the matching ID from both the dropped list and the pending list. An unknown ID
        /// changes nothing.
        /// </summary>
        public void DropItem_DELETE_FromNetwork(DropItemMessage_Delete deleteMsg)
        {
            //find and remove the item
            for (int i = 0; i < _droppedItems.Count; i++)
            {
                if (_droppedItems[i].NetworkId == deleteMsg.NetworkId)
                {
                    _droppedItems.RemoveAt(i);
                    break;
                }
            }
            for (int i = 0; i < _pickupPending.Count; i++)
            {
                if (_pickupPending[i].NetworkId == deleteMsg.NetworkId)
                {
                    _pickupPending.RemoveAt(i);
                    return;
                }
            }
        }
        /// <summary>
        /// Host side of a client's pickup. The first request whose ID is still in the dropped list
        /// wins, and the item is removed at once, so a second request for the same ID gets a
        /// rewind.
        /// </summary>
        public void DropItem_PICKUP_FromNetwork(DropItemMessage_PickUp pickupMsg, PrilerelNetworkGamer from)
        {
            BaseItem msgItem = null;
            int foundIndex = 0;
            for (foundIndex = 0; foundIndex < _droppedItems.Count; foundIndex++)
            {
                if (_droppedItems[foundIndex].NetworkId == pickupMsg.NetworkId)
                {
                    msgItem = _droppedItems[foundIndex];
                    _droppedItems.RemoveAt(foundIndex);
                    break;
                }
            }
            if (msgItem != null)
            {
                // The ACK is broadcast and names the picker, so every peer removes the item and
                // only the picker adds it to its inventory.
                NetworkMessage ackMessage = NetMessages.DropItemMessage_ACK.PackMessage(msgItem, from.UniqueID);
                ackMessage.Broadcast = true;
                ackMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(ackMessage);
            }
            else
            {
                NetworkMessage rewindMessage = NetMessages.DropItemMessage_Rewind.PackMessage(pickupMsg.NetworkId);
                rewindMessage.Gamer_To = from;
                rewindMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(rewindMessage);
            }
        }
        /// <summary>
        /// Searches both lists because the picker holds the item in _pickupPending while other
        /// peers still hold it in _droppedItems. A peer that has it in neither ignores the message.
        /// </summary>
        public void DropItem_ACK_FromNetwork(DropItemMessage_ACK ackMsg, DateTime gamePlayTime)
        {
            BaseItem msgItem = null;
            for (int i = 0; i < _droppedItems.Count; i++)
            {
                if (_droppedItems[i].NetworkId == ackMsg.NetworkId)
                {
                    msgItem = _droppedItems[i];
                    _droppedItems.RemoveAt(i);
                    break;
                }
            }
            for (int i = 0; i < _pickupPending.Count; i++)
            {
                if (_pickupPending[i].NetworkId == ackMsg.NetworkId)
                {
                    msgItem = _pickupPending[i];
                    _pickupPending.RemoveAt(i);
                    break;
                }
            }
            if (msgItem == null)
            {
                return;
            }
            if (ackMsg.AckToThisPlayerUniqueId == Player.PlayerOne.UniqueId)
            {
                // Cleared before the inventory call so held items carry ID 0, as in
                // MaybePickupItem.
                msgItem.NetworkId = 0;
                if (Player.PlayerOne.AddToInventory(msgItem))
                {
                    AudioManager.PlaySound(SoundType.DigUp);
                }
                else
                {
                    //player expecting to ack his own pickup, but inventory full, drop item
                    Player.PlayerOne.Drop(msgItem);
                }
            }
        }
        /// <summary>
        /// Discards the pending entry for a refused pickup. The item isn't put back into the
        /// dropped list here.
        /// </summary>
        public void DropItem_REWIND_FromNetwork(DropItemMessage_Rewind rewindMessage)
        {
            //find and remove the pending item
            for (int i = 0; i < _pickupPending.Count; i++)
            {
                if (_pickupPending[i].NetworkId == rewindMessage.NetworkId)
                {
                    _pickupPending.RemoveAt(i);
                    return;
                }
            }
        }


        public void Update(GameTime gameTime, DateTime gameplayTime)
        {
            // Only the host, or a local game, ages items out. A client just animates its copies
            // and waits for the host's delete messages.
            if (!PrilerelNetworkHandler.NetworkHandler.IsNetworkGame ||
                PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                for (int i = _droppedItems.Count - 1; i >= 0; i--)
                {
                    _droppedItems[i].Update(gameTime);
                    // Expired items are removed and a delete is broadcast so joiners drop their
                    // copies too.
                    if (_droppedItems[i].Expiration < gameplayTime)
                    {
                        BaseItem itm = _droppedItems[i];
                        _droppedItems.RemoveAt(i);

                        NetworkMessage expireMessage = NetMessages.DropItemMessage_Delete.PackMessage(itm);
                        expireMessage.Broadcast = true;
                        expireMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                        PrilerelNetworkHandler.NetworkHandler.SendMessageR(expireMessage);
                    }
                }
            }
            else
            {
                for (int i = _droppedItems.Count - 1; i >= 0; i--)
                {
                    _droppedItems[i].Update(gameTime);
                }
            }

            foreach (Items.DoorFrame dframe in doorFrameList)
            {
                dframe.Update(gameTime);
            }
            // Queued network edits are retried first, so any commands they allocate are already
            // issued when FinalizeCommands runs. Terrain-generated items are added after that.
            NetworkReplay();
            SetVoxelCommand.FinalizeCommands();
            UpdateTerrainGenItems();
        }

        /// <summary>
        /// Retries edits whose voxel was locked when they arrived, removals before placements. Only
        /// entries present at the start are processed: failures are appended to the end and survive
        /// the RemoveRange. E.g. [A, B] with A failing becomes [A, B, A], then RemoveRange(0, 2)
        /// leaves [A] for the next Update.
        /// </summary>
        private void NetworkReplay()
        {
            int count = _networkReplayRemoveList.Count;
            if (count != 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (!RemoveVoxel_FromHost(_networkReplayRemoveList[i]))
                    {
                        _networkReplayRemoveList.Add(_networkReplayRemoveList[i]);
                    }
                }
                _networkReplayRemoveList.RemoveRange(0, count);
            }
            count = _networkReplayList.Count;
            if (count != 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // With the host as sender, SetVoxel_FromNetwork re-adds a failed placement to
                    // _networkReplayList by itself, past the count captured above.
                    SetVoxel_FromNetwork(_networkReplayList[i], PrilerelNetworkHandler.NetworkHandler.Host);
                }
                _networkReplayList.RemoveRange(0, count);
            }
        }

        /// <summary>
        /// Terrain generation adds items from other threads. The Count check outside the lock skips
        /// the common empty case. Swapping in a new list keeps the lock short, and the grid updates
        /// then run outside it.
        /// </summary>
        private void UpdateTerrainGenItems()
        {
            if (_terrainGenItems.Count != 0)
            {
                List<VoxelTypeItem> items;
                lock (_tlock)
                {
                    items = _terrainGenItems;
                    _terrainGenItems = new List<VoxelTypeItem>();
                }
                foreach (VoxelTypeItem item in items)
                {
                    AddItemToWorldGridItems(item);
                }
            }
        }
        /// <summary>
        /// Called for items produced by terrain generation. A client only forwards the item to the
        /// host and reports success. The host, or a local game, locks the voxel, logs it, queues it
        /// for UpdateTerrainGenItems and, when hosting, broadcasts it. Returns false only when the
        /// voxel lock is refused.
        /// </summary>
        public bool TerrainGenItem(VoxelTypeItem item)
        {
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && !PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                NetworkMessage genItemMessage = NetMessages.TerraingGenMessage_NotifyHost.PackMessage(item);
                genItemMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                genItemMessage.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(genItemMessage);
                return true;
            }
            long key = VoxelLock.GetLockKey(item.Position);
            if (!VoxelLock.LockVoxel(key, (byte)item.VoxType))
            {
                return false;
            }
            VLockChangeLog.LogChange(item.Position.X, item.Position.Y, item.Position.Z, (byte)item.VoxType);
            lock (_tlock)
            {
                _terrainGenItems.Add(item);
            }
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                NetworkMessage genItemMessage = NetMessages.TerraingGenMessage_NotifyClient.PackMessage(item);
                genItemMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                genItemMessage.Broadcast = true;
                genItemMessage.Gamer_To = null;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(genItemMessage);
            }                            
            // The voxel lock is held across queuing and broadcasting and released just before
            // returning.
            VoxelLock.UnLockVoxel(key);
            return true;
        }

        /// <summary>
        /// Client side of the host's terrain item broadcast: the same lock, log and queue steps as
        /// TerrainGenItem, without sending anything. If the voxel is locked, the item is dropped
        /// silently.
        /// </summary>
        public void TerrainGen_UpdateClient(TerraingGenMessage_NotifyClient msg)
        {
            VoxelTypeItem item = msg.item as VoxelTypeItem;
            if (item == null)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    throw new Exception("TerrainGen_UpdateClient received non VoxelTypeItem!");
                }
                return; //if no debugger is attached, ignore attributes that are missing on arrival
            }
            long key = VoxelLock.GetLockKey(item.Position);
            if (!VoxelLock.LockVoxel(key, (byte)item.VoxType))
            {
                return;
            }
            VLockChangeLog.LogChange(item.Position.X, item.Position.Y, item.Position.Z, (byte)item.VoxType);
            lock (_tlock)
            {
                _terrainGenItems.Add(item);
            }
            VoxelLock.UnLockVoxel(key);            
        }

        /// <summary>
        /// Host side of a client's terrain item: applied like TerrainGenItem and rebroadcast to all
        /// peers while the voxel lock is held. If the voxel is locked, the item is dropped without
        /// reply.
        /// </summary>
        public void TerrainGen_NotifyHost(TerraingGenMessage_NotifyHost msg)
        {
            VoxelTypeItem item = msg.item as VoxelTypeItem;
            if (item == null)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    throw new Exception("TerrainGen_UpdateClient received non VoxelTypeItem!");
                }
                return; //if no debugger is attached, ignore attributes that are missing on arrival
            }
            long key = VoxelLock.GetLockKey(item.Position);
            if (!VoxelLock.LockVoxel(key, (byte)item.VoxType))
            {
                return;
            }
            VLockChangeLog.LogChange(item.Position.X, item.Position.Y, item.Position.Z, (byte)item.VoxType);
            lock (_tlock)
            {
                _terrainGenItems.Add(item);
            }
            NetworkMessage genItemMessage = NetMessages.TerraingGenMessage_NotifyClient.PackMessage(item);
            genItemMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
            genItemMessage.Broadcast = true;
            genItemMessage.Gamer_To = null;
            PrilerelNetworkHandler.NetworkHandler.SendMessageR(genItemMessage);
            VoxelLock.UnLockVoxel(key);

        }

        /// <summary>
        /// Copies the colours of light items at the given positions into vlock as light sources;
        /// positions without a stored light are skipped. Holding the light lock stops adds and
        /// removes from changing the dictionary mid-loop.
        /// </summary>
        public void SyncLights(VLockData vlock, List<Prilerel.Primitive.Vector3i> itemVects)
        {
            lock (_itemLightsLock)
            {
                foreach (Prilerel.Primitive.Vector3i vect in itemVects)
                {
                    long key = VoxelLock.GetLockKey(vect);

                    Prilerel.Primitive.Vector3b color;
                    if (itemLights.TryGetValue(key, out color))
                    {
                        VoxLight light = new VoxLight() { 
                            Position = vect,
                            VoxType = (byte)VoxelType.LIGHT,
                            Color = color
                        };
                        vlock.SetLightSource(light);
                    }
                }
            } 
        }

        /// <summary>
        /// Draws each dropped item as a dot offset from Player.PlayerOne, using world X and Z as
        /// map coordinates, then lets the grid draw the placed items.
        /// </summary>
        public void MiniMapRender(Vector3 playerPosition, SpriteBatch mapTarget, Vector2 center)
        {
            int count = DroppedItemCount;
            for (int i = 0; i < count; i++)
            {
                BaseItem item = DroppedItem(i);
                Vector3 offset = item.Location - Player.PlayerOne.Position;
                mapTarget.Draw(MapItem._mapDotEmpty, center + new Vector2(offset.X, offset.Z), null, Color.OrangeRed, 0f,
                               new Vector2(MapItem._mapDot.Width / 2f, MapItem._mapDot.Height / 2f), 1f, SpriteEffects.None, 0f);
            }
            ItemsInWorld.MiniMapRender(playerPosition, mapTarget, center);
        }

        public void DrawWorldItems(GameTime gameTime, Player player,
                                   float brightness, Frustrum drawFrustrum)
        {
            Prilerel.Camera camera = player.PlayerController.Camera;
            Vector3 frustrum_center = player.Position;

            foreach (BaseItem item in _droppedItems)
            {
                // The cull test uses positions relative to the player, with 3 as the size
                // argument.
                if (drawFrustrum.CullTest(item.Position.asVector3() - frustrum_center, 3) != Frustrum.CullResult.Outside)
                {
                    item.Draw(camera.viewMatrix, camera.projectionMatrix, camera.position, gameTime, brightness);
                }
            }

            ItemsInWorld.DrawWorldItems(gameTime, player, brightness, drawFrustrum);
        }

        /// <summary>
        /// Temporary public access to the world to change block types.
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="vType"></param>
        /// <returns></returns>
        public bool SetVoxelForced_FromDoor(Prilerel.Primitive.Vector3i pos, ZalbeTo.VoxelType vType, VoxelTypeItem item, bool logChange)
        {
            // Lets a door change a block directly. The command is marked isForcedLocal and the
            // method returns true whatever LockVoxel answers. The change log is written only when
            // logChange is set.
            SetVoxelCommand setVoxelCommand = SetVoxelCommand.AllocateCommand(pos, (byte)vType, item);
            long key = VoxelLock.GetLockKey(setVoxelCommand.Position);
            VoxelLock.LockVoxel(key, setVoxelCommand.VType);
            if (logChange)
            {
                VLockChangeLog.LogChange(pos.X, pos.Y, pos.Z, (byte)vType);
            }
            setVoxelCommand.isForcedLocal = true;
            VOXWorld.WORLD.SetVoxel(setVoxelCommand);
            return true;
        }


        /// <summary>
        /// Dispatches on game mode and the acting gamer's role: local game, host or client. Each
        /// path returns false when the voxel lock is refused, or the voxel is NONE or bedrock.
        /// </summary>
        public bool RemoveVoxel(Prilerel.Primitive.Vector3i worldPosition, PrilerelNetworkGamer gamer)
        {
            if (!PrilerelNetworkHandler.NetworkHandler.IsNetworkGame) //local game
            {
                return RemoveVoxel_LocalGame(worldPosition, gamer);
            }
            else//network game
            {
                if (gamer.IsHost)
                {
                    return RemoveVoxel_Host(worldPosition, gamer);
                }
                else
                {
                    return RemoveVoxel_Client(worldPosition, gamer);
                }
            }
        }

        /// <summary>
        /// A removal broadcast by the host is applied now, or queued for retry if the voxel is
        /// locked. A client's request is validated on the host, and a refusal sends a rewind back
        /// to that client only.
        /// </summary>
        public void RemoveVoxel_FromNetwork(RemoveVoxelMessage msg, PrilerelNetworkGamer from)
        {
            if (from.IsHost)
            {
                if (!RemoveVoxel_FromHost(msg))
                {
                    _networkReplayRemoveList.Add(msg); 
                }
            }
            else
            {
                if (!RemoveVoxel_HostValidate(msg.Position, msg.RemoveVoxType, from))
                {
                    NetworkMessage replayMessage = NetMessages.RemoveVoxelMessage_REWIND.PackMessage(msg.Position);
                    replayMessage.Gamer_To = from;
                    replayMessage.Broadcast = false;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(replayMessage);
                }
            }
        }

        /// <summary>
        /// Applies a removal the host has already decided, with no type check and no item granted:
        /// it clears the grid item, the spawn point and the voxel. The type is read before the
        /// voxel is cleared so RemoveMobSpawn sees what was there.
        /// </summary>
        private bool RemoveVoxel_FromHost(RemoveVoxelMessage msg)
        {
            long key = VoxelLock.GetLockKey(msg.Position);
            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.NONE))
            {
                return false;
            }
            byte voxelhit = VOXWorld.WORLD.VoxelAt(msg.Position);
            RemoveItemInGrid(msg.Position, PrilerelNetworkHandler.NetworkHandler.Host);
            RemoveMobSpawn(msg.Position, voxelhit);
            VLockChangeLog.LogChange(msg.Position.X, msg.Position.Y, msg.Position.Z, (byte)VoxelType.NONE);
            SetVoxelCommand setVoxelCommand = SetVoxelCommand.AllocateCommand(msg.Position, (byte)VoxelType.NONE);
            VOXWorld.WORLD.SetVoxel(setVoxelCommand);
            return true;
        }
        /// <summary>
        /// Mining in a local game; NONE and bedrock can't be removed. The grid item, or a new item
        /// from ItemFactory for plain blocks, goes to a bot's storage when the gamer is a bot.
        /// Otherwise it goes to PlayerOne's inventory, or to the ground when that is full.
        /// </summary>
        private bool RemoveVoxel_LocalGame(Vector3i pos, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(pos);
            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.NONE))
            {
                return false;
            }
            VoxelType vhit = (VoxelType)VOXWorld.WORLD.VoxelAt(pos);
            if (vhit == VoxelType.NONE || vhit == VoxelType.BEDROCK)
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }

            BaseItem item = RemoveItemInGrid(pos, gamer);
            if (item == null)
            {
                item = ItemFactory.GetItem(vhit);
            }

            if (gamer.IsBot)
            {
                //put the item into storage or drop
                GameWorld.GAMEWORLD._bots.AddToStorageOrDrop(item, gamer);
            }
            else
            {
                Player.PlayerOne.UpdateBlocks(item, true);
                if (!Player.PlayerOne.AddToInventory(item))
                {
                    Player.PlayerOne.Drop(item);
                }
            }

            // Uses the item's own type, which for a factory item is the type read at this
            // position.
            RemoveMobSpawn(pos, (byte)item.VoxType);
            VLockChangeLog.LogChange(pos.X, pos.Y, pos.Z, (byte)VoxelType.NONE);
            SetVoxelCommand setVoxelCommand = SetVoxelCommand.AllocateCommand(pos, (byte)VoxelType.NONE);
            VOXWorld.WORLD.SetVoxel(setVoxelCommand);
            return true;
        }
        /// <summary>
        /// Same steps as RemoveVoxel_LocalGame. When networked, the removal is also broadcast as a
        /// RemoveVoxelMessage carrying NONE before the world is changed.
        /// </summary>
        private bool RemoveVoxel_Host(Prilerel.Primitive.Vector3i pos, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(pos);
            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.NONE))
            {
                return false;
            }
            VoxelType vhit = (VoxelType)VOXWorld.WORLD.VoxelAt(pos);
            if (vhit == VoxelType.NONE || vhit == VoxelType.BEDROCK)
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }

            BaseItem item = RemoveItemInGrid(pos, gamer);
            if (item == null)
            {
                item = ItemFactory.GetItem(vhit);
            }

            if (gamer.IsBot)
            {
                //put the item into storage or drop
                GameWorld.GAMEWORLD._bots.AddToStorageOrDrop(item, gamer);
            }
            else
            {
                Player.PlayerOne.UpdateBlocks(item, true);
                if (!Player.PlayerOne.AddToInventory(item))
                {
                    Player.PlayerOne.Drop(item);
                }
            }

            RemoveMobSpawn(pos, (byte)item.VoxType);
            VLockChangeLog.LogChange(pos.X, pos.Y, pos.Z, (byte)VoxelType.NONE);
            SetVoxelCommand setVoxelCommand = SetVoxelCommand.AllocateCommand(pos, (byte)VoxelType.NONE);
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
            {
                NetworkMessage removeMessage = NetMessages.RemoveVoxelMessage.PackMessage(pos, (byte)VoxelType.NONE);
                removeMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                removeMessage.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(removeMessage);
            }

            VOXWorld.WORLD.SetVoxel(setVoxelCommand);
            return true;
        }
        /// <summary>
        /// A client mines at once, before the host answers: the voxel and grid item go locally
        /// right away, but no item is granted and no spawn point is removed. The message carries
        /// the mined type so the host can fall back to it, and the item arrives with the host's
        /// ACK.
        /// </summary>
        private bool RemoveVoxel_Client(Vector3i pos, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(pos);
            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.NONE))
            {
                return false;
            }
            VoxelType vhit = (VoxelType)VOXWorld.WORLD.VoxelAt(pos);
            if (vhit == VoxelType.NONE || vhit == VoxelType.BEDROCK)
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }
            RemoveItemInGrid(pos, gamer);
            VLockChangeLog.LogChange(pos.X, pos.Y, pos.Z, (byte)VoxelType.NONE);
            // Client-issued commands pass true as the last argument. RemoveVoxel_ACK and
            // RemoveVoxel_REWIND later call ClearACK at this position.
            SetVoxelCommand setVoxelCommand = SetVoxelCommand.AllocateCommand(pos, (byte)VoxelType.NONE, null, true);
            VOXWorld.WORLD.SetVoxel(setVoxelCommand);
            NetworkMessage removeMessage = NetMessages.RemoveVoxelMessage.PackMessage(pos, (byte)vhit);
            removeMessage.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;
            removeMessage.Broadcast = false;
            PrilerelNetworkHandler.NetworkHandler.SendMessageR(removeMessage);
            return true;
        }

        /// <summary>
        /// Host check of a client's removal. The type at the position comes from the world, then
        /// from the change log, then from the client's claim, each tried only while the previous
        /// one reports ERROR. NONE or bedrock refuses the request.
        /// </summary>
        private bool RemoveVoxel_HostValidate(Vector3i pos, byte remVoxType, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(pos);
            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.NONE))
            {
                return false;
            }
            
            var vhit = (ZalbeTo.VoxelType)VOXWorld.WORLD.VoxelAt(pos);
            if (vhit == VoxelType.ERROR)
            {
                vhit = (ZalbeTo.VoxelType)VLockChangeLog.GatherTypeAt(pos.X, pos.Y, pos.Z);
                if (vhit == VoxelType.ERROR)
                {
                    vhit = (ZalbeTo.VoxelType)remVoxType;
                }
            }
            if (vhit == VoxelType.NONE || vhit == VoxelType.BEDROCK)
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }

            // The grid item is removed here but given to no one on the host. It travels in the ACK
            // so the requesting client can add it.
            BaseItem item = RemoveItemInGrid(pos, gamer); //set the host's items, but don't remove other player's inventory
            RemoveMobSpawn(pos, (byte)vhit);
            VLockChangeLog.LogChange(pos.X, pos.Y, pos.Z, (byte)VoxelType.NONE);
            SetVoxelCommand setVoxelCommand = SetVoxelCommand.AllocateCommand(pos, (byte)VoxelType.NONE);
            VOXWorld.WORLD.SetVoxel(setVoxelCommand);
            // Broadcast so every peer learns of the removal; the target ID says which peer
            // receives the item.
            NetworkMessage ackMessage = NetMessages.RemoveVoxelMessage_ACK.PackMessage(pos, item, (byte)vhit, gamer.UniqueID);
            ackMessage.Broadcast = true;
            ackMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
            PrilerelNetworkHandler.NetworkHandler.SendMessageR(ackMessage);
            return true;
        }
        /// <summary>
        /// Other peers treat the ACK as a host removal and queue it for retry if the voxel is
        /// locked. The requester clears its pending state and takes the item from the message, or a
        /// factory item of the reported type. If the inventory is full, the item is dropped.
        /// </summary>
        public void RemoveVoxel_ACK(RemoveVoxelMessage_ACK msg)
        {
            if (msg.AckTargetPlayerUniqueId != PrilerelNetworkHandler.NetworkHandler.ThisGamer.UniqueID)
            {
                //other player ACK
                RemoveVoxelMessage tempMessage = new RemoveVoxelMessage();
                tempMessage.Position = msg.Position;
                if (!RemoveVoxel_FromHost(tempMessage))
                {
                    _networkReplayRemoveList.Add(tempMessage); //mark voxel as remove pending
                }
            }
            else
            {
                SetVoxelCommand.ClearACK(msg.Position);
                BaseItem item = msg.Item;
                if (item == null)
                {
                    item = ItemFactory.GetItem((VoxelType)msg.VType);
                }
                if (!Player.PlayerOne.AddToInventory(item))
                {
                    //inventory full, drop itms on ground
                    Player.PlayerOne.Drop(item);
                }
            }
        }
        public void RemoveVoxel_REWIND(RemoveVoxelMessage_REWIND msg)
        {
            // A refused removal only clears the pending state at the position.
            SetVoxelCommand.ClearACK(msg.Position);
        }

        /// <summary>
        /// Entry point for placing an item as a voxel. Owner-interactive items are stamped with
        /// PlayerOne's ID, and the item gets a fresh network ID before dispatch by game mode and
        /// gamer role.
        /// </summary>
        public bool SetVoxel(VoxelTypeItem item, PrilerelNetworkGamer gamer)
        {
            IOwnerInteractive itmIOwnerInt = item as IOwnerInteractive;
            if (itmIOwnerInt != null)
            {
                itmIOwnerInt.UniqueId = Player.PlayerOne.UniqueId;
            }
            if (item != null)
            {
                item.NetworkId = GetItemNetworkID();
            }
            if (!PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)//local game
            {
                return SetVoxel_LocalGame(item, gamer);
            }
            else//network game
            {
                if (gamer.IsHost)
                {
                    return SetVoxel_Host(item, gamer);
                }
                else
                {
                    return SetVoxel_Client(item, gamer);
                }
            }
        }

        /// <summary>
        /// A placement in a local game succeeds only into an empty voxel. The grid, spawn point,
        /// change log and world are updated in that order.
        /// </summary>
        private bool SetVoxel_LocalGame(VoxelTypeItem item, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(item.Position);
            if (!VoxelLock.LockVoxel(key, (byte) item.VoxType))
            {
                return false;
            }
            VoxelType voxel = (VoxelType)VOXWorld.WORLD.VoxelAt(item.Position);
            if ((byte)voxel != (byte)VoxelType.NONE)
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }
            AddItemToWorldGridItems(item);
            AddMobSpawn(item.Position, (byte)item.VoxType);
            VLockChangeLog.LogChange(item.Position.X, item.Position.Y, item.Position.Z, (byte)item.VoxType);
            SetVoxelCommand setVoxelCommand = SetVoxelCommand.AllocateCommand(item.Position, (byte)item.VoxType, item);
            VOXWorld.WORLD.SetVoxel(setVoxelCommand);
            return true;
        }
        /// <summary>
        /// Same as SetVoxel_LocalGame, plus a broadcast of the command and item to peers before the
        /// world is changed.
        /// </summary>
        private bool SetVoxel_Host(VoxelTypeItem item, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(item.Position);
            if (!VoxelLock.LockVoxel(key, (byte)item.VoxType))
            {
                return false;
            }
            VoxelType voxel = (VoxelType)VOXWorld.WORLD.VoxelAt(item.Position);
            if ((byte)voxel != (byte)VoxelType.NONE)
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }
            AddItemToWorldGridItems(item);
            AddMobSpawn(item.Position, (byte)item.VoxType);
            VLockChangeLog.LogChange(item.Position.X, item.Position.Y, item.Position.Z, (byte)item.VoxType);
            SetVoxelCommand setVoxelCommand = SetVoxelCommand.AllocateCommand(item.Position, (byte)item.VoxType, item);
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
            {
                NetworkMessage addMessage = NetMessages.SetVoxelMessage.PackMessage(setVoxelCommand, item);
                addMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                addMessage.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(addMessage);
            }

            VOXWorld.WORLD.SetVoxel(setVoxelCommand);
            return true;
        }
        /// <summary>
        /// A placement from the host is applied, or queued for retry. One from a client is
        /// validated on the host and refused with a rewind to that client only.
        /// </summary>
        public void SetVoxel_FromNetwork(NetMessages.SetVoxelMessage msg, PrilerelNetworkGamer from)
        {
            if(from.IsHost)
            {
                if (!SetVoxel_FromHost(msg))
                {
                    _networkReplayList.Add(msg);
                }
            }
            else //on host, validate it and broadcast
            {
                if (!SetVoxel_HostValidate(msg, from))
                {
                    NetworkMessage replayMessage = NetMessages.SetVoxelMessage_REWIND.PackMessage(msg.Position, msg.VoxelType, msg.item);
                    replayMessage.Gamer_To = from;
                    replayMessage.Broadcast = false;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(replayMessage);
                }
            }

        }
        /// <summary>
        /// Applies a placement the host has already accepted, without checking what is currently at
        /// the position.
        /// </summary>
        private bool SetVoxel_FromHost(SetVoxelMessage msg)
        {
            long key = VoxelLock.GetLockKey(msg.Position);
            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.NONE))
            {
                return false;
            }
            AddItemToWorldGridItems(msg.item);
            AddMobSpawn(msg.Position, msg.VoxelType);
            VLockChangeLog.LogChange(msg.Position.X, msg.Position.Y, msg.Position.Z, msg.VoxelType);
            SetVoxelCommand setVoxelCommand = SetVoxelCommand.AllocateCommand(msg.Position, msg.VoxelType, msg.item as VoxelTypeItem);
            VOXWorld.WORLD.SetVoxel(setVoxelCommand);
            return true;
        }

        /// <summary>
        /// A client places at once, before the host answers: the change is applied locally and sent
        /// to the host, which replies with an ACK or a REWIND for this position.
        /// </summary>
        private bool SetVoxel_Client(VoxelTypeItem item, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(item.Position);
            if (!VoxelLock.LockVoxel(key, (byte)item.VoxType))
            {
                return false;
            }
            VoxelType voxel = (VoxelType)VOXWorld.WORLD.VoxelAt(item.Position);
            if ((byte)voxel != (byte)VoxelType.NONE)
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }
            
            // Logged before the grid and world changes; only this set path does the logging first.
            VLockChangeLog.LogChange(item.Position.X, item.Position.Y, item.Position.Z, (byte)item.VoxType);

            AddItemToWorldGridItems(item);
            AddMobSpawn(item.Position, (byte)item.VoxType);
            SetVoxelCommand setVoxelCommand = SetVoxelCommand.AllocateCommand(item.Position, (byte)item.VoxType, item, true);
            NetworkMessage addMessage = NetMessages.SetVoxelMessage.PackMessage(setVoxelCommand, item);
            addMessage.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;
            addMessage.Broadcast = false;
            PrilerelNetworkHandler.NetworkHandler.SendMessageR(addMessage);
            VOXWorld.WORLD.SetVoxel(setVoxelCommand);
            return true;
        }
        /// <summary>
        /// Host check of a client's placement. The world type falls back to the change log on
        /// ERROR, and the placement is accepted when the result is NONE or still ERROR. On success
        /// the host records the client change with the terrain system and broadcasts an ACK naming
        /// the requesting gamer.
        /// </summary>
        private bool SetVoxel_HostValidate(SetVoxelMessage msg, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(msg.Position);
            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.NONE))
            {
                return false;
            }
            VoxelType vhit = (VoxelType)VOXWorld.WORLD.VoxelAt(msg.Position);
            if (vhit == VoxelType.ERROR)
            {
                vhit = (VoxelType)VLockChangeLog.GatherTypeAt(msg.Position.X, msg.Position.Y, msg.Position.Z);
            }
            if (vhit != VoxelType.ERROR && 
                vhit != VoxelType.NONE)
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }

            AddItemToWorldGridItems(msg.item);
            AddMobSpawn(msg.Position, msg.VoxelType);
            VLockChangeLog.LogChange(msg.Position.X, msg.Position.Y, msg.Position.Z, msg.VoxelType);
            GameWorld.GAMEWORLD._terrainSystem.LogClientVoxelChange(msg.Position);
            SetVoxelCommand setVoxelCommand = SetVoxelCommand.AllocateCommand(msg.Position, msg.VoxelType, msg.item as VoxelTypeItem);
            NetworkMessage ackMessage = NetMessages.SetVoxelMessage_ACK.PackMessage(setVoxelCommand, msg.item, gamer);
            ackMessage.Broadcast = true;
            ackMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
            PrilerelNetworkHandler.NetworkHandler.SendMessageR(ackMessage);
            VOXWorld.WORLD.SetVoxel(setVoxelCommand);
            return true;
        }
        /// <summary>
        /// Other peers apply the approved placement, queuing it for retry if the voxel is locked.
        /// The requester only clears its pending state.
        /// </summary>
        public void SetVoxel_ACK(SetVoxelMessage_ACK msg, PrilerelNetworkGamer gamer)
        {
            if (msg.AckTargetPlayerUniqueId != PrilerelNetworkHandler.NetworkHandler.ThisGamer.UniqueID)
            {
                //other player ACK
                SetVoxelMessage tempMessage = new SetVoxelMessage();
                tempMessage.item = msg.item;
                tempMessage.Position = msg.Position;
                tempMessage.VoxelType = msg.VoxelType;
                if (!SetVoxel_FromHost(tempMessage))
                {
                    _networkReplayList.Add(tempMessage);
                }
            }
            else
            {
                SetVoxelCommand.ClearACK(msg.Position);
            }
        }
        /// <summary>
        /// Undoes a refused placement made before the host answered. The grid item, or a factory
        /// item of the rejected type, goes back to the inventory or onto the ground, and its spawn
        /// point is removed.
        /// </summary>
        public void SetVoxel_REWIND(SetVoxelMessage_REWIND msg, PrilerelNetworkGamer gamer)
        {
            SetVoxelCommand.ClearACK(msg.Position);
            BaseItem item = RemoveItemInGrid(msg.Position, PrilerelNetworkHandler.NetworkHandler.ThisGamer);
            if (item == null)
            {
                item = ItemFactory.GetItem((VoxelType)msg.VoxelType);
            }
            if (!Player.PlayerOne.AddToInventory(item))
            {
                //inventory full, drop itms on ground
                Player.PlayerOne.Drop(item);
            }
            RemoveMobSpawn(msg.Position, (byte)item.VoxType);
        }

        /// <summary>
        /// Snapshot of all placed and dropped items for syncing a peer; pending pickups are not
        /// included.
        /// </summary>
        public NetworkMessage PackItems()
        {
            List<BaseItem> worldItems = ItemsInWorld.GetAllItemsAsList();
            return NetMessages.SyncWorldItemsMessage.PackMessage(worldItems, _droppedItems);
        }

        /// <summary>
        /// Replaces placed and dropped items with the snapshot. Placed items go through
        /// AddItemToWorldGridItems, so the power, door and light bookkeeping is fed as well.
        /// Dropped items are copied in as they stand.
        /// </summary>
        public void UnPackItems(SyncWorldItemsMessage swiMsg)
        {
            ItemsInWorld.Clear();

            foreach (BaseItem item in swiMsg.WorldItemsList)
            {
                AddItemToWorldGridItems(item);
            }

            _droppedItems.Clear();
            _droppedItems.AddRange(swiMsg.DroppedItemsList);
        }



        /// <summary>
        /// The counter sits in the low 24 bits and the player ID from bit 24 up. E.g. _playerID 2
        /// and counter 7 give 7 | (2 &lt;&lt; 24) = 33554439. The static lock lets several threads
        /// call this at once.
        /// </summary>
        public static int GetItemNetworkID()
        {
            lock (_itemIDLock)
            {
                int id = _currentItemID;
                _currentItemID++;
                id |= _playerID << 24;
                return id;
            }
        }

        /// <summary>
        /// Static, so all WorldItems instances share it; the InitNetworkGame methods reset it to 1.
        /// </summary>
        private static int _currentItemID = 1;
        private static int _playerID = 0;
        /// <summary>
        /// Guards _currentItemID and _playerID.
        /// </summary>
        private static object _itemIDLock = new object();

        public readonly WorldItemGrid ItemsInWorld = new WorldItemGrid();
        public readonly PowerGrid PowerGrid = new PowerGrid();
        

        public List<Prilerel.Primitive.Vector3i> switchVoxelList = new List<Prilerel.Primitive.Vector3i>();
        public List<Items.DoorFrame> doorFrameList = new List<Items.DoorFrame>();

        /// <summary>
        /// Guards itemLights, which grid changes write and SyncLights reads.
        /// </summary>
        private object _itemLightsLock = new object();
        /// <summary>
        /// Light colour for each placed light item, keyed by the VoxelLock key of its position.
        /// </summary>
        private Dictionary<long, Prilerel.Primitive.Vector3b> itemLights = new Dictionary<long, Prilerel.Primitive.Vector3b>();


        /// <summary>
        /// Items lying loose in the world; the pickup and update loops walk it backwards.
        /// </summary>
        private readonly List<BaseItem> _droppedItems = new List<BaseItem>(100);
        /// <summary>
        /// Items this client has asked to pick up and is waiting on the host's answer for.
        /// </summary>
        private readonly List<BaseItem> _pickupPending = new List<BaseItem>(100);

        /// <summary>
        /// Placements from the host that found their voxel locked; NetworkReplay retries them.
        /// </summary>
        private List<SetVoxelMessage> _networkReplayList = new List<SetVoxelMessage>();
        /// <summary>
        /// Removals from the host that found their voxel locked; NetworkReplay retries them before
        /// placements.
        /// </summary>
        private List<RemoveVoxelMessage> _networkReplayRemoveList = new List<RemoveVoxelMessage>();
        /// <summary>
        /// Guards _terrainGenItems, which terrain generation fills and UpdateTerrainGenItems swaps
        /// out.
        /// </summary>
        private Object _tlock = new Object();
        private List<VoxelTypeItem> _terrainGenItems = new List<VoxelTypeItem>();


    }
}

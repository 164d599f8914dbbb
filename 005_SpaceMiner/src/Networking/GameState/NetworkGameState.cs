/*
 * Drains incoming network messages each frame and routes each one by its code to the loading
 * screen, the game world, the player system or the mob system. Messages that need a game world but
 * arrive before one exists are set aside and carried back into the receive list, so a later Update
 * handles them once the world is up. A registered loading screen gets the join-time sync messages,
 * which the host sends from ProcessSyncRequest when a client asks to sync. Initialize must run
 * before the static instance is used.
 */
using System.Collections.Generic;
using CaldeLix.Networking.Mobs;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Players;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.Networking.NetMessages.WorldChange;
using SpaceMiner.XM_TerrainSystem;
using Prilerel;
using Prilerel.Network;
using Prilerel.Network.IO;
using Prilerel.Network.NetworkMessages;
using CaldeLix.WorldModel;

namespace SpaceMiner.Networking.GameState
{
    public class NetworkGameState
    {
        /// <summary>
        /// The single shared instance is created only by Initialize, since the constructor is
        /// private, and it is null until then.
        /// </summary>
        public static NetworkGameState NETWORKGameState;

        /// <summary>
        /// Set by RegisterLoadingScreenCall while a loading screen waits for sync data. While it is
        /// null, the pure sync messages are dropped.
        /// </summary>
        private LoadingScreen _loadingScreen;
        /// <summary>
        /// Holds the messages for the current pass and, between frames, the messages deferred by
        /// the last pass.
        /// </summary>
        private List<NetworkMessage> _ReceiveList = new List<NetworkMessage>();
        /// <summary>
        /// Collects messages deferred during the pass because GameWorld.GAMEWORLD was null. They
        /// cannot go back into _ReceiveList inside the foreach, because changing a List while
        /// enumerating it throws.
        /// </summary>
        private List<NetworkMessage> _RequeList = new List<NetworkMessage>();

        private NetworkGameState()
        {
            _ReceiveList.Clear();
            _RequeList.Clear();
        }

        public static void Initialize()
        {
            NETWORKGameState = new NetworkGameState();
        }

        /// <summary>
        /// Replacing both lists drops the loading screen and every deferred message, so nothing
        /// queued before the reset is replayed.
        /// </summary>
        public void Reset()
        {
            _loadingScreen = null;
            _ReceiveList = new List<NetworkMessage>();
            _RequeList = new List<NetworkMessage>();
        }

        public void Update(GameTime gameTime)
        {
            // Messages are gathered into _ReceiveList, which may already hold messages deferred by
            // the previous Update.
            PrilerelNetworkHandler.NetworkHandler.ReceiveMessages(_ReceiveList);
            foreach (var msg in _ReceiveList)
            {
                switch (msg.Code)
                {
                    #region Sync

                    case NetCode.SyncRequest:
                        ProcessSyncRequest(msg);
                        break;

                    // Join-time sync data goes only to a waiting loading screen. With no screen
                    // registered, these messages are discarded, not deferred.
                    case NetCode.PlayerFullUpdate:
                    case NetCode.BiomeTypeLog:
                    case NetCode.SyncUniqueID:
                    case NetCode.WorldInfo:
                    case NetCode.SyncWorldItems:
                    case NetCode.VLockChangeLog:
                        if (_loadingScreen != null) _loadingScreen.SyncUpdate(msg);
                        break;

                    // During a join, settings go to the loading screen. Otherwise they are
                    // deferred if no world exists yet, or they set peaceful mode directly.
                    case NetCode.UpdateGameSettings:
                        if (_loadingScreen != null) _loadingScreen.SyncUpdate(msg);
                        else if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else LifeManager.PeacefulMode = UpdateGameSettings.UnPack(msg);
                        break;

                    case NetCode.HostAutoSaves:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else GameWorld.GAMEWORLD.HostAutoSavesClient(msg);
                        break;

                    // Quit and reset are never deferred: with no world a quit is ignored, while a
                    // reset always runs.
                    case NetCode.ClientQuit:
                        if (GameWorld.GAMEWORLD != null) GameWorld.GAMEWORLD.GatherQuit();
                        break;

                    case NetCode.ClientReset:
                        GameManager.ResetGame();
                        break;

                    #endregion Sync

                    #region Drop Item

                    // Each drop-item message follows the pattern used through most of this switch:
                    // defer while there is no world, otherwise unpack it and pass it to the world
                    // or its item store, with the sender where the handler takes one.
                    case NetCode.DropItem_Drop:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var dropMsg = DropItemMessage_Drop.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.DropItem_DROP_FromNetwork(dropMsg, msg.Gamer_From);
                        }
                        break;

                    case NetCode.DropItem_PickUp:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var pickupMsg = DropItemMessage_PickUp.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.WorldItems.DropItem_PICKUP_FromNetwork(pickupMsg, msg.Gamer_From);
                        }

                        break;

                    case NetCode.DropItem_ACK:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var ackMsg = DropItemMessage_ACK.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.DropItem_ACK_FromNetwork(ackMsg);
                        }
                        break;

                    case NetCode.DropItem_Rewind:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var rewindMsg = DropItemMessage_Rewind.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.WorldItems.DropItem_REWIND_FromNetwork(rewindMsg);
                        }
                        break;

                    case NetCode.DropItem_Delete:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var deleteMsg = DropItemMessage_Delete.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.WorldItems.DropItem_DELETE_FromNetwork(deleteMsg);
                        }
                        break;

                    #endregion Drop Item

                    #region Terrain Gen

                    case NetCode.TerrainGen_NotifyClient:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var notifyClientMsg = TerraingGenMessage_NotifyClient.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.WorldItems.TerrainGen_UpdateClient(notifyClientMsg);
                        }
                        break;

                    case NetCode.TerrainGen_NotifyHost:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var notifyHostMsg = TerraingGenMessage_NotifyHost.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.WorldItems.TerrainGen_NotifyHost(notifyHostMsg);
                        }
                        break;

                    #endregion Terrain Gen

                    #region Voxel Modification

                    // edit remove voxel
                    case NetCode.RemoveVoxel:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            // Each voxel edit has three kinds of message: the edit itself, which
                            // carries its sender, an ACK and a REWIND. The set-voxel ACK and
                            // REWIND also get the sender, but the remove-voxel ones do not.
                            var removeMsg = RemoveVoxelMessage.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.WorldItems.RemoveVoxel_FromNetwork(removeMsg, msg.Gamer_From);
                        }

                        break;

                    case NetCode.RemoveVoxel_ACK:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var ackRemove = RemoveVoxelMessage_ACK.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.WorldItems.RemoveVoxel_ACK(ackRemove);
                        }

                        break;

                    case NetCode.RemoveVoxel_REWIND:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var rewindRemove = RemoveVoxelMessage_REWIND.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.WorldItems.RemoveVoxel_REWIND(rewindRemove);
                        }

                        break;

                    // edit create voxel
                    case NetCode.SetVoxel:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var removeMsg = SetVoxelMessage.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.WorldItems.SetVoxel_FromNetwork(removeMsg, msg.Gamer_From);
                        }

                        break;

                    case NetCode.SetVoxel_ACK:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var ackRemove = SetVoxelMessage_ACK.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.WorldItems.SetVoxel_ACK(ackRemove, msg.Gamer_From);
                        }

                        break;

                    case NetCode.SetVoxel_REWIND:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var rewindRemove = SetVoxelMessage_REWIND.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.WorldItems.SetVoxel_REWIND(rewindRemove, msg.Gamer_From);
                        }

                        break;

                    #endregion Voxel Modification

                    #region Player Updates

                    case NetCode.PlayerUpdate:
                        // Player updates are never deferred. With no world or no known sender the
                        // message is skipped, and continue has the same effect as break here
                        // because nothing follows the switch in the loop.
                        if (GameWorld.GAMEWORLD == null || msg.Gamer_From == null) continue;

                        var playerUpdate = PlayerUpdateMessage.UnPackMessage(msg, gameTime);
                        PlayerSystem.Network_PlayerUpdate(playerUpdate);
                        break;

                    #endregion Player Updates

                    #region World Updates

                    case NetCode.DoorOperation:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            // Door operation and door interaction use different message types and
                            // different world handlers.
                            var castMsg = DoorOperateMsg.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.OperateDoor(castMsg);
                        }
                        break;

                    case NetCode.DoorInteraction:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var doorMsg = DoorInteractMsg.UnPackMessage(msg);
                            GameWorld.GAMEWORLD.InteractDoorNetwork(doorMsg);
                        }
                        break;

                    #endregion World Updates

                    #region Bot Updates

                    case NetCode.BotPosition:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            // Bot position and rotation are unpacked through NetworkBot and
                            // passed, with the sending gamer, to the world's bot set.
                            var position = NetworkBot.UnPackPositionMessage(msg);
                            GameWorld.GAMEWORLD._bots.BotPosition_FromNetwork(position, msg.Gamer_From);
                        }
                        break;

                    case NetCode.BotRotation:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var yaw = NetworkBot.UnPackRotationMessage(msg);
                            GameWorld.GAMEWORLD._bots.BotRotation_FromNetwork(yaw, msg.Gamer_From);
                        }
                        break;

                    #endregion Bot Updates

                    case NetCode.SetTimeOfDay:
                        // Time of day is applied only on clients that have a world, and the host
                        // keeps its own time. The message is dropped, not deferred, when no world
                        // exists.
                        if (GameWorld.GAMEWORLD != null)
                        {
                            if (!PrilerelNetworkHandler.NetworkHandler.IsHost)
                            {
                                GameWorld.GAMEWORLD.gameplayTime = SetTimeOfDayMessage.UnPack(msg);
                            }
                        }
                        break;

                    #region Mobs

                    case NetCode.MobSpawnRequest:
                        // Only the host acts on spawn requests. A client that has a world drops
                        // them.
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else if (PrilerelNetworkHandler.NetworkHandler.IsHost)
                        {
                            var data = MobSpawnRequestMsg.UnPack(msg);
                            LifeManager.LifeSystem.HostHandleSpawnRequest(data.EntityType, data.Position, data.ClientUniqueId);
                        }
                        break;

                    // Mob messages split by role: clients apply spawns and owner changes, and the
                    // host finds a new owner for released mobs.
                    case NetCode.MobSpawn:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var data = MobSpawnMsg.UnPack(msg);
                            if (!PrilerelNetworkHandler.NetworkHandler.IsHost)
                                LifeManager.LifeSystem.NetworkSpawnMob((int)data.entityType, data.position, data.mobID, data.ownerID);
                        }
                        break;

                    case NetCode.MobRelease:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var data = MobReleaseMsg.UnPack(msg);
                            if (PrilerelNetworkHandler.NetworkHandler.IsHost)
                                LifeManager.LifeSystem.HostFindNewOwner(data.mobID);
                        }
                        break;

                    case NetCode.MobAssign:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var data = MobAssignMsg.UnPack(msg);
                            if (!PrilerelNetworkHandler.NetworkHandler.IsHost)
                            {
                                // An owner id of -1 removes the mob on this client. Any other id
                                // reassigns it, so ownerID 3 makes owner id 3 its owner.
                                if (data.ownerID == -1)
                                    LifeManager.LifeSystem.RemoveEntity(data.mobID);
                                else
                                    LifeManager.LifeSystem.ChangeEntityOwner(data.mobID, data.ownerID);
                            }
                        }
                        break;

                    case NetCode.MobUpdate:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            // Mob updates apply on host and clients alike and, like player
                            // updates, are unpacked with the current game time.
                            var data = MobUpdateMsg.UnPack(msg, gameTime);
                            LifeManager.LifeSystem.NetworkUpdateEntity(data);
                        }
                        break;

                    case NetCode.MobHitPlayer:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            var data = MobHitPlayer.UnPack(msg);
                            PlayerSystem.Net_MobHitPlayer(data);
                        }
                        break;

                    #endregion Mobs

                    // Fire-once, fire-begin and fire-stop messages are dropped rather than
                    // deferred when no world exists, while hits on mobs are deferred.
                    case NetCode.WeaponFire_Once:
                        if (GameWorld.GAMEWORLD != null)
                        {
                            Message_FireOnce data = Message_FireOnce.UnPackMessage(msg);
                            PlayerSystem.Net_ReceiveFireOnce(data);
                        }
                        break;

                    case NetCode.WeaponFire_Begin:
                        if (GameWorld.GAMEWORLD != null)
                        {
                            Message_FireBegin data = Message_FireBegin.UnPackMessage(msg);
                            PlayerSystem.Net_ReceiveFireBegin(data);
                        }
                        break;

                    case NetCode.WeaponFire_Stop:
                        if (GameWorld.GAMEWORLD != null)
                        {
                            Message_FireStop data = Message_FireStop.UnPackMessage(msg);
                            PlayerSystem.Net_ReceiveFireStop(data);
                        }
                        break;

                    case NetCode.WeaponFire_Hit_Mob:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else
                        {
                            // Mob hits carry the mob id, the damage and the firing player's id,
                            // and every peer with a world applies them.
                            Message_FireHit_Mob data = Message_FireHit_Mob.UnPackMessage(msg);
                            LifeManager.LifeSystem.NetworkHitMob(data.HitMobID, data.Damage, data.FiringPlayerID);
                        }
                        break;

                    #region Misc

                    case NetCode.ObserveSet:
                        // Observation mode is set on the local player with no world check, so
                        // Player.PlayerOne must already exist.
                        Player.PlayerOne.ObservationMode = ObserverMessage.UnPack(msg);
                        break;

                    #endregion Misc

                    #region Server Stuff

                    case NetCode.Message:
                        // The as cast gives null if the payload is not a string, and that null is
                        // still handed to the HUD message box.
                        string outMsg = msg.Object as string;
                        Screens.Hud.HudMessageBox.AddMessage(outMsg);

                        break;

                    case NetCode.Reset:
                        GameManager.ResetGame();
                        break;

                    case NetCode.PlayerDisconnected:
                        // Disconnects and game start are deferred like world events, since both
                        // act on GameWorld.GAMEWORLD.
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else GameWorld.GAMEWORLD.RemovePlayer(msg.Gamer_From);
                        break;

                    case NetCode.GameStarted:
                        if (GameWorld.GAMEWORLD == null) _RequeList.Add(msg);
                        else GameWorld.GAMEWORLD.GameStarted();
                        break;

                    #endregion Server Stuff
                }
            }
            // Deferred messages replace the handled ones in _ReceiveList, and a message stays
            // deferred for as many frames as the world stays null.
            _ReceiveList.Clear();
            _ReceiveList.AddRange(_RequeList);
            _RequeList.Clear();
        }

        /// <summary>
        /// Lets a loading screen receive sync messages. Reset clears this registration.
        /// </summary>
        public void RegisterLoadingScreenCall(LoadingScreen screen)
        {
            _loadingScreen = screen;
        }

        /// <summary>
        /// Answers a client's sync request. The host sends the requester, each message addressed
        /// through Gamer_To, its full player state, its unique id, world info, world items, the
        /// change log, game settings and the biome log, in that order. This assumes
        /// GameWorld.GAMEWORLD is set on the host.
        /// </summary>
        private void ProcessSyncRequest(NetworkMessage msg)
        {
            //Host only
            if (PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                var player = PlayerSystem.GetPlayer(GameWorld.GAMEWORLD.WorldName, msg.Gamer_From, null);

                NetworkMessage pMsg = player.PackMessage(NetCode.PlayerFullUpdate);
                pMsg.Gamer_To = msg.Gamer_From;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(pMsg);

                // The id is looked up in the host info by the requester's gamertag.
                int id = HostIO.HostInfo.GetUniqueId(msg.Gamer_From.Gamertag);
                pMsg = SyncUniqueID.PackMessage(id);
                pMsg.Gamer_To = msg.Gamer_From;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(pMsg);

                // Spawn height and terrain version are narrowed to byte and spawn to ushort, so
                // they arrive intact only within 0–255 and 0–65535. Under default unchecked
                // arithmetic, a spawn height of 300 would arrive as 44.
                pMsg = WorldInfo.PackMessage(GlobalHelpers.WorldSeed, GameWorld.GAMEWORLD.GameId,
                    GameWorld.GAMEWORLD.gameplayTime, (byte)GlobalHelpers.SpawnHeight, (ushort)GlobalHelpers.Spawn, (byte)Norrira_TerrainSystem._TerrainVersion);
                pMsg.Gamer_To = msg.Gamer_From;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(pMsg);

                pMsg = GameWorld.GAMEWORLD.WorldItems.PackItems();
                pMsg.Gamer_To = msg.Gamer_From;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(pMsg);

                //edit for undo redo

                pMsg = VLockChangeLogMsg.PackMessage();
                pMsg.Gamer_To = msg.Gamer_From;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(pMsg); 
                //end

                pMsg = UpdateGameSettings.PackMessage(LifeManager.PeacefulMode);
                pMsg.Gamer_To = msg.Gamer_From;
                // These last two messages set Broadcast to false explicitly, while the earlier
                // ones keep whatever PackMessage set.
                pMsg.Broadcast = false;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(pMsg);

                pMsg = BiomeTypeLogMessage.PackMessage(GameWorld.GAMEWORLD._terrainSystem.BiomeTypeLog);
                pMsg.Gamer_To = msg.Gamer_From;
                pMsg.Broadcast = false;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(pMsg);
            }

            // mobs
            if (LifeManager.LifeSystem != null)
            {
                // Mobs are broadcast whenever a life system exists, on host and client alike,
                // outside the host-only block.
                LifeManager.LifeSystem.BroadcastMobs();
            }
        }
    }
}

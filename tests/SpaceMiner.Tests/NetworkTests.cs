/*
 * Round-trips each kind of network message through pack, a byte-level copy and unpack, and checks
 * that every field comes back. It also checks that an offline handler delivers nothing, and that a
 * broadcast over loopback between a host and two clients reaches the others with the right sender.
 * The tests share static state: the voxel codex, the lock change log, the listening port and the
 * trial flag. The "Home" collection keeps them from running in parallel with other tests in that
 * collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CaldeLix.EntityObjects;
using CaldeLix.Networking.Mobs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Prilerel;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.NetworkMessages;
using Prilerel.Network.PC;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.Networking.NetMessages.WorldChange;
using SpaceMiner.XM_TerrainSystem;
using Xunit;

namespace SpaceMiner.Tests
{
    [Collection("Home")]
    public class NetworkTests
    {
        /// <summary>What a receiver gets: the written bytes only, in a buffer of their own.</summary>
        static NetworkMessage Wire(NetworkMessage msg)
        {
            // Only what WriteToStream emits reaches the new buffer. Each check therefore tests the
            // serialized form, not the sender's buffer object.
            var stream = new MemoryStream();
            msg.Buffer.WriteToStream(stream);
            // Code is copied across unchanged, so a round trip alone cannot show that PackMessage
            // chose the right code.
            return new NetworkMessage { Code = msg.Code, Buffer = new DynamicCustomBinaryBuffer(stream.ToArray()) };
        }

        [Fact]
        public void WeaponMessagesRoundTrip()
        {
            var look = new Vector3(0.5f, -1f, 2f);
            // Comparing tuples checks every field in one assertion and shows every field when one
            // differs.
            var once = Message_FireOnce.UnPackMessage(Wire(Message_FireOnce.PackMessage(300, Bullet.BulletType.RifleBullet, look)));
            Assert.Equal((300, Bullet.BulletType.RifleBullet, look), (once.PlayerID, once.BulletType, once.LookVector));
            var begin = Message_FireBegin.UnPackMessage(Wire(Message_FireBegin.PackMessage(4, Bullet.BulletType.MachineGunBullet, look)));
            Assert.Equal((4, Bullet.BulletType.MachineGunBullet), (begin.PlayerID, begin.BulletType));
            Assert.Equal(9, Message_FireStop.UnPackMessage(Wire(Message_FireStop.PackMessage(9))).PlayerID);
            // 10 bytes into a buffer started at 4: it grows
            var hitPlayer = Message_FireHit_Player.UnPackMessage(Wire(Message_FireHit_Player.PackMessage(1, 2, Bullet.BulletType.PistolBullet, 200)));
            Assert.Equal((1, 2, Bullet.BulletType.PistolBullet, (byte)200), (hitPlayer.FiringPlayerID, hitPlayer.HitPlayerID, hitPlayer.BulletType, hitPlayer.Damage));
            var hitMob = Message_FireHit_Mob.UnPackMessage(Wire(Message_FireHit_Mob.PackMessage(3, 44, Bullet.BulletType.RocketBullet, 17)));
            Assert.Equal((3, 44, Bullet.BulletType.RocketBullet, (byte)17), (hitMob.FiringPlayerID, hitMob.HitMobID, hitMob.BulletType, hitMob.Damage));
            // The code is checked on a fresh pack, because Wire only carries it over.
            Assert.Equal(NetCode.WeaponFire_Hit_Mob, Message_FireHit_Mob.PackMessage(3, 44, Bullet.BulletType.RocketBullet, 17).Code);
        }

        [Fact]
        public void VoxelAndDoorMessagesRoundTrip()
        {
            // A minimal codex, one entry per byte value, is installed only if no earlier test left
            // one. A fuller codex set by WorldTests is therefore kept.
            if (VET_TerrainSystem._voxelCodex == null)
                VET_TerrainSystem._voxelCodex = new VoxelTypeCodex { IsModel = new bool[256], IsMobSpawn = new bool[256] };
            // -70000 and 123456 fall outside the 16-bit range, so the round trip shows the sign
            // and full width of each coordinate survive.
            var at = new Vector3i { X = -70000, Y = 200, Z = 123456 };
            var set = SetVoxelMessage.UnPackMessage(Wire(SetVoxelMessage.PackMessage(new SetVoxelCommand { Position = at, VType = 5 }, null)));
            Assert.Equal(((byte)5, at, null), (set.VoxelType, set.Position, set.item));
            // Only the UniqueID of 4 matters here: the ACK must carry it back as
            // AckTargetPlayerUniqueId.
            var gamer = new NetworkGamer_PC("placer", 2) { UniqueID = 4 };
            var setAck = SetVoxelMessage_ACK.UnPackMessage(Wire(SetVoxelMessage_ACK.PackMessage(new SetVoxelCommand { Position = at, VType = 5 }, null, gamer)));
            Assert.Equal(((byte)5, at, 4), (setAck.VoxelType, setAck.Position, setAck.AckTargetPlayerUniqueId));
            var setRewind = SetVoxelMessage_REWIND.UnPackMessage(Wire(SetVoxelMessage_REWIND.PackMessage(at, 6, null)));
            Assert.Equal(((byte)6, at), (setRewind.VoxelType, setRewind.Position));
            // type 41 carries an item; sent without one, each reader finds none
            Assert.Null(SetVoxelMessage.UnPackMessage(Wire(SetVoxelMessage.PackMessage(new SetVoxelCommand { Position = at, VType = 41 }, null))).item);
            Assert.Null(SetVoxelMessage_ACK.UnPackMessage(Wire(SetVoxelMessage_ACK.PackMessage(new SetVoxelCommand { Position = at, VType = 41 }, null, gamer))).item);
            Assert.Null(SetVoxelMessage_REWIND.UnPackMessage(Wire(SetVoxelMessage_REWIND.PackMessage(at, 41, null))).item);
            // RemoveVoxelMessage has its own field name, RemoveVoxType, for the type.
            var remove = RemoveVoxelMessage.UnPackMessage(Wire(RemoveVoxelMessage.PackMessage(at, 12)));
            Assert.Equal((at, (byte)12), (remove.Position, remove.RemoveVoxType));
            var removeAck = RemoveVoxelMessage_ACK.UnPackMessage(Wire(RemoveVoxelMessage_ACK.PackMessage(at, null, 12, 4)));
            Assert.Equal((at, (byte)12, 4), (removeAck.Position, removeAck.VType, removeAck.AckTargetPlayerUniqueId));
            // The remove ACK reads no item either when type 41 is sent with a null item.
            Assert.Null(RemoveVoxelMessage_ACK.UnPackMessage(Wire(RemoveVoxelMessage_ACK.PackMessage(at, null, 41, 4))).Item);
            Assert.Equal(at, RemoveVoxelMessage_REWIND.UnPackMessage(Wire(RemoveVoxelMessage_REWIND.PackMessage(at))).Position);
            var door = DoorOperateMsg.UnPackMessage(Wire(DoorOperateMsg.PackMessage(DoorFrame.DoorState.Closing, at)));
            Assert.Equal((DoorFrame.DoorState.Closing, at), (door.State, door.Position));
            var interact = DoorInteractMsg.UnPackMessage(Wire(DoorInteractMsg.PackMessage(3, at)));
            Assert.Equal((3, at), (interact.DoorSize, interact.Position));

            // the whole lock log travels: unpacking puts back the value packed
            VLockChangeLog.LogChange(at.X, at.Y, at.Z, 9);
            NetworkMessage log = Wire(VLockChangeLogMsg.PackMessage());
            // The local log now holds 10 at this position. Reading 9 after UnPack shows the packed
            // log replaced the newer local entry.
            VLockChangeLog.LogChange(at.X, at.Y, at.Z, 10);
            VLockChangeLogMsg.UnPack(log);
            Assert.Equal(9, VLockChangeLog.GatherTypeAt(at.X, at.Y, at.Z));
        }

        [Fact]
        public void MobMessagesRoundTrip()
        {
            // The entity's fields are set directly, so every packed value is known.
            var mob = new EntityBase(new Vector3(1, 2, 3)) { _entityID = 300, _clientControllerID = 2, _entityType = 4 };
            var spawn = MobSpawnMsg.UnPack(Wire(MobSpawnMsg.PackMessage(mob)));
            Assert.Equal((300, 2, (byte)4, mob.Position), (spawn.mobID, spawn.ownerID, spawn.entityType, spawn.position));
            // NoOwnerRemoveEntity comes back as owner -1.
            var assign = MobAssignMsg.UnPack(Wire(MobAssignMsg.PackMessage(mob, MobAssignMsg.NoOwnerRemoveEntity)));
            Assert.Equal((300, -1), (assign.mobID, assign.ownerID));
            Assert.Equal(300, MobReleaseMsg.UnPack(Wire(MobReleaseMsg.PackMessage(mob))).mobID);
            // receivedAt is taken from the GameTime passed to UnPack (total 2 s), not from the
            // bytes.
            var update = MobUpdateMsg.UnPack(Wire(MobUpdateMsg.PackMessage(mob)), new GameTime(TimeSpan.FromSeconds(2), TimeSpan.Zero));
            Assert.Equal((300, 2, mob.Position, TimeSpan.FromSeconds(2)), (update.mobID, update.ownerID, update.position, update.receivedAt));
            var hit = MobHitPlayer.UnPack(Wire(MobHitPlayer.PackMessage(12.5f, 6)));
            Assert.Equal((12.5f, 6), (hit.damage, hit.playerUID));
            // The position is packed as a Vector3i and read back as a Vector3 with the same
            // whole-number components.
            var request = MobSpawnRequestMsg.UnPack(Wire(MobSpawnRequestMsg.PackMessage(2, new Vector3i(-5, 300, 7), 5)));
            Assert.Equal(((byte)2, new Vector3(-5, 300, 7), 5), (request.EntityType, request.Position, request.ClientUniqueId));
        }

        /// <summary>Needs a graphics device: ItemFactory builds its item templates with one.</summary>
        [Fact]
        public void ItemMessagesRoundTrip()
        {
            BaseItem boots = ItemFactory.GetItem("Gravity Boots");
            // (3 << 24) + 7 = 50331655, an id that needs more than three bytes to survive the
            // trip.
            boots.NetworkId = (3 << 24) + 7;
            var drop = DropItemMessage_Drop.UnPackMessage(Wire(DropItemMessage_Drop.PackMessage(boots, Vector3.One, Vector3.Up)));
            // The item is rebuilt on the far side, so its name and its network id are both
            // compared.
            Assert.Equal((Vector3.One, Vector3.Up, "Gravity Boots", boots.NetworkId), (drop.fPosition, drop.velocity, drop.item.Name, drop.item.NetworkId));
            Assert.Equal(boots.NetworkId, DropItemMessage_PickUp.UnPackMessage(Wire(DropItemMessage_PickUp.PackMessage(boots))).NetworkId);
            var ack = DropItemMessage_ACK.UnPackMessage(Wire(DropItemMessage_ACK.PackMessage(boots, 3)));
            Assert.Equal((boots.NetworkId, 3), (ack.NetworkId, ack.AckToThisPlayerUniqueId));
            Assert.Equal(boots.NetworkId, DropItemMessage_Rewind.UnPackMessage(Wire(DropItemMessage_Rewind.PackMessage(boots.NetworkId))).NetworkId);
            Assert.Equal(boots.NetworkId, DropItemMessage_Delete.UnPackMessage(Wire(DropItemMessage_Delete.PackMessage(boots))).NetworkId);
            Assert.Equal("Gravity Boots", TerraingGenMessage_NotifyClient.UnPackMessage(Wire(TerraingGenMessage_NotifyClient.PackMessage(boots))).item.Name);
            Assert.Equal(boots.NetworkId, TerraingGenMessage_NotifyHost.UnPackMessage(Wire(TerraingGenMessage_NotifyHost.PackMessage(boots))).item.NetworkId);
            // The same item listed twice comes back as two entries, and an empty list comes back
            // empty.
            var sync = SyncWorldItemsMessage.UnPackMessage(Wire(SyncWorldItemsMessage.PackMessage(new List<BaseItem> { boots, boots }, new List<BaseItem>())));
            Assert.Equal((2, 0), (sync.WorldItemsList.Count, sync.DroppedItemsList.Count));
        }

        [Fact]
        public void SessionMessagesRoundTrip()
        {
            // A time offset from GlobalHelpers.StartTime.
            DateTime time = GlobalHelpers.StartTime.AddMinutes(90);
            // 513 exceeds a byte, so Spawn shows both bytes of the ushort are carried.
            var info = WorldInfo.UnPack(Wire(WorldInfo.PackMessage(7u, 9u, time, 64, 513, 2)));
            Assert.Equal((7u, 9u, time, (byte)64, (ushort)513, (byte)2), (info.WorldSeed, info.WorldId, info.Time, info.SpawnHeight, info.Spawn, info.TerrainSystemType));
            Assert.True(UpdateGameSettings.UnPack(Wire(UpdateGameSettings.PackMessage(true))));
            Assert.Equal(time, SetTimeOfDayMessage.UnPack(Wire(SetTimeOfDayMessage.PackMessage(time))));
            Assert.Equal(42, SyncUniqueID.UnPackMessage(Wire(SyncUniqueID.PackMessage(42))));
            // The gamer argument is null here; only the mode is expected back.
            Assert.Equal(ObserverMode.PermanentlyOff, ObserverMessage.UnPack(Wire(ObserverMessage.PackMessage(null, ObserverMode.PermanentlyOff))));
            Assert.Equal(Vector3.UnitX, NetworkBot.UnPackPositionMessage(Wire(NetworkBot.PackPositionMessage(Vector3.UnitX))));
            Assert.Equal(1.5f, NetworkBot.UnPackRotationMessage(Wire(NetworkBot.PackRotationMessage(1.5f))));
            var update = PlayerUpdateMessage.UnPackMessage(Wire(PlayerUpdateMessage.PackMessage(5, Vector3.One, Vector3.Up, 0.25f)), new GameTime(TimeSpan.FromSeconds(3), TimeSpan.Zero));
            Assert.Equal((5, Vector3.One, Vector3.Up, 0.25f, TimeSpan.FromSeconds(3)), (update.PlayerUniqueId, update.Position, update.Velocity, update.Rotation, update.ReceivedAt));
            var log = new BiomeTypeLogger();
            log.SetID(3, 4, 11);
            // The logger is rebuilt from the message, and the ID set at (3, 4) must still be found
            // there.
            BiomeTypeLogger back = BiomeTypeLogMessage.UnPack(Wire(BiomeTypeLogMessage.PackMessage(log)));
            Assert.True(back.ReturnExistingID(3, 4, out short id));
            Assert.Equal(11, id);
        }

        [Fact]
        public void OfflineHandlerIsHostAndDeliversNothing()
        {
            // A handler made from only a gamertag hosts its own game without a network, so it has
            // no separate Host.
            var offline = new NetworkHandler_PC("solo");
            Assert.True(offline.IsHost && offline.ThisGamer.IsHost && !offline.IsNetworkGame);
            Assert.Null(offline.Host);
            // Even a broadcast sent this way must not come back to its sender.
            offline.SendMessageR(new NetworkMessage { Code = NetCode.SetTimeOfDay, Broadcast = true });
            var received = new List<NetworkMessage> { new NetworkMessage() };
            // ReceiveMessages appends and does not clear. The single placeholder entry left alone
            // shows nothing was delivered.
            offline.ReceiveMessages(received);
            Assert.Single(received);
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls up to 200 times, 25 ms apart, about 5 s in all.
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(25);
            // The final check turns a timeout into a test failure rather than a silent pass.
            Assert.True(condition());
        }

        static List<NetworkMessage> Received(PrilerelNetworkHandler handler, List<NetworkMessage> into)
        {
            // Messages accumulate across polls, because ReceiveMessages appends to the list it is
            // given.
            handler.ReceiveMessages(into);
            return into;
        }

        [Fact]
        public void ClientBroadcastReachesHostAndOtherClientFromItsSender()
        {
            // The static port is saved so the finally block can restore it for later tests.
            int port = NetworkHandler_PC.Port;
            var host = new NetworkHandler_PC("host");
            var one = new NetworkHandler_PC("one");
            var two = new NetworkHandler_PC("two");
            try
            {
                // hosting is refused in trial
                Guide.SimulateTrialMode = false;
                // Binding to port 0 makes the OS pick a free port. The listener is stopped so the
                // host can take that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                NetworkHandler_PC.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                // Difficulty 3 is expected to show up below as the session's SinglePlayerSeed
                // property.
                host.LaunchGame(new NetworkGameOptions { WorldName = "Loop", PrivacySettings = (int)Privacy.All, Difficulty = 3 });
                // Single fails the test unless exactly one session is listed.
                NetworkSessionInfo session = one.GetSessionList().List.Single();
                Assert.Equal(((int?)3, "host"), (session.Properties(SessionProperties.SinglePlayerSeed), session.HostGamertag));
                foreach (var client in new[] { one, two })
                {
                    bool joined = false;
                    // The callback reports success; each client waits for its own join before the
                    // next starts.
                    client.JoinGame(session, ok => joined = ok);
                    WaitFor(() => joined);
                }
                // Both clients have joined once client one sees three gamers, the host included.
                WaitFor(() => one.GetAllGamers().Count == 3);
                Assert.False(one.IsHost);

                one.SendMessageR(MobHitPlayer.PackMessage(2f, 1));
                var atHost = new List<NetworkMessage>();
                var atTwo = new List<NetworkMessage>();
                // The host may also hold other messages, so only the MobHitPlayer code is looked
                // for. Two must get exactly one message, the broadcast.
                WaitFor(() => Received(host, atHost).Any(m => m.Code == NetCode.MobHitPlayer) && Received(two, atTwo).Count == 1);

                NetworkMessage hostGot = atHost.Single(m => m.Code == NetCode.MobHitPlayer);
                // Gamer_From must be the very object in the host's own gamer list, not an equal
                // copy.
                Assert.Same(host.GetAllGamers().Single(g => g.Gamertag == "one"), hostGot.Gamer_From);
                // At client two the message is attributed to client one, even though it crossed
                // the network via the host.
                Assert.Same(two.GetAllGamers().Single(g => g.Gamertag == "one"), atTwo[0].Gamer_From);
                Assert.Equal(2f, MobHitPlayer.UnPack(atTwo[0]).damage);

                // links keep their order: two's later broadcast is the first one gets, so his own did not come back
                two.SendMessageR(MobHitPlayer.PackMessage(3f, 1));
                var atOne = new List<NetworkMessage>();
                WaitFor(() => Received(one, atOne).Any());
                Assert.Equal(3f, MobHitPlayer.UnPack(atOne[0]).damage);
            }
            finally
            {
                // Trial mode is restored to the value the other tests expect.
                Guide.SimulateTrialMode = true;
                NetworkHandler_PC.Port = port;
                // The clients stop before the host that serves them.
                foreach (var handler in new[] { two, one, host })
                    handler.StopNetwork();
            }
        }
    }
}

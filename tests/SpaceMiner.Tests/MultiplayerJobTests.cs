using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using CaldeLix.EntityObjects;
using CaldeLix.Networking.Mobs;
using CaldeLix.WorldModel;
using Prilerel;
using Prilerel.GameObjects;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.IO;
using Prilerel.Network.NetworkMessages;
using Prilerel.Network.NetMessages;
using Prilerel.Network.PC;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects;
using SpaceMiner.IO;
using SpaceMiner.Networking.GameState;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.Screens;
using Xunit;
using VoxelType = ZalbeTo.VoxelType;
using VOXWorld = Prilerel.World.World;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// Host and client over loopback in this one process. The statics hold one GameWorld, one Player.PlayerOne,
    /// one NetworkGameState and one static NetworkHandler, so the game (its screens, GameWorld and NetworkGameState)
    /// plays the host, started as a player starts it: New Game, Start, then the pause menu's MULTIPLAYER Launch, with
    /// the static handler the host's. The client is a second NetworkHandler_PC; it joins the session the host lists
    /// and sends and reads what a client's game does, with the game's own message classes. In the join test the
    /// joiner's side is the game's own loading screen, with the static handler switched between the two.
    /// </summary>
    [Collection("Home")]
    public class MultiplayerJobTests : IDisposable
    {
        readonly NorriraGame _game;
        readonly string _home = Environment.GetEnvironmentVariable("HOME");
        readonly PrilerelNetworkHandler _offline = PrilerelNetworkHandler.NetworkHandler;
        readonly int _port = NetworkHandler_PC.Port;
        readonly NetworkHandler_PC _host = new NetworkHandler_PC("host");
        // a name of its own in each test: the world avatar list is static and keeps the last test's players
        readonly NetworkHandler_PC _client = new NetworkHandler_PC("joiner" + Environment.TickCount % 100000);
        readonly List<NetworkMessage> _atClient = new List<NetworkMessage>();

        public MultiplayerJobTests(GameFixture fixture)
        {
            _game = fixture.Game;
            Guide.SimulateTrialMode = false;
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("home").FullName);
            StorageContainerIO.Initialize("Norrira");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            NetworkHandler_PC.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            PrilerelNetworkHandler.NetworkHandler = _host;
        }

        public void Dispose()
        {
            Guide.SimulateTrialMode = true;
            _client.StopNetwork();
            _host.StopNetwork();
            _game.ResetGame();
            _game.RunOneFrame();
            PrilerelNetworkHandler.NetworkHandler = _offline;
            NetworkHandler_PC.Port = _port;
            Environment.SetEnvironmentVariable("HOME", _home);
        }

        void RunUntil(Func<bool> done)
        {
            var until = DateTime.UtcNow.AddMinutes(2);
            while (!done() && DateTime.UtcNow < until)
                _game.RunOneFrame();
            Assert.True(done());
        }

        NetworkMessage ClientGets(NetCode code)
        {
            RunUntil(() => { _client.ReceiveMessages(_atClient); return _atClient.Any(m => m.Code == code); });
            NetworkMessage msg = _atClient.First(m => m.Code == code);
            _atClient.Remove(msg);
            return msg;
        }

        void ClientSends(NetworkMessage msg)
        {
            msg.Gamer_To = _client.Host;
            _client.SendMessageR(msg);
        }

        static bool InWorld(WorldAvatar avatar)
        {
            var avatars = new WorldAvatarListSnapShot();
            WorldAvatarList.WorldAvatars.CopyList(avatars);
            return Enumerable.Range(0, avatars.Length).Any(i => avatars.UnsafeAccess(i) == avatar);
        }

        static Button Click(string text)
        {
            return new Button(GameFonts.SmallFont, text);
        }

        /// <summary>New Game, Start, then the pause menu's MULTIPLAYER Launch.</summary>
        void Launch()
        {
            var newGame = new NewGameMenu();
            GlobalHelpers.screenManager.AddScreen(newGame, PlayerIndex.One);
            newGame.HandleClick(Click("Start"));
            RunUntil(() => GlobalHelpers.screenManager.GetScreens().OfType<GameplayScreen>().Any() && GameWorld.GAMEWORLD.IsReady());

            var multiplayer = new MultiplayerMenu(GameWorld.GAMEWORLD);
            GameWorld.AddScreen(multiplayer);
            multiplayer.HandleClick(Click("Launch"));
        }

        /// <summary>Launched, the joiner joins the listed session.</summary>
        void HostAndJoin()
        {
            Launch();
            Assert.True(_host.IsNetworkGame);

            NetworkSessionInfo session = _client.GetSessionList().List.Single();
            bool joined = false;
            _client.JoinGame(session, ok => joined = ok);
            RunUntil(() => joined);
        }

        /// <summary>A player's run is a trial run: Launch hosts nothing and the HUD's message box says why.</summary>
        [Fact]
        public void LaunchInTrialOpensNoSessionAndTellsThePlayer()
        {
            Guide.SimulateTrialMode = true;
            Launch();
            _game.RunOneFrame();
            Assert.False(_host.IsNetworkGame);
            Assert.Empty(_client.GetSessionList().List);
            var lines = (List<SpaceMiner.Screens.Hud.HudMessageItem>)typeof(NorriraGame).Assembly.GetType("SpaceMiner.Screens.Hud.HudMessageBox").GetField("messageQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Contains("Multiplayer during Trial Mode prohibited by service.", string.Join(" ", lines.Select(line => line.message)));
        }

        /// <summary>As the joiner's loading screen asks for it.</summary>
        void RequestSync()
        {
            _client.SendMessageR(SyncRequest.PackMessage(_client.ThisGamer));
        }

        /// <summary>
        /// The joiner's side runs on the game's screens too: its loading screen (Join) asks for the sync, the host's
        /// NetworkGameState answers while the static handler is the host's, then the host's world is stopped, as if it
        /// ran on another machine, and the joiner's loading screen builds its world from what arrived.
        /// </summary>
        [Fact]
        public void TheJoinSyncCompletesAndTheJoinersWorldHasTheHostsSeedAndChangeLog()
        {
            HostAndJoin();
            GameWorld hostWorld = GameWorld.GAMEWORLD;
            uint seed = GlobalHelpers.WorldSeed;
            VLockChangeLog.LogChange(3, 90, -4, (byte)VoxelType.GLASS);

            PrilerelNetworkHandler.NetworkHandler = _client;
            var joinerScreen = new GameplayScreen(GlobalHelpers.screenManager, PlayerIndex.One, false);
            LoadingScreen.LoadJoin(joinerScreen);
            // The loading screen asks for the sync once its transition is on, which takes time, not frames.
            var asked = typeof(LoadingScreen).GetField("_syncRequestedFromHost", BindingFlags.NonPublic | BindingFlags.Instance);
            RunUntil(() => GlobalHelpers.screenManager.GetScreens().OfType<LoadingScreen>().Any(screen => (bool)asked.GetValue(screen)));

            PrilerelNetworkHandler.NetworkHandler = _host;
            PrilerelNetworkGamer joiner = _host.GetAllGamers().Single(g => !g.IsHost);
            RunUntil(() => { NetworkGameState.NETWORKGameState.Update(new GameTime()); return joiner.Tag != null; });
            hostWorld.StopWorld(true);
            GameWorld.GAMEWORLD = null;
            GlobalHelpers.WorldSeed = 0;
            StorageContainerIO.Initialize("Norrira");

            PrilerelNetworkHandler.NetworkHandler = _client;
            RunUntil(() => GlobalHelpers.screenManager.GetScreens().Contains(joinerScreen));
            Assert.NotSame(hostWorld, GameWorld.GAMEWORLD);
            Assert.False(GameWorld.GAMEWORLD.IsLocal);
            Assert.Equal(seed, GlobalHelpers.WorldSeed);
            Assert.Equal((byte)VoxelType.GLASS, VLockChangeLog.GatherTypeAt(3, 90, -4));
            Assert.Same(_client.ThisGamer, Player.PlayerOne.Gamer);
        }

        [Fact]
        public void AJoinersMinedVoxelIsAcknowledgedByTheHostAndARefusedOneRewound()
        {
            HostAndJoin();
            RequestSync();
            int uniqueId = SyncUniqueID.UnPackMessage(ClientGets(NetCode.SyncUniqueID));
            _client.RegisterUniqueId(uniqueId);
            Vector3 standing = Player.PlayerOne.PlayerController.Position;
            var at = new Vector3i((int)Math.Floor(standing.X), (int)Math.Floor(standing.Y), (int)Math.Floor(standing.Z));
            while (VOXWorld.WORLD.VoxelAt(at) == (byte)VoxelType.NONE)
                at.Y--;

            // mined on the client: the host removes it, logs it and acknowledges the joiner
            ClientSends(RemoveVoxelMessage.PackMessage(at, VOXWorld.WORLD.VoxelAt(at)));
            var ack = RemoveVoxelMessage_ACK.UnPackMessage(ClientGets(NetCode.RemoveVoxel_ACK));
            Assert.Equal((at, uniqueId), (ack.Position, ack.AckTargetPlayerUniqueId));
            RunUntil(() => VOXWorld.WORLD.VoxelAt(at) == (byte)VoxelType.NONE);
            Assert.Equal((byte)VoxelType.NONE, VLockChangeLog.GatherTypeAt(at.X, at.Y, at.Z));

            // bedrock can't be mined: the host refuses and the joiner rewinds it
            var bedrock = new Vector3i(at.X, 0, at.Z);
            ClientSends(RemoveVoxelMessage.PackMessage(bedrock, (byte)VoxelType.BEDROCK));
            Assert.Equal(bedrock, RemoveVoxelMessage_REWIND.UnPackMessage(ClientGets(NetCode.RemoveVoxel_REWIND)).Position);
            Assert.Equal((byte)VoxelType.BEDROCK, VOXWorld.WORLD.VoxelAt(bedrock));
        }

        [Fact]
        public void AnItemTheHostCannotCarryStaysForTheJoinerWhosePickUpIsAcknowledgedOnce()
        {
            HostAndJoin();
            RequestSync();
            int uniqueId = SyncUniqueID.UnPackMessage(ClientGets(NetCode.SyncUniqueID));
            GameWorld world = GameWorld.GAMEWORLD;
            Player host = Player.PlayerOne;
            for (int i = 0; i < 500 && host.AddToInventory(ItemFactory.GetItem("Gravity Boots")); i++) { }
            BaseItem boots = ItemFactory.GetItem("Gravity Boots");
            Assert.False(host.AddToInventory(boots));
            world.WorldItems.Drop(boots, host.Position, Vector3.Zero, world.gameplayTime);
            int id = DropItemMessage_Drop.UnPackMessage(ClientGets(NetCode.DropItem_Drop)).item.NetworkId;

            // the host, his pack full, stands by it once it may be picked up: it stays, under its id
            boots.fPosition = host.Position;
            world.WorldItems.MaybePickupItem(host, world.gameplayTime.AddMinutes(10));
            Assert.Equal(id, boots.NetworkId);

            // the joiner takes it; a second request finds it gone and is rewound
            ClientSends(DropItemMessage_PickUp.PackMessage(boots));
            var ack = DropItemMessage_ACK.UnPackMessage(ClientGets(NetCode.DropItem_ACK));
            Assert.Equal((id, uniqueId), (ack.NetworkId, ack.AckToThisPlayerUniqueId));
            ClientSends(DropItemMessage_PickUp.PackMessage(boots));
            Assert.Equal(id, DropItemMessage_Rewind.UnPackMessage(ClientGets(NetCode.DropItem_Rewind)).NetworkId);
        }

        [Fact]
        public void HostAndJoinerSeeEachOtherMove()
        {
            HostAndJoin();
            RequestSync();
            int uniqueId = SyncUniqueID.UnPackMessage(ClientGets(NetCode.SyncUniqueID));
            var avatar = (Player)_host.GetAllGamers().Single(g => !g.IsHost).Tag;
            Assert.Equal(uniqueId, avatar.UniqueId);

            // the host's moves reach the joiner under the host's id
            Assert.Equal(Player.PlayerOne.UniqueId, PlayerUpdateMessage.UnPackMessage(ClientGets(NetCode.PlayerUpdate), new GameTime()).PlayerUniqueId);

            // the joiner's moves move the host's one copy of him
            Vector3 to = avatar.Position + new Vector3(2, 0, 1);
            var update = PlayerUpdateMessage.PackMessage(uniqueId, to, Vector3.Zero, 0.5f);
            update.Broadcast = true;
            _client.SendMessageIO(update);
            RunUntil(() => Vector3.Distance(avatar.Position, to) < 0.1f);
            var avatars = new WorldAvatarListSnapShot();
            WorldAvatarList.WorldAvatars.CopyList(avatars);
            Assert.Single(Enumerable.Range(0, avatars.Length), i => avatars.UnsafeAccess(i).Gamer == avatar.Gamer);
        }

        [Fact]
        public void AKickedJoinerIsRemovedOnBothSides()
        {
            HostAndJoin();
            RequestSync();
            ClientGets(NetCode.BiomeTypeLog);
            PrilerelNetworkGamer joiner = _host.GetAllGamers().Single(g => !g.IsHost);
            var avatar = (WorldAvatar)joiner.Tag;
            Assert.True(InWorld(avatar));

            var hostMenu = new HostMenu(GameWorld.GAMEWORLD);
            GameWorld.AddScreen(hostMenu);
            typeof(HostMenu).GetMethod("KickPlayer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hostMenu, new object[] { joiner });

            ClientGets(NetCode.Reset);
            Assert.False(_client.IsNetworkGame);
            RunUntil(() => _host.GetAllGamers().Count == 1 && !InWorld(avatar));
        }

        bool Joins()
        {
            bool? joined = null;
            _client.JoinGame(_client.GetSessionList().List.Single(), ok => joined = ok);
            RunUntil(() => joined.HasValue);
            return joined.Value;
        }

        /// <summary>The host's player list, as its A and X and the ban's confirm call it.</summary>
        [Fact]
        public void TheHostsPlayerListLetsAWatchingJoinerPlayAndBansAndUnbansHim()
        {
            HostAndJoin();
            RequestSync();
            ClientGets(NetCode.BiomeTypeLog);
            PrilerelNetworkGamer joiner = _host.GetAllGamers().Single(g => !g.IsHost);
            var hostMenu = new HostMenu(GameWorld.GAMEWORLD);
            GameWorld.AddScreen(hostMenu);
            var index = typeof(MenuScreen).GetProperty("MenuIndex", BindingFlags.NonPublic | BindingFlags.Instance);
            void Call(string name, params object[] args) => typeof(HostMenu).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hostMenu, args);

            // a joiner only watches until the host lets him play
            Assert.True(((Player)joiner.Tag).IsObserver);
            index.SetValue(hostMenu, 1);
            Call("OnSelect", PlayerIndex.One, false);
            Assert.Equal(ObserverMode.Off, ObserverMessage.UnPack(ClientGets(NetCode.ObserveSet)));
            Assert.Equal(ObserverMode.Off, ObserverModeIO.GetObserverMode(joiner.Gamertag));

            // banned: he is kicked and refused until X on his name in the banned crew
            Call("BanPlayer", joiner);
            ClientGets(NetCode.Reset);
            RunUntil(() => _host.GetAllGamers().Count == 1);
            Assert.False(Joins());
            var entries = (List<MenuEntry>)typeof(MenuScreen).GetProperty("MenuEntries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hostMenu);
            RunUntil(() => entries.Last().Text == joiner.Gamertag && (int)index.GetValue(hostMenu) == 0);
            index.SetValue(hostMenu, entries.Count - 1);
            Call("OnXPressed", PlayerIndex.One);
            Assert.Empty(HostIO.GetBannedPlayers());
            Assert.True(Joins());
        }

        [Fact]
        public void AMobSpawnedForTheJoinerIsItsAndFollowsItsUpdatesOnTheHost()
        {
            HostAndJoin();
            RequestSync();
            int uniqueId = SyncUniqueID.UnPackMessage(ClientGets(NetCode.SyncUniqueID));
            Vector3 standing = Player.PlayerOne.Position;

            // the joiner's world spawns a mob: the host makes it, owned by the joiner, and tells everyone
            ClientSends(MobSpawnRequestMsg.PackMessage(0, new Vector3i((int)standing.X + 3, (int)standing.Y, (int)standing.Z), uniqueId));
            var spawned = MobSpawnMsg.UnPack(ClientGets(NetCode.MobSpawn));
            Assert.Equal(uniqueId, spawned.ownerID);
            EntityBase mob = LifeManager.LifeSystem.Imp_FindEnity(spawned.mobID);

            // the joiner moves it, as its LifeManager sends it: the host's copy follows
            Vector3 to = spawned.position + new Vector3(2, 0, 1);
            var buffer = new DynamicCustomBinaryBuffer(MobUpdateMsg.MSGPackLength);
            buffer.Write(spawned.mobID);
            buffer.Write(uniqueId);
            buffer.Write(to);
            ClientSends(new NetworkMessage { Code = NetCode.MobUpdate, Buffer = buffer, Broadcast = true });
            RunUntil(() => Vector3.Distance(mob.Position, to) < 0.1f);
        }

        /// <summary>The game plays the joiner here: its world runs on the client handler when the host goes.</summary>
        [Fact]
        public void AJoinerWhoLosesTheHostIsToldDisconnectedOverTheMainMenu()
        {
            HostAndJoin();
            PrilerelNetworkHandler.NetworkHandler = _client;
            // the fixture's game is not run by GameManager, so its reset is pointed at it here
            var running = typeof(GameManager).GetField("_game", BindingFlags.NonPublic | BindingFlags.Static);
            running.SetValue(null, _game);
            try
            {
                _host.StopNetwork();
                RunUntil(() => GlobalHelpers.screenManager.GetScreens().OfType<MainMenu>().Any());
            }
            finally
            {
                running.SetValue(null, null);
            }
            GameScreen[] screens = GlobalHelpers.screenManager.GetScreens();
            Assert.Equal(2, screens.Length);
            Assert.IsType<MainMenu>(screens[0]);
            Assert.IsType<MessageBox>(screens[1]);
            Assert.False(_client.IsNetworkGame);
        }

        [Fact]
        public void TheHostsQuitSavesTheJoinersPlayerData()
        {
            HostAndJoin();
            RequestSync();
            PrilerelNetworkGamer joiner = _client.ThisGamer;
            var player = new Player(joiner, false);
            player.UnpackMessage(ClientGets(NetCode.PlayerFullUpdate).Buffer);
            // the joiner turned round, with his first hotbar item half worn
            player.PlayerController.Camera.RightLeftRotation = 1.25f;
            var worn = player.HotItems.ItemAt(0);
            worn.SetDamage(50);

            // Save and Quit on the host, as the pause menu does it
            GameWorld world = GameWorld.GAMEWORLD;
            world.Quit();
            _host.StopJoins();
            GlobalHelpers.screenManager.AddScreen(new SpaceMiner.Screens.Networking.HostSaveScreen(), PlayerIndex.One);
            ClientGets(NetCode.ClientQuit);
            Assert.True(_client.HandleNetworkSave(player));
            RunUntil(() => !world.IsHostExiting && !world.IsSaving);

            // the joiner's game is back offline by now, so its own gamer is named
            var saved = new Player(null, false);
            Assert.True(new PlayerIO(saved, joiner).Load(world.WorldName + "\\Network"));
            Assert.Equal(1.25f, saved.PlayerController.Camera.RightLeftRotation);
            Assert.InRange(saved.HotItems.GetItem(worn.Name).Damage, 49f, 50f);
        }
    }
}

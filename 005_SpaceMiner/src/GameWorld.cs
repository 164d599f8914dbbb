/*
 * Runs one loaded game session and is reached through the static GAMEWORLD handle, which the
 * constructor sets before it builds the terrain system, life system and World, loads saved bots,
 * awards and tutorials, and starts the world. Each frame Update runs network sync, then advances
 * the in-game clock by TIMEFACTOR, then steps the power grid, bots, players, world streaming,
 * items, sun direction, local player, music, bullets, death check, life system and autosave. Draw
 * then renders the frame in a fixed order, between GetRenderList and PostRenderSwap on a shared
 * render list. Saving builds IO snapshots on the calling thread and writes them on a worker
 * thread, and a quitting save ends in StopWorld, which resets global state. A host that quits a
 * network game waits, up to 30 seconds, for its clients' saves, which it counts under a lock.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Prilerel;
using Prilerel.IO;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using MessageBox = Prilerel.Screens.Menu.MessageBox;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using Prilerel.RenderProcessors;
using Prilerel.Audio;
using SpaceMiner.IO;
using SpaceMiner.GameObjects;
using SpaceMiner.Screens;
using SpaceMiner.Screens.Hud;
using SpaceMiner.Screens.Networking;
using Prilerel.Network.NetworkMessages;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.Statistics;
using SpaceMiner.XM_TerrainSystem;
using Prilerel.Network;
using ZalbeTo;
using SpaceMiner.GameObjects.Mobs;
using SpaceMiner.BOT;
using Prilerel.World;
using SpaceMiner.GameObjects.BotScripts;
using Prilerel.StatsReporting;
using Prilerel.TerrainSystem;
using Prilerel.Helpers;
using SpaceMiner.GameObjects.Players;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.EffectVoxMap;
using CaldeLix.WorldModel;
using CaldeLix.EntityObjects;
using Prilerel.Particle;
using Prilerel.Particle.Presets;
using SpaceMiner.Networking.NetMessages.WorldChange;
using Prilerel.ParticleSystems;

using Prilerel.Extensions;
using Prilerel.GameObjects.Vehicles;




#endregion

namespace SpaceMiner
{ 
    public class GameWorld
    {

        /// <summary>
        /// Draw distance chosen in the options; SetOptions casts the stored integer straight into
        /// this enum, so option values 0, 1 and 2 map to Near, Normal and Far.
        /// </summary>
        public enum Distance
        {
            Near = 0,
            #region Variables
            Normal = 1,
            Far = 2,
        }

        /// <summary>
        /// Does nothing when no world is loaded, so callers need not check GAMEWORLD first; screens
        /// are added for the player who controls this world.
        /// </summary>
        public static void AddScreen(GameScreen screen)
        {

            if (GAMEWORLD == null)
                return;
            GAMEWORLD._screenManager.AddScreen(screen, GAMEWORLD._controllingPlayer);

        }
        /// <summary>
        /// Ignored until the world and its TutorialManager exist, because InitializeWorld creates
        /// the tutorials part way through construction.
        /// </summary>
        public static void ShowTutorial(TutorialTypes tutorialType)
        {
            if (GAMEWORLD == null || GAMEWORLD.tutorials == null)
                return;
            GAMEWORLD.tutorials.ShowTutorial(tutorialType,GAMEWORLD._controllingPlayer);
        }

        /// <summary>
        /// Steps world streaming from the local player's view state while the world is loading,
        /// outside the normal Update path.
        /// </summary>
        public static void UpdateLoadProgress()
        {
            GameWorld w = GAMEWORLD;
            if (w == null)
                return;
            w.world.Update(Player.PlayerOne.PlayerController.GatherViewState());
        }
        /// <summary>
        /// Turns the world's load fraction into a whole percent by truncation, e.g. 0.456 gives 45;
        /// returns 0 when no world exists.
        /// </summary>
        public static int GetLoadPercent()
        {
            GameWorld w = GAMEWORLD;
            if (w == null)
                return 0;
            return (int)(w.world.InitialLoadPercent * 100f);
        }
        /// <summary>
        /// Clears the death flag so Update runs its post-world steps again (player, bullets, life
        /// system, autosave).
        /// </summary>
        public static void ResetRespawn()
        {
            GameWorld w = GAMEWORLD;
            if (w != null)
                w._respawnPending = false;
        }

        /// <summary>
        /// Autosave interval, compared against real elapsed game time in seconds and not against
        /// the in-game clock, so 600 means ten real minutes.
        /// </summary>
        private const int SECONDSTOSAVE = 600;

        /// <summary>
        /// Process-wide handle to the current world; each new GameWorld replaces it in its
        /// constructor, and the static helpers read it once into a local before using it.
        /// </summary>
        public static GameWorld GAMEWORLD = null;

        public bool IsSaving { get; private set; }
        public bool IsQuitting { get; private set; }
        public bool IsStopping { get; private set; }
        public bool IsHostExiting { get; private set; }
        public uint GameId { get; set; }

        public BotContainer _bots = new BotContainer();
        public readonly AwardManager AwardManager = new AwardManager();

        public TutorialManager tutorials;

        public GraphicsDevice graphicsDevice;
        public string WorldName;

        public WorldItems WorldItems = new WorldItems();

        private readonly ScreenManager _screenManager;
        private readonly PlayerIndex _controllingPlayer;
        private bool _useAvatars;

        /// <summary>
        /// Brightness option on a 0 to 100 scale; the property and the Draw calls divide it by 100,
        /// so the default 50 becomes 0.5.
        /// </summary>
        private int _brightness = 50;
        public float Brightness
        {
            get
            {
                return _brightness / (100.0f);
            }
        }
        public bool UseAvatars
        {
            get
            {
                return _useAvatars;
            }
        }
        public DateTime gameplayTime;
        public GameTime gameWorldGameTime;
        /// <summary>
        /// In-game seconds that pass per real second; Update multiplies each frame's elapsed time
        /// by it.
        /// </summary>
        public static float TIMEFACTOR = 60.0f; // a day is 24 minutes
        /// <summary>
        /// Hour thresholds used by DayLightLevel: twilight ramps light up from 6 to 7, full day
        /// lasts until 17, and it ramps down again until 18.
        /// </summary>
        public static float MORNINGTWILIGHTSTART = 6.0f;
        public static float DAWNSTART = 7.0f;
        public static float DUSKSTART = 17.0f;
        public static float DARKSTART = 18.0f;
        public Vector3 LightDir;
        public float noiseAmount = 0.02f;
        public bool doNoisePostProcess = false;
        public bool doWigglePostProcess = false;
        /// <summary>
        /// Voxel world created in InitializeWorld; null before then, and several methods return
        /// early on null.
        /// </summary>
        public World world;
        public float AspectRatio
        {
            get
            {
                return graphicsDevice.Viewport.AspectRatio;
            }
        }

        public void ResetPlayer()
        {
        }

        public Distance DrawDist = Distance.Normal;

       
        
        /// <summary>
        /// Set when the local player's hit points reach zero, so the DeathScreen is added only
        /// once; until ResetRespawn clears it, Update stops after world streaming and tutorials and
        /// awards are skipped.
        /// </summary>
        private bool _respawnPending = false; 
        public float prTime = 0;
        public float totalPRTime = 0;

        public float Radiation { get; private set; }


        /// <summary>
        /// Latch that stops the host from sending the time of day on every frame within the same
        /// in-game minute.
        /// </summary>
        private bool m_sentTime = false;
        /// <summary>
        /// Remote gamers whose saves the host still awaits while quitting; set in HostQuit and
        /// decremented by each finished client save, so it can go below zero when clients save at
        /// other times.
        /// </summary>
        private int _autoSavesPending;
        /// <summary>
        /// Client save threads still running; raised before each thread starts and lowered when it
        /// finishes, always under _autoSaveLock.
        /// </summary>
        private int _autoSavesInFlight;
        /// <summary>
        /// Counter that cycles 0 to 4 so CheckSanity lets through one call in five when no other
        /// player is near.
        /// </summary>
        private int _sanityThrottle;
        

        #endregion

        /// <summary>
        /// Ctor
        /// </summary>
        public GameWorld(ScreenManager screenManager, PlayerIndex controllingPlayer, string worldName, DateTime gameTime, bool localGame, SyncWorldItemsMessage worldItems, BiomeTypeLogger biomeTypeLog)
        {
            // GAMEWORLD is set first because helpers reached from the rest of the constructor read
            // the static handle.
            GAMEWORLD = this;
            // The device must be stored before the camera reset below, since AspectRatio reads its
            // viewport.
            graphicsDevice = screenManager.Game.GraphicsDevice;
            _bots             = new BotContainer();
            IsLocal          = localGame;
            _screenManager    = screenManager;
            _controllingPlayer = controllingPlayer;
            Radiation = 5.0f;

            gameplayTime = gameTime;
            WorldName = worldName;
            GlobalHelpers.worldName = worldName;

            Player.PlayerOne.PlayerController.Camera.ResetCamera(AspectRatio);

            // Builds the terrain, life system and World before options are applied, content is
            // loaded or the world is started.
            InitializeWorld(WorldName, screenManager.Game.GraphicsDevice, biomeTypeLog);
            SetOptions(OptionsIO.Options);
            

            // The local host owns world items and bots; a client only initialises world items, as
            // a client.
            if (localGame)
            {
                WorldItems.InitNetworkGameAsHost(Player.PlayerOne);
                _bots.InitNetworkGameAsHost(Player.PlayerOne);
            }
            else
                WorldItems.InitNetworkGameAsClient(Player.PlayerOne);

            // Items sent by a host are unpacked only after the network role above has been set.
            if (worldItems != null)
                WorldItems.UnPackItems(worldItems);

            GlowCubeAnimate.Init(screenManager.Game.GraphicsDevice);
            // Content must load before Start begins running the world.
            world.LoadContent();
            world.Start();

            // Optional starting gift: drops one random bar for the local player.
            if (GlobalHelpers.GiftRandomBars)
                Player.PlayerOne.Drop(ItemFactory.GetRandomBar());
        }

        /// <summary>
        /// True only while a world exists and neither quitting nor stopping has begun.
        /// </summary>
        public bool IsReady()
        {
            return world != null && IsQuitting == false && IsStopping == false;
        }

        public SpaceMiner.XM_TerrainSystem.Norrira_TerrainSystem _terrainSystem;
        #region Init World
        /// <summary>
        /// Sets up everything World needs, in order: built-in bot programs, saved per-world data,
        /// the tutorial manager, the biome log and terrain system, the life system, and finally the
        /// World itself.
        /// </summary>
        private void InitializeWorld(string worldName, GraphicsDevice graphicsDevice, BiomeTypeLogger biomeTypeLogFromHost)
        {
            // A zero bot position means that no bot is waiting to be placed; UpdateBots checks for
            // this value.
            GlobalHelpers.botPosition = Vector3.Zero;

            BotScript s1 = new BotScript();
            s1.Name = "Tunnel";
            s1.botScript = "0mdAAAAAAAAAAAau";
            s1.SetMacro('A', "afaumf");

            // Two built-in programs are keyed by name; Dictionary.Add throws on a repeated name,
            // so a second run against the same dictionary would fail.
            botPrograms.Add(s1.Name, s1);

            s1 = new BotScript();
            s1.Name = "Tower";
            s1.botScript = "0mdafmfAAAAAAB";
            s1.SetMacro('A', "afmfbz2lafmfbz2lafmfbz2aumubd2l");
            s1.SetMacro('B', "afmfbz3lafmfbz3lafmfbz3aumubd3l");
            botPrograms.Add(s1.Name, s1);

            //load data

            BotIOList bios = new BotIOList();
            // Per-world saved data is loaded by world name, using the same name that
            // SaveGameThreaded later writes to.
            bios.Load(worldName);

            BotScriptIOList scripts = new BotScriptIOList();
            scripts.Load(worldName);

            Player.PlayerOne.ConnectBots(_bots);

            AwardManager.InitializeAwards();
            var aio = new AwardListIO();
            aio.Load(worldName);
            var tios = new TutorialListIO();
            tios.Load(worldName);

            tutorials = new TutorialManager();
            // Keeps the tutorial flags held in GlobalHelpers.tutorialsTemp, when present, in place
            // of the new manager's defaults.
            if (GlobalHelpers.tutorialsTemp != null)
                tutorials.Shown = GlobalHelpers.tutorialsTemp;

            Prilerel.Primitive.VLockChangeLog.Load(worldName);

            // Uses the biome log sent by the host when there is one, otherwise the log saved on
            // disk; if that load fails, the terrain system gets null.
            BiomeTypeLogger log = null;
            if (biomeTypeLogFromHost != null)
                log = biomeTypeLogFromHost;
            else
            {
                log = new BiomeTypeLogger();
                if (log.Load(worldName) == false)
                    log = null;
            }

            _terrainSystem = Norrira_TerrainSystem.InitializeSystem(GlobalHelpers.WorldSeed, log);
            #region Initialize life systems

            // Template entities at the origin with id 0, handed to the life system together with
            // the local player's id and position.
            List<EntityBase> spawnTemp = new List<EntityBase>()
            {
                new HunterMob(0, Vector3.Zero),
                new NestSwarmerMob(0, Vector3.Zero),
            };

            LifeManager.StartLifeSystem(Player.PlayerOne.UniqueId, Player.PlayerOne.Position, spawnTemp);

            #endregion

            // The World is built over the terrain system just created, which is why it comes last
            // here.
            world = new World(graphicsDevice, true, this._terrainSystem, false);
            ParticleSystemManager.Manager.ParticleSystemOrigin = GlobalHelpers.GetSpawnPoint();
            WorldData.SyncWorldItems();

            // The particle task list is registered only once per process, not for every world.
            if (ParticleSystemTaskList.ps_TaskList_ForThread == null)
                ParticleSystemTaskList.RegisterPSTaskList();
        }
        public void ClearSwitchList()
        {
            WorldItems.switchVoxelList.Clear();
        }

        #endregion


        /// <summary>
        /// Bot programs by name; filled in InitializeWorld and written out by Save through
        /// BotScriptIOList.
        /// </summary>
        public Dictionary<string, BotScript> botPrograms = new Dictionary<string, BotScript>();

        /// <summary>
        /// Whenever the player quits the options screen call this to let the game world react to the way the player likes to play.
        /// </summary>
        public void SetOptions(OptionsIO options)
        {
            TutorialManager.StopShowing = !options.ShowTutorials;
            AudioManager.PlaySounds = options.PlaySounds;

            LifeManager.PeacefulMode = options.PeacefulMode;
            Player player = Player.PlayerOne;
            if (player != null && player.PlayerController != null)
            {
                PlayerController controller = player.PlayerController;
                controller.InvertY    = options.InvertY;
                // Maps the sensitivity option onto a multiplier: 0 gives 0.5 and 75 gives 1.5,
                // rising by 1/75 per step.
                controller.Sensitivity = (options.Sensitivity / 75f) + 0.5f;
            }
            // Plain cast, so an option value outside 0 to 2 gives an enum value with no name.
            DrawDist = (Distance)options.DrawDistance;
            _brightness = options.Brightness;
            _useAvatars = options.UseAvatars;

            
        }

        #region Update GameWorld
        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public void Update(GameTime gameTime, bool gameActive, bool gameScreenCovered)
        {

            // Kept so that other code can read the most recent frame time.
            gameWorldGameTime = gameTime;

#region Networked Game Updates
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
            {
                #region Send time to all clients
                // Minutes is the minute within the hour, so the host sends at :00, :15, :30 and
                // :45; at TIMEFACTOR 60 each such minute lasts about a real second, and m_sentTime
                // limits the send to one per window.
                if (PrilerelNetworkHandler.NetworkHandler.IsHost && gameplayTime.TimeOfDay.Minutes % 15 == 0)        // throttling this to guarantee a reasonable amount of messages is sent
                {
                    if (!m_sentTime)
                    {
                        // send!
                        var setTimeMessage = SetTimeOfDayMessage.PackMessage(gameplayTime);
                        PrilerelNetworkHandler.NetworkHandler.SendMessageIO(setTimeMessage);

                        m_sentTime = true;
                    }
                    //else, we've already sent the message, ignore.
                }
                else
                    m_sentTime = false;
                #endregion
                #region Send Periodic Updates of My player data
                double msTime = gameTime.TotalGameTime.TotalMilliseconds;
                // _lastMSUpdatePosition starts at double.MinValue, so the first frame always
                // sends; after that players and mobs are sent at most every 200 ms.
                if (msTime - _lastMSUpdatePosition > _updateMSFrequency)
                {
                    _lastMSUpdatePosition = msTime;
                    // Position sends are filtered by CheckSanity with a 160-unit range (see there
                    // for the one-in-five fallback).
                    if (CheckSanity(Player.PlayerOne.Position, 160))
                        PlayerSystem.SendPlayerPositions();

                    //Send Entity Positions as well
                    if (LifeManager.LifeSystem != null)
                        LifeManager.LifeSystem.SendMobPositions();
                }
                #endregion
            }
#endregion

            // The avatar snapshot is refreshed before any early return, so DrawPlayers,
            // DrawPlayerNames and CheckSanity always read this frame's list.
            WorldAvatarList.WorldAvatars.CopyList(_avatarSnapshot);

            UpdateAwardsAndTutorial(gameTime, gameScreenCovered);


            // A covered screen pauses only a single-player game; in a network game the simulation
            // keeps running for the other players.
            if (gameScreenCovered && PrilerelNetworkHandler.NetworkHandler.IsNetworkGame == false)
                return;
            if (IsQuitting)
                return;

            if(world == null)
                return;

            //gametime factored by time multiplier - lets us control time speed...0 freezes time...
            gameplayTime = gameplayTime.AddSeconds(gameTime.ElapsedGameTime.TotalSeconds * TIMEFACTOR);

            WorldItems.PowerGrid.Update(this, gameTime);

            #region Update World

            SkySphere.CreateShootingStars(gameTime, Player.PlayerOne.PlayerController.Position, gameplayTime);
            VoxelCube_Animate.Update(gameTime);
            GlowCubeAnimate.Update(gameTime);

            UpdateBots(gameTime);

            PlayerSystem.Update(gameTime);

            // World streaming waits until the player's spawn location has been set.
            if (Player.PlayerOne.PlayerController.SpawnLocationSet)
                world.Update(Player.PlayerOne.PlayerController.GatherViewState());

            WorldItems.Update(gameTime, gameplayTime);
            #endregion

            // While a respawn is pending the world keeps streaming, but the player, bullets, mobs
            // and autosave stay frozen.
            if (_respawnPending)
                return;

            // The sun angle is the fraction of the day times 2π: at 06:00 x is 1, at noon y is +1,
            // at midnight y is -1; the fixed 0.2 z tilt is scaled by the Normalize below.
            LightDir =
                new Vector3(

                    (float)(Math.Sin((gameplayTime.TimeOfDay.TotalHours / 24) * Math.PI * 2)),

                    -(float)Math.Cos((gameplayTime.TimeOfDay.TotalHours / 24) * Math.PI * 2),

                    0.2f
                );

            LightDir.Normalize();

            Player.PlayerOne.Update(gameTime);
            WorldItems.MaybePickupItem(Player.PlayerOne, gameplayTime);
            
            UpdateMusic();
            // Bullets are checked against AIRenderList, which Draw fills, so they see the mob list
            // from the previous frame.
            BulletSystem.Update(gameTime, this.AIRenderList, Player.PlayerOne.PlayerController.Camera.position);

            // Death check comes after the player and bullet updates of this frame, then stops the
            // rest of the update.
            if (Player.PlayerOne.HitPoints <= 0) //they're dead
            {
                _respawnPending = true;
                GlobalHelpers.screenManager.AddScreen(new DeathScreen(), null);
                return;
            }

            if (LifeManager.LifeSystem != null)
                LifeManager.LifeSystem.Update(gameTime, Player.PlayerOne.Position);

            // Autosave time only builds up while the game is active.
            if(gameActive)
                AutoSave(gameTime);
            
            ParticleSystemManager.Manager.PushTasks();
        }

        /// <summary>
        /// Random walk of up to ±0.5 per call, then clamped into [max(0, target - 10), target].
        /// Above 3 the target is unmolested * 6.66 * 4, e.g. 5 gives 133.2, so Radiation is held
        /// within 123.2 to 133.2. At 3 or less the target is scaled by daylight above moon level: 3
        /// at noon gives 79.92, and any value at night gives 0.
        /// </summary>
        public float GetRadiation(Player player)
        {
            Radiation += (float)(rand.NextDouble() - 0.5);
            int unmolested = world.RadiationAt(player.Position);
            world.LightLevelAt(player.Position);

            float radRequest = 0;

            if (unmolested > 3)
                radRequest = (unmolested) * 6.66f * 4f;
            else
                radRequest = (unmolested) * 6.66f * ((DayLightLevel() - MOONINTENSITY) / (1f - MOONINTENSITY)) * 4f;

            Radiation = MathHelper.Clamp(Radiation, Math.Max(0, radRequest - 10), radRequest);

            return Radiation;
        }

        private Random rand = new Random();
       
        public float MOONINTENSITY = 0.5f;

        /// <summary>
        /// Each of the four hours (6, 12, 18, 0) plays its cue and message once per day, tracked by
        /// day of month in _musicDayPlayed; only the first matching hour is handled per call.
        /// </summary>
        private void UpdateMusic()
        {
            if (gameplayTime.Hour == 6 && gameplayTime.Day != _musicDayPlayed[0])
            {
                this._musicDayPlayed[0] = gameplayTime.Day;
                AudioManager.PlayCue(SoundType.Music, GameEmotion.MorningTwilight.ToString(), true);
                HudMessageBox.AddMessage("Local star rising, prepare for accelerated radiation bombardment.", 20);
                return;
            }
            if (gameplayTime.Hour == 12 && gameplayTime.Day != _musicDayPlayed[1])
            {
                _musicDayPlayed[1] = gameplayTime.Day;
                HudMessageBox.AddMessage("Local star has achieved relative orbital zenith.", 20);
                AudioManager.PlayCue(SoundType.Music, GameEmotion.Zenith.ToString(), true);
                return;
            }
            if (gameplayTime.Hour == 18 && gameplayTime.Day != _musicDayPlayed[2])
            {
                _musicDayPlayed[2] = gameplayTime.Day;
                AudioManager.PlayCue(SoundType.Music, GameEmotion.Sunset.ToString(), true);
                HudMessageBox.AddMessage("Local star passing below the horizon.", 20);
                return;
            }
            if (gameplayTime.Hour == 0 && gameplayTime.Day != _musicDayPlayed[3])
            {
                _musicDayPlayed[3] = gameplayTime.Day;
                HudMessageBox.AddMessage("Local star has achieved relative orbital nadir", 20);
                AudioManager.PlayCue(SoundType.Music, GameEmotion.Nadir.ToString(), true);
                return;
            }
        }
        /// <summary>
        /// Last day of month each cue played, with slots 0 to 3 for hours 6, 12, 18 and 0; starting
        /// at 0 never equals a day of month, so the first match always plays.
        /// </summary>
        private readonly int[] _musicDayPlayed = new int[4];

        /// <summary>
        /// Places the pending bot once, then updates every bot and removes those marked done.
        /// </summary>
        private void UpdateBots(GameTime gameTime)
        {
            // Only a single-player game or the host adds the bot, but placedBot is set everywhere,
            // so clients do not try again every frame.
            if (!GlobalHelpers.placedBot && GlobalHelpers.botPosition != Vector3.Zero)
            {
                if (!PrilerelNetworkHandler.NetworkHandler.IsNetworkGame ||
                    PrilerelNetworkHandler.NetworkHandler.IsHost) //then we are the host of the network and we update the bot
                    _bots.AddBot(new Bot(GlobalHelpers.botPosition, Vector3.Forward, "1", null, PrilerelNetworkHandler.NetworkHandler.ThisGamer));

                GlobalHelpers.placedBot = true;
            }
            int count = _bots.BotCount;
            // Walks backwards so that removing a finished bot does not shift bots not yet visited.
            for (int i = count - 1; i >= 0; i--)
            {
                Bot b = _bots.GetBot(i);
                b.Update(gameTime);
                if (b.done)
                    _bots.RemoveBot(b);
            }
        }

        /// <summary>
        /// Reused each frame: filled by world.GetRenderList at the start of Draw and handed back by
        /// PostRenderSwap at the end.
        /// </summary>
        private Prilerel.Primitive.RenderList _mRenderList = new Prilerel.Primitive.RenderList();
        public List<EntityBase> AIRenderList = new List<EntityBase>();
        protected Frustrum _drawFrustrum = new Frustrum();

        /// <summary>
        /// Skipped while the player is dead. Besides updating the tutorial and award managers, it
        /// requests tutorials from the Shown flags at 0, 2 and 16 and from in-game hour windows.
        /// </summary>
        private void UpdateAwardsAndTutorial(GameTime gameTime, bool gameScreenCovered)
        {
            if(this._respawnPending)
                return;

            tutorials.Update(gameTime);

            AwardManager.Update(gameTime);

            if (!gameScreenCovered && tutorials.Shown[0] == false)
                ShowTutorial(TutorialTypes.FirstLoad);
            // && binds tighter than ||, so the last part reads as: past 21:00, or (flag 16 set and
            // mining begun).
            if (tutorials.Shown[0] == true && tutorials.Shown[2] == false && (gameplayTime.TimeOfDay.TotalHours > 21 || tutorials.Shown[16] == true && tutorials.BeganMining == true))
                ShowTutorial(TutorialTypes.Mining1);
            else if (tutorials.Shown[2] == true)
                ShowTutorial(TutorialTypes.Mining2);

            // Open hour windows: sunrise between 5 and 7, shelter between 0 and 7, helmet between
            // 3 and 7.
            if (gameplayTime.TimeOfDay.TotalHours > 5 && gameplayTime.TimeOfDay.TotalHours < 7)
                ShowTutorial(TutorialTypes.FirstSunRise);

            if (gameplayTime.TimeOfDay.TotalHours > 0 && gameplayTime.TimeOfDay.TotalHours < 7)
                ShowTutorial(TutorialTypes.BuildShelter);

            if (gameplayTime.TimeOfDay.TotalHours > 3 && gameplayTime.TimeOfDay.TotalHours < 7)
                ShowTutorial(TutorialTypes.Helmet);
        }

        /// <summary>
        /// Saves the game every n minutes!
        /// </summary>
        private void AutoSave(GameTime gameTime)
        {
            // Trial builds never autosave and never build up save time.
            if (GlobalHelpers.IsXboxTrial)
                return;

            _saveTime += gameTime.ElapsedGameTime.TotalSeconds;
            if (_saveTime > SECONDSTOSAVE)
            {
                // The network handler gets first chance; only when it does not take the save and a
                // storage device exists does a local, non-quitting save run.
                if (!PrilerelNetworkHandler.NetworkHandler.HandleNetworkSave(Player.PlayerOne))
                {
                    if (StorageContainerIO.DeviceExists)
                        Save(false);
                }
                // The timer resets even when no save ran, e.g. with no storage device, so the next
                // try comes a full interval later.
                _saveTime = 0;
            }
        }
        private double _saveTime = 0;

        private double _updateMSFrequency = 200;
        /// <summary>
        /// Starts at the smallest double, so the first frame's difference is always above the 200
        /// ms interval.
        /// </summary>
        private double _lastMSUpdatePosition = double.MinValue;

        #endregion

        #region Light helpers
        /// <summary>
        /// Unpacks three 4-bit channels from bits 12-15, 8-11 and 4-7, each divided by 15; e.g.
        /// 0xF800 gives (1, 0.533, 0, 1). A zero value returns all zeros, alpha included.
        /// </summary>
        public Vector4 LightLevel(Vector3 position)
        {
            var light = world.LightLevelAt(position);

            if (light == 0)
                return Vector4.Zero;

            return new Vector4(
             (float)((light & 0xF000) >> 12) / 0xF,
             (float)((light & 0xF00) >> 8) / 0xF,
             (float)((light & 0xF0) >> 4) / 0xF,
             1
             );
        }

        /// <summary>
        /// Uses the low 4 bits as the sky-light level, scaled by the time of day: 15 at noon gives
        /// 1, 5 at night gives 5/15 * 0.5 ≈ 0.167.
        /// </summary>
        public float SunLevel(Vector3 position)
        {
            int light = (world.LightLevelAt(position) & 0xF);

            if (light == 0)
                return 0;

            return ((float)light) / 0xF * DayLightLevel();
        }

        /// <summary>
        /// Levels of 3 or less fall back to sunlight; above that the low 4 bits are scaled to 0 to
        /// 4, e.g. 10 gives about 2.667.
        /// </summary>
        public float RadiationLevel(Vector3 position)
        {
            int radLevel = world.RadiationAt(position);

            if (radLevel <= 3)
                return SunLevel(position);

            return ((float)(radLevel & 0xF)) / 15 * 4.0f;
        }

        /// <summary>
        /// Piecewise light curve over the in-game hour: moon level, a linear ramp up through the
        /// twilight hour, full light, a ramp down, then moon again. Example: 06:30 gives 0.5 * 0.5
        /// + 0.5 = 0.75, and 17:30 gives the same.
        /// </summary>
        public float DayLightLevel()
        {
            double hour = gameplayTime.TimeOfDay.TotalHours;

            if (hour < MORNINGTWILIGHTSTART) // Dark Early Morning
                return MOONINTENSITY;
            if (hour < DAWNSTART) // Morning to Mid-Day Transition
            {
                double d = (hour - MORNINGTWILIGHTSTART); // (0 - 1)
                return (float)(d * (1f - MOONINTENSITY)) + MOONINTENSITY;
            }
            if (hour < DUSKSTART) // Mid-Day
                return 1;
            if (hour < DARKSTART) // Mid-Day to Dark Transition
            {
                double d = 1.0f - (hour - DUSKSTART); // (0 - 1)
                return (float)(d * (1f - MOONINTENSITY)) + MOONINTENSITY;
            }

            // Dark Night
            return MOONINTENSITY;
        }

	    public bool IsLocal { get; private set; }

        #endregion



        #region Draw GameWorld

        /// <summary>
        /// Allows the game component to draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public void Draw(GameTime gameTime, bool ShowHud)
        {            
            // Nothing is drawn once quitting has begun or before the world exists, since both
            // render lists and the player would be unusable.
            if (IsQuitting)
                return;
            if (world == null)
                return;

            #region Setup
            // The frustum is built from this frame's camera and used to cull chunks, items and
            // mobs.
            Matrix viewProj = Player.PlayerOne.Camera.viewMatrix * Player.PlayerOne.Camera.projectionMatrix;
            _drawFrustrum.Update(ref viewProj);

            var dt = gameTime.ElapsedGameTime.TotalSeconds;
            // Fills the shared render list, which PostRenderSwap returns at the end of Draw; any
            // early exit added between the two would skip the swap.
            world.GetRenderList(ref _mRenderList);

            //Sunlight
            float dayLight = DayLightLevel();

            float lightAmount;
            Vector4 lightColor = Player.PlayerOne.GetLightColor(out lightAmount);
            #endregion
            #region Voxels
            // Opaque voxel chunks come first; glass chunks are drawn after all opaque objects so
            // that blending sees them behind it.
            EffectsHelper.RenderVChunks(Player.PlayerOne.PlayerController.Camera, _mRenderList, Player.PlayerOne.PersonalDown, dayLight, _brightness / 100f, lightColor, lightAmount, LightDir, _drawFrustrum);

            #region Draw other Stuff
            WorldItems.DrawWorldItems(gameTime, Player.PlayerOne, _brightness / 100f, _drawFrustrum);
            #endregion
            //Sky
            SkySphere.Draw(Player.PlayerOne.PlayerController, DayLightLevel(), (float)gameplayTime.TimeOfDay.TotalHours);

            //Planet
            Planet.Draw(Player.PlayerOne.PlayerController, (float)gameplayTime.TimeOfDay.TotalHours);

            Aurora.Draw(gameTime, Player.PlayerOne.PlayerController);


            //Atmosphere
            SkySphere.DrawAtmosphere(Player.PlayerOne.PlayerController, DayLightLevel(), (float)gameplayTime.TimeOfDay.TotalHours);
            #endregion
            #region Bots
            BotModel.RenderBots(Player.PlayerOne.PlayerController.Camera.viewMatrix, Player.PlayerOne.PlayerController.Camera.projectionMatrix, _bots, Player.PlayerOne.PlayerController.Camera.position, gameTime);

            #endregion
            #region Doors
            for (int i = 0; i < WorldItems.doorFrameList.Count; i++)
                if (WorldItems.doorFrameList[i] != null)
                    WorldItems.doorFrameList[i].DrawDoorGlowCubes(Player.PlayerOne, gameTime);
            #endregion

            #region Weapons
            BulletSystem.Render(Player.PlayerOne.PlayerController.Camera);
            #endregion

            #region Other People
            DrawPlayers(Player.PlayerOne.Camera, gameTime);
            #endregion
            #region Mobs
            if (LifeManager.LifeSystem != null)
            {
                // Replaces AIRenderList with the life system's current list, which the next Update
                // passes to the bullet system.
                AIRenderList = LifeManager.LifeSystem.GetRenderList();

                for (int i = 0; i < AIRenderList.Count; i++)
                {
                    SMEntityBase mob = AIRenderList[i] as SMEntityBase;
                    if (mob != null)
                    {
                        // Mobs are also updated here, once per drawn frame, before the cull test.
                        mob.Update(gameTime);

                        // Culled with the mob's position relative to the player, with a radius of
                        // 3.
                        if(_drawFrustrum.CullTest(mob.Position - Player.PlayerOne.Position, 3f) != Frustrum.CullResult.Outside)
                            mob.Draw(Player.PlayerOne, this);
                    }
                }
            }


            #endregion

            //Glass Voxels
            EffectsHelper.RenderGlassVChunks(Player.PlayerOne.PlayerController.Camera, _mRenderList, Player.PlayerOne.PersonalDown, dayLight, _brightness / 100f, lightColor, lightAmount, LightDir, _drawFrustrum);
            EffectsHelper.RenderVoxelCubesGlass(Player.PlayerOne.PlayerController.Camera.viewMatrix, Player.PlayerOne.PlayerController.Camera.projectionMatrix, Player.PlayerOne.PlayerController.Camera.position);
            
            if (GlowCubeAnimate.RenderReady)
                EffectsHelper.RenderGlowCubes(Player.PlayerOne.PlayerController.Camera);

            // Particles come after glass and glow cubes, and the HUD is drawn last over
            // everything.
            ParticleSystemManager.Manager.Draw((float)dt, Player.PlayerOne.PlayerController.Camera.psViewMatrix, Player.PlayerOne.PlayerController.Camera.projectionMatrix);

            #region Hud
            if (ShowHud)
                Player.PlayerOne.Draw(gameTime, _brightness / 100f);
            #endregion

            world.PostRenderSwap(ref _mRenderList);
        }

        private WorldAvatarListSnapShot _avatarSnapshot = new WorldAvatarListSnapShot();
        public void DrawPlayers(Camera camera, GameTime gameTime)
        {
            for (int i = 0; i < _avatarSnapshot.Length; i++)
            {
                // Reads the snapshot copied in Update, skipping the local player.
                PlayerBase other = _avatarSnapshot.UnsafeAccess(i) as PlayerBase;
                if(other != null && other != Player.PlayerOne)
                   other.DrawPlayer(camera, gameTime, 0f, Vector3.Zero, Vector4.Zero);
            }
        }
        public void DrawPlayerNames(SpriteBatch sb)
        {
            for (int i = 0; i < _avatarSnapshot.Length; i++)
            {
                PlayerBase other = _avatarSnapshot.UnsafeAccess(i) as PlayerBase;
                if (other != null && other != Player.PlayerOne)
                {
                    // -1 means the developer check has not run yet; the result is cached on the
                    // avatar as 1 or 0 so the lookup runs once.
                    if (other.isDev == -1)
                        other.isDev = XnaExtensions.IsDeveloper(other.GamerTag) ? 1 : 0;

                    if (other.isDev == 1)
                    {
                        // Developers get a fixed label in crimson; other players get their
                        // gamertag in their screen-name colour, both centred on screenPosition by
                        // half their measured width.
                        float devWidth = GameFonts.MediumFont.MeasureString("Bramblewick-Dev").X;
                        sb.DrawString(GameFonts.MediumFont, "Bramblewick-Dev", other.screenPosition - new Vector2(devWidth / 2, 0), Color.Crimson);
                    }
                    else if (other.GamerTag != null)
                    {
                        float tagWidth = GameFonts.MediumFont.MeasureString(other.GamerTag).X;
                        sb.DrawString(GameFonts.MediumFont, other.GamerTag, other.screenPosition - new Vector2(tagWidth / 2, 0), other.ScreenNameColor);
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the depth buffer, to 1.0, leaving colour untouched.
        /// </summary>
        public void Clear()
        {
            graphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
        }

        #endregion

        #region Game Management
        /// <summary>
        /// When the network handler takes the save, quitting waits on QuitGatherScreen; otherwise
        /// it quits at once through the killedNetwork path, which resets the game without saving.
        /// </summary>
        public void GatherQuit()
        {
            // Save my data then Quit... Use the network
            if (PrilerelNetworkHandler.NetworkHandler.HandleNetworkSave(Player.PlayerOne))
            {
                AddScreen(new QuitGatherScreen());
                return;
            }
            Quit(true);
        }
        public void Quit()
        {
            Quit(false);
        }
        /// <summary>
        /// Three outcomes: a handled network save or killedNetwork resets the game at once; a
        /// network host starts HostQuit and keeps IsQuitting false so updates continue; anyone else
        /// saves and then stops the world.
        /// </summary>
        private void Quit(bool killedNetwork)
        {
            // POST: if (killedNetwork == false)
            //           we arn't in network mode and we should do a regular save and kill
            //       else
            //           we need to send out a request to our peers to save our game so the if check here handles that!
            if (killedNetwork || PrilerelNetworkHandler.NetworkHandler.HandleNetworkSave(Player.PlayerOne))
            {
                IsQuitting = true;
                GameManager.ResetGame();
            }
            else
            {
                if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && PrilerelNetworkHandler.NetworkHandler.IsHost)
                {
                    IsQuitting = false;
                    HostQuit();
                }
                else
                {
                    IsQuitting = true;
                    Save(true);
                }
            }
        }
        /// <summary>
        /// Set when the host starts to quit and used by HostExitUpdate for its 30-second timeout.
        /// </summary>
        private DateTime _startQuitTime = DateTime.MaxValue;
        /// <summary>
        /// Records how many remote saves to wait for, broadcasts the end-game message to all gamers
        /// from the host, and starts the timeout clock.
        /// </summary>
        private void HostQuit()
        {
            IsHostExiting = true;
            _autoSavesPending = PrilerelNetworkHandler.NetworkHandler.NumberOfRemoteGamers;

            NetworkMessage m = HostEndGameMessage.PackMessage();
            m.Broadcast = true;
            m.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;

            m.Gamer_To = null;

            PrilerelNetworkHandler.NetworkHandler.SendMessageR(m);

            _startQuitTime = DateTime.UtcNow;
        }
        /// <summary>
        /// Called each frame while the host exits. It keeps updating the world as covered, and once
        /// no client save is in flight and none is pending, or 30 seconds have passed, it saves,
        /// stops the world and ends the exit state.
        /// </summary>
        public void HostExitUpdate(GameTime gameTime)
        {
            if (IsHostExiting == false)
                return;

            Update(gameTime, true, true);
            bool pendingDone = false;
            // Both counters are changed on save threads, so they are read under the same lock.
            lock (_autoSaveLock)
                pendingDone = _autoSavesInFlight == 0 && _autoSavesPending <= 0;

            var secondsElapsed = (DateTime.UtcNow - _startQuitTime).TotalSeconds;
            var timedOut = secondsElapsed > 30;
            if (pendingDone || timedOut)
            {
                IsQuitting = true;
                Save(true);
                IsHostExiting = false;
            }
        }
        /// <summary>
        /// IsSaving stays true until the worker thread finishes; the IO objects are built here on
        /// the calling thread, and only their writing runs on the worker.
        /// </summary>
        public void Save(bool quitWorld)
        {
            IsSaving = true;

            // Executed on the Main Thread
            var playerSave = new PlayerIO(Player.PlayerOne);
            var worldIO = new WorldIO(true);

            var botIO = new BotIOList(_bots);
            var botScriptIO = new BotScriptIOList(botPrograms);

            var awardIO = new AwardListIO(AwardManager.AwardLookup);
            var tutorialIO = new TutorialListIO(this.tutorials);

            Thread saveThread = new Thread(() =>
            {
                SaveGameThreaded(playerSave, worldIO, botIO, botScriptIO, awardIO, tutorialIO, _terrainSystem.BiomeTypeLog, quitWorld);
            });

            saveThread.Start();
        }
        /// <summary>
        /// Trial sessions skip every write but still clear IsSaving; the world save runs last, and
        /// with quitWorld set it goes on to stop the world.
        /// </summary>
        private void SaveGameThreaded(PlayerIO playerSave, WorldIO worldIO, BotIOList botIO, BotScriptIOList botScriptIO, AwardListIO awardIO, TutorialListIO tutorialIO, BiomeTypeLogger biomeLog, bool quitWorld)
        {
            if (GlobalHelpers.IsTrial == false)
            {
                playerSave.Save(WorldName);
                // The serialize version is set on the world IO before it saves.
                worldIO.SerializeVersion = 3;
                worldIO.Save(WorldName);

                botIO.Save(WorldName);
                botScriptIO.Save(WorldName);
                awardIO.Save(WorldName);
                tutorialIO.Save(WorldName);
                VLockChangeLog.Save();

                if (biomeLog != null)
                    biomeLog.Save(WorldName);

                SaveWorld(quitWorld);
            }
            IsSaving = false;
        }
        #region World Management
        /// <summary>
        /// A quitting save then stops the world with blocking, so StopWorld waits until the world's
        /// save completes.
        /// </summary>
        private void SaveWorld(bool quit)
        {
            world.SaveWorld(quit);
            if (quit == true)
                StopWorld(true);
        }

        /// <summary>
        /// Runs once; later calls return at the guard. With block set it polls every 10 ms until
        /// SavePercent is exactly 1, then stops the world and clears the global state: storage,
        /// voxel locks, local player, spawn height, life system, bullets and players.
        /// </summary>
        public void StopWorld(bool block)
        {
            //ensure loop doesn't run
            if (IsStopping)
                return;
            IsStopping = true;
            StopSounds();
            if (block)
            {
                while (world.SavePercent() != 1)
                {
                    Thread.Sleep(10);
                }
            }
            world.Stop();

            // Cleanup the rest or initializing the thing will mess us up
            StorageContainerIO.DeInit();
            VLockChangeLog.FlushLog();
            VoxelLock.Flush();
            // Player.PlayerOne is null from here on, so nothing that touches the local player may
            // run on this world afterwards.
            Player.PlayerOne              = null;
            GlobalHelpers.SpawnHeight     = 0;
            LifeManager.StopLifeSystem();
            BulletSystem.Flush();
            PlayerSystem.ResetPlayers();
        }

        private void StopSounds()
        {
            _bots.StopSound();
            AudioManager.StopScreenSounds();
        }
        #endregion
        #endregion





        #region World Query Stuff
        /// <summary>
        /// A missing world counts as an error; otherwise only voxel value 254 does.
        /// </summary>
        public bool IsErrorVoxel(Vector3 position)
        {
            if (world == null)
                return true;
            byte vox = world.VoxelAt(position);
            return vox == 254;
        }

        public bool IsWalkable(Vector3 position)
        {
            byte vox = world.VoxelAt(position);
            // Walkability is a table lookup indexed by the voxel byte.
            return VoxelCodex.Walkable[vox] == true;
        }

        /// <summary>
        /// Placement fails on a cell the player occupies or on voxel value 129; all other values
        /// pass, including the value 254 that IsErrorVoxel flags.
        /// </summary>
        public bool CanPlace(Vector3i worldPosition)
        {
            //quick exit if we're trying to place a voxel on a voxel the player is currently occupying!
            if (Player.PlayerOne.PlayerController.IsPlayerVoxel(worldPosition))
                return false;

            byte vox = world.VoxelAt(worldPosition);

            if (vox == 129)
                return false;

            return true;
        }

        /// <summary>
        /// Static, so it asks World.WORLD directly; null positions and voxel values 0 and 129
        /// cannot be targeted.
        /// </summary>
        public static bool CanTarget(Vector3i? position)
        {
            if (!position.HasValue)
                return false;

            byte vox = World.WORLD.VoxelAt(position.Value);
            return vox != 0 && vox != 129;
        }
        #endregion

        #region Dropped Items
        /// <summary>
        /// The drop methods forward to WorldItems and stamp each drop with the current in-game
        /// time.
        /// </summary>
        public void DropList(IEnumerable<BaseItem> items, Vector3 position, Vector3 launchVector)
        {
            WorldItems.DropList(items, position, launchVector, gameplayTime);
        }
        public void Drop(BaseItem item, Vector3 position, Vector3 launchVector)
        {
            WorldItems.Drop(item, position, launchVector, gameplayTime);
        }

        public void DropItem_DROP_FromNetwork(DropItemMessage_Drop msg, PrilerelNetworkGamer from)
        {
            WorldItems.DropItem_DROP_FromNetwork(msg, from, gameplayTime);
        }

        public void DropItem_ACK_FromNetwork(DropItemMessage_ACK msg)
        {
            WorldItems.DropItem_ACK_FromNetwork(msg, gameplayTime);
        }

        #endregion


        /// <summary>
        /// Null-safe static access to the power grid of the current world.
        /// </summary>
        public static PowerGrid GetGrid()
        {
            GameWorld gw = GAMEWORLD;
            if (gw == null)
                return null;
            return gw.WorldItems.PowerGrid;
        }

        /// <summary>
        /// Starts at 1 and adds the power of each core within 30 units (900 = 30²) in the XZ plane,
        /// or of any core that is covered by a relay which also covers the query point. Example: a
        /// core 20 away counts; one 40 away counts only through such a relay. Each core is added at
        /// most once.
        /// </summary>
        public int GetProcessingPower(Vector2 worldPosition)
        {
            int processingPower = 1;
            var rlys = WorldItems.PowerGrid.Relays.Where(r => r.InRange(worldPosition)).ToList();

            var cores = WorldItems.ItemsInWorld.GetAllItemsAsList(typeof(Core));
            for (int x = 0; x < cores.Count; x++)
            {
                Core core = cores[x] as Core;
                if (core != null)
                {
                    var corePos = new Vector2(core.Position.X, core.Position.Z);
                    if ((worldPosition - corePos).LengthSquared() <= 900f)
                        processingPower += core.ProcessingPower;
                    else if(rlys.Any(rly => rly.InRange(corePos)))
                        processingPower += core.ProcessingPower;
                }
            }

            return processingPower;
        }

        #region Querying Interactives

        public IInteractive GetInteractive(Vector3i target)
        {
            return GetInteractive(target, false);
        }

        /// <summary>
        /// Voxel items win over bots; voxelOnly stops the search there, otherwise the first bot
        /// whose integer position matches is returned.
        /// </summary>
        public IInteractive GetInteractive(Vector3i target, bool voxelOnly)
        {
            VoxelTypeItem foundVox = WorldItems.ItemsInWorld.FindItem(target) as VoxelTypeItem;
            if (foundVox != null)
                return foundVox as IInteractive;

            if (voxelOnly)
                return null;

            for (int i = 0; i < _bots.BotCount; i++)
            {
                Bot b = _bots.GetBot(i);
                if (b.iPosition == target)
                    return b;
            }

            return null;
        }
        #endregion

        #region Networked Game Controls

        /// <summary>
        /// False until the world's first load finishes. True when any other avatar is closer than
        /// maxRange (squared, so 160 gives 25600). Otherwise only every fifth call returns true, so
        /// with a 200 ms send interval positions still go out about once a second.
        /// </summary>
        public bool CheckSanity(Vector3 msgPos, int maxRange)
        {
            if (world == null || world.InitalLoadFinished == false)
                return false;

            for(int i = 0; i < _avatarSnapshot.Length; i++)
            {
                PlayerBase pB = _avatarSnapshot.UnsafeAccess(i) as PlayerBase;
                if(pB != null && pB != Player.PlayerOne)
                {
                    if (Vector3.DistanceSquared(pB.Position, msgPos) < maxRange * maxRange)
                        return true;
                }
            }

            _sanityThrottle = (_sanityThrottle + 1) % 5;
            //everyone here loaded...
            return _sanityThrottle == 0;
        }

        /// <summary>
        /// Called when this session becomes the host: takes ownership of world items and bots.
        /// </summary>
        public void GameStarted()
        {
            WorldItems.InitNetworkGameAsHost(Player.PlayerOne);
            _bots.InitNetworkGameAsHost(Player.PlayerOne);

            HudMessageBox.AddMessage("[NETWORK GAME]");
        }

        /// <summary>
        /// Tells every open ConnectingScreen that the join succeeded.
        /// </summary>
        public void GameJoined()
        {
            foreach (var screen in _screenManager.GetScreens())
            {
                ConnectingScreen connecting = screen as ConnectingScreen;
                if (connecting != null)
                    connecting.OnJoin(true);
            }
        }

        /// <summary>
        /// Tears the world down through the killedNetwork path, without saving, then shows the
        /// reason.
        /// </summary>
        public void SessionEnded(string endReason)
        {
            Quit(true);
            MessageBox mb = MessageBox.CreateOk("Disconnected", endReason, -1);
            AddScreen(mb);
        }
        private object _autoSaveLock = new object();
        /// <summary>
        /// Builds a Player from the client's data and saves it on its own thread under the world's
        /// Network subfolder. The in-flight count rises before the thread starts, so HostExitUpdate
        /// cannot see zero while a save is running.
        /// </summary>
        public void HostAutoSavesClient(NetworkMessage playerData)
        {
            Player remoteP = new Player(playerData.Gamer_From, playerData);

            PlayerIO pio = new PlayerIO(remoteP, playerData.Gamer_From);            
            #region Save them in a thread
            lock (_autoSaveLock)
            {
                _autoSavesInFlight++;
            }
            Thread autoSave = new Thread(new ThreadStart(
                () =>
                { AutoSaveClientThreaded(pio); }));
            autoSave.Start();
            #endregion
            HudMessageBox.AddMessage(string.Format("[SAVING {0}]", playerData.Gamer_From.Gamertag));
            
        }

        /// <summary>
        /// Both counters are lowered together when the write completes, under the lock that
        /// HostExitUpdate reads with.
        /// </summary>
        private void AutoSaveClientThreaded(PlayerIO pio)
        {
            pio.Save(this.WorldName + "\\Network");
            lock (_autoSaveLock)
            {
                _autoSavesInFlight--;
                _autoSavesPending--;
            }
        }

        public static void AnnouncePlayer(PlayerBase player)
        {
            if (player != null && player.GamerTag != null)
                HudMessageBox.AddMessage(string.Format("[Network] Player {0} has connected.", player.GamerTag));
        }

        /// <summary>
        /// Finds the avatar by gamertag; only when it is a Player is it removed from the avatar
        /// list and the life system.
        /// </summary>
        public void RemovePlayer(PrilerelNetworkGamer removeGamer)
        {
            HudMessageBox.AddMessage(string.Format("[Network] Player {0} has disconnected.", removeGamer.Gamertag));
            Player p = WorldAvatarList.WorldAvatars.FindAvatar(removeGamer.Gamertag) as Player;
            if (p != null)
            {
                WorldAvatarList.WorldAvatars.RemoveWorldAvatar(p);
                LifeManager.LifeSystem.RemovePlayer(p);
            }
        }

        /// <summary>
        /// Only the first door frame at the message's position is operated, and the call is made
        /// with false.
        /// </summary>
        public void OperateDoor(DoorOperateMsg dopMsg)
        {
            for (int i = 0; i < WorldItems.doorFrameList.Count; i++)
            {
                if (WorldItems.doorFrameList[i].Position == dopMsg.Position)
                {
                    WorldItems.doorFrameList[i].OperateDoor(dopMsg.Position, false);
                    return;
                }
            }
        }

        /// <summary>
        /// Passes the message on to the first door frame at its position, if any; later matches are
        /// ignored.
        /// </summary>
        public void InteractDoorNetwork(DoorInteractMsg msg)
        {
            for (int i = 0; i < WorldItems.doorFrameList.Count; i++)
            {
                if (WorldItems.doorFrameList[i].Position == msg.Position)
                {
                    WorldItems.doorFrameList[i].InteractDoorNetwork(msg);
                    return;
                }
            }
        }
        #endregion
    }
}

/*
 * Shows a status screen while a world is loaded, saved, joined or converted, then hands off to
 * gameplay or resets the game. Static entry points clear every screen and push a new instance.
 * Update waits until Draw marks it ready. Save then waits for saving to end and resets the game.
 * Join requests sync data once, waits for SyncUpdate to collect seven parts, builds the world and
 * switches to Load. Convert polls the converter, then loads the converted save. Load swaps in the
 * gameplay screen once the initial load finishes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CaldeLix;
using CaldeLix.WorldModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.GameObjects.Players;
using SpaceMiner.Networking.GameState;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.XM_TerrainSystem;

using Prilerel;
using Prilerel.GameObjects;
using Prilerel.Network;
using Prilerel.Network.NetMessages;
using Prilerel.Screens;
using Prilerel.TerrainSystem;

namespace SpaceMiner
{
    public class LoadingScreen : GameScreen
    {
        private enum GameState
        {
            None,
            Load,
            Save,
            Join,
            Convert
        }

        /// <summary>
        /// Setting the state also centers the text. The offset is half the measured size of the
        /// widest text for that state, e.g. "Loading: 100%" rather than "Loading: 5%", so the label
        /// does not shift as digits or dots change. Assigning _gameState directly, as the Convert
        /// branch does, leaves the offset unchanged.
        /// </summary>
        private GameState CurrentState
        {
            get { return _gameState; }
            set
            {
                _gameState = value;
                switch (value)
                {
                    case GameState.Join: _textOffset = _digiSm.MeasureString("Synching Data...") / 2f * Scale; break;
                    case GameState.Save: _textOffset = _digiSm.MeasureString("Saving...") / 2f * Scale; break;
                    case GameState.Convert: _textOffset = _digiSm.MeasureString("Converting: 100%") / 2f * Scale; break;
                    default: _textOffset = _digiSm.MeasureString("Loading: 100%") / 2f * Scale; break;
                }
            }
        }

        /// <summary>
        /// Interval between dot steps of the Saving and Synching labels.
        /// </summary>
        private const int DelayTime = 400; // In ms
        /// <summary>
        /// Set by Draw; Update skips all its state logic until this is true.
        /// </summary>
        private bool _otherScreensAreGone;
        private GameState _gameState;

        private readonly SpriteFont _digiSm = SpaceMiner.Screens.NorriRaFonts.MediumDigitalFont;
        private readonly StringBuilder _loadingText = new StringBuilder(15);
        private readonly GameplayScreen _screen;
        private readonly Texture2D _background = PrilerelResources.Background;
        private readonly Texture2D _copyright = PrilerelResources.TitleCopyright;
        private Vector2 _textOffset;
        /// <summary>
        /// Starts at -1 so the first load percentage, even 0, differs and writes the label.
        /// </summary>
        private int _lastLoad = -1;
        private int _dots;
        /// <summary>
        /// Starts at DelayTime, so the very first frame passes the threshold and shows the first
        /// dot.
        /// </summary>
        private int _delay = DelayTime;

        private Texture2D _innerRing;
        private Texture2D _outerRing1;
        private Texture2D _outerRing2;
        private Vector2 _origin;
        private Vector2 _position;
        private float _outer1Rot = 2.0943952f; //120 Degrees in Rads;
        private float _outer2Rot = 4.712389f; //270 Degrees in Rads;

        /// <summary>
        /// Static so the request set by LoadNew reaches the screen that Load creates. It is cleared
        /// after the single save once loading finishes.
        /// </summary>
        private static bool _saveOnInitialize;
        private PlayerIndex _playerIndex;
        private Prilerel.Screens.ScreenManager _screenManager;
        private Prilerel.WorldIOManager _converter;

        /// <summary>
        /// Join flags: _syncRequestedFromHost makes the request go out once, and SyncUpdate sets
        /// the other seven. The join completes only when all seven are true.
        /// </summary>
        protected bool _syncRequestedFromHost;
        protected bool _worldInfoReceived;
        protected bool _vlockChangeLogReceived;
        protected bool _worldItemsReceived;
        protected bool _playerDataReceived;
        protected bool _lifeModeReceived;
        protected bool _uniqueIdReceived;
        protected bool _biomeTypeLogReceived;

        /// <summary>
        /// Received sync data is held here until the join completes; the item data and the player
        /// message are nulled after use.
        /// </summary>
        SyncWorldItemsMessage WorldItemsData = null;
        NetworkMessage PlayerData = null;
        int _playerUniqueId = 0;
        BiomeTypeLogger biomeTypeLog = null;
        bool _lifeModePeaceful = true;


        /// <summary>
        /// Used for Load, Join and Save; Save passes a null gameplay screen.
        /// </summary>
        private LoadingScreen(GameState state, GameplayScreen screen)
        {
            CurrentState = state;
            _screen = screen;
            TransitionOnTime = TimeSpan.FromSeconds(.5);
        }

        /// <summary>
        /// Used for Convert. The world's items are synced first, and conversion starts here, before
        /// the screen is shown.
        /// </summary>
        private LoadingScreen(GameState state, PlayerIndex playerIndex, Prilerel.Screens.ScreenManager screenManager, List<string> vlockFiles)
        {
            CurrentState = state;
            _playerIndex = playerIndex;
            _screenManager = screenManager;
            _converter = new WorldIOManager(GlobalHelpers.worldName);
            WorldData.SyncWorldItems();
            _converter.StartConversion(vlockFiles, new ClassicTerrain());
        }

        public override void LoadContent()
        {
            _innerRing = base.Content.Load("Inner_Rings");
            _outerRing1 = base.Content.Load("Outter_Rings1");
            _outerRing2 = base.Content.Load("Outter_Rings2");

            // All three rings share this origin and position, so they spin about the viewport
            // center around the inner ring's midpoint.
            _origin = new Vector2(_innerRing.Width / 2f, _innerRing.Height / 2f);
            _position = new Vector2(base.Viewport.Width / 2f, base.Viewport.Height / 2f);
        }

        /// <summary>
        /// Same as LoadSave, except the world is saved once after its initial load finishes.
        /// </summary>
        public static void LoadNew(GameplayScreen screen)
        {
            _saveOnInitialize = true;
            Load(screen.ScreenManager, GameState.Load, screen.ControllingPlayer, screen, null);
        }

        public static void LoadJoin(GameplayScreen screen)
        {
            Load(screen.ScreenManager, GameState.Join, screen.ControllingPlayer, screen, null);
        }

        public static void LoadSave(GameplayScreen screen)
        {
            Load(screen.ScreenManager, GameState.Load, screen.ControllingPlayer, screen, null);
        }

        public static void SaveGame(Prilerel.Screens.ScreenManager screenManager)
        {
            Load(screenManager, GameState.Save, null, null, null);
        }

        public static void ConvertSave(Prilerel.Screens.ScreenManager screenManager, PlayerIndex playerIndex, List<string> vlockFiles)
        {
            Load(screenManager, GameState.Convert, playerIndex, null, vlockFiles);
        }

        /// <summary>
        /// Every existing screen is cleared first, so the loading screen is left alone. Convert
        /// reads playerIndex.Value, which ConvertSave always supplies.
        /// </summary>
        private static void Load(Prilerel.Screens.ScreenManager screenManager, GameState state, PlayerIndex? playerIndex, GameplayScreen gameScreen, List<string> vlockFiles)
        {
            screenManager.ClearScreens(false);
            screenManager.DrawCursor = false;
            LoadingScreen loadingScreen = null;
            if (state == GameState.Convert)
            {
                loadingScreen = new LoadingScreen(state, playerIndex.Value, screenManager, vlockFiles);
            }
            else
            {
                loadingScreen = new LoadingScreen(state, gameScreen);
            }
            screenManager.AddScreen(loadingScreen, playerIndex);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!_otherScreensAreGone)
            {
                return;
            }

            switch (_gameState)
            {
                case GameState.Save:
                    // Returns early each frame while the world is absent, still saving, or the
                    // host is exiting. The game is reset only once none of these hold.
                    GameWorld gameWorld = GameWorld.GAMEWORLD;
                    if (gameWorld == null || gameWorld.IsSaving || gameWorld.IsHostExiting)
                    {
                        return;
                    }
                    GameManager.ResetGame();
                    return;

                case GameState.Join:
                    NetworkGameState.NETWORKGameState.Update(gameTime);
                    ProcessJoinState();
                    return;

                case GameState.Convert:
                    {
                        // The converter reports a fraction, which is compared exactly with 1. On
                        // completion the state leaves Convert and the conversion is finalized. A
                        // new gameplay screen then goes through LoadSave, which clears the screens
                        // and pushes a fresh loading screen.
                        var percentConverted = _converter.ConversionPercent();
                        if (percentConverted == 1)
                        {
                            _gameState = GameState.None;
                            _converter.FinalizeConvert();
                            GameplayScreen screen = new GameplayScreen(_screenManager, _playerIndex, true);
                            _screenManager = null;
                            _converter = null;
                            LoadSave(screen);
                        }
                    }
                    return;
            }

            // Reached in Load state. Once the initial load is done, this screen is replaced by the
            // initialized gameplay screen under the same controlling player, and a pending
            // new-world save runs once.
            if (GameWorld.GAMEWORLD.world.InitalLoadFinished)
            {
                ScreenManager.RemoveScreen(this);
                _screen.Initialize();
                ScreenManager.AddScreen(_screen, ControllingPlayer);
                if (_saveOnInitialize)
                {
                    GameWorld.GAMEWORLD.Save(false);
                    _saveOnInitialize = false;
                }
                return;
            }

            // Otherwise the load progress is updated each frame until the initial load finishes.
            GameWorld.UpdateLoadProgress();
        }

        /// <summary>
        /// Receives sync messages while this screen is registered by ProcessJoinState. Each known
        /// code unpacks its payload, stores it or writes it to world globals, and sets its flag.
        /// Other codes are ignored, and a repeated message overwrites the earlier data.
        /// </summary>
        public void SyncUpdate(NetworkMessage msg)
        {
            switch (msg.Code)
            {
                case NetCode.WorldInfo:
                    var info = WorldInfo.UnPack(msg);
                    GlobalHelpers.GamePlayTimeTemp = info.Time;
                    GlobalHelpers.WorldSeed = info.WorldSeed;
                    GlobalHelpers.WorldId = info.WorldId;
                    GlobalHelpers.Spawn = info.Spawn;
                    GlobalHelpers.SpawnHeight = info.SpawnHeight;
                    GlobalHelpers.worldName = PrilerelNetworkHandler.GetSaveLocation(info.WorldId);

                    Norrira_TerrainSystem._TerrainVersion = (Norrira_TerrainSystem.TerrainVersion)info.TerrainSystemType;

                    _worldInfoReceived = true;
                    break;

                case NetCode.VLockChangeLog:
                    VLockChangeLogMsg.UnPack(msg);
                    _vlockChangeLogReceived = true;
                    break;

                case NetCode.SyncWorldItems:
                    WorldItemsData = SyncWorldItemsMessage.UnPackMessage(msg);
                    _worldItemsReceived = true;
                    break;

                case NetCode.PlayerFullUpdate:
                    PlayerData = msg;
                    _playerDataReceived = true;
                    break;

                case NetCode.UpdateGameSettings:
                    _lifeModePeaceful = SpaceMiner.Networking.NetMessages.UpdateGameSettings.UnPack(msg);
                    _lifeModeReceived = true;
                    break;

                case NetCode.SyncUniqueID:
                    _playerUniqueId = SyncUniqueID.UnPackMessage(msg);
                    _uniqueIdReceived = true;
                    break;

                case NetCode.BiomeTypeLog:
                    biomeTypeLog = BiomeTypeLogMessage.UnPack(msg);
                    _biomeTypeLogReceived = true;
                    break;
            }

        }

        private void ProcessJoinState()
        {
            // First pass only: registers this screen for sync calls and sends one sync request to
            // the host.
            if (!_syncRequestedFromHost)
            {
                NetworkGameState.NETWORKGameState.RegisterLoadingScreenCall(this);
                NetworkMessage msg = SyncRequest.PackMessage(PrilerelNetworkHandler.NetworkHandler.ThisGamer);
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
                _syncRequestedFromHost = true;
            }

            if(_worldInfoReceived 
                && _vlockChangeLogReceived 
                && _worldItemsReceived 
                && _playerDataReceived
                && _lifeModeReceived
                && _uniqueIdReceived
                && _biomeTypeLogReceived)
            {
                // Registration is cleared before the world is built. The local player is built
                // from the received player message first, because LoadContainments reads that
                // player's UniqueId.
                NetworkGameState.NETWORKGameState.RegisterLoadingScreenCall(null);
                PrilerelNetworkHandler.NetworkHandler.RegisterUniqueId(_playerUniqueId);
                Player.PlayerOne = PlayerSystem.GetPlayer(GlobalHelpers.worldName, PrilerelNetworkHandler.NetworkHandler.ThisGamer, PlayerData);
                LoadContainments(PlayerData, WorldItemsData.WorldItemsList, ((WorldAvatar)Player.PlayerOne).UniqueId);
                _screen.CreateGameWorld(_screen.ControllingPlayer.Value, false, WorldItemsData, biomeTypeLog);

                _screen.SetupPlayer(Player.PlayerOne);
                LifeManager.PeacefulMode = _lifeModePeaceful;

                WorldItemsData = null;
                PlayerData = null;

                // Switching through CurrentState recenters the text for Load; the next Update then
                // waits for the world's initial load.
                CurrentState = GameState.Load;
            }
        }

        /// <summary>
        /// Keeps only containments whose UniqueId matches the player. For example, with
        /// containments of ids 5 and 7 and playerId 5, one containment is passed on together with
        /// the player message's buffer.
        /// </summary>
        private void LoadContainments(NetworkMessage playerData, List<BaseItem> items, int playerId)
        {
            List<Containment> containments = new List<Containment>();
            foreach(BaseItem item in items)
            {
                var contentItem = item as Containment;
                if (contentItem != null && contentItem.UniqueId == playerId)
                    containments.Add(contentItem);
            }
            Player.LoadContainments(containments, playerData.Buffer);
        }

        public override void Draw(GameTime gameTime)
        {
            // Update waits for this flag, which is set once the screen is active and the manager
            // reports screens.
            if (base.ScreenState == ScreenState.Active && (base.ScreenManager.HasScreens()))
            {
                _otherScreensAreGone = true;
            }

            SpriteBatch spriteBatch = base.ScreenManager.SpriteBatch;

            SetMessage(gameTime);

            // The outer rings turn in opposite directions, at 2 and 3 radians per second.
            _outer1Rot += (float)gameTime.ElapsedGameTime.TotalSeconds * 2.0f;
            _outer2Rot -= (float)gameTime.ElapsedGameTime.TotalSeconds * 3.0f;

            Color ringColor = new Color(12, 144, 246) * base.TransitionAlpha;
            Rectangle screenFrame = new Rectangle(0, 0, 1280, 720);

            spriteBatch.Begin();
            spriteBatch.Draw(_background, screenFrame, Scale, Color.White);
            spriteBatch.Draw(_copyright, new Vector2(screenFrame.Width / 2f, 550f) * Scale, null, Color.White, 0f, new Vector2(_copyright.Width / 2, _copyright.Height / 2), Scale, SpriteEffects.None, 0f);
            spriteBatch.Draw(_innerRing, _position, null, ringColor, 0f, _origin, Scale, SpriteEffects.None, 0f);
            spriteBatch.Draw(_outerRing1, _position, null, ringColor, _outer1Rot, _origin, Scale, SpriteEffects.None, 0f);
            spriteBatch.Draw(_outerRing2, _position, null, ringColor, _outer2Rot, _origin, Scale, SpriteEffects.None, 0f);

            // Drawn at the ring center minus half the widest text size, so the label sits centered
            // on the rings.
            spriteBatch.DrawShadowString(_digiSm, _loadingText, _position - _textOffset, Scale, Color.White, TransitionAlpha);
            
            spriteBatch.End();
        }

        private void SetMessage(GameTime gameTime)
        {
            // Load rewrites the label only when the percentage changes.
            if (_gameState == GameState.Load)
            {
                int loadPercent = GameWorld.GetLoadPercent();
                if (loadPercent != _lastLoad)
                {
                    _lastLoad = loadPercent;
                    _loadingText.Set(string.Format("Loading: {0}%", loadPercent));
                }
                return;
            }

            if (_gameState == GameState.Convert)
            {
                // Convert rewrites the label every frame. A fraction of 0.456 shows as
                // "Converting: 45%" because the cast truncates.
                var percentConverted = _converter.ConversionPercent();
                _loadingText.Set(string.Format("Converting: {0}%", (int)(100*percentConverted)));
                return;
            }

            // Other states cycle dots every DelayTime ms. With _delay at 400, a 16 ms frame makes
            // 416, leaves 16 and shows "Saving.". The count then goes to 2 and 3, and 3 resets to
            // 0 after writing, so the next step shows one dot again.
            _delay += gameTime.ElapsedGameTime.Milliseconds;
            if (_delay > DelayTime)
            {
                _delay -= DelayTime;
                _loadingText.Set(_gameState == GameState.Save ? "Saving" : "Synching Data");
                _loadingText.Append(new string('.', _dots = _dots + 1));
                if (_dots == 3)
                {
                    _dots = 0;
                }
            }
        }
        
    }
}

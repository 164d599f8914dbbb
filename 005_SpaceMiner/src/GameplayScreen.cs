/*
 * Runs the in-game screen: it builds or receives the GameWorld, forwards input to the local player
 * and updates the world, network state, audio and HUD each frame. Drawing happens in passes: a
 * rotated minimap into its own render target, the HUD into a second target, then the world either
 * straight to the back buffer or into an off-screen target when a noise or wiggle post-process
 * effect is active. The HUD texture is projected onto a sphere over the scene, and a
 * pause/transition fade is applied before the optional post-process pass. CreateGameWorld must run
 * before LoadContent, because LoadContent resets the world's player and builds the HUD.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.GameObjects;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel;
using Prilerel.Audio;
using Prilerel.IO;
using SpaceMiner.XM_TerrainSystem;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Players;
using SpaceMiner.Networking;
using SpaceMiner.Networking.GameState;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.Screens;
using SpaceMiner.Screens.Hud;
using static SpaceMiner.Screens.Hud.HudEffects;
using Prilerel.PC;

namespace SpaceMiner
{
    public class GameplayScreen : GameScreen
    {
        private readonly SpriteFont gameFont = GameFonts.SmallFont;
        /// <summary>
        /// Created in LoadContent and enabled only while a debugger is attached.
        /// </summary>
        private FrameRateCounter _frameRate = null;
        /// <summary>
        /// Fade amount for the dimming applied while another screen covers this one, from 0 to 1.
        /// </summary>
        private float pauseAlpha = 0;
        private HudScreen _hud;
        /// <summary>
        /// Starts true, so the first uncovered update requests a mouse reset.
        /// </summary>
        private bool _covered = true;
        public bool ShowHud = true;
        public static bool ShowHostiles { get; set; }
        public GameWorld World { get; private set; }

        private Effect PostProcessEffect;

        private Texture2D SceneTexture;
        private RenderTarget2D renderTarget;
        Texture2D HudTexture;
        RenderTarget2D HudTarget;
        public Texture2D MiniMapTexture;
        RenderTarget2D MiniMapTarget;
        Effect minimapEffect;
        
        private WorldAvatarListSnapShot _avatarSnapshot = new WorldAvatarListSnapShot();

        public GameplayScreen(ScreenManager screenManager, PlayerIndex controllingPlayer, bool createWorld)
        {
            ScreenManager = screenManager;
            ControllingPlayer = controllingPlayer;
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            // When false, the world is expected to be supplied later through CreateGameWorld, for
            // example from network data.
            if (createWorld)
            {
                Player.PlayerOne = PlayerSystem.GetPlayer(GlobalHelpers.worldName, PrilerelNetworkHandler.NetworkHandler.ThisGamer, null);
                SetupPlayer(Player.PlayerOne);
                CreateGameWorld(controllingPlayer, true, null, null);
            }
            EasterEgg.AddInputEgg(new PressureReleaseEgg());
        }

        /// <summary>
        /// Copies the level from the player returned by ModCheck and equips from that player's
        /// package only when the target player has not been loaded already; if ModCheck returns
        /// null, nothing changes.
        /// </summary>
        public void SetupPlayer(Player player)
        {
            var p = ModCheck.GetPlayer();
            if (p == null)
                return;
            player.PlayerLevel = p.PlayerLevel;
            if (player.IsLoaded)
                return;
            Equipinator2000.PackageEquip(player, p);
        }

        public void CreateGameWorld(PlayerIndex player, bool local, SyncWorldItemsMessage worldItems, BiomeTypeLogger biomeTypeLog)
        {
            World = new GameWorld(ScreenManager, player, GlobalHelpers.worldName, GlobalHelpers.GamePlayTimeTemp, local, worldItems, biomeTypeLog);
            World.GameId = GlobalHelpers.WorldId;
        }

        public void Initialize()
        {
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void LoadContent()
        {
            ContentManager content = GlobalHelpers.screenManager.Game.Content;
            // Effects and the frame counter load only once; the render targets, the HUD screen and
            // the world's player reset are redone on every call.
            if (PostProcessEffect == null)
            {
                PostProcessEffect = content.Load<Effect>("PostProcessEffects");
                minimapEffect = content.Load<Effect>("MinimapEffect");
                _frameRate = new FrameRateCounter(ScreenManager.Game, new Vector2(880, 120), Color.White, Color.Black, gameFont);
                _frameRate.Enabled = System.Diagnostics.Debugger.IsAttached;
            }
            ScreenManager.Game.ResetElapsedTime();
            renderTarget = new RenderTarget2D(ScreenManager.Game.GraphicsDevice, 1280, 720, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            HudTarget = new RenderTarget2D(ScreenManager.Game.GraphicsDevice, 1280, 720, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            MiniMapTarget = new RenderTarget2D(ScreenManager.Game.GraphicsDevice, 500, 500, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            World.ResetPlayer();
            _hud = new MinimalHudScreen(this);
            ScreenManager.AddScreen(_hud, null);
            _hud.LoadContent(Content);
            Player.SpawnMessages();
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update always receives false for covered, while the real covered flag
            // drives the pause fade, the cursor and the world update below.
            base.Update(gameTime, otherScreenHasFocus, false);
            if (this.World == null || !this.World.IsReady() || !ControllingPlayer.HasValue)
                return;

            if (NetworkGameState.NETWORKGameState != null)
                NetworkGameState.NETWORKGameState.Update(gameTime);

            // Steps by 1/32 per update, so a full fade in or out takes 32 updates.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            // Flags the mouse for a reset when the screen becomes uncovered, so movement made in
            // the covering screen does not reach the player.
            if (!coveredByOtherScreen && _covered)
                _resetMouse = true;
            _covered = coveredByOtherScreen;
            ScreenManager.DrawCursor = coveredByOtherScreen;

            AudioManager.Update(gameTime);

            World.Update(gameTime, IsActive, coveredByOtherScreen);
            // Without a local player, vibration is cleared and the HUD update is skipped.
            if (Player.PlayerOne == null)
            {
                VibrationController.ClearAllVibration();
                return;
            }
            Player.PlayerOne.vibrate.Update(gameTime);
            if (IsActive)
            {
                _hud.Update(gameTime, coveredByOtherScreen);
            }
        }

        private bool _resetMouse = false;

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            if (!_covered && ControllingPlayer != null)
            {
                EasterEgg.HandleInput(input, ControllingPlayer.Value);
                PlayerIndex ctrindex = ControllingPlayer.Value;
                // A disconnected gamepad is treated the same as a pause request.
                bool pausePressed = input.IsGamePadDisconnected(ctrindex);
                if (input.IsPauseGame(ControllingPlayer) || pausePressed)
                    this.AddScreen(new PauseMenu(), false);
                else if (input.IsNewKeyPress(Microsoft.Xna.Framework.Input.Keys.OemTilde, ctrindex))
                    ShowHud = !ShowHud;
                else
                {
                    // Runs once after uncovering, before the player handles any input.
                    if (_resetMouse)
                    {
                        input.ResetMouse();
                        _resetMouse = false;
                    }
                    if (Player.PlayerOne != null)
                    {
                        Player.PlayerOne.HandleInput(gameTime, input, ControllingPlayer);
                        // Re-centres the mouse after each player input pass.
                        input.ResetMouse();
                    }
                }
            }
        }

        /// <summary>
        /// Advances the world's pulse countdown by the frame time and returns a strength that ramps
        /// from 0 to 0.6 over the first 20% of the total time and then falls linearly back to 0.
        /// With a total of 10, a remaining 9 gives 1 / 2 * 0.6 = 0.3, and a remaining 5 gives 0.5 *
        /// 0.6 = 0.3. Because it is called only from the HUD branch of Draw, the countdown advances
        /// only while the HUD is shown.
        /// </summary>
        private float AdjustPulseRate(GameTime gameTime)
        {
            if (World.totalPRTime <= 0 || World.prTime <= 0)
                return 0;
            World.prTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (World.prTime > World.totalPRTime * .8f)
            {
                float prog = World.totalPRTime - World.prTime;
                return prog / (World.totalPRTime * .2f) * .6f;
            }
            else
            {
                return World.prTime / World.totalPRTime * .6f;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            GameWorld world = World;
            if (world == null || !world.IsReady())
                return;

            bool noise = World.doNoisePostProcess;
            bool wiggle = World.doWigglePostProcess;


            if (ShowHud && Player.PlayerOne != null)
            {
                // The minimap target is recreated whenever the controller's minimap size no longer
                // matches its width.
                if (MiniMapTarget.Width != Player.PlayerOne.PlayerController.MiniMapSize)
                {
                    MiniMapTarget = new RenderTarget2D(ScreenManager.Game.GraphicsDevice, Player.PlayerOne.PlayerController.MiniMapSize, Player.PlayerOne.PlayerController.MiniMapSize, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

                }
                Vector2 UpVector = new Vector2(Player.PlayerOne.PlayerController.Camera.LookVector.X, Player.PlayerOne.PlayerController.Camera.LookVector.Z);
                // Angle taken from the camera's horizontal look direction, so the map background
                // turns with the view.
                float rotation = (float)Math.Atan2(UpVector.X, -UpVector.Y) - MathHelper.PiOver2;
                ScreenManager.Game.GraphicsDevice.SetRenderTarget(MiniMapTarget);
                ScreenManager.Game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Transparent, 1.0f, 0);

                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

                minimapEffect.CurrentTechnique = minimapEffect.Techniques["Technique1"];
                minimapEffect.Parameters["Viewport"].SetValue(new Vector2(MiniMapTarget.Width, MiniMapTarget.Height));
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, minimapEffect);

                Vector2 center = new Vector2(MiniMapTarget.Width / 2f, MiniMapTarget.Height / 2f);
                // Placing the rectangle at the centre and using the texture centre as origin
                // rotates the background about the middle of the target.
                Rectangle rect = new Rectangle((int)center.X, (int)center.Y, MiniMapTarget.Width, MiniMapTarget.Height);
                Vector2 originCenter = new Vector2(MapItem._background.Width / 2f, MapItem._background.Height / 2f);

                spriteBatch.Draw(MapItem._background, rect, null, GlobalHelpers.HudBlueColor, rotation, originCenter, SpriteEffects.None, 0);

                // The edge arrow's angle comes from the look direction combined with the player's
                // offset to the spawn point.
                Vector2 spawnVector = UpVector - (new Vector2(GlobalHelpers.SpawnPoint.X, GlobalHelpers.SpawnPoint.Z) - Player.PlayerOne.Position.ToVector2());
                rotation = (float)Math.Atan2(spawnVector.X, -spawnVector.Y) - MathHelper.Pi;
                spriteBatch.Draw(MapItem._mapEdgeArrow, rect, null, GlobalHelpers.HudBlueColor, rotation, originCenter, SpriteEffects.None, 0);
                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, minimapEffect);
                world.WorldItems.MiniMapRender(Player.PlayerOne.Position, spriteBatch, center);
                for (int i = 0; i < world._bots.BotCount;i++)
                {
                    var bot= world._bots.GetBot(i);
                    // Bots are placed by their X/Z offset from the local player, using one world
                    // unit per pixel from the map centre.
                    Vector3 pos = bot.Position - Player.PlayerOne.Position;
                    spriteBatch.Draw(MapItem._mapDot, center + new Vector2(pos.X, pos.Z), null, GlobalHelpers.HudBlueColor, 0, new Vector2(MapItem._mapDot.Width / 2f, MapItem._mapDot.Height / 2f), 1, SpriteEffects.None, 0);
                }

                DrawMiniMapPlayers(spriteBatch, center, MapItem._mapDot, Player.PlayerOne.Position);

                spriteBatch.End();

                ScreenManager.Game.GraphicsDevice.SetRenderTarget(null);

                MiniMapTexture = MiniMapTarget;

                // The HUD is rendered into its own target so it can later be wrapped onto a sphere
                // over the scene.
                ScreenManager.Game.GraphicsDevice.SetRenderTarget(HudTarget);
                ScreenManager.Game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Transparent, 1.0f, 0);


                var spriteBatch2 = ScreenManager.SpriteBatch;
                
                spriteBatch2.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                _hud.DrawTexture(gameTime, spriteBatch2, _covered);
                spriteBatch2.End();
                ScreenManager.Game.GraphicsDevice.SetRenderTarget(null);
                HudTexture = HudTarget;
            }

            // With a post-process effect active, the world renders off-screen so the result can be
            // drawn again through the effect.
            if (wiggle || noise)
                ScreenManager.Game.GraphicsDevice.SetRenderTarget(renderTarget);
            ScreenManager.Game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
            ScreenManager.Game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            World.Draw(gameTime, ShowHud);

            SpriteBatch sb = ScreenManager.SpriteBatch;
            sb.Begin();
            if (ShowHud)
            {
                World.DrawPlayerNames(sb);
                EffectsHelper.RenderHudTextureOnSphere(HudTexture, noise, AdjustPulseRate(gameTime), gameTime);
            }
            sb.End();

            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            World.AwardManager.Draw(sb, gameTime);
            sb.End();

            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // Combines the transition fade with the pause dim at half strength, e.g. fully
                // transitioned on and fully paused gives Lerp(0, 1, 0.5) = 0.5.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);
                ScreenManager.FadeBackBufferToBlack(alpha);
            }
            if (wiggle || noise)
            {
                ScreenManager.Game.GraphicsDevice.SetRenderTarget(null);
                ScreenManager.Game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
                SceneTexture = renderTarget;
                // Noise starts the static sound cue on every post-processed frame, while wiggle
                // selects its technique and noise amount.
                if (noise)
                {
                    if (AudioManager.PlaySounds)
                    {
                        AudioManager.PlayCue(SoundType.DeathStatic);
                    }
                }
                else
                {
                    PostProcessEffect.CurrentTechnique = PostProcessEffect.Techniques["PostProcessWiggle"];
                    PostProcessEffect.Parameters["fNoiseAmount"].SetValue(World.noiseAmount);
                }
                PostProcessEffect.Parameters["fTimer"].SetValue((float)gameTime.TotalGameTime.TotalSeconds);
                PostProcessEffect.Parameters["iSeed"].SetValue(124);
                sb.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, PostProcessEffect);
                sb.Draw(SceneTexture, ScreenManager.Game.GraphicsDevice.PresentationParameters.Bounds, Color.White);
                sb.End();
            }
            else
                AudioManager.StopSound(SoundType.DeathStatic);
        }

        /// <summary>
        /// Draws each avatar by its X/Z offset from pos, with the local player in lime green and
        /// all others in aquamarine.
        /// </summary>
        public void DrawMiniMapPlayers(SpriteBatch sb, Vector2 Center, Texture2D tex, Vector3 pos)
        {
            // Copies into a reused snapshot so the loop iterates over a stable list.
            WorldAvatarList.WorldAvatars.CopyList(_avatarSnapshot);
            for (int i = 0; i < _avatarSnapshot.Length; i++)
            {
                PlayerBase p = _avatarSnapshot.UnsafeAccess(i) as PlayerBase;
                // Entries that are not PlayerBase are skipped, and all entries are skipped while
                // there is no GameWorld.
                if (p == null || GameWorld.GAMEWORLD == null)
                    continue;

                Vector3 otherPos = p.Position - pos;
                if (p == Player.PlayerOne)
                    sb.Draw(tex, Center + new Vector2(otherPos.X, otherPos.Z), null, Color.LimeGreen, 0, new Vector2(tex.Width / 2f, tex.Height / 2f), 1, SpriteEffects.None, 0);
                else
                    sb.Draw(tex, Center + new Vector2(otherPos.X, otherPos.Z), null, Color.MediumAquamarine, 0, new Vector2(tex.Width / 2f, tex.Height / 2f), 1, SpriteEffects.None, 0);

            }
        }
    }
}

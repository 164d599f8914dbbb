using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.GameObjects;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.IO;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Microsoft.Xna.Framework.Net;
using Prilerel.Network.NetworkMessages;
#if WINDOWS
using Prilerel.Network.XNA;
#endif

namespace SpaceMiner.Screens
{
    public class HostMenu : NetworkMenu
    {
        private const string BannedTitle = "BANNED CREW";
        private const string GoPrivate   = "Go Private";
        public static void ShowHostMenu(GameWorld world)
        {
            if (!PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
            {
                MultiplayerMenu mp = new MultiplayerMenu(world);
                GameWorld.AddScreen(mp);
            }
            else
            {
                GameWorld.AddScreen(new HostMenu(world));
            }
        }
        private GameWorld _world;
        private List<GamerInfo> _gamers;
        private bool _updateGamers            = false;
        private Image _crew;
        private readonly bool _isHost;
        private bool _saveObserverIO = false;
        public HostMenu(GameWorld world)
        {
            _isHost = PrilerelNetworkHandler.NetworkHandler.IsHost;
            _world  = world;
            UpdateGamers();
            XboxDisplay = true;
        }
        public override void LoadContent()
        {
            if (_isHost)
                AddDisplayButton("A", "a-observer");
            AddDisplayButton("B", "b-exit");
            if (_isHost)
            {
                AddDisplayButton("X", "x-ban");
                AddDisplayButton("Y", "y-kick");
            }
            base.LoadContent();

            Microsoft.Xna.Framework.Graphics.Texture2D crew = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"MenuTextures\Networking\available-crew");
            Rectangle scrollBounds = ScrollBounds.Value;
            int y = scrollBounds.Y - crew.Height;
            _crew = new Image{
                Texture = crew,
                Position = new Vector2(scrollBounds.Left, y)
            };
        }
        void UpdateGamers()
        {
            _gamers = GetGamers();
            MenuEntries.Clear();
            foreach (GamerInfo gamerInfo in _gamers)
            {
                if (gamerInfo.Gamer == null)
                {
                    MenuEntries.Add(new Text(Font, gamerInfo.Name));
                }
                else
                {
                    MenuEntries.Add(new HostEntry(Font, gamerInfo));
                }
            }
            if (_isHost)
            {
                List<string> banned = HostIO.GetBannedPlayers();
                if (banned.Count > 0)
                {
                    MenuEntries.Add(new Text(Font, BannedTitle)
                    {
                        CanSelect = false
                    });
                    foreach (string player in banned)
                    {
                        MenuEntries.Add(new Text(Font, player));
                    }
                }
            }
            MenuIndex = 0;
        }

        bool IsPlayerLoaded(PrilerelNetworkGamer gamer)
        {
            PlayerBase player = gamer.Tag as PlayerBase;
            return player != null;
        }

        protected override void OnEdit(PlayerIndex playerIndex)
        {
            if (!_isHost)
                return;
            PrilerelNetworkGamer selectedGamer = GetSelectedGamer();
            if (selectedGamer == null)
                return;
            ShowConfirm(selectedGamer, "KICK PLAYER", "Are you sure you want to remove {0}?", KickPlayer);
        }

        void ShowConfirm(PrilerelNetworkGamer gamer, string title, string message, Action<PrilerelNetworkGamer> confirmAction)
        {
            if (gamer == null || gamer.IsHost)
                return;
            MessageBox mb = MessageBox.CreateConfirm(title, string.Format(message, gamer.Gamertag), -1);
            mb.Selected += (s, e) => {
                MbMessage mbMessage = s as MbMessage;
                if (mbMessage == null)
                    return;
                if (mbMessage.IsYes)
                {
                    confirmAction(gamer);
                }
                mbMessage.Screen.ExitScreen();
            };
            AddScreen(mb, false);
        }

        private PrilerelNetworkGamer GetSelectedGamer()
        {
            try
            {
                GamerInfo gamer = _gamers[MenuIndex];
                return gamer.Gamer;
            }
            catch (Exception)
            {
                return null;
            }
        }

        void KickPlayer(PrilerelNetworkGamer gamer)
        {
            NetworkGamer_XNA xnaGamer = gamer as NetworkGamer_XNA;
            if (xnaGamer != null)
            {
                NetworkGamer xGamer = xnaGamer.XNAGamer as NetworkGamer;
                if (xGamer != null)
                {
                    xGamer.Kick();
                    _updateGamers = true;
                }
            }
        }

        protected override void OnXPressed(PlayerIndex playerIndex)
        {
            if (!_isHost)
                return;
            PrilerelNetworkGamer gamer = GetSelectedGamer();
            if (gamer != null)
            {
                ShowConfirm(gamer, "BAN PLAYER", "Are you sure you want to ban {0}?", BanPlayer);
            }
            else
            {
                MenuEntry entry = CurrentEntry;
                if (entry != null)
                {
                    HostIO.HostInfo.UnbanPlayer(entry.Text);
                    _updateGamers = true;
                }
            }
        }

        void BanPlayer(PrilerelNetworkGamer gamer)
        {
            try
            {
                HostIO.HostInfo.BanPlayer(gamer.Gamertag);
            }
            finally
            {
                KickPlayer(gamer);
            }
        }

        protected override bool OnSelect(PlayerIndex playerIndex, out bool disabled)
        {
            disabled = false;
            bool modeChanged = false;
            if (_isHost)
            {
                PrilerelNetworkGamer gamer = GetSelectedGamer();
                if (gamer != null)
                {
                    ObserverMode mode = ToggleMode(GetSelectedGamer());
                    if (mode != ObserverMode.None)
                    {
                        _saveObserverIO |= ObserverModeIO.Update(gamer.Gamertag, mode);
                        PrilerelNetworkHandler.NetworkHandler.SendMessageR(ObserverMessage.PackMessage(gamer, mode));
                        modeChanged = true;
                    }
                    HostEntry hostEntry = CurrentEntry as  HostEntry;
                    if (hostEntry != null)
                    {
                        hostEntry.Update();
                    }
                }
            }
            return modeChanged;
        }

        ObserverMode ToggleMode(PrilerelNetworkGamer gamer)
        {
            PlayerBase player = gamer.Tag as PlayerBase;
            if (player == null)
                return ObserverMode.Local;
            return player.ToggleObserver();
        }

        protected override void UpdateMenu(GameTime gameTime)
        {
            if (_updateGamers)
            {
                UpdateGamers();
                _updateGamers = false;
                if (MenuIndex == _gamers.Count)
                {
                    MenuIndex -= 1;
                }
            }
            base.UpdateMenu(gameTime);
        }

        List<GamerInfo> GetGamers()
        {
            List<GamerInfo> gamers = new List<GamerInfo>();
            IList<PrilerelNetworkGamer> all = PrilerelNetworkHandler.NetworkHandler.GetAllGamers();
            foreach (PrilerelNetworkGamer gamer in all)
            {
                if (IsPlayerLoaded(gamer))
                {
                    gamers.Add(new GamerInfo
                    {
                        Name = gamer.Gamertag,
                        Gamer = gamer
                    });
                }
            }
            if (gamers.Count == 1)
            {
                gamers.Add(new GamerInfo
                {
                    Name = "You are alone",
                    Keep = true
                });
            }
            return gamers;
        }

        public override void HandleClick(Button button)
        {
            if (button.Text == GoPrivate)
            {
                PrilerelNetworkHandler.NetworkHandler.StopNetwork();
                ExitScreen();
            }
        }

        public override void ExitScreen()
        {
            if (_saveObserverIO)
            {
                ObserverModeIO.ObserverIO.Save();
            }
            base.ExitScreen();
        }
        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            SpriteBatch.DrawImage(_crew, Color.White * TransitionAlpha);
        }
    }

    public class GamerInfo
    {
        public PrilerelNetworkGamer Gamer { get; set; }

        public string Name { get; set; }

        public bool Keep { get; set; }
    }
}

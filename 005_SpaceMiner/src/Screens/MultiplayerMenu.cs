/*
 * Builds a menu that launches a network game, with an optional privacy choice. The privacy button
 * appears only when the network handler supports privacy settings. Clicking it opens PrivacyMenu,
 * whose OnClose callback writes the chosen label back onto the button and lays out the menu again.
 * Launch makes sure the world has a game id, maps the label to a Privacy value, launches with
 * host, world name and difficulty, and closes the menu.
 */
using Microsoft.Xna.Framework;
using Prilerel.Network;
using SpaceMiner.GameObjects;
using SpaceMiner.IO;

using Prilerel.Screens.Menu;
using Prilerel;

namespace SpaceMiner.Screens
{
    public class MultiplayerMenu : CenterButtonDialog
    {
        /// <summary>
        /// These labels serve both as button text in PrivacyMenu and as the values
        /// GetPrivacySettings matches, so both uses depend on the same strings.
        /// </summary>
        public const string Public = "Public";
        public const string FriendsOnly = "Friends Only";
        public const string InviteOnly = "Invite Only";

        private const string Launch = "Launch";
        private const string PrivacyTitle = "PRIVACY";
        
        private MultiTextButton _privacyButton;

        private readonly GameWorld _world;
        private float _gap;

        public MultiplayerMenu(GameWorld world)
            : base("MULTIPLAYER")
        {
            YPosition = -1;
            DefaultSelection = Launch;
            _world = world;
        }

        public override void LoadContent()
        {
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");

            if (PrilerelNetworkHandler.NetworkHandler.SupportsPrivacySettings)
            {
                _privacyButton = new MultiTextButton(PrivacyTitle, Public);
                AddButton(_privacyButton);
            }
            else
            {
                // Without the privacy button the dialog is made shorter.
                SetHeight(200);
            }
            Button launch = AddButton(Launch);

            base.LoadContent();

            // Centers the launch button and uses the same gap as its bottom margin. For example,
            // inner width 400 and button width 200 give a gap of 100 on each side and below.
            _gap = (InnerBounds.Width - launch.Width) / 2f;
            launch.Position = new Vector2(InnerBounds.X + _gap, InnerBounds.Bottom - _gap - launch.Height);
        }

        private void SetGameId()
        {
            // An id is assigned only once; when it is newly set, the world is written through
            // WorldIO under its name.
            if (_world.GameId != 0)
            {
                return;
            }
            _world.GameId = GameIO.GetId();
            WorldIO io = new WorldIO(true);
            io.Save(_world.WorldName);
        }

        public override void HandleClick(Button button)
        {
            if (ControllingPlayer == null)
            {
                return;
            }

            string buttonText = button.Text;
            // A multi-text button's Text holds its current value, so it is matched by Title
            // instead.
            if (button is MultiTextButton)
            {
                buttonText = ((MultiTextButton)button).Title;
            }

            switch (buttonText)
			{
                case PrivacyTitle:
					PrivacyMenu privacyMenu = new PrivacyMenu(_privacyButton.Text);
                    // The chosen label replaces the button text, and the layout is redone for the
                    // new width.
                    privacyMenu.OnClose = s =>
						{
							_privacyButton.Text = s;
							LayoutMenu();
                        };
                    AddScreen(privacyMenu);
					break;
				
                case Launch:
                    SetGameId();

					var options = new NetworkGameOptions()
					{
						Host = Player.PlayerOne,
						WorldName = GameWorld.GAMEWORLD.WorldName,
						PrivacySettings = GetPrivacySettings(),
                        Difficulty = PlayerOptions.GetDifficulty()
					};

					PrilerelNetworkHandler.NetworkHandler.LaunchGame(options);
					ExitScreen();
					break;
			}
        }

        private int GetPrivacySettings()
		{
			// No privacy button means Privacy.All, and unrecognized labels also map to All.
			if(_privacyButton == null)
			{
				return (int)Privacy.All;
			}
				
			switch(_privacyButton.Text)
			{
				case FriendsOnly: return (int)Privacy.Friends;
				case InviteOnly: return (int)Privacy.InviteOnly;
				default: return (int)Privacy.All;
			}
		}

		protected override void LayoutMenu()
		{
			// Only the privacy button is placed here, centered horizontally and 50 pixels below
			// the inner top.
			if(_privacyButton != null)
			{
				_privacyButton.Position = new Vector2(InnerBounds.X + (InnerBounds.Width - _privacyButton.Width)/2f,
                                          InnerBounds.Y + 50);
			}
        }
    }

	public class PrivacyMenu : ButtonDialog
	{
        public System.Action<string> OnClose
        {
            get;
            set;
        }
		public PrivacyMenu(string type) : base("PRIVACY")
		{
			YPosition = -1;
			SetHeight(250);
			// The current label is passed in as the default selection.
			DefaultSelection = type;
		}

		public override void LoadContent()
		{
			AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");

            AddButton(MultiplayerMenu.Public);
            AddButton(MultiplayerMenu.FriendsOnly);
            AddButton(MultiplayerMenu.InviteOnly);

			base.LoadContent();
		}

        public override void HandleClick(Button button)
        {
			// Reports the clicked button's text before closing; with no callback set, the menu
			// just closes.
			if(OnClose != null)
			{
				OnClose(button.Text);
			}
			ExitScreen();
        }
	}
}

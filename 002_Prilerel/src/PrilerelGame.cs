using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Audio;
using Prilerel.IO;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace Prilerel {
	/// <summary>
	/// Base of the game: a 1280 x 720 window, the screen manager, the engine's own resources, the
	/// sound and the save storage, then the game's (LoadResources), and the title menu from
	/// LookAndFeel.MenuManager.
	/// </summary>
	public abstract class PrilerelGame : SMasterGame {
		private readonly GraphicsDeviceManager _graphics;
		// the screens up when the reset was asked for; screens added after it stay, above the main menu
		private GameScreen[] _resetScreens;
		private ScreenManager _screenManager;

		/// <summary>
		/// The game's name: the window title, the sound project and the save folder (as the options
		/// path SavedGames\Norrira\Norrira shows; saveName is not part of it).
		/// </summary>
		protected string GameName { get; private set; }

		protected PrilerelGame(string gameName, string saveName) {
			GameName = gameName;
			Window.Title = gameName;
			Content.RootDirectory = "Content";
			_graphics = new GraphicsDeviceManager(this) {
				PreferredBackBufferWidth = 1280,
				PreferredBackBufferHeight = 720
			};
		}

		protected override void Initialize() {
			_screenManager = new ScreenManager(this);
			Components.Add(_screenManager);
			GlobalHelpers.screenManager = _screenManager;
			GlobalHelpers.graphicsDevice = GraphicsDevice;
			GlobalHelpers.ControllingPlayer = PlayerIndex.One;
			base.Initialize();
		}

		protected override void LoadContent() {
			PrilerelResources.LoadContent(Content);
			// The XACT project is named after the game (Content\Audio\Norrira.xgs, .xwb, .xsb).
			AudioManager.Initialize(Content.RootDirectory, GameName);
			StorageContainerIO.Initialize(GameName);
			ApplySavedResolution();
			GlobalHelpers.screenHeight = GraphicsDevice.Viewport.Height;
			GameScreen.Scale = GlobalHelpers.GameScale = GraphicsDevice.Viewport.Height / 720f;
			LoadResources();
			ShowMainMenu();
		}

		/// <summary>
		/// The options' resolution (the Options file at the container root, plain XML) takes effect at start,
		/// as the resolution dialog says video changes need a restart.
		/// </summary>
		void ApplySavedResolution() {
			string resolution = null;
			StorageContainerIO.UseStorageContainer((sc, state) => {
				if (sc == null || !sc.CheckFileExists("Options.xm"))
					return false;
				try {
					using (var file = sc.SC.OpenFile("Options.xm", System.IO.FileMode.Open))
						resolution = (string)System.Xml.Linq.XDocument.Load(file).Root.Element("Resolution");
				} catch (System.Exception e) {
					Logger.Log(e);
				}
				return true;
			}, null);
			if (resolution == null)
				return;
			int width = 0, height = 0;
			bool fullScreen = false;
			ResolutionHelper.Set(resolution, ref width, ref height, ref fullScreen);
			if (fullScreen) {
				width = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
				height = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
			}
			_graphics.PreferredBackBufferWidth = width;
			_graphics.PreferredBackBufferHeight = height;
			_graphics.IsFullScreen = fullScreen;
			_graphics.ApplyChanges();
		}

		protected override void UnloadContent() {
			CleanupResources();
		}

		/// <summary>
		/// The game's content hook; runs after the engine's resources and the screen manager exist.
		/// </summary>
		protected virtual void LoadResources() {
		}

		/// <summary>
		/// Clears the game's globals when a session ends.
		/// </summary>
		protected virtual void CleanupResources() {
		}

		/// <summary>
		/// Marks the reset; it runs at the next update, so that repeated calls within a frame, or from
		/// inside a screen's update, reset once.
		/// </summary>
		public virtual void ResetGame() {
			_resetScreens ??= _screenManager.GetScreens();
		}

		protected override void Update(GameTime gameTime) {
			if (_resetScreens != null) {
				GameScreen[] screens = _resetScreens;
				_resetScreens = null;
				CleanupResources();
				foreach (GameScreen screen in screens)
					_screenManager.RemoveScreen(screen);
				ShowMainMenu();
			}
			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime) {
			GraphicsDevice.Clear(Color.Black);
			base.Draw(gameTime);
		}

		private void ShowMainMenu() {
			_screenManager.DrawCursor = true;
			_screenManager.AddScreen(LookAndFeel.MenuManager.GetMainMenu(), GlobalHelpers.ControllingPlayer, true);
		}
	}
}

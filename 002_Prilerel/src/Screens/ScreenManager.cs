using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens.Menu;

namespace Prilerel.Screens {
	/// <summary>
	/// The screen stack. Screens update from the top down: the first screen that is on (not a HUD)
	/// gets the input, and each screen learns whether one above it has the focus and whether one
	/// above covers it (any screen but a HUD or one that keeps the game running). Screens draw from
	/// the bottom up, the mouse cursor last.
	/// </summary>
	public class ScreenManager : DrawableGameComponent {
		private readonly List<GameScreen> _screens = new List<GameScreen>();
		private readonly List<GameScreen> _screensToUpdate = new List<GameScreen>();
		private readonly InputState _input;
		private bool _isInitialized;

		public SpriteBatch SpriteBatch { get; private set; }
		public bool DrawCursor { get; set; }

		public ScreenManager(Game game) : this(game, new InputState()) {
		}

		/// <summary>
		/// With an input state that is fed from outside (a test drives it and calls HandleInput
		/// through Update(gameTime, false)).
		/// </summary>
		public ScreenManager(Game game, InputState input) : base(game) {
			_input = input;
		}

		public override void Initialize() {
			base.Initialize();
			_isInitialized = true;
		}

		protected override void LoadContent() {
			SpriteBatch = new SpriteBatch(GraphicsDevice);
			foreach (var screen in _screens)
				screen.LoadContent();
		}

		protected override void UnloadContent() {
			foreach (var screen in _screens)
				screen.UnloadContent();
		}

		public override void Update(GameTime gameTime) {
			Update(gameTime, true);
		}

		/// <summary>
		/// readDevices false keeps the input state as it was last fed.
		/// </summary>
		public void Update(GameTime gameTime, bool readDevices) {
			if (readDevices) {
				_input.Update(gameTime);
				var viewport = GraphicsDevice.Viewport;
				_input.MouseCenter = new Point(viewport.Width / 2, viewport.Height / 2);
				GameScreen.Scale = GlobalHelpers.GameScale = viewport.Height / 720f;
			}
			_screensToUpdate.Clear();
			_screensToUpdate.AddRange(_screens);
			var otherScreenHasFocus = readDevices && !Game.IsActive;
			var covered = false;
			var coveredByNonPopup = false;
			while (_screensToUpdate.Count > 0) {
				var screen = _screensToUpdate[_screensToUpdate.Count - 1];
				_screensToUpdate.RemoveAt(_screensToUpdate.Count - 1);
				screen.CoveredByPopupsOnly = !coveredByNonPopup;
				screen.Update(gameTime, otherScreenHasFocus, covered);
				if (screen.ScreenState != ScreenState.TransitionOn && screen.ScreenState != ScreenState.Active)
					continue;
				if (screen.IsHUD)
					continue;
				if (!otherScreenHasFocus) {
					screen.HandleInput(gameTime, _input);
					otherScreenHasFocus = true;
				}
				if (!screen.KeepRunningGame) {
					covered = true;
					if (!screen.IsPopup)
						coveredByNonPopup = true;
				}
			}
		}

		public override void Draw(GameTime gameTime) {
			if (_screens.Count > 0 && _screens[0] is MenuScreen && PrilerelResources.Background != null) {
				// The title menus have no game below them; the title art is drawn there instead.
				SpriteBatch.Begin();
				SpriteBatch.Draw(PrilerelResources.Background, GraphicsDevice.Viewport.Bounds, Color.White);
				SpriteBatch.End();
			}
			foreach (var screen in _screens.ToArray()) {
				if (screen.ScreenState != ScreenState.Hidden)
					screen.Draw(gameTime);
			}
			Game.IsMouseVisible = DrawCursor;
		}

		/// <summary>
		/// Pushes a screen, or with below puts it under the others; null accepts input from any player.
		/// </summary>
		public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer, bool below = false) {
			screen.ControllingPlayer = controllingPlayer;
			screen.ScreenManager = this;
			screen.IsExiting = false;
			if (_isInitialized)
				screen.LoadContent();
			_screens.Insert(below ? 0 : _screens.Count, screen);
		}

		/// <summary>
		/// Takes a screen off at once, without its transition.
		/// </summary>
		public void RemoveScreen(GameScreen screen) {
			if (!_screens.Remove(screen))
				return;
			_screensToUpdate.Remove(screen);
			screen.Removed();
		}

		/// <summary>
		/// Every screen leaves: at once with immediately, otherwise each transitions off.
		/// </summary>
		public void ClearScreens(bool immediately) {
			foreach (var screen in _screens.ToArray()) {
				if (immediately)
					RemoveScreen(screen);
				else
					screen.ExitScreen();
			}
		}

		/// <summary>
		/// True when one screen is left: the screens cleared before it are gone.
		/// </summary>
		public bool HasScreens() {
			return _screens.Count == 1;
		}

		public GameScreen[] GetScreens() {
			return _screens.ToArray();
		}

		/// <summary>
		/// Darkens everything drawn so far; alpha 1 is black.
		/// </summary>
		public void FadeBackBufferToBlack(float alpha) {
			SpriteBatch.Begin();
			SpriteBatch.Draw(PrilerelResources.Blank, GraphicsDevice.Viewport.Bounds, Color.Black * alpha);
			SpriteBatch.End();
		}
	}
}

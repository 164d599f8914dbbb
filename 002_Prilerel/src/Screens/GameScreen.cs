using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens {
	/// <summary>
	/// A layer of the screen stack (the XNA GameStateManagement life cycle): LoadContent when added,
	/// Update every frame with its transition on or off, HandleInput while it has the focus, Draw
	/// while not hidden, UnloadContent and Dispose when removed. Layout is written for 1280 x 720 and
	/// multiplied by Scale.
	/// </summary>
	public abstract class GameScreen {
		private bool _otherScreenHasFocus;

		/// <summary>
		/// The back buffer's height over 720.
		/// </summary>
		public static float Scale { get; internal set; } = 1f;

		public ScreenManager ScreenManager { get; set; }
		public PlayerIndex? ControllingPlayer { get; set; }
		public SpriteFont Font { get; set; }
		public TimeSpan TransitionOnTime { get; set; } = TimeSpan.Zero;
		public TimeSpan TransitionOffTime { get; set; } = TimeSpan.Zero;

		/// <summary>
		/// 0 when fully on, 1 when fully off.
		/// </summary>
		public float TransitionPosition { get; protected set; } = 1f;

		public float TransitionAlpha {
			get { return 1f - TransitionPosition; }
		}

		public ScreenState ScreenState { get; protected set; } = ScreenState.TransitionOn;
		public bool IsExiting { get; protected internal set; }

		/// <summary>
		/// Screens below a popup stay drawn and do not transition off.
		/// </summary>
		public bool IsPopup { get; protected set; }

		/// <summary>
		/// HUD-like layers never take the input focus and never cover the screens below.
		/// </summary>
		public bool IsHUD { get; protected set; }

		/// <summary>
		/// The screens below keep running as if not covered.
		/// </summary>
		public bool KeepRunningGame { get; protected set; }

		/// <summary>
		/// Set by the manager before Update: every screen covering this one is a popup.
		/// </summary>
		internal bool CoveredByPopupsOnly;

		public bool IsActive {
			get { return !_otherScreenHasFocus && (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active); }
		}

		/// <summary>
		/// No screen is above this one.
		/// </summary>
		public bool IsTop {
			get {
				var screens = ScreenManager.GetScreens();
				return screens.Length > 0 && screens[screens.Length - 1] == this;
			}
		}

		public ContentManager Content {
			get { return ScreenManager.Game.Content; }
		}

		public SpriteBatch SpriteBatch {
			get { return ScreenManager.SpriteBatch; }
		}

		public Viewport Viewport {
			get { return ScreenManager.GraphicsDevice.Viewport; }
		}

		public virtual void LoadContent() {
		}

		public virtual void UnloadContent() {
		}

		/// <summary>
		/// Called once the screen has left the stack, after UnloadContent.
		/// </summary>
		protected virtual void Dispose() {
		}

		internal void Removed() {
			UnloadContent();
			Dispose();
		}

		public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
			_otherScreenHasFocus = otherScreenHasFocus;
			if (IsExiting) {
				ScreenState = ScreenState.TransitionOff;
				if (!UpdateTransition(gameTime, TransitionOffTime, 1))
					ScreenManager.RemoveScreen(this);
			} else if (coveredByOtherScreen && !CoveredByPopupsOnly) {
				ScreenState = UpdateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
			} else {
				ScreenState = UpdateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
			}
		}

		/// <summary>
		/// Moves the transition one step; false once it has reached its end.
		/// </summary>
		private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction) {
			float delta = time == TimeSpan.Zero ? 1f : (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
			TransitionPosition += delta * direction;
			if ((direction < 0 && TransitionPosition <= 0) || (direction > 0 && TransitionPosition >= 1)) {
				TransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
				return false;
			}
			return true;
		}

		public virtual void HandleInput(GameTime gameTime, InputState input) {
		}

		public virtual void Draw(GameTime gameTime) {
		}

		/// <summary>
		/// Transitions off, then leaves the stack; at once when TransitionOffTime is zero.
		/// </summary>
		public virtual void ExitScreen() {
			if (TransitionOffTime == TimeSpan.Zero)
				ScreenManager.RemoveScreen(this);
			else
				IsExiting = true;
		}

		/// <summary>
		/// Adds a screen above this one for the same player.
		/// </summary>
		public void AddScreen(GameScreen screen) {
			AddScreen(screen, false);
		}

		/// <summary>
		/// With exitThisScreen the new screen replaces this one.
		/// </summary>
		public void AddScreen(GameScreen screen, bool exitThisScreen) {
			ScreenManager.AddScreen(screen, ControllingPlayer);
			if (exitThisScreen)
				ExitScreen();
		}
	}
}

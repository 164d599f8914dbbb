/*
 * Keeps one snapshot of the keyboard, mouse and four gamepads for this frame and one for the frame
 * before, and answers every press question by comparing the two. Update must run once per frame
 * before any query: it moves the current states into the last states, stores the new ones, and
 * only then works out the held-direction repeats, which read the new states. The keyboard and
 * mouse ignore the player index everywhere, while gamepad queries either use the given pad or scan
 * all four. Rebindable game actions look up their key in ActionMap.Map.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Prilerel {
	/// <summary>
	/// This frame's and last frame's keyboard, mouse and gamepad states. "New" means down now and up
	/// last frame; "Held" is true on the press and then repeats while held. The keyboard and mouse
	/// count for every player; a null controlling player accepts any gamepad and reports who pressed.
	/// Rebindable actions read their key from ActionMap.
	/// </summary>
	public class InputState {
		/// <summary>
		/// Sizes every gamepad array, and every loop over pads runs over this many slots, matching
		/// the four PlayerIndex values.
		/// </summary>
		public const int MaxInputs = 4;
		/// <summary>
		/// Both values are milliseconds, compared against ElapsedGameTime.TotalMilliseconds summed
		/// in _held.
		/// </summary>
		private const double RepeatDelay = 400, RepeatRate = 100;

		public KeyboardState CurrentKeyboardState, LastKeyboardState;
		public MouseState CurrentMouseState, LastMouseState;
		public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];
		public readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];
		/// <summary>
		/// Update only ever sets an entry to true, so once a pad has been seen connected it stays
		/// marked.
		/// </summary>
		public readonly bool[] GamePadWasConnected = new bool[MaxInputs];

		/// <summary>
		/// Time each menu direction (up, down, left, right) has been held, for the repeat.
		/// </summary>
		private readonly double[] _held = new double[4];
		/// <summary>
		/// True only for the frame in which a repeat step is crossed; UpdateRepeat clears it first
		/// every frame.
		/// </summary>
		private readonly bool[] _repeat = new bool[4];
		/// <summary>
		/// ResetMouse moves the cursor to this point.
		/// </summary>
		internal Point MouseCenter;

		/// <summary>
		/// The constructor assigns it, so it refers to the most recently constructed InputState.
		/// </summary>
		public static InputState Instance { get; private set; }

		public InputState() {
			Instance = this;
		}

		public void Update(GameTime gameTime) {
			var pads = new GamePadState[MaxInputs];
			for (var i = 0; i < MaxInputs; i++)
				pads[i] = GamePad.GetState((PlayerIndex)i);
			Update(gameTime, Keyboard.GetState(), Mouse.GetState(), pads);
		}

		/// <summary>
		/// Shifting current into last before storing the new states is what makes every "new press"
		/// test work; calling this twice in one frame would make last equal current and hide
		/// presses.
		/// </summary>
		public void Update(GameTime gameTime, KeyboardState keyboard, MouseState mouse, params GamePadState[] gamePads) {
			LastKeyboardState = CurrentKeyboardState;
			CurrentKeyboardState = keyboard;
			LastMouseState = CurrentMouseState;
			CurrentMouseState = mouse;
			for (var i = 0; i < MaxInputs; i++) {
				LastGamePadStates[i] = CurrentGamePadStates[i];
				// A slot with no supplied state gets the default GamePadState, which reports not
				// connected and no buttons down.
				CurrentGamePadStates[i] = i < gamePads.Length ? gamePads[i] : default(GamePadState);
				if (CurrentGamePadStates[i].IsConnected)
					GamePadWasConnected[i] = true;
			}
			UpdateRepeat(0, gameTime, Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp);
			UpdateRepeat(1, gameTime, Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown);
			UpdateRepeat(2, gameTime, Keys.Left, Buttons.DPadLeft, Buttons.LeftThumbstickLeft);
			UpdateRepeat(3, gameTime, Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight);
		}

		/// <summary>
		/// Any gamepad's D-pad or left stick counts here, whatever player is in control; letting go
		/// of all three resets the held time to zero.
		/// </summary>
		private void UpdateRepeat(int direction, GameTime gameTime, Keys key, Buttons pad, Buttons stick) {
			_repeat[direction] = false;
			if (!IsKeyDown(key, PlayerIndex.One) && !IsAnyButtonDown(null, pad) && !IsAnyButtonDown(null, stick)) {
				_held[direction] = 0;
				return;
			}
			var before = _held[direction];
			_held[direction] += gameTime.ElapsedGameTime.TotalMilliseconds;
			// The held time must already have reached the delay before this frame, so the frame
			// that first crosses 400 never repeats.
			if (before < RepeatDelay)
				return;
			// One repeat each time the held time passes another RepeatRate step after the delay.
			_repeat[direction] = Math.Floor((before - RepeatDelay) / RepeatRate) != Math.Floor((_held[direction] - RepeatDelay) / RepeatRate);
		}

		#region Raw keys, buttons and mouse
		/// <summary>
		/// The playerIndex is not read, so every player sees the keyboard.
		/// </summary>
		public bool IsKeyDown(Keys key, PlayerIndex playerIndex) {
			return CurrentKeyboardState.IsKeyDown(key);
		}

		public bool IsNewKeyPress(Keys key, PlayerIndex playerIndex) {
			return CurrentKeyboardState.IsKeyDown(key) && LastKeyboardState.IsKeyUp(key);
		}

		/// <summary>
		/// The first key newly pressed this frame, and whether a shift key is down with it.
		/// </summary>
		public bool IsNewKeyPress(PlayerIndex playerIndex, out bool shift, out Keys key) {
			// Shift is read from keys down now, whether or not they were pressed this frame.
			shift = CurrentKeyboardState.IsKeyDown(Keys.LeftShift) || CurrentKeyboardState.IsKeyDown(Keys.RightShift);
			foreach (var pressed in CurrentKeyboardState.GetPressedKeys()) {
				// Shift keys are skipped so that shift plus a letter reports the letter; the first
				// match in GetPressedKeys order wins.
				if (pressed == Keys.LeftShift || pressed == Keys.RightShift || !LastKeyboardState.IsKeyUp(pressed))
					continue;
				key = pressed;
				return true;
			}
			key = Keys.None;
			return false;
		}

		public bool IsButtonDown(Buttons button, PlayerIndex playerIndex) {
			return CurrentGamePadStates[(int)playerIndex].IsButtonDown(button);
		}

		public bool IsNewButtonPress(Buttons button, PlayerIndex playerIndex) {
			var i = (int)playerIndex;
			return CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button);
		}

		/// <summary>
		/// With no controlling player the pads are tried in index order and the first with a new
		/// press is reported; with none, PlayerIndex.One comes back with false.
		/// </summary>
		private bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex) {
			if (controllingPlayer.HasValue) {
				playerIndex = controllingPlayer.Value;
				return IsNewButtonPress(button, playerIndex);
			}
			for (var i = 0; i < MaxInputs; i++) {
				playerIndex = (PlayerIndex)i;
				if (IsNewButtonPress(button, playerIndex))
					return true;
			}
			playerIndex = PlayerIndex.One;
			return false;
		}

		/// <summary>
		/// A null controlling player accepts a held button on any pad.
		/// </summary>
		private bool IsAnyButtonDown(PlayerIndex? controllingPlayer, Buttons button) {
			for (var i = 0; i < MaxInputs; i++)
				if ((!controllingPlayer.HasValue || (int)controllingPlayer.Value == i) && CurrentGamePadStates[i].IsButtonDown(button))
					return true;
			return false;
		}

		/// <summary>
		/// A new press of the key (any player) or of one of the buttons; playerIndex tells who.
		/// </summary>
		private bool IsNewPress(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex, Keys[] keys, params Buttons[] buttons) {
			// Keys are tested before buttons, so when both are pressed the reported player is the
			// controlling one or PlayerIndex.One, not the pad that pressed.
			foreach (var key in keys) {
				if (IsNewKeyPress(key, PlayerIndex.One)) {
					playerIndex = controllingPlayer ?? PlayerIndex.One;
					return true;
				}
			}
			foreach (var button in buttons)
				if (IsNewButtonPress(button, controllingPlayer, out playerIndex))
					return true;
			playerIndex = controllingPlayer ?? PlayerIndex.One;
			return false;
		}

		private bool IsNewPress(PlayerIndex? controllingPlayer, Keys key, params Buttons[] buttons) {
			PlayerIndex playerIndex;
			return IsNewPress(controllingPlayer, out playerIndex, new[] { key }, buttons);
		}

		public Point GetMousePosition() {
			return CurrentMouseState.Position;
		}

		public bool IsMouseButtonLeftClicked() {
			return CurrentMouseState.LeftButton == ButtonState.Pressed && LastMouseState.LeftButton == ButtonState.Released;
		}

		/// <summary>
		/// Puts the cursor back at the centre of the window, so that after the next update
		/// CurrentMouseState minus LastMouseState is the movement since this call.
		/// </summary>
		public void ResetMouse() {
			// Rewriting CurrentMouseState to the centre makes the next Update store the centre as
			// LastMouseState, so the difference becomes pure movement; buttons and wheel are kept
			// so they do not show up as changes.
			Mouse.SetPosition(MouseCenter.X, MouseCenter.Y);
			var m = CurrentMouseState;
			CurrentMouseState = new MouseState(MouseCenter.X, MouseCenter.Y, m.ScrollWheelValue, m.LeftButton, m.MiddleButton, m.RightButton, m.XButton1, m.XButton2);
		}

		public PressState GetLeftMouseState() {
			return GetPressState(CurrentMouseState.LeftButton == ButtonState.Pressed, LastMouseState.LeftButton == ButtonState.Pressed);
		}

		public PressState GetRightMouseState() {
			return GetPressState(CurrentMouseState.RightButton == ButtonState.Pressed, LastMouseState.RightButton == ButtonState.Pressed);
		}

		/// <summary>
		/// The trigger must be strictly above the threshold; a value equal to it counts as
		/// released.
		/// </summary>
		public PressState GetLeftTriggerState(PlayerIndex playerIndex, float threshold) {
			var i = (int)playerIndex;
			return GetPressState(CurrentGamePadStates[i].Triggers.Left > threshold, LastGamePadStates[i].Triggers.Left > threshold);
		}

		public PressState GetRightTriggerState(PlayerIndex playerIndex, float threshold) {
			var i = (int)playerIndex;
			return GetPressState(CurrentGamePadStates[i].Triggers.Right > threshold, LastGamePadStates[i].Triggers.Right > threshold);
		}

		/// <summary>
		/// Down now and before gives Pressed, down only now gives JustBeenPressed, down only before
		/// gives JustBeenReleased, neither gives RawNone.
		/// </summary>
		private static PressState GetPressState(bool down, bool wasDown) {
			if (down)
				return wasDown ? PressState.Pressed : PressState.JustBeenPressed;
			return wasDown ? PressState.JustBeenReleased : PressState.RawNone;
		}

		/// <summary>
		/// A gamepad that was connected earlier and is not now.
		/// </summary>
		public bool IsGamePadDisconnected(PlayerIndex playerIndex) {
			var i = (int)playerIndex;
			return GamePadWasConnected[i] && !CurrentGamePadStates[i].IsConnected;
		}
		#endregion

		#region Menu
		public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex) {
			// Enter or Space on the keyboard, A or Start on a gamepad.
			return IsNewPress(controllingPlayer, out playerIndex, new[] { Keys.Enter, Keys.Space }, Buttons.A, Buttons.Start);
		}

		/// <summary>
		/// The PlayerIndex converts to a nullable one, so only that pad's buttons count; the
		/// keyboard still counts for it.
		/// </summary>
		public bool IsMenuSelect(PlayerIndex playerIndex) {
			PlayerIndex index;
			return IsMenuSelect(playerIndex, out index);
		}

		public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex) {
			return IsNewPress(controllingPlayer, out playerIndex, new[] { Keys.Escape }, Buttons.B, Buttons.Back);
		}

		public bool IsMenuCancel(PlayerIndex playerIndex) {
			PlayerIndex index;
			return IsMenuCancel(playerIndex, out index);
		}

		/// <summary>
		/// Y on the gamepad, F2 on the keyboard.
		/// </summary>
		public bool IsMenuEdit(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex) {
			return IsNewPress(controllingPlayer, out playerIndex, new[] { Keys.F2 }, Buttons.Y);
		}

		/// <summary>
		/// X on the gamepad, Delete on the keyboard.
		/// </summary>
		public bool IsMenuX(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex) {
			return IsNewPress(controllingPlayer, out playerIndex, new[] { Keys.Delete }, Buttons.X);
		}

		public bool IsMenuUp(PlayerIndex? controllingPlayer) {
			return IsNewPress(controllingPlayer, Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp);
		}

		public bool IsMenuDown(PlayerIndex? controllingPlayer) {
			return IsNewPress(controllingPlayer, Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown);
		}

		public bool IsMenuLeft(PlayerIndex? controllingPlayer) {
			return IsNewPress(controllingPlayer, Keys.Left, Buttons.DPadLeft, Buttons.LeftThumbstickLeft);
		}

		public bool IsMenuRight(PlayerIndex? controllingPlayer) {
			return IsNewPress(controllingPlayer, Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight);
		}

		public bool IsMenuUpHeld(PlayerIndex? controllingPlayer) {
			// The first frame is a new press; after that the shared repeat flag, which listens to
			// every pad, adds the repeats.
			return IsMenuUp(controllingPlayer) || _repeat[0];
		}

		public bool IsMenuDownHeld(PlayerIndex? controllingPlayer) {
			return IsMenuDown(controllingPlayer) || _repeat[1];
		}

		public bool IsMenuLeftHeld(PlayerIndex? controllingPlayer) {
			return IsMenuLeft(controllingPlayer) || _repeat[2];
		}

		public bool IsMenuRightHeld(PlayerIndex? controllingPlayer) {
			return IsMenuRight(controllingPlayer) || _repeat[3];
		}

		public bool IsBumperLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex) {
			return IsNewPress(controllingPlayer, out playerIndex, new[] { Keys.PageUp }, Buttons.LeftShoulder);
		}

		public bool IsBumperRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex) {
			return IsNewPress(controllingPlayer, out playerIndex, new[] { Keys.PageDown }, Buttons.RightShoulder);
		}

		/// <summary>
		/// The mouse wheel turned up this frame.
		/// </summary>
		public bool IsScrollUp(PlayerIndex? controllingPlayer) {
			// controllingPlayer is not read; the wheel totals of the two frames are compared.
			return CurrentMouseState.ScrollWheelValue > LastMouseState.ScrollWheelValue;
		}

		public bool IsScrollDown(PlayerIndex? controllingPlayer) {
			return CurrentMouseState.ScrollWheelValue < LastMouseState.ScrollWheelValue;
		}

		/// <summary>
		/// RT or E: the next of the inventory, crafting and repair screens.
		/// </summary>
		public bool NextMenu(PlayerIndex? controllingPlayer) {
			return IsNewPress(controllingPlayer, Keys.R, Buttons.RightTrigger);
		}

		public bool PreviousMenu(PlayerIndex? controllingPlayer) {
			// Q on the keyboard or the left trigger button goes the other way.
			return IsNewPress(controllingPlayer, Keys.Q, Buttons.LeftTrigger);
		}

		public bool IsPauseGame(PlayerIndex? controllingPlayer) {
			// Escape is also the keyboard menu cancel, so one press makes both IsPauseGame and
			// IsMenuCancel true in the same frame.
			return IsNewPress(controllingPlayer, Keys.Escape, Buttons.Start, Buttons.Back);
		}
		#endregion

		#region Game actions
		public bool IsInventory(PlayerIndex playerIndex) {
			// The keyboard key comes from ActionMap; a missing entry in that map would throw from
			// the indexer.
			return IsNewPress(playerIndex, ActionMap.Map[GameActions.Inventory], Buttons.Y);
		}

		public bool IsInteract(PlayerIndex playerIndex) {
			// Interact and IsDrop both use X on the gamepad, so one new X press answers true to
			// both.
			return IsNewPress(playerIndex, Keys.E, Buttons.X);
		}

		public bool IsFlashlight(PlayerIndex playerIndex) {
			return IsNewPress(playerIndex, ActionMap.Map[GameActions.Flashlight], Buttons.RightStick);
		}

		public bool IsDrop(PlayerIndex playerIndex) {
			return IsNewPress(playerIndex, ActionMap.Map[GameActions.DropItem], Buttons.X);
		}

		/// <summary>
		/// LB, J or the mouse wheel turned down: the previous hotbar item (K, RB or up: the next).
		/// </summary>
		public bool IsTabLeft(PlayerIndex playerIndex) {
			// The mouse wheel ignores playerIndex, so scrolling moves every player's selection
			// that asks.
			return IsNewButtonPress(Buttons.LeftShoulder, playerIndex) || IsNewKeyPress(Keys.J, playerIndex) || IsScrollDown(playerIndex);
		}

		public bool IsTabRight(PlayerIndex playerIndex) {
			return IsNewButtonPress(Buttons.RightShoulder, playerIndex) || IsNewKeyPress(Keys.K, playerIndex) || IsScrollUp(playerIndex);
		}
		#endregion
	}
}

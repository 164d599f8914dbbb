using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Prilerel.Audio;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A screen with a list of entries and one selected (MenuIndex). Up and down move the selection
	/// (MoveUp, MoveDown), left and right follow linked entries or slide a slider, select chooses the
	/// entry (OnSelect), cancel leaves (OnCancel), Y is OnEdit, X is OnXPressed and the bumpers are
	/// OnBumperLeft/Right. The focused entry may take the input first. The mouse selects what it is
	/// over and a click chooses it; mouse buttons attached to the screen are clicked the same way.
	/// With MaxEntries set and SelectionScroll, MaxEntries rows show and scroll with the selection.
	/// </summary>
	public abstract class MenuScreen : GameScreen {
		private readonly List<MouseButton> _mouseButtons = new List<MouseButton>();
		private TimeSpan _lastMovedSound;
		private int _menuIndex;
		private bool _mouseRead;

		protected MenuScreen() {
			MenuEntries = new List<MenuEntry>();
			TransitionOnTime = TimeSpan.FromSeconds(0.5);
			TransitionOffTime = TimeSpan.FromSeconds(0.5);
		}

		protected List<MenuEntry> MenuEntries { get; private set; }
		protected int MaxEntries { get; set; }
		protected bool SelectionScroll { get; set; }
		protected bool IgnoreInput { get; set; }

		/// <summary>
		/// Set while the keyboard or pad moved the selection, so that a still mouse does not take it
		/// back; cleared when the mouse moves.
		/// </summary>
		protected bool IgnoreMouse { get; set; }

		protected Vector2 MousePos { get; private set; }
		protected bool MouseMoved { get; private set; }

		/// <summary>
		/// The first row shown when MaxEntries limits the rows.
		/// </summary>
		internal int FirstVisible { get; set; }

		protected int MenuIndex {
			get { return _menuIndex; }
			set {
				_menuIndex = value;
				if (MaxEntries > 0 && SelectionScroll)
					FirstVisible = MathHelper.Clamp(FirstVisible, _menuIndex - MaxEntries + 1, Math.Max(0, _menuIndex));
			}
		}

		protected MenuEntry CurrentEntry {
			get { return MenuIndex >= 0 && MenuIndex < MenuEntries.Count ? MenuEntries[MenuIndex] : null; }
		}

		internal IEnumerable<MenuEntry> VisibleEntries {
			get {
				var end = MaxEntries > 0 ? Math.Min(MenuEntries.Count, FirstVisible + MaxEntries) : MenuEntries.Count;
				for (var i = FirstVisible; i < end; i++)
					yield return MenuEntries[i];
			}
		}

		internal void AddMouseButton(MouseButton button) {
			_mouseButtons.Add(button);
		}

		public override void LoadContent() {
			foreach (var button in _mouseButtons)
				if (!button.IsLoaded)
					button.Load(Content);
			if (CurrentEntry != null && !Selectable(CurrentEntry))
				MoveDown();
		}

		public override void UnloadContent() {
			_mouseButtons.Clear();
		}

		public void CloseMenu() {
			AudioManager.PlaySound(SoundType.MenuBack);
			ExitScreen();
		}

		private static bool Selectable(MenuEntry entry) {
			return entry != null && entry.CanSelect && entry.IsEnabled;
		}

		#region Update and input
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
			UpdateMenu(gameTime);
			Update(gameTime);
		}

		/// <summary>
		/// Per-frame hook of the menu itself, after the entries are updated.
		/// </summary>
		protected virtual void Update(GameTime gameTime) {
		}

		/// <summary>
		/// Updates every entry with its focus.
		/// </summary>
		protected virtual void UpdateMenu(GameTime gameTime) {
			// Entries added after LoadContent may leave the selection on a heading.
			if (CurrentEntry != null && !Selectable(CurrentEntry) && !MoveDown())
				MoveUp();
			for (var i = 0; i < MenuEntries.Count; i++)
				MenuEntries[i].Update(this, IsActive && i == MenuIndex, gameTime);
		}

		public override void HandleInput(GameTime gameTime, InputState input) {
			if (IgnoreInput)
				return;
			if (HandleMouse(gameTime, input))
				return;
			var entry = CurrentEntry;
			if (entry != null && entry.IsEnabled && entry.HandleInput(this, gameTime, input))
				return;
			PlayerIndex playerIndex;
			if (input.IsMenuUpHeld(ControllingPlayer)) {
				Moved(MoveUp());
			} else if (input.IsMenuDownHeld(ControllingPlayer)) {
				Moved(MoveDown());
			} else if (input.IsMenuLeftHeld(ControllingPlayer)) {
				Moved(MoveLeft());
			} else if (input.IsMenuRightHeld(ControllingPlayer)) {
				Moved(MoveRight());
			} else if (input.IsMenuSelect(ControllingPlayer, out playerIndex)) {
				bool disabled;
				if (!OnSelect(playerIndex, out disabled) && disabled)
					AudioManager.PlaySound(LookAndFeel.MenuDisabledSelect);
			} else if (input.IsMenuCancel(ControllingPlayer, out playerIndex)) {
				OnCancel(playerIndex);
			} else if (input.IsMenuEdit(ControllingPlayer, out playerIndex)) {
				OnEdit(playerIndex);
			} else if (input.IsMenuX(ControllingPlayer, out playerIndex)) {
				OnXPressed(playerIndex);
			} else if (input.IsBumperLeft(ControllingPlayer, out playerIndex)) {
				OnBumperLeft(playerIndex);
			} else if (input.IsBumperRight(ControllingPlayer, out playerIndex)) {
				OnBumperRight(playerIndex);
			}
		}

		private void Moved(bool moved) {
			if (!moved)
				return;
			IgnoreMouse = true;
			PlayMenuMovedSound();
		}

		protected virtual bool MoveUp() {
			for (var i = MenuIndex - 1; i >= 0; i--) {
				if (Selectable(MenuEntries[i])) {
					MenuIndex = i;
					return true;
				}
			}
			return false;
		}

		protected virtual bool MoveDown() {
			for (var i = MenuIndex + 1; i < MenuEntries.Count; i++) {
				if (Selectable(MenuEntries[i])) {
					MenuIndex = i;
					return true;
				}
			}
			return false;
		}

		protected virtual bool MoveLeft() {
			return MoveSide(true);
		}

		protected virtual bool MoveRight() {
			return MoveSide(false);
		}

		/// <summary>
		/// Follows the entry's link; a slider without one slides instead.
		/// </summary>
		private bool MoveSide(bool left) {
			var entry = CurrentEntry;
			if (entry == null)
				return false;
			var linked = left ? entry.Left : entry.Right;
			if (linked != null && MenuEntries.Contains(linked) && Selectable(linked)) {
				MenuIndex = MenuEntries.IndexOf(linked);
				return true;
			}
			var slider = entry as Slider;
			if (slider == null)
				return false;
			if (left)
				slider.SlideLeft();
			else
				slider.SlideRight();
			return true;
		}

		/// <summary>
		/// Chooses the current entry; false, with disabled set, when it is greyed out.
		/// </summary>
		protected virtual bool OnSelect(PlayerIndex playerIndex, out bool disabled) {
			var entry = CurrentEntry;
			disabled = entry != null && !entry.IsEnabled;
			if (entry == null || disabled || !entry.CanSelect)
				return false;
			PlaySelectedSound();
			entry.Select(this, playerIndex);
			return true;
		}

		protected virtual void OnCancel(PlayerIndex playerIndex) {
			CloseMenu();
		}

		protected virtual void OnEdit(PlayerIndex playerIndex) {
		}

		protected virtual void OnXPressed(PlayerIndex playerIndex) {
		}

		protected virtual void OnBumperLeft(PlayerIndex playerIndex) {
		}

		protected virtual void OnBumperRight(PlayerIndex playerIndex) {
		}

		/// <summary>
		/// Reads the mouse; true when it handled this frame, so the keys and pad are skipped.
		/// </summary>
		protected bool HandleMouse(GameTime gameTime, InputState input) {
			var position = input.GetMousePosition().ToVector2();
			// The first reading only places the mouse; it has not moved yet.
			MouseMoved = _mouseRead && position != MousePos;
			_mouseRead = true;
			MousePos = position;
			if (MouseMoved)
				IgnoreMouse = false;
			var clicked = input.IsMouseButtonLeftClicked();
			if (IgnoreMouse && !clicked)
				return false;
			return HandleMouseMenu(gameTime, clicked);
		}

		protected virtual bool HandleMouseMenu(GameTime gameTime, bool clicked) {
			return HandleMouseEntries(gameTime, clicked);
		}

		/// <summary>
		/// Mouse buttons first, then the entries: hovering selects, a click chooses.
		/// </summary>
		protected bool HandleMouseEntries(GameTime gameTime, bool clicked) {
			var playerIndex = ControllingPlayer ?? PlayerIndex.One;
			foreach (var button in _mouseButtons.ToArray()) {
				button.MouseOver = button.Bounds.Contains(MousePos);
				if (!button.MouseOver || !button.IsEnabled)
					continue;
				if (clicked)
					button.Select(this, playerIndex);
				return clicked || MouseMoved;
			}
			foreach (var entry in VisibleEntries) {
				if (!Selectable(entry) || !entry.Contains(MousePos))
					continue;
				var index = MenuEntries.IndexOf(entry);
				if (index != MenuIndex) {
					MenuIndex = index;
					PlayMenuMovedSound(gameTime);
				}
				if (clicked) {
					bool disabled;
					OnSelect(playerIndex, out disabled);
				}
				return clicked || MouseMoved;
			}
			return false;
		}
		#endregion

		#region Sounds
		protected virtual void PlayMenuMovedSound() {
			AudioManager.PlaySound(LookAndFeel.MenuMoved);
		}

		/// <summary>
		/// The moved sound at most every 100 ms, for a mouse sweeping over entries.
		/// </summary>
		protected void PlayMenuMovedSound(GameTime gameTime) {
			if (gameTime.TotalGameTime - _lastMovedSound < TimeSpan.FromMilliseconds(100))
				return;
			_lastMovedSound = gameTime.TotalGameTime;
			PlayMenuMovedSound();
		}

		protected void PlaySelectedSound() {
			AudioManager.PlaySound(LookAndFeel.MenuSelect);
		}
		#endregion

		#region Draw
		public override void Draw(GameTime gameTime) {
			SpriteBatch.Begin();
			DrawScreen(gameTime);
			// the mouse buttons over whatever the screen drew, also for a screen that draws itself
			foreach (var button in _mouseButtons)
				button.Draw(this, gameTime);
			SpriteBatch.End();
		}

		/// <summary>
		/// Draws inside the screen's sprite batch, before the mouse buttons: the entries.
		/// </summary>
		protected virtual void DrawScreen(GameTime gameTime) {
			DrawMenu(gameTime);
		}

		protected virtual void DrawMenu(GameTime gameTime) {
			foreach (var entry in VisibleEntries)
				entry.Draw(this, gameTime);
		}
		#endregion
	}
}

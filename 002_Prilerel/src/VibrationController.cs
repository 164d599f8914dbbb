using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Prilerel {
	/// <summary>
	/// Rumble for one player's gamepad: queued pulses play one after another, each at its intensity
	/// (0 to 1) for its duration in seconds.
	/// </summary>
	public class VibrationController {
		/// <summary>
		/// Holds every controller made since the last ClearAllVibration, so all of them can be
		/// stopped at once.
		/// </summary>
		private static readonly List<VibrationController> All = new List<VibrationController>();
		private readonly Queue<Vector2> _queue = new Queue<Vector2>();
		private readonly PlayerIndex _playerIndex;
		/// <summary>
		/// -1 means idle with the motors already stopped.
		/// </summary>
		private float _remaining;

		public VibrationController(PlayerIndex playerIndex) {
			_playerIndex = playerIndex;
			All.Add(this);
		}

		public void Enqueue(float intensity, float durationSeconds) {
			_queue.Enqueue(new Vector2(MathHelper.Clamp(intensity, 0f, 1f), durationSeconds));
		}

		public void Update(GameTime gameTime) {
			_remaining -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			if (_remaining > 0)
				return;
			if (_queue.Count == 0) {
				// Stops the motors once when the queue runs dry, not every frame.
				if (_remaining > -1)
					GamePad.SetVibration(_playerIndex, 0f, 0f);
				_remaining = -1;
				return;
			}
			var pulse = _queue.Dequeue();
			// A pulse starts on the update after the previous one ends. A zero or negative
			// duration lasts one update.
			_remaining = pulse.Y;
			// Both motors get the same intensity.
			GamePad.SetVibration(_playerIndex, pulse.X, pulse.X);
		}

		public void StopAll() {
			_queue.Clear();
			_remaining = -1;
			GamePad.SetVibration(_playerIndex, 0f, 0f);
		}

		public static void ClearAllVibration() {
			foreach (var controller in All)
				controller.StopAll();
			// Controllers cleared here still work, but a later ClearAllVibration no longer reaches
			// them.
			All.Clear();
		}
	}
}

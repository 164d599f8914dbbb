using System;
using Microsoft.Xna.Framework;

namespace Prilerel {
	/// <summary>
	/// Calls OnTime every Delay milliseconds while it is updated, until Stop.
	/// </summary>
	public class Timer {
		private double _elapsed;
		private bool _stopped;

		public int Delay { get; set; }
		public Action OnTime { get; set; }

		public void Update(GameTime gameTime) {
			if (_stopped || Delay <= 0)
				return;
			_elapsed += gameTime.ElapsedGameTime.TotalMilliseconds;
			while (!_stopped && _elapsed >= Delay) {
				_elapsed -= Delay;
				if (OnTime != null)
					OnTime();
			}
		}

		public void Stop() {
			_stopped = true;
			_elapsed = 0;
		}
	}
}

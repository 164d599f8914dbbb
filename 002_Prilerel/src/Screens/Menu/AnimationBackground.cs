/*
 * Update must run every frame to move the backplate through the frames by elapsed time, and
 * IsComplete turns true once the set duration has passed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// Plays its frames once over the given milliseconds, then keeps the last one.
	/// </summary>
	public class AnimationBackground : BaseBackground {
		private readonly Texture2D[] _frames;
		private readonly int _milliseconds;
		private double _elapsed;

		public AnimationBackground(Texture2D[] frames, int milliseconds) : base(frames[0]) {
			_frames = frames;
			_milliseconds = milliseconds;
		}

		public bool IsComplete {
			get { return _elapsed >= _milliseconds; }
		}

		public override void SetBounds(int width, int height) {
			// Ignores the requested size and uses the current frame's own size times Scale.
			base.SetBounds(ScaleValue(Backplate.Width), ScaleValue(Backplate.Height));
		}

		public void Update(GameTime gameTime) {
			_elapsed += gameTime.ElapsedGameTime.TotalMilliseconds;
			// 10 frames over 1000 ms at 250 ms elapsed gives frame 2; the clamp then holds the
			// last frame, and a zero or negative duration jumps straight to it.
			var frame = _milliseconds <= 0 ? _frames.Length - 1 : (int)(_elapsed * _frames.Length / _milliseconds);
			Backplate = _frames[MathHelper.Clamp(frame, 0, _frames.Length - 1)];
		}
	}
}

using System.Text;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;

namespace Prilerel.Screens {
	/// <summary>
	/// A screen that runs StartMonitor in the background and shows DisplayText, with the percentage
	/// when HasPercent or growing dots otherwise, until the work ends; then it exits.
	/// </summary>
	public abstract class ProgressMonitor : GameScreen {
		private readonly StringBuilder _text = new StringBuilder();
		private Task _task;
		private double _time;

		protected string DisplayText { get; set; }
		protected bool HasPercent { get; set; }

		/// <summary>
		/// Progress from 0 to 1, set by StartMonitor when HasPercent.
		/// </summary>
		protected float Percent { get; set; }

		protected ProgressMonitor() {
			TransitionOnTime = System.TimeSpan.FromSeconds(0.5);
			TransitionOffTime = System.TimeSpan.FromSeconds(0.5);
		}

		public override void LoadContent() {
			Font = GameFonts.MediumFont;
			_task = Task.Run(StartMonitor);
		}

		/// <summary>
		/// The work; it runs off the game thread.
		/// </summary>
		protected virtual void StartMonitor() {
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
			_time += gameTime.ElapsedGameTime.TotalSeconds;
			_text.Set(DisplayText);
			if (HasPercent)
				_text.Append(": ").AppendNumber((int)(Percent * 100)).Append('%');
			else
				_text.Append('.', 1 + (int)(_time * 2) % 3);
			if (_task != null && _task.IsCompleted && !IsExiting) {
				if (_task.Exception != null)
					Logger.Log(_task.Exception);
				ExitScreen();
			}
		}

		public override void Draw(GameTime gameTime) {
			var position = new Vector2(Viewport.Width, Viewport.Height) / 2f - Font.MeasureString(_text) * Scale / 2f;
			SpriteBatch.Begin();
			SpriteBatch.DrawShadowString(Font, _text, position, Scale, Color.White, TransitionAlpha);
			SpriteBatch.End();
		}
	}
}

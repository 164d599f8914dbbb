using System;

namespace Prilerel {
	/// <summary>
	/// The engine's entry point: creates the game, runs its loop, and shows an exception that escapes
	/// the game on the error reporter's screen (003, UnhandledExceptionReporter).
	/// </summary>
	public static class GameManager {
		private static PrilerelGame _game;

		public static void Run<T>() where T : PrilerelGame, new() {
			try {
				// A game that failed is not disposed: MonoGame cannot start the reporter's window after
				// tearing one down.
				var game = new T();
				_game = game;
				game.Run();
				game.Dispose();
			} catch (Exception exception) {
				Logger.Log(exception);
				ShowError(exception);
			} finally {
				_game = null;
			}
		}

		/// <summary>
		/// Returns to the title. Safe to call again before the reset has shown the main menu.
		/// </summary>
		public static void ResetGame() {
			if (_game != null)
				_game.ResetGame();
		}

		public static void Exit() {
			if (_game != null)
				_game.Exit();
		}

		/// <summary>
		/// Shows the exception on the error reporter's screen (003) once the game's window is gone.
		/// </summary>
		private static void ShowError(Exception exception) {
			using (var reporter = new UnhandledExceptionReporter.MyErrorHandler(exception))
				reporter.Run();
		}
	}
}

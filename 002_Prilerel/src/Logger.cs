using System;

namespace Prilerel {
	/// <summary>
	/// Writes what the catch blocks hand it to the error stream, so a run leaves a trace of what it got past.
	/// </summary>
	public static class Logger {
		public static void Log(Exception exception) {
			Log(exception.ToString());
		}

		public static void Log(string message) {
			Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss} {message}");
		}
	}
}

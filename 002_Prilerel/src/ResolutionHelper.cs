using System.Collections.Generic;

namespace Prilerel {
	/// <summary>
	/// Resolutions as the options store them: "1280 x 720" or "Full Screen".
	/// </summary>
	public static class ResolutionHelper {
		private const string FullScreen = "Full Screen";

		public static IEnumerable<string> SupportedResolutions {
			get { return new[] { "1024 x 576", "1280 x 720", "1600 x 900", "1920 x 1080", FullScreen }; }
		}

		/// <summary>
		/// Expands a stored resolution; an unreadable one gives 1280 x 720 windowed.
		/// </summary>
		public static void Set(string resolution, ref int width, ref int height, ref bool isFullscreen) {
			width = 1280;
			height = 720;
			isFullscreen = resolution == FullScreen;
			if (isFullscreen || string.IsNullOrEmpty(resolution))
				return;
			var parts = resolution.Split('x');
			int w, h;
			if (parts.Length == 2 && int.TryParse(parts[0].Trim(), out w) && int.TryParse(parts[1].Trim(), out h)) {
				width = w;
				height = h;
			}
		}
	}
}

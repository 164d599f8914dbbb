using Microsoft.Xna.Framework;

namespace Prilerel {
	/// <summary>
	/// Text forms of values for the save files.
	/// </summary>
	public static class SerializeExtensions {
		/// <summary>"x|y|z" in the current culture, the form BaseItem.Parse reads back.</summary>
		public static string Serialize(this Vector3 v) {
			return string.Format("{0}|{1}|{2}", v.X, v.Y, v.Z);
		}
	}
}

using System;
using Microsoft.Xna.Framework;

namespace Prilerel {
	public static class XnaExtensions {
		/// <summary>
		/// Gamer tags of the development team, listed by the NORRIRA_DEVELOPER_TAGS environment
		/// setting (comma separated, none unless set), compared without case.
		/// </summary>
		public static bool IsDeveloper(this string gamerTag) {
			var tags = Environment.GetEnvironmentVariable("NORRIRA_DEVELOPER_TAGS");
			if (string.IsNullOrEmpty(gamerTag) || string.IsNullOrEmpty(tags))
				return false;
			foreach (var tag in tags.Split(','))
				if (string.Equals(tag.Trim(), gamerTag, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}

		/// <summary>
		/// Drops the fraction of each component, so a position names the voxel cell it lies in.
		/// </summary>
		public static Vector3 Truncate(this Vector3 v) {
			return new Vector3((float)Math.Truncate(v.X), (float)Math.Truncate(v.Y), (float)Math.Truncate(v.Z));
		}
	}
}

using Prilerel.GameObjects;

namespace Prilerel.Network {
	/// <summary>
	/// What LaunchGame needs to open the running world to others.
	/// </summary>
	public class NetworkGameOptions {
		public PlayerBase Host { get; set; }
		public string WorldName { get; set; }
		/// <summary>
		/// A Privacy value.
		/// </summary>
		public int PrivacySettings { get; set; }
		/// <summary>
		/// 1 Easy, 2 Normal, 3 Hard.
		/// </summary>
		public int Difficulty { get; set; }
	}
}

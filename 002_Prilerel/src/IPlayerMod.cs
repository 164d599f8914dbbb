namespace Prilerel {
	/// <summary>
	/// The player's level package, read by GameplayScreen and Equipinator2000.PackageEquip.
	/// </summary>
	public interface IPlayerMod {
		int PlayerLevel { get; }
	}
}

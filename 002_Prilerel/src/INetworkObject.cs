namespace Prilerel {
	/// <summary>
	/// Something that peers name by a shared id in messages.
	/// </summary>
	public interface INetworkObject {
		int NetworkId { get; set; }
	}
}

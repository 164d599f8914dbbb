/*
 * Exposes a settable integer id for objects that need a unique identity.
 */
namespace SpaceMiner {
	public interface IOwnerInteractive {
		int UniqueId { get; set; }
	}
}

namespace Prilerel.Network {
	/// <summary>
	/// One member of a session. The handler keeps one object per player for the whole session, so Tag (the
	/// player built for it) and reference comparisons hold. UniqueID is the per-player id the host hands out; every
	/// peer knows every gamer's id.
	/// </summary>
	public abstract class PrilerelNetworkGamer {
		public abstract bool IsHost { get; }
		public abstract string Gamertag { get; }
		public virtual string DisplayName { get { return Gamertag; } }
		public virtual object Tag { get; set; }
		public virtual int UniqueID { get; set; }
		public virtual bool IsBot { get { return false; } }
	}
}

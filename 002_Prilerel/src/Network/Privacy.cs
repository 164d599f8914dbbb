namespace Prilerel.Network {
	/// <summary>
	/// Who may join, kept in session slot 0: the join list shows only friends' games for Friends and hides
	/// InviteOnly ones.
	/// </summary>
	public enum Privacy {
		Friends = 0,
		All = 1,
		InviteOnly = 2,
	}
}

namespace Prilerel.AwardSystem {
	/// <summary>
	/// Base of every award: a title (unique, the lookup key), a description, a value (1 bronze, 2 silver,
	/// 3 gold), the rule that earns it and whether it has been earned.
	/// </summary>
	public abstract class Awards {
		public string AwardTitle { get; protected set; }
		public string AwardDescription { get; protected set; }
		public int AwardValue { get; protected set; }
		public bool Awarded { get; set; }

		/// <summary>True once the award's condition holds.</summary>
		public abstract bool CheckFulfilled();

		/// <summary>Marks the award earned, so it is not granted again.</summary>
		public virtual void GrantAward() {
			Awarded = true;
		}
	}
}

namespace ETModel
{
	/// <summary>
	/// The data of the dist's 荒野咆哮 (wild roar), kept in its redis under its name: the profile
	/// (week version and state) and the day's racing legions.
	/// </summary>
	public class WildRoarData : GameplayDomain
	{
		public WildRoarProfile Profile;
		public WildRoarLegionContainer Legions;

		protected override string[] DataKeys => SaveKey.All;

		public WildRoarData()
			: base("WildRoarData") { }

		protected override void Import(DData data)
		{
			Profile = AddDObject(new WildRoarProfile(this, data));
			Legions = AddDContainer(new WildRoarLegionContainer(this, data));
		}

		public int LegionCount => Legions.Count;

		/// <summary>
		/// The keys are guessed.
		/// </summary>
		public class SaveKey
		{
			public const string Profile = "p1";
			public const string Legions = "p2";
			public static readonly string[] All = { Profile, Legions };
		}
	}
}

namespace ETModel
{
	/// <summary>
	/// The zone's legion cup now: its version (season), the round it plays (0: not open) and the last
	/// champion legion. The keys are guessed.
	/// </summary>
	public class ZoneLegionCupProfile : AGameplayObject
	{
		public override string DataKey => "profile";

		public long Version
		{
			get => GetLong("p1");
			set => SetLong("p1", value);
		}

		public int Round
		{
			get => GetInt("p2");
			set => SetInt("p2", value);
		}

		public string Champion
		{
			get => GetString("p3");
			set => SetString("p3", value);
		}

		public ZoneLegionCupProfile(DDomain domain, DData db) : base(domain, db)
		{
		}
	}
}

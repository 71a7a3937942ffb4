namespace ETModel
{
	/// <summary>
	/// The destiny arena's profile on the zone: the season (its start time), the state of its timer
	/// last seen, and the season's vote snapshots by cup day.
	/// </summary>
	public class DestinyArenaProfile : AGameplayObject
	{
		public override string DataKey => ZoneDestinyArena.SaveKey.Profile;

		public DestinyArenaProfile(DDomain domain, DData db) : base(domain, db)
		{
		}

		// The keys are guessed.
		public long Version
		{
			get => GetLong("p1");
			set => SetLong("p1", value);
		}

		public int State
		{
			get => GetInt("p2");
			set => SetInt("p2", value);
		}

		/// <summary>
		/// The vote snapshots by day (DData.KEY(day)); null before the first.
		/// </summary>
		public DData SeasonVoteData => GetData("p3");

		public DData GetSeasonVote(int day)
		{
			return SeasonVoteData?.QueryData(DData.KEY(day));
		}

		public void SetSeasonVote(int day, DData data)
		{
			DData votes = SeasonVoteData ?? new DData();
			votes[DData.KEY(day)] = data;
			SetData("p3", votes);
		}
	}
}

namespace ETModel
{
	/// <summary>
	/// The dan season's profile: the state of its timer last seen and the season (its start time).
	/// </summary>
	public class ZoneDanProfile : AGameplayObject
	{
		public override string DataKey => ZoneDan.SaveKey.Profile;

		public ZoneDanProfile(DDomain domain, DData db) : base(domain, db)
		{
		}

		public int State
		{
			get => GetInt("p1");	// key guessed
			set => SetInt("p1", value);
		}

		public long Version
		{
			get => GetLong("p2");	// key guessed
			set => SetLong("p2", value);
		}
	}
}

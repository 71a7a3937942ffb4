namespace ETModel
{
	/// <summary>
	/// The game world's counters: the roles registered on this server and the first-charge version
	/// (a time: roles whose own version is older get their first-charge rewards back). The data key
	/// and the field keys are guessed, as the zone world's misc profile (ZoneMiscProfile).
	/// </summary>
	public class GameMiscProfile : AServerObject
	{
		public override string DataKey => "p6";

		public int TotalRegister
		{
			get => GetInt("p1");
			set => SetInt("p1", value);
		}

		public int FirstChargeVersion
		{
			get => GetInt("p2");
			set => SetInt("p2", value);
		}

		public GameMiscProfile(DDomain domain, DData db) : base(domain, db, false)
		{
		}
	}
}

namespace ETModel
{
	/// <summary>
	/// The wild roar week's profile: its version (the week's start) and the state of its timer.
	/// </summary>
	public class WildRoarProfile : AGameplayObject
	{
		public override string DataKey => WildRoarData.SaveKey.Profile;

		public WildRoarProfile(DDomain domain, DData db) : base(domain, db)
		{
		}

		public long Version
		{
			get => GetLong("p1");	// key guessed
			set => SetLong("p1", value);
		}

		public int State
		{
			get => GetInt("p2");	// key guessed
			set => SetInt("p2", value);
		}
	}
}

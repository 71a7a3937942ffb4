namespace ETModel
{
	/// <summary>
	/// The data of the 段位赛 (dan) of the zone: its profile and its members with their scores,
	/// kept in the zone's redis under its name.
	/// </summary>
	public class ZoneDan : ZoneGameplayDomain
	{
		public ZoneDanProfile Profile;
		public ZoneDanMemberContainer Members;

		protected override string[] DataKeys => SaveKey.All;

		public ZoneDan()
			: base("ZoneDan") { }

		protected override void Import(DData data)
		{
			Profile = AddDObject<ZoneDanProfile>(new ZoneDanProfile(this, data));
			Members = AddDContainer<ZoneDanMemberContainer>(new ZoneDanMemberContainer(this, data));
		}

		/// <summary>
		/// The keys are guessed.
		/// </summary>
		public class SaveKey
		{
			public const string Profile = "p1";
			public const string Members = "p2";
			public static readonly string[] All = { Profile, Members };
		}
	}
}

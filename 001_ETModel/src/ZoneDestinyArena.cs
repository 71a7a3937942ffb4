namespace ETModel
{
	/// <summary>
	/// The data of the 命运竞技场 (destiny arena) of the zone: its profile, kept in the zone's redis
	/// under its name.
	/// </summary>
	public class ZoneDestinyArena : ZoneGameplayDomain
	{
		public DestinyArenaProfile Profile;

		protected override string[] DataKeys => SaveKey.All;

		public ZoneDestinyArena()
			: base("ZoneDestinyArena") { }

		protected override void Import(DData data)
		{
			Profile = AddDObject<DestinyArenaProfile>(new DestinyArenaProfile(this, data));
		}

		/// <summary>
		/// The key is guessed.
		/// </summary>
		public class SaveKey
		{
			public const string Profile = "p1";
			public static readonly string[] All = { Profile };
		}
	}
}

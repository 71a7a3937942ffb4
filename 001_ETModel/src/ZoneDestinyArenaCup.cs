namespace ETModel
{
	/// <summary>
	/// The data of the 命运竞技场杯赛 (destiny arena cup) of the zone, kept in the zone's redis under
	/// its name: the season's profile, its members, the players' votes and the vote matches.
	/// </summary>
	public class ZoneDestinyArenaCup : ZoneGameplayDomain
	{
		public ZoneDestinyArenaCupProfile Profile;
		public ZoneDestinyArenaCupMemberContainer Members;
		public ZoneDestinyArenaCupVoteUsers VoteUsers;
		public ZoneDestinyArenaCupMatchContainer VoteMatches;

		protected override string[] DataKeys => SaveKey.All;

		public ZoneDestinyArenaCup()
			: base("ZoneDestinyArenaCup") { }

		protected override void Import(DData data)
		{
			Profile = AddDObject(new ZoneDestinyArenaCupProfile(this, data));
			Members = AddDContainer(new ZoneDestinyArenaCupMemberContainer(this, data));
			VoteUsers = AddDObject(new ZoneDestinyArenaCupVoteUsers(this, data));
			VoteMatches = AddDContainer(new ZoneDestinyArenaCupMatchContainer(this, data));
		}

		/// <summary>
		/// No members this season (the cross arena was not running when it began).
		/// </summary>
		public bool IsEmpty => Members.IsEmpty;

		/// <summary>
		/// The keys are guessed.
		/// </summary>
		public class SaveKey
		{
			public const string Profile = "p1";
			public const string Members = "p2";
			public const string VoteUsers = "p3";
			public const string VoteMatches = "p4";
			public static readonly string[] All = { Profile, Members, VoteUsers, VoteMatches };
		}
	}
}

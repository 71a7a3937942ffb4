namespace ETModel
{
	/// <summary>
	/// The data of the 积分赛 (cup) of the zone, kept in the zone's redis under its name (guessed): the
	/// season's profile (its version), its members (numbered as they come in, with their teams) and the
	/// players' votes. The destiny arena cup is its twin and keeps the same shapes, so its classes serve
	/// both.
	/// </summary>
	public class ZoneCup : ZoneGameplayDomain
	{
		public ZoneDestinyArenaCupProfile Profile;
		public ZoneDestinyArenaCupMemberContainer Members;
		public ZoneDestinyArenaCupVoteUsers VoteUsers;

		public ZoneCup()
			: base("ZoneCup") { }

		protected override void Import(DData data)
		{
			Profile = AddDObject(new ZoneDestinyArenaCupProfile(this, data));
			Members = AddDContainer(new ZoneDestinyArenaCupMemberContainer(this, data));
			VoteUsers = AddDObject(new ZoneDestinyArenaCupVoteUsers(this, data));
		}
	}
}

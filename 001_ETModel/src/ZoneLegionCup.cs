namespace ETModel
{
	/// <summary>
	/// The data of the 军团杯赛 (legion cup) of the zone, kept in the zone's redis under its name (guessed); its
	/// objects come with the systems that use them (Members: the legions in the cup).
	/// </summary>
	public class ZoneLegionCup : ZoneGameplayDomain
	{
		public ZoneLegionCupProfile Profile { get; private set; }
		public ZoneLegionCupMemberContainer Members { get; private set; }

		public ZoneLegionCup()
			: base("ZoneLegionCup") { }

		protected override void Import(DData data)
		{
			Profile = AddDObject(new ZoneLegionCupProfile(this, data));
			Members = AddDContainer(new ZoneLegionCupMemberContainer(this, data));
		}
	}
}

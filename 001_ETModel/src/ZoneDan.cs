namespace ETModel
{
	/// <summary>
	/// The data of the 段位赛 (dan) of the zone, kept in the zone's redis under its name (guessed); its
	/// objects come with the systems that use them.
	/// </summary>
	public class ZoneDan : ZoneGameplayDomain
	{
		public ZoneDan()
			: base("ZoneDan") { }

		protected override void Import(DData data)
		{
		}
	}
}

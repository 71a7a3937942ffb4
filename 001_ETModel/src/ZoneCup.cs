namespace ETModel
{
	/// <summary>
	/// The data of the 积分赛 (cup) of the zone, kept in the zone's redis under its name (guessed); its
	/// objects come with the systems that use them.
	/// </summary>
	public class ZoneCup : ZoneGameplayDomain
	{
		public ZoneCup()
			: base("ZoneCup") { }

		protected override void Import(DData data)
		{
		}
	}
}

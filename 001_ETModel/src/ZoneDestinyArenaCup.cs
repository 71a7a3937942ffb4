namespace ETModel
{
	/// <summary>
	/// The data of the 命运竞技场杯赛 (destiny arena cup) of the zone, kept in the zone's redis under its name (guessed); its
	/// objects come with the systems that use them.
	/// </summary>
	public class ZoneDestinyArenaCup : ZoneGameplayDomain
	{
		public ZoneDestinyArenaCup()
			: base("ZoneDestinyArenaCup") { }

		protected override void Import(DData data)
		{
		}
	}
}

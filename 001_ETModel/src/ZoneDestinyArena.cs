namespace ETModel
{
	/// <summary>
	/// The data of the 命运竞技场 (destiny arena) of the zone, kept in the zone's redis under its name (guessed); its
	/// objects come with the systems that use them.
	/// </summary>
	public class ZoneDestinyArena : ZoneGameplayDomain
	{
		public ZoneDestinyArena()
			: base("ZoneDestinyArena") { }

		protected override void Import(DData data)
		{
		}
	}
}

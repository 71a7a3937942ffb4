namespace ETModel
{
	/// <summary>
	/// The data of the 骰子地图匹配 (dice map match) of the zone, kept in the zone's redis under its name (guessed); its
	/// objects come with the systems that use them.
	/// </summary>
	public class ZoneDiceMapMatch : ZoneGameplayDomain
	{
		public ZoneDiceMapMatchPlayers Players { get; private set; }

		public ZoneDiceMapMatch()
			: base("ZoneDiceMapMatch") { }

		protected override void Import(DData data)
		{
			Players = AddDObject(new ZoneDiceMapMatchPlayers(this, data));
		}
	}
}

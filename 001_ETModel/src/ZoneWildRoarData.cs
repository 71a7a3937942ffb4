namespace ETModel
{
	/// <summary>
	/// The data of the 荒野咆哮 (wild roar) of the zone, kept in the zone's redis under its name (guessed); its
	/// objects come with the systems that use them.
	/// </summary>
	public class ZoneWildRoarData : ZoneGameplayDomain
	{
		public ZoneWildRoarData()
			: base("ZoneWildRoarData") { }

		protected override void Import(DData data)
		{
		}
	}
}

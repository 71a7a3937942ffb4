namespace ETModel
{
	/// <summary>
	/// The data of the 荒野咆哮 (wild roar) of the zone, kept in the zone's redis under its name (guessed); its
	/// objects come with the systems that use them.
	/// </summary>
	public class ZoneWildRoarData : ZoneGameplayDomain
	{
		/// <summary>
		/// The racing legions of the zone's game servers, kept as a dist keeps its own (WildRoarData.Legions).
		/// </summary>
		public WildRoarLegionContainer Legions { get; private set; }

		public ZoneWildRoarData()
			: base("ZoneWildRoarData") { }

		protected override void Import(DData data)
		{
			Legions = AddDContainer(new WildRoarLegionContainer(this, data));
		}
	}
}

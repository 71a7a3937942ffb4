namespace ETModel
{
	/// <summary>
	/// The data of the 神域 (god region) of the zone, kept in the zone's redis under its name (guessed); its
	/// objects come with the systems that use them.
	/// </summary>
	public class ZoneGod : ZoneGameplayDomain
	{
		public ZoneGodRegions Regions { get; private set; }
		public ZoneGodCourts Courts { get; private set; }

		public ZoneGod()
			: base("ZoneGod") { }

		protected override void Import(DData data)
		{
			Regions = AddDObject(new ZoneGodRegions(this, data));
			Courts = AddDObject(new ZoneGodCourts(this, data));
		}
	}
}

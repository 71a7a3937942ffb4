namespace ETModel
{
	/// <summary>
	/// The data of the 红包 (red packets) of the zone, kept in the zone's redis under its name (guessed); its
	/// objects come with the systems that use them.
	/// </summary>
	public class ZoneRedPacket : ZoneGameplayDomain
	{
		public ZoneRedPacket()
			: base("ZoneRedPacket") { }

		protected override void Import(DData data)
		{
		}
	}
}

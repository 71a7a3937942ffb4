namespace ETModel
{
	/// <summary>
	/// 战区服世界数据: the zone's (cross server's) world data, its profiles (Zone: the day start of
	/// its first and last servers; Misc).
	/// </summary>
	public class ZoneWorld : ServerDomain
	{
		public ZoneWorldProfile Zone { get; private set; }

		public ZoneMiscProfile Misc { get; private set; }

		public ZoneWorld()
			: base(nameof(ZoneWorld)) { }

		// The zone's world is kept in the cross server's Redis, as the zone's plays are.
		protected override RedisProxyComponent DB => Redis.CROSS;

		protected override void Import(DData data)
		{
			Zone = AddDObject(new ZoneWorldProfile(this, data));
			Misc = AddDObject(new ZoneMiscProfile(this, data));
		}
	}
}

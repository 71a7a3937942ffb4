namespace ETModel
{
	/// <summary>
	/// The zone's (cross server's) own profile: the day start of its first and of its last opened
	/// server.
	/// </summary>
	public partial class ZoneWorldProfile : AServerObject
	{
		public override string DataKey => "p2";

		public long ZoneFirstTime
		{
			get => GetLong("p1");
			set => CompareSetLong("p1", value);
		}

		public long ZoneLastTime
		{
			get => GetLong("p2");
			set => CompareSetLong("p2", value);
		}

		public ZoneWorldProfile(DDomain domain, DData db = null) : base(domain, db, false)
		{
		}

		/// <summary>
		/// Days the zone's last server has been open at time (now when negative), its opening day
		/// being day 1; 0 while that is unknown or still to come.
		/// </summary>
		public int GetZoneLastDays(long time = -1)
		{
			long t = ZoneLastTime;
			if (t == 0) return 0;
			int day = DateMgr.Game.GetDayStartTime(time < 0 ? DateMgr.Game.Now : time);
			if (day < t) return 0;
			return (int)((day - t) / DateTimeExtend.SecondsPerDay) + 1;
		}
	}
}

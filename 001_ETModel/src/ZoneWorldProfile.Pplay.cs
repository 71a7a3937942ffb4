namespace ETModel
{
	public partial class ZoneWorldProfile
	{
		/// <summary>
		/// The zone's daily boss target (DailyBossTargetConfig id) and the damage all its servers dealt
		/// to it, as the game servers read them for the server-wide rewards (keys guessed).
		/// </summary>
		public int DailyBossTargetId
		{
			get => GetInt("p3");
			set => CompareSetInt("p3", value);
		}

		public long DailyBossDamage
		{
			get => GetLong("p4");
			set => CompareSetLong("p4", value);
		}
	}
}

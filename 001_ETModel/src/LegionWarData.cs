namespace ETModel
{
	/// <summary>
	/// One legion war battle, from its start (BeginBattle) to its settlement: who attacks which
	/// stronghold's defender for how many stars, and when it ended with which winner. It travels
	/// between the game and the zone server in the "data" argument.
	/// </summary>
	public class LegionWarData
	{
		public long ID { get; set; }
		public int TargetStar { get; set; }
		public int PointId { get; set; }
		public string Attacker { get; set; }
		public string AttackLegion { get; set; }
		public string Defender { get; set; }
		public string DefendLegion { get; set; }
		public long BeginTime { get; set; }
		public long FinishTime { get; set; }
		public string Winner { get; set; }
		public bool IsRobot { get; set; }
		public int BattleType { get; set; }
		public bool IsMopUp { get; set; }
		public bool IsCross { get; set; }

		/// <summary>
		/// Settled once its finish time is set.
		/// </summary>
		public bool IsFinish => FinishTime > 0;
	}
}

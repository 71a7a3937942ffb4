namespace ETModel
{
	/// <summary>
	/// 王座之巅战报: the two sides of one castle-peak battle, each with its region and score
	/// (CastlePeakConfig.BuildScore makes one rank value of the two), and the outcome.
	/// </summary>
	public class CastlePeakBattle
	{
		/// <summary>
		/// 进攻方
		/// </summary>
		public long Attacker;

		/// <summary>
		/// 进攻方名称
		/// </summary>
		public string AtkName;

		/// <summary>
		/// 进攻方战力
		/// </summary>
		public long AtkPower;

		/// <summary>
		/// 进攻方区域
		/// </summary>
		public int AtkRegion;

		/// <summary>
		/// 进攻方积分
		/// </summary>
		public int AtkScore;

		/// <summary>
		/// 防守方
		/// </summary>
		public long Defender;

		/// <summary>
		/// 防守方名称
		/// </summary>
		public string DefName;

		/// <summary>
		/// 防守方战力
		/// </summary>
		public long DefPower;

		/// <summary>
		/// 防守方区域
		/// </summary>
		public int DefRegion;

		/// <summary>
		/// 防守方积分
		/// </summary>
		public int DefScore;

		/// <summary>
		/// 是否胜利
		/// </summary>
		public bool IsWin;

		/// <summary>
		/// 是否机器人
		/// </summary>
		public bool IsRobot;
	}
}

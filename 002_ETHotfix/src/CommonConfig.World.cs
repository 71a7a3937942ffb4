using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The settings the legion, rank and zone plays read.
	/// </summary>
	public partial class CommonConfig
	{
		// 军团Boss购买次数的钻石价格，按已购次数
		public static int[] LegionBossBuyCost => Row.QueryIntArrayS(nameof (LegionBossBuyCost));

		// 军团入团战力门槛可选值
		public static int[] LegionJoinPower => Row.QueryIntArrayS(nameof (LegionJoinPower));

		// 神域挑战购买次数的钻石价格，按已购次数
		public static int[] GodRegionBattleDiamond => Row.QueryIntArrayS(nameof (GodRegionBattleDiamond));
	}
}

/*
 * Adds more columns of the single settings row to the partial CommonConfig. Each property goes
 * through Row on every read, so a reloaded table is picked up without any caching here.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The settings of the core part (CommonExHelper), columns of the one row of the settings table.
	/// </summary>
	public partial class CommonConfig
	{
		// 地炮对策不处理的单位
		public static int[] GroundAgainst => Row.QueryIntArrayS(nameof (GroundAgainst));

		// 控制型技能免疫冷却的技能
		public static int[] ControlRestartCD => Row.QueryIntArrayS(nameof (ControlRestartCD));

		// 主场景墙体等级
		public static int[] MainWallLevel => Row.QueryIntArrayS(nameof (MainWallLevel));

		// 章节关卡数：章节、关卡数，两两一组
		public static int[] MainChapterLevel => Row.QueryIntArrayS(nameof (MainChapterLevel));

		// 爬塔的种族
		public static int[] RaceTowerOpenRaces => Row.QueryIntArrayS(nameof (RaceTowerOpenRaces));

		// 每周第几天开放爬塔的种族
		public static int[] RaceTowerOpen_1 => Row.QueryIntArrayS(nameof (RaceTowerOpen_1));
		/// <summary>
		/// RaceTowerOpen_1 to _7 are seven separate columns, so a caller that picks one by day
		/// number has to branch among them.
		/// </summary>
		public static int[] RaceTowerOpen_2 => Row.QueryIntArrayS(nameof (RaceTowerOpen_2));
		public static int[] RaceTowerOpen_3 => Row.QueryIntArrayS(nameof (RaceTowerOpen_3));
		public static int[] RaceTowerOpen_4 => Row.QueryIntArrayS(nameof (RaceTowerOpen_4));
		public static int[] RaceTowerOpen_5 => Row.QueryIntArrayS(nameof (RaceTowerOpen_5));
		public static int[] RaceTowerOpen_6 => Row.QueryIntArrayS(nameof (RaceTowerOpen_6));
		public static int[] RaceTowerOpen_7 => Row.QueryIntArrayS(nameof (RaceTowerOpen_7));
	}
}

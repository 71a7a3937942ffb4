/*
 * Zone-theme handler for the AnniversaryGame module: each public method first fetches the working
 * period's data for this handler's ID. Without it, Assign, AddScore and GetCamps answer with the
 * Activity_Expired error, while GetCampTotals returns zeros. AddScore and GetCamps share the
 * private GetCamps, which fills the stage's reply.
 */
namespace ETHotfix
{
	using ETModel;

	/// <summary>
	/// 战区主题活动：周年争夺赛（本期各轮的阵营分配、战力与积分在主题模块 AnniversaryGame 中）
	/// </summary>
	public class ZTheme_AnniversaryGame : AZoneThemeModuleHandler<AnniversaryGameModule>
	{
		protected override string ModuleName => "AnniversaryGame";

		/// <summary>
		/// 报名：分配（或取回）本轮阵营
		/// </summary>
		public DData Assign(int stage, string guid, long power)
		{
			AnniversaryGameData data = Module.GetWorking(ID);
			if (data == null)
			{
				return ResponseUtil.CommonError("Activity_Expired");
			}

			return new DData("camp", data.Assign(stage, guid, power), "stage", stage);
		}

		/// <summary>
		/// 阵营加积分，返回本轮各阵营积分
		/// </summary>
		public DData AddScore(int stage, int camp, long score)
		{
			AnniversaryGameData data = Module.GetWorking(ID);
			if (data == null)
			{
				return ResponseUtil.CommonError("Activity_Expired");
			}

			data.AddScore(stage, camp, score);
			// The reply shows the scores after this addition, because it is exported from the same
			// data object that was just changed.
			return GetCamps(data, stage);
		}

		/// <summary>
		/// 本轮各阵营积分（camp1..camp4）
		/// </summary>
		public DData GetCamps(int stage)
		{
			AnniversaryGameData data = Module.GetWorking(ID);
			if (data == null)
			{
				return ResponseUtil.CommonError("Activity_Expired");
			}

			return GetCamps(data, stage);
		}

		private static DData GetCamps(AnniversaryGameData data, int stage)
		{
			DData result = new DData("stage", stage);
			data.ExportCamps(stage, result);
			return result;
		}

		/// <summary>
		/// 本轮各阵营积分，下标为阵营（1 起）；没有本期数据时全为 0
		/// </summary>
		public long[] GetCampTotals(int stage)
		{
			// One slot longer than CampCount, so a camp number indexes the array directly and slot
			// 0 stays 0; with CampCount 4 the array has five entries, totals[1] to totals[4].
			long[] totals = new long[AnniversaryGameData.CampCount + 1];
			AnniversaryGameData data = Module.GetWorking(ID);
			if (data != null)
			{
				for (int camp = 1; camp <= AnniversaryGameData.CampCount; camp++)
				{
					totals[camp] = data.GetScore(stage, camp);
				}
			}
			return totals;
		}
	}
}

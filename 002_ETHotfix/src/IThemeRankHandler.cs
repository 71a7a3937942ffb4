using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 带排行的主题活动处理者（ThemeComponent.GetRankHandler 按活动ID取得）
	/// </summary>
	public interface IThemeRankHandler
	{
		int ID { get; }

		string Name { get; }

		/// <summary>
		/// 排行类型
		/// </summary>
		int RankType { get; }

		bool Support { get; }

		/// <summary>
		/// 本期排行的日期
		/// </summary>
		long RankDate { get; }

		int Stage { get; }

		bool CheckRule();

		long GetRankDate(long rankDate);

		/// <summary>
		/// 排行所属活动期的开始时间（按它选战区服）
		/// </summary>
		long GetRankStartTime(long rankDate);

		ETTask<int> QueryIndexAsync(string guid, long rankDate);

		ETTask TryInsertAsync(Role role, long score, long rankDate);

		/// <summary>
		/// 按排行记录发放排行奖励（time 为发放时间，rankDate 为排行的日期）
		/// </summary>
		void DoRankBonus(System.Collections.Generic.IEnumerable<RankRecord> datas, long time, long rankDate = 0L);
	}
}

namespace ETHotfix
{
	/// <summary>
	/// 广告类型
	/// </summary>
	public enum ActivityAdsKind
	{
		/// <summary>
		/// Values are implicit, from 0 to 3.
		/// </summary>
		Watch, //观看广告		
		Milestone, //里程碑广告 观看起止位依赖手动触发		
		PrivilegeDaily, //特权每日广告
		DailyFree, //每日免费次数服务端计算
		/// <summary>
		/// The category's name for Watch.
		/// </summary>
		WatchReward = Watch,
	}
}

namespace ETHotfix
{
	/// <summary>
	/// 播报类型
	/// 协议 系统 GM 活动
	/// </summary>
	public enum BroadcastTypeEnum
	{
		/// <summary>
		/// Values are implicit, so the order must stay fixed.
		/// </summary>
		GodDestiny,         // 传奇秘境
		SummonHero,         // 抽取英雄
		UnsealUnit,         // 解封异像										 	
		CarnivalRound,		// 嘉年华
		SpecialShopCarnivalRound, // 特惠商场嘉年华
		CarnivalRoundRank,	// 嘉年华轮巡资源排行榜
	}
}

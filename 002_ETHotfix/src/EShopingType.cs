namespace ETHotfix
{
	/// <summary>
	/// 商店货币的道具 id（Theme_RallyRush 把过期的高级竞猜币按 1:50 换成积分勋章；id guessed from that caller）
	/// </summary>
	public static class EShopingType
	{
		public const int ScoreMedal = 1015;
	}
}

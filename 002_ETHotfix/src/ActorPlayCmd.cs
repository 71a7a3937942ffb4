/*
 * Each A2G id reuses the value of the matching CMD_G2AS id in IMSGID, so both directions share one
 * number.
 */
namespace ETHotfix
{
	/// <summary>
	/// 区域服玩法代理的服务器命令号（ServerCommand）：游戏服主题代理 SendArea 发来的消息（AreaMessage）
	/// </summary>
	public static class ActorPlayCmd
	{
		public const ushort A2G_AREA_LUCKY_CODE_EXCHANGE = IMSGID.CMD_G2AS_AREA_LUCKY_CODE_EXCHANGE;
		public const ushort A2G_AREA_LUCKY_CODE_DISPLAY = IMSGID.CMD_G2AS_AREA_LUCKY_CODE_DISPLAY;
		public const ushort A2G_AREA_LUCKY_CODE_BOARD = IMSGID.CMD_G2AS_AREA_LUCKY_CODE_BOARD;
	}
}

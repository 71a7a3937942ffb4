namespace ETHotfix
{
	/// <summary>
	/// 游戏服主题代理（ThemeServiceProxy）发往区域服、战区服的消息：值为对方处理者的 MsgID（IMSGID），按所带参数对应
	/// </summary>
	public enum AreaMessage : ushort
	{
		/// <summary>
		/// 口令红包（区域服 AreaThemeServiceProxy 的同名命令）
		/// </summary>
		CMD_AREA_LUCKY_CODE_EXCHANGE = IMSGID.CMD_G2AS_AREA_LUCKY_CODE_EXCHANGE,
		CMD_AREA_LUCKY_CODE_DISPLAY = IMSGID.CMD_G2AS_AREA_LUCKY_CODE_DISPLAY,
		CMD_AREA_LUCKY_CODE_BOARD = IMSGID.CMD_G2AS_AREA_LUCKY_CODE_BOARD,

		/// <summary>
		/// 周年争夺赛报名分配阵营（id, stage, guid, power）-> 战区服 CMD_G2CS_ANNIVERSARY_GAME_JOIN
		/// </summary>
		CMD_AREA_ANNIVERSARY_GAME_JOIN = IMSGID.CMD_G2CS_ANNIVERSARY_GAME_JOIN,

		/// <summary>
		/// 周年争夺赛各阵营积分（id, stage）-> 战区服 CMD_G2CS_ANNIVERSARY_GAME_CAMPS
		/// </summary>
		CMD_AREA_ANNIVERSARY_GAME_CAMPS = IMSGID.CMD_G2CS_ANNIVERSARY_GAME_CAMPS,
	}
}

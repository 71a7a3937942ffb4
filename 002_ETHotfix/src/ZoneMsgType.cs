namespace ETHotfix
{
	/// <summary>
	/// 游戏服发往战区服的主题消息：值为战区服处理者（ZoneThemeComponent_Anniversary.cs）的 MsgID（IMSGID），按所带参数对应
	/// </summary>
	public enum ZoneMsgType : ushort
	{
		/// <summary>
		/// 周年争夺赛：提交阵营积分（id, stage, camp, score）-> CMD_G2CS_ANNIVERSARY_GAME_SCORE
		/// </summary>
		C2Z_SubmitAnniversaryGameCamp = IMSGID.CMD_G2CS_ANNIVERSARY_GAME_SCORE,

		/// <summary>
		/// 周年争夺赛：查询各阵营积分（id, stage）-> CMD_G2CS_ANNIVERSARY_GAME_CAMPS
		/// </summary>
		C2Z_QueryAnniversaryGameCamp = IMSGID.CMD_G2CS_ANNIVERSARY_GAME_CAMPS,

		/// <summary>
		/// 周年争夺赛：阵营结算（id, rankType, date, time, stage）-> MSG_G2CS_ANNIVERSARY_GAME_CAMP_BALANCE
		/// </summary>
		C2Z_AnniversaryGameMsg = IMSGID.MSG_G2CS_ANNIVERSARY_GAME_CAMP_BALANCE,

		/// <summary>
		/// 周年蛋糕：分红结算（id, date, time）-> MSG_G2CS_ANNIVERSARY_CAKE_DIVIDEND_BALANCE
		/// </summary>
		C2Z_AnniversaryCakeMsg = IMSGID.MSG_G2CS_ANNIVERSARY_CAKE_DIVIDEND_BALANCE,
	}
}

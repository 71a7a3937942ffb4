namespace ETModel
{
	/// <summary>
	/// The legion's inner messages between game servers (G->G), by the MsgID of their handlers and
	/// IMSGID's numbers; the others are guessed.
	/// </summary>
	public static class PID
	{
		public const ushort LegionSearch = 7201;
		public const ushort LegionView = 7202;
		public const ushort LegionLoadReplica = 7203;
		public const ushort LegionRemoveApplicant = 7207;
		public const ushort LegionApplyJoin = 7208;
		public const ushort LegionAgreeJoin = 7209;
		public const ushort LegionRejectJoin = 7210;
		public const ushort LegionJoin = 7211;
		public const ushort LegionQuit = 7212;
		public const ushort LegionKickout = 7213;
		public const ushort LegionRename = 7214;
		public const ushort LegionSetIcon = 7215;
		public const ushort LegionSetPost = 7216;
		public const ushort LegionTransfer = 7217;
		public const ushort LegionImpeach = 7218;
		public const ushort LegionSetNotice = 7219;

		// as IMSGID's CMD_G2G_LEGION_SEND_SLOGAN to CMD_G2G_LEGION_DONATE
		public const ushort LegionSendSlogan = 7220;
		public const ushort LegionSetSettings = 7221;
		public const ushort LegionQueryRecord = 7222;
		public const ushort LegionDonate = 7223;
		// as IMSGID's CMD_G2G_LEGION_BOSS_BALANCE to CMD_G2G_LEGION_WAR_GET_BOX, and
		// CMD_G2G_ZONELEGIONCUP_SET_TEAM_LIST to CMD_G2G_LEGION_DAILYSHOP_BARGAIN
		public const ushort LegionBossBalance = 7225;
		public const ushort LegionBossRank = 7226;
		public const ushort LegionAid = 7227;
		public const ushort LegionProgress = 7228;
		public const ushort LegionReward = 7229;
		public const ushort LegionGetBox = 7230;
		public const ushort LegionCupTeamList = 7234;
		public const ushort LegionRedPacketSend = 7235;
		public const ushort LegionRedPacketGet = 7236;
		public const ushort LegionDailyShopBargain = 7237;
		// guessed
		public const ushort LegionDimiss = 7238;
		// as IMSGID's MSG_G2CS_SYNC_LEGION_FIGURES: the server's legion figures, to the zone
		public const ushort LegionBroadFigure = 9015;
	}
}

namespace ETModel
{
	/// <summary>
	/// The legion's inner messages between game servers (G->G), by the MsgID of their handlers;
	/// those whose handler the code lacks are numbered on from the others (guessed).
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

		// guessed, as every one below
		public const ushort LegionSendSlogan = 7220;
		public const ushort LegionSetSettings = 7221;
		public const ushort LegionQueryRecord = 7222;
		public const ushort LegionDonate = 7223;
		public const ushort LegionBossBalance = 7224;
		public const ushort LegionBossRank = 7225;
		public const ushort LegionAid = 7226;
		public const ushort LegionProgress = 7227;
		public const ushort LegionReward = 7228;
		public const ushort LegionGetBox = 7229;
		public const ushort LegionCupTeamList = 7230;
		public const ushort LegionRedPacketSend = 7234;
		public const ushort LegionRedPacketGet = 7235;
		public const ushort LegionDailyShopBargain = 7236;
		public const ushort LegionDimiss = 7237;
		public const ushort LegionBroadFigure = 7238;
	}
}

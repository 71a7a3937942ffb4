/*
 * Handles the void clash event on the zone theme component: 12020 pushes a battle result's score,
 * 12021 queries the ranking and 12022 queries a score. Each returns the zone theme system's task
 * directly, without awaiting, so the reply is whatever that routine produces for the unchanged
 * request.
 */
using ETModel;

namespace ETHotfix
{
	// 虚空之战(DIST) - 战斗结果推积分
	[MessageHandler]
	public class CMD_G2CS_THEME_VOIDCLASH_SCORE: AInnerCommand
	{
		public override ushort MsgID { get; } = 12020;

		public override ETModel.ETTask<DData> Handle(DData args)
		{
			return ZoneThemeComponentSystem.CMD_G2CS_THEME_VOIDCLASH_SCORE(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// 虚空之战(DIST) - 查询排行
	[MessageHandler]
	public class CMD_G2CS_THEME_VOIDCLASH_QUERY_RANK: AInnerCommand
	{
		public override ushort MsgID { get; } = 12021;

		public override ETModel.ETTask<DData> Handle(DData args)
		{
			return ZoneThemeComponentSystem.CMD_G2CS_THEME_VOIDCLASH_QUERY_RANK(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// 虚空之战(DIST) - 查询积分
	[MessageHandler]
	public class CMD_G2CS_THEME_VOIDCLASH_QUERY_SCORE: AInnerCommand
	{
		public override ushort MsgID { get; } = 12022;

		public override ETModel.ETTask<DData> Handle(DData args)
		{
			return ZoneThemeComponentSystem.CMD_G2CS_THEME_VOIDCLASH_QUERY_SCORE(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}
}

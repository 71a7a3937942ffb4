/*
 * Handles the lucky-code feature on the zone theme component: 12040 exchanges a code, 12041
 * queries what to display and 12042 queries the leaderboard of large exchange rewards. Each awaits
 * the zone theme system with the unchanged request and returns its reply as the response.
 */
using ETModel;

namespace ETHotfix
{
	// 汰渍寻宝 & 灵码兑换巨额奖励(DIST) - 幸运码兑换
	[MessageHandler]
	public class CMD_G2CS_ZONE_LUCKY_CODE_EXCHANGE: AInnerCommand
	{
		public override ushort MsgID { get; } = 12040;

		public override async ETModel.ETTask<DData> Handle(DData args)
		{
			return await ZoneThemeComponentSystem.CMD_G2CS_ZONE_LUCKY_CODE_EXCHANGE(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// 汰渍寻宝 & 灵码兑换巨额奖励(DIST) - 查询展示
	[MessageHandler]
	public class CMD_G2CS_ZONE_LUCKY_CODE_DISPLAY: AInnerCommand
	{
		public override ushort MsgID { get; } = 12041;

		public override async ETModel.ETTask<DData> Handle(DData args)
		{
			return await ZoneThemeComponentSystem.CMD_G2CS_ZONE_LUCKY_CODE_DISPLAY(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// 汰渍寻宝 & 灵码兑换巨额奖励(DIST) - 查询巨额兑换奖励排行榜
	[MessageHandler]
	public class CMD_G2CS_ZONE_LUCKY_CODE_BOARD: AInnerCommand
	{
		public override ushort MsgID { get; } = 12042;

		public override async ETModel.ETTask<DData> Handle(DData args)
		{
			return await ZoneThemeComponentSystem.CMD_G2CS_ZONE_LUCKY_CODE_BOARD(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}
}

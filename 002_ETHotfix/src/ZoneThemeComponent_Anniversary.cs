/*
 * Handles the weekly anniversary game on the zone theme component. Commands 12030 to 12032 cover
 * joining, score linking and camp choice, and await the zone theme system so its reply becomes the
 * response. Messages 12033 and 12034 forward camp and cake dividend settlement without a reply.
 * Every handler passes the request unchanged to the single zone theme component instance.
 */
using ETModel;

namespace ETHotfix
{
	// 周周年庆(DIST)  - 报名(首次报名积分埋点)
	[MessageHandler]
	public class CMD_G2CS_ANNIVERSARY_GAME_JOIN: AInnerCommand
	{
		public override ushort MsgID { get; } = 12030;

		/// <summary>
		/// Awaiting and returning gives the same reply as returning the task directly, and a
		/// failure in the system routine surfaces through this handler's task.
		/// </summary>
		public override async ETModel.ETTask<DData> Handle(DData args)
		{
			return await ZoneThemeComponentSystemAnniversary.CMD_G2CS_ANNIVERSARY_GAME_JOIN(SingleComponent<ZoneThemeComponent>.Instance, args);
		}
	}

	// 周周年庆(DIST)  - 报名积分关联
	[MessageHandler]
	public class CMD_G2CS_ANNIVERSARY_GAME_SCORE: AInnerCommand
	{
		public override ushort MsgID { get; } = 12031;

		public override async ETModel.ETTask<DData> Handle(DData args)
		{
			return await ZoneThemeComponentSystemAnniversary.CMD_G2CS_ANNIVERSARY_GAME_SCORE(SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// 周周年庆(DIST)  - 报名阵营选择
	[MessageHandler]
	public class CMD_G2CS_ANNIVERSARY_GAME_CAMPS: AInnerCommand
	{
		public override ushort MsgID { get; } = 12032;

		public override async ETModel.ETTask<DData> Handle(DData args)
		{
			return await ZoneThemeComponentSystemAnniversary.CMD_G2CS_ANNIVERSARY_GAME_CAMPS(SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// 周周年庆(DIST) - 阵营结算(OPER)
	[MessageHandler]
	public class MSG_G2CS_ANNIVERSARY_GAME_CAMP_BALANCE: AInnerMessage
	{
		public override ushort MsgID { get; } = 12033;

		/// <summary>
		/// Settlement runs as a one-way message, so the sender gets no result to check.
		/// </summary>
		protected override ETModel.ETTask Process(DData args)
		{
			return ZoneThemeComponentSystemAnniversary.MSG_G2CS_ANNIVERSARY_GAME_CAMP_BALANCE(SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// 周周年庆(DIST) - 蛋糕分红结算(OPER)
	[MessageHandler]
	public class MSG_G2CS_ANNIVERSARY_CAKE_DIVIDEND_BALANCE: AInnerMessage
	{
		public override ushort MsgID { get; } = 12034;

		protected override ETModel.ETTask Process(DData args)
		{
			return ZoneThemeComponentSystemAnniversary.MSG_G2CS_ANNIVERSARY_CAKE_DIVIDEND_BALANCE(SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}
}

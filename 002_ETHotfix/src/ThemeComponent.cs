/*
 * Registers inner-server handlers for theme events: the weekly rank balance, the anniversary camp
 * bonus, the cake dividend and the boss sync. Each handler fetches the singleton ThemeComponent
 * and forwards args unchanged to the ThemeComponentSystem static method with its own name. The
 * first three are commands returning a DData result. MSG_CS2G_THEME_BOSS_SYNC is a message handler
 * returning a plain ETTask. Message ids mix numeric literals with IMSGID constants.
 */
using ETModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Timers;
using NLog;

namespace ETHotfix
{
	// 公会Boss - 周结算 计算Dist战力
	[MessageHandler]
	public class CMD_CS2G_THEME_RANK_BALANCE: AInnerCommand
	{
		public override ushort MsgID { get; } = 7131;

		public override ETTask<DData> Handle(DData args)
		{
			return ThemeComponentSystem.CMD_CS2G_THEME_RANK_BALANCE(ETModel.SingleComponent<ETModel.ThemeComponent>.Instance, args);
		}
	}

	// [CS,DIST]全服阵营资源增加
	[MessageHandler]
	public class CMD_CS2G_ANNIVERSARY_GAME_CAMP_BONUS: AInnerCommand
	{
		public override ushort MsgID { get; } = 7140;

		public override ETTask<DData> Handle(DData args)
		{
			return ThemeComponentSystem.CMD_CS2G_ANNIVERSARY_GAME_CAMP_BONUS(ETModel.SingleComponent<ETModel.ThemeComponent>.Instance, args);
		}
	}

	// [CS,DIST]大区周周年庆报名 蛋糕分红
	[MessageHandler]
	public class CMD_CS2G_ANNIVERSARY_CAKE_DIVIDEND: AInnerCommand
	{
		public override ushort MsgID { get; } = 7141;

		public override ETTask<DData> Handle(DData args)
		{
			return ThemeComponentSystem.CMD_CS2G_ANNIVERSARY_CAKE_DIVIDEND(ETModel.SingleComponent<ETModel.ThemeComponent>.Instance, args);
		}
	}

	// 活动Boss - 战区服同步来的全服BOSS数据
	[MessageHandler]
	public class MSG_CS2G_THEME_BOSS_SYNC: AInnerMessage
	{
		/// <summary>
		/// This id comes from IMSGID, while the three commands above use literals.
		/// </summary>
		public override ushort MsgID { get; } = IMSGID.MSG_CS2G_THEME_BOSS_SYNC;

		protected override ETTask Process(DData args)
		{
			return ThemeComponentSystem.MSG_CS2G_THEME_BOSS_SYNC(ETModel.SingleComponent<ETModel.ThemeComponent>.Instance, args);
		}
	}
}

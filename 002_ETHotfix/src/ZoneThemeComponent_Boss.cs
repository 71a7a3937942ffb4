/*
 * Handles the boss fight for the zone theme. Remote health sync 12010 and damage sync 12011
 * forward to the zone theme system and return its reply, while 9027 records a distribution's
 * opening time in the zone world component.
 */
using ETModel;

namespace ETHotfix
{
	// Boss战 - 收到远端Boss血量同步
	[MessageHandler]
	public class MSG_G2CS_THEME_BOSS_SYNC_REMOTE: AInnerCommand
	{
		public override ushort MsgID { get; } = 12010;

		public override ETModel.ETTask<DData> Handle(DData args)
		{
			return ZoneThemeComponentSystem.MSG_G2CS_THEME_BOSS_SYNC_REMOTE(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// Boss战 - (DIST)伤害同步
	[MessageHandler]
	public class CMD_G2CS_THEME_BOSS_SYNC_DAMAGE: AInnerCommand
	{
		public override ushort MsgID { get; } = 12011;

		public override async ETModel.ETTask<DData> Handle(DData args)
		{
			return await ZoneThemeComponentSystem.CMD_G2CS_THEME_BOSS_SYNC_DAMAGE(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// Boss战 - (DIST)开启时间同步
	[MessageHandler]
	public class MSG_G2CS_SYNC_OPEN_TIME: AInnerMessage
	{
		public override ushort MsgID { get; } = 9027;

		protected override async ETModel.ETTask Process(DData args)
		{
			// Missing dist or time keys are passed as 0; nothing is awaited, so the method
			// completes synchronously.
			ZoneWorldSystem.SyncDistTime(ETModel.SingleComponent<ETModel.ZoneWorldComponent>.Instance, args.QueryInt("dist", 0), args.QueryLong("time", 0L));
		}
	}
}

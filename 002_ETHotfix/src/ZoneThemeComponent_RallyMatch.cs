/*
 * Binds the zone server's rally match requests and the theme rank settlement message to
 * ZoneThemeComponentSystem. Each handler class exposes its IMSGID as MsgID and forwards the
 * incoming DData, with the ZoneThemeComponent singleton, to the static method of the same name.
 * The four commands answer with an ETTask<DData>, while the balance message returns no reply.
 * Program adds ZoneThemeComponent on Zone servers, where these handlers expect it.
 */
using ETModel;

namespace ETHotfix
{
	// 拉力赛 - (DIST)战区前几名
	[MessageHandler]
	public class CMD_G2CS_THEME_RALLYMATCH_ROLES: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2CS_THEME_RALLYMATCH_ROLES;

		/// <summary>
		/// The handlers do no checking of args themselves; they pass it through unchanged.
		/// </summary>
		public override ETModel.ETTask<DData> Handle(DData args)
		{
			// The singleton is read on each call rather than held by the handler.
			return ZoneThemeComponentSystem.CMD_G2CS_THEME_RALLYMATCH_ROLES(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// 拉力赛 - (DIST)某名次的阵容
	[MessageHandler]
	public class CMD_G2CS_THEME_RALLYMATCH_ROLE: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2CS_THEME_RALLYMATCH_ROLE;

		public override ETModel.ETTask<DData> Handle(DData args)
		{
			return ZoneThemeComponentSystem.CMD_G2CS_THEME_RALLYMATCH_ROLE(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// 拉力赛 - (DIST)击败对手后顶替其名次
	[MessageHandler]
	public class CMD_G2CS_THEME_RALLYMATCH_REPLACE: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2CS_THEME_RALLYMATCH_REPLACE;

		public override ETModel.ETTask<DData> Handle(DData args)
		{
			return ZoneThemeComponentSystem.CMD_G2CS_THEME_RALLYMATCH_REPLACE(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// 拉力赛 - (DIST)角色的名次
	[MessageHandler]
	public class CMD_G2CS_THEME_RALLYMATCH_RANK: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2CS_THEME_RALLYMATCH_RANK;

		public override ETModel.ETTask<DData> Handle(DData args)
		{
			return ZoneThemeComponentSystem.CMD_G2CS_THEME_RALLYMATCH_RANK(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// 拉力赛 - (DIST)第一名的形象
	[MessageHandler]
	public class CMD_G2CS_THEME_RALLYMATCH_MODEL: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2CS_THEME_RALLYMATCH_MODEL;

		public override ETModel.ETTask<DData> Handle(DData args)
		{
			return ZoneThemeComponentSystem.CMD_G2CS_THEME_RALLYMATCH_MODEL(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}

	// 主题排行 - (DIST)本战区第一个结算的服通知战区服结算排行
	[MessageHandler]
	public class MSG_G2CS_THEME_RANK_BALANCE: AInnerMessage
	{
		public override ushort MsgID { get; } = IMSGID.MSG_G2CS_THEME_RANK_BALANCE;

		/// <summary>
		/// Process, unlike Handle in the commands above, yields no DData, so the sender gets no
		/// answer.
		/// </summary>
		protected override ETModel.ETTask Process(DData args)
		{
			return ZoneThemeComponentSystem.MSG_G2CS_THEME_RANK_BALANCE(ETModel.SingleComponent<ETModel.ZoneThemeComponent>.Instance, args);
		}
	}
}

/*
 * Registers the login-related handlers. Commands 7001, 7002, 4008 and 4011 forward to the login
 * component system and return its reply, and 4011 shares its routine with message 3008. Messages
 * 7003, 7004 and 7006 forward replaced logins, addiction kickouts and account blocks without a
 * reply, while 7007 and 7008 send chat bans and unbans to the chat component instead. Each handler
 * resolves the single component instance at call time and passes the request unchanged.
 */
using ETModel;

namespace ETHotfix
{
	// L->G 创建角色
	[MessageHandler]
	public class CMD_L2G_CREATE_ROLE: AInnerCommand
	{
		public override ushort MsgID { get; } = 7001;

		public override ETTask<DData> Handle(DData args)
		{
			return LoginComponentSystem.CMD_L2G_CREATE_ROLE(ETModel.SingleComponent<ETModel.LoginComponent>.Instance, args);
		}
	}

	// L->G 登录大区
	[MessageHandler]
	public class CMD_L2G_LOGIN_DIST: AInnerCommand
	{
		public override ushort MsgID { get; } = 7002;

		public override ETTask<DData> Handle(DData args)
		{
			return LoginComponentSystem.CMD_L2G_LOGIN_DIST(ETModel.SingleComponent<ETModel.LoginComponent>.Instance, args);
		}
	}

	// L -> G 大区服务器角色信息
	[MessageHandler]
	public class CMD_L2G_QUERY_ROLE_INFO: AInnerCommand
	{
		public override ushort MsgID { get; } = 4008;

		public override ETTask<DData> Handle(DData args)
		{
			return LoginComponentSystem.CMD_L2G_QUERY_ROLE_INFO(ETModel.SingleComponent<ETModel.LoginComponent>.Instance, args);
		}
	}

	// DIST->G 查询登录角色信息
	[MessageHandler]
	public class CMD_L2G_QUERY_LOGIN_ROLE: AInnerCommand
	{
		/// <summary>
		/// Shares its routine with handler 3008, so a change to that routine affects both message
		/// IDs.
		/// </summary>
		public override ushort MsgID { get; } = 4011;

		public override ETTask<DData> Handle(DData args)
		{
			return LoginComponentSystem.CMD_L2G_QUERY_LOGIN_ROLE(ETModel.SingleComponent<ETModel.LoginComponent>.Instance, args);
		}
	}

	// A->G 挤号
	[MessageHandler]
	public class MSG_A2G_REPLACE_LOGIN: AInnerMessage
	{
		/// <summary>
		/// As a one-way inner message, the replaced login is processed without a reply to the
		/// sender.
		/// </summary>
		public override ushort MsgID { get; } = 7003;

		protected override ETTask Process(DData args)
		{
			return LoginComponentSystem.MSG_A2G_REPLACE_LOGIN(ETModel.SingleComponent<ETModel.LoginComponent>.Instance, args);
		}
	}

	// A->G 防沉迷踢人
	[MessageHandler]
	public class MSG_A2G_ADDICTION_KICKOUT: AInnerMessage
	{
		public override ushort MsgID { get; } = 7004;

		protected override ETTask Process(DData args)
		{
			return LoginComponentSystem.MSG_A2G_ADDICTION_KICKOUT(ETModel.SingleComponent<ETModel.LoginComponent>.Instance, args);
		}
	}

	// L->G[1区] 封停账户
	[MessageHandler]
	public class MSG_L2G_BLOCK_USER: AInnerMessage
	{
		public override ushort MsgID { get; } = 7006;

		protected override ETTask Process(DData args)
		{
			return LoginComponentSystem.MSG_L2G_BLOCK_USER(ETModel.SingleComponent<ETModel.LoginComponent>.Instance, args);
		}
	}

	// L->G[1区] 禁言
	[MessageHandler]
	public class MSG_L2G_BAN_CHAT: AInnerMessage
	{
		/// <summary>
		/// Chat bans go to the chat component, not the login component, although they arrive with
		/// the other login-server messages.
		/// </summary>
		public override ushort MsgID { get; } = 7007;

		protected override ETTask Process(DData args)
		{
			return ChatComponentSystem.MSG_L2G_BAN_CHAT(ETModel.SingleComponent<ETModel.ChatComponent>.Instance, args);
		}
	}

	// L->G[1区] 解除禁言
	[MessageHandler]
	public class MSG_L2G_UNBAN_CHAT: AInnerMessage
	{
		public override ushort MsgID { get; } = 7008;

		protected override ETTask Process(DData args)
		{
			return ChatComponentSystem.MSG_L2G_UNBAN_CHAT(ETModel.SingleComponent<ETModel.ChatComponent>.Instance, args);
		}
	}
}

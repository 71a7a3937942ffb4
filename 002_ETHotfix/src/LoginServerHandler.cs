/*
 * Inner-command handlers for the login server: each class binds one message id (MsgID) to a Handle
 * that forwards the request to LoginServerComponentSystem on the LoginServerComponent singleton
 * and returns its DData reply. Three handlers pass the whole args on. The bind, unbind, transfer
 * and GM register handlers first read their fields (account, dist, role or guid, and target for a
 * transfer) out of args. The registered count is computed at once and returned as an already
 * finished task.
 */
using ETModel;

namespace ETHotfix
{
	// P->L 查询账号在区组的角色
	[MessageHandler]
	public class CMD_P2L_QUERY_ROLE_INFO: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_P2L_QUERY_ROLE_INFO;

		public override ETTask<DData> Handle(DData args)
		{
			return LoginServerComponentSystem.CMD_P2L_QUERY_ROLE_INFO(LoginServerComponent.Instance, args);
		}
	}

	// DIST->L 查询账号各区组的角色
	[MessageHandler]
	public class CMD_D2L_QUERY_ROLES: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_D2L_QUERY_ROLES;

		public override ETTask<DData> Handle(DData args)
		{
			return LoginServerComponentSystem.CMD_D2L_QUERY_ROLES(LoginServerComponent.Instance, args);
		}
	}

	// G->L 解绑角色
	[MessageHandler]
	public class CMD_G2L_UNBIND_ROLE: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2L_UNBIND_ROLE;

		public override ETTask<DData> Handle(DData args)
		{
			// Unbind, bind and transfer read the dist as an int and the role as a string, each by
			// its field name in args.
			return LoginServerComponentSystem.CMD_G2L_UNBIND_ROLE(LoginServerComponent.Instance, args.QueryString("account"), args.QueryInt("dist"), args.QueryString("role"));
		}
	}

	// G->L 绑定角色
	[MessageHandler]
	public class CMD_G2L_BIND_ROLE: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2L_BIND_ROLE;

		public override ETTask<DData> Handle(DData args)
		{
			return LoginServerComponentSystem.CMD_G2L_BIND_ROLE(LoginServerComponent.Instance, args.QueryString("account"), args.QueryInt("dist"), args.QueryString("role"));
		}
	}

	// G->L 转移角色
	[MessageHandler]
	public class CMD_G2L_TRANSFER_ROLE: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2L_TRANSFER_ROLE;

		public override ETTask<DData> Handle(DData args)
		{
			return LoginServerComponentSystem.CMD_G2L_TRANSFER_ROLE(LoginServerComponent.Instance, args.QueryString("account"), args.QueryString("target"), args.QueryInt("dist"), args.QueryString("role"));
		}
	}

	// DIST->L 渠道登录
	[MessageHandler]
	public class CMD_D2L_LOGIN_USER: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_D2L_LOGIN_USER;

		public override ETTask<DData> Handle(DData args)
		{
			return LoginServerComponentSystem.CMD_D2L_LOGIN_USER(LoginServerComponent.Instance, args);
		}
	}

	// G->L GM注册账号 (RoleSystem sends it to the Manager, where the login server's part answers)
	[MessageHandler]
	public class CMD_G2L_GM_REGISTER: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2L_GM_REGISTER;

		public override ETTask<DData> Handle(DData args)
		{
			// The GM register reads the role under "guid", not "role" as the bind and unbind
			// handlers do.
			return LoginServerComponentSystem.GMRegister(LoginServerComponent.Instance, args.QueryString("account"), args.QueryInt("dist"), args.QueryString("guid"));
		}
	}

	// G->L 查询区组注册人数
	[MessageHandler]
	public class CMD_G2L_QUERY_REGISTERED: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2L_QUERY_REGISTERED;

		public override ETTask<DData> Handle(DData args)
		{
			// GetRegistered runs synchronously for the requested dist; its count goes back under
			// "num", wrapped by FromResult so the signature still returns a task.
			return ETTask.FromResult(new DData("num", LoginServerComponentSystem.GetRegistered(LoginServerComponent.Instance, args.QueryInt("dist"))));
		}
	}
}

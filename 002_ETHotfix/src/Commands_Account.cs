using ETModel;

namespace ETHotfix
{
	// 账号绑定: binds another account (its channel code first) to the role on the role's dist
	public class CMD_ACCOUNT_BIND : RoleCommand
	{
		public override ushort GetMsgID() => MSGID.CMD_ACCOUNT_BIND;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<LoginComponent>.Instance.CMD_ACCOUNT_BIND(role, args);
		}
	}

	// 账号转移: moves the role to another account
	public class CMD_ACCOUNT_TRANSFER : RoleCommand
	{
		public override ushort GetMsgID() => MSGID.CMD_ACCOUNT_TRANSFER;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<LoginComponent>.Instance.CMD_ACCOUNT_TRANSFER(role, args);
		}
	}

	// 解绑并转移: unbinds the other account from its old role, then moves this role to it
	public class CMD_ACCOUNT_UNBINDTRANSFER : RoleCommand
	{
		public override ushort GetMsgID() => MSGID.CMD_ACCOUNT_UNBINDTRANSFER;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<LoginComponent>.Instance.CMD_ACCOUNT_UNBINDTRANSFER(role, args);
		}
	}
}

/*
 * Handles role query 3008 by forwarding the request to the login component's logged-in role query;
 * message 4011 uses the same routine.
 */
using ETModel;
using NLog;

namespace ETHotfix
{
	// DIST -> G 查询角色数量
	[MessageHandler]
	public class CMD_P2G_QUERY_ROLE_INFO: AInnerCommand
	{
		public override ushort MsgID { get; } = 3008;

		public override ETTask<DData> Handle(DData args)
		{
			return LoginComponentSystem.CMD_L2G_QUERY_LOGIN_ROLE(ETModel.SingleComponent<ETModel.LoginComponent>.Instance, args);
		}
	}
}

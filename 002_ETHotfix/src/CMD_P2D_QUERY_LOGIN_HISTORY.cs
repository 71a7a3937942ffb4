/*
 * Handles login-history query 3001 by passing the request unchanged to the distribution server
 * component and returning its reply.
 */
using ETModel;

namespace ETHotfix
{
	// 查询登录历史
	[MessageHandler]
	public class CMD_P2D_QUERY_LOGIN_HISTORY: AInnerCommand
	{
		public override ushort MsgID { get; } = 3001;

		public override ETTask<DData> Handle(DData args)
		{
			return DistServerComponentSystem.CMD_P2D_QUERY_LOGIN_HISTORY(ETModel.SingleComponent<ETModel.DistServerComponent>.Instance, args);
		}
	}
}

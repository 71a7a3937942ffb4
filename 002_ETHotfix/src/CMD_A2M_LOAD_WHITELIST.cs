/*
 * Routes the inner list-sync command to WhiteListSystem on the single WhiteListComponent instance
 * and returns its reply.
 */
using ETModel;

namespace ETHotfix
{
	// 同步黑白名单
	[MessageHandler]
	public class CMD_A2M_LOAD_WHITELIST: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_A2M_LOAD_WHITELIST;

		public override ETTask<DData> Handle(DData args)
		{
			return WhiteListSystem.CMD_A2M_LOAD_WHITELIST(ETModel.SingleComponent<ETModel.WhiteListComponent>.Instance, args);
		}
	}
}

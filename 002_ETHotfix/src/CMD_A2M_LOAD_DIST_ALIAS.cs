/*
 * Routes the inner alias-sync command to DistAliasSystem on the single DistAliasComponent instance
 * and returns its reply.
 */
using ETModel;

namespace ETHotfix
{
	// 同步大区别名
	[MessageHandler]
	public class CMD_A2M_LOAD_DIST_ALIAS: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_A2M_LOAD_DIST_ALIAS;

		public override ETTask<DData> Handle(DData args)
		{
			return DistAliasSystem.CMD_A2M_LOAD_DIST_ALIAS(ETModel.SingleComponent<ETModel.DistAliasComponent>.Instance, args);
		}
	}
}

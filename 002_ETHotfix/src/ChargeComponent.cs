/*
 * Registers two charge handlers, 7005 for reporting a charge and 7017 for requesting a charge
 * reward. Each passes the request unchanged to the single charge component instance and returns
 * its reply.
 */
using ETModel;

namespace ETHotfix
{
	// [C->G]上报充值信息，忽略错误
	[MessageHandler]
	public class CMD_C2G_NOTIFY_CHARGED: AInnerCommand
	{
		public override ushort MsgID { get; } = 7005;

		public override ETTask<DData> Handle(DData args)
		{
			return ChargeComponentSystem.CMD_C2G_NOTIFY_CHARGED(ETModel.SingleComponent<ETModel.ChargeComponent>.Instance, args);
		}
	}

	// [C->G]请求充值奖励
	[MessageHandler]
	public class CMD_C2G_REQUEST_REWARD: AInnerCommand
	{
		public override ushort MsgID { get; } = 7017;

		public override ETTask<DData> Handle(DData args)
		{
			return ChargeComponentSystem.CMD_C2G_REQUEST_REWARD(ETModel.SingleComponent<ETModel.ChargeComponent>.Instance, args);
		}
	}
}

/*
 * Registers three order handlers for proxy traffic: 3003 checks an order, 3004 builds one and 3007
 * reports a refund. Each resolves the single charge component instance at call time and forwards
 * the request unchanged, so every check and reply comes from the charge component system.
 */
using ETModel;

namespace ETHotfix
{
	// [P->G,SALE]检查订单
	[MessageHandler]
	public class CMD_P2G_EMALL_CHECK_CHARGE: AInnerCommand
	{
		public override ushort MsgID { get; } = 3003;

		/// <summary>
		/// No fields are read here; the whole request, including any order identifiers, goes to the
		/// charge system.
		/// </summary>
		public override ETTask<DData> Handle(DData args)
		{
			return ChargeComponentSystem.CMD_P2G_EMALL_CHECK_CHARGE(ETModel.SingleComponent<ETModel.ChargeComponent>.Instance, args);
		}
	}

	// [P->G,PAY]创建订单
	[MessageHandler]
	public class CMD_P2G_EMALL_BUILD_ORDER: AInnerCommand
	{
		public override ushort MsgID { get; } = 3004;

		public override ETTask<DData> Handle(DData args)
		{
			return ChargeComponentSystem.CMD_P2G_EMALL_BUILD_ORDER(ETModel.SingleComponent<ETModel.ChargeComponent>.Instance, args);
		}
	}

	// [P->G,PAY->SALE]通知退款
	[MessageHandler]
	public class CMD_P2G_STORE_REFUND: AInnerCommand
	{
		public override ushort MsgID { get; } = 3007;

		public override ETTask<DData> Handle(DData args)
		{
			return ChargeComponentSystem.CMD_P2G_STORE_REFUND(ETModel.SingleComponent<ETModel.ChargeComponent>.Instance, args);
		}
	}
}

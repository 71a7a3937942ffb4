/*
 * Inner-command handlers, each tagged [MessageHandler], that answer one IMSGID code apiece. Each
 * passes its DData arguments and ChargeServerComponent.Instance to a static
 * ChargeServerComponentSystem method and returns that method's ETTask<DData> as the reply. Bill
 * registration, charge notice and rebate request each have their own method. The consume, refund
 * and repay notices share NotifyOrder and differ only in the OrderState they pass.
 */
using ETModel;

namespace ETHotfix
{
	// [G->C]注册订单
	[MessageHandler]
	public class CMD_G2C_REGISTER_BILL: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2C_REGISTER_BILL;

		public override ETTask<DData> Handle(DData args)
		{
			// The component is read from its static Instance on every call rather than kept by the
			// handler.
			return ChargeServerComponentSystem.RegisterBill(ChargeServerComponent.Instance, args);
		}
	}

	// [P->C]充值通知
	[MessageHandler]
	public class CMD_P2C_NOTIFY_CHARGED: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_P2C_NOTIFY_CHARGED;

		public override ETTask<DData> Handle(DData args)
		{
			return ChargeServerComponentSystem.NotifyCharged(ChargeServerComponent.Instance, args);
		}
	}
	// [G->C]返利申请
	[MessageHandler]
	public class CMD_G2C_APPLY_REBATE: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2C_APPLY_REBATE;

		public override ETTask<DData> Handle(DData args)
		{
			return ChargeServerComponentSystem.ApplyRebate(ChargeServerComponent.Instance, args);
		}
	}

	// [G->C]消费通知
	[MessageHandler]
	public class CMD_G2C_NOTIFY_CONSUME: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2C_NOTIFY_CONSUME;

		public override ETTask<DData> Handle(DData args)
		{
			return ChargeServerComponentSystem.NotifyOrder(ChargeServerComponent.Instance, args, OrderState.Consumed);
		}
	}

	// [G->C]退单通知
	[MessageHandler]
	public class CMD_G2C_NOTIFY_REFUND: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2C_NOTIFY_REFUND;

		public override ETTask<DData> Handle(DData args)
		{
			return ChargeServerComponentSystem.NotifyOrder(ChargeServerComponent.Instance, args, OrderState.Refund);
		}
	}

	// [G->C]补单通知
	[MessageHandler]
	public class CMD_G2C_NOTIFY_REPAY: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2C_NOTIFY_REPAY;

		public override ETTask<DData> Handle(DData args)
		{
			// Repay passes OrderState.Paid rather than a state of its own, so NotifyOrder cannot
			// tell it apart from any other move to Paid by the state alone.
			return ChargeServerComponentSystem.NotifyOrder(ChargeServerComponent.Instance, args, OrderState.Paid);
		}
	}
}

/*
 * Routes two inner commands to ChargeServerComponentSystem: a game server's bill registration goes
 * to RegisterBill, a payment notice to NotifyCharged; both read the static
 * ChargeServerComponent.Instance on each call.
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
			// An unknown store name comes back as a Charge_BadStore error reply, not a thrown
			// exception.
			return ChargeServerComponentSystem.NotifyCharged(ChargeServerComponent.Instance, args);
		}
	}
}

/*
 * Hands each inner admin message's data to AdminSystem.Handle on the single AdminComponent,
 * awaiting it.
 */
using ETModel;

namespace ETHotfix
{
	// M->A 管理操作（不回复）
	[MessageHandler]
	public class MSG_M2A_ADMIN_OPER: AInnerMessage
	{
		public override ushort MsgID { get; } = IMSGID.MSG_M2A_ADMIN_OPER;

		protected override async ETTask Process(DData args)
		{
			await AdminSystem.Handle(ETModel.SingleComponent<ETModel.AdminComponent>.Instance, args);
		}
	}
}

/*
 * Hands each inner admin command to AdminSystem.Handle on the single AdminComponent instance and
 * returns its reply.
 */
using ETModel;

namespace ETHotfix
{
	// M->A 管理操作
	[MessageHandler]
	public class CMD_M2A_ADMIN_OPER: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_M2A_ADMIN_OPER;

		public override ETTask<DData> Handle(DData args)
		{
			return AdminSystem.Handle(ETModel.SingleComponent<ETModel.AdminComponent>.Instance, args);
		}
	}
}

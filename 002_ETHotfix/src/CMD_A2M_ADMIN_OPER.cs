using ETModel;

namespace ETHotfix
{
	// A->M 管理操作: the web admin's command of that name ("cmd", such as AddBlackUser) with its "args", run as the
	// web admin's root user with its audit log (AdminSystem.Request sends it to the cluster's manager)
	[MessageHandler]
	public class CMD_A2M_ADMIN_OPER: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_A2M_ADMIN_OPER;

		public override ETTask<DData> Handle(DData args)
		{
			return WebAdminSystem.Audit(ETModel.SingleComponent<WebAdminComponent>.Instance, args.QueryString("cmd"), args.QueryData("args") ?? new DData());
		}
	}
}

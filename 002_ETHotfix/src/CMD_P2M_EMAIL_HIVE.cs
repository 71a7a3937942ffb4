using ETModel;

namespace ETHotfix
{
	// P->M Hive发邮件: the SDK server's reward mail to a role (role, title, content, attach, log, dist, _tid), sent as the
	// web admin's SendMailRoleAttach under the SDK's transaction id, so a repeated id answers Duplicate (1009)
	[MessageHandler]
	public class CMD_P2M_EMAIL_HIVE: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_P2M_EMAIL_HIVE;

		public override ETTask<DData> Handle(DData args)
		{
			return WebAdminSystem.Audit(ETModel.SingleComponent<WebAdminComponent>.Instance, "SendMailRoleAttach", args);
		}
	}
}

/*
 * Handles the A->M state report by awaiting ManagerServerSystem.MSG_REPORT_STATE on the manager
 * component; no reply is sent.
 */
using ETModel;

namespace ETHotfix
{
	// A->M 上报服务器状态（不回复）
	[MessageHandler]
	public class MSG_A2M_REPORT_STATE: AInnerMessage
	{
		public override ushort MsgID { get; } = IMSGID.MSG_A2M_REPORT_STATE;

		protected override async ETTask Process(DData args)
		{
			await ManagerServerSystem.MSG_REPORT_STATE(ETModel.SingleComponent<ETModel.ManagerServerComponent>.Instance, args);
		}
	}
}

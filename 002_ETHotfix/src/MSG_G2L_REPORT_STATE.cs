using ETModel;

namespace ETHotfix
{
	// G->L 大区状态上报
	[MessageHandler]
	public class MSG_G2L_REPORT_STATE: AInnerMessage
	{
		public override ushort MsgID { get; } = IMSGID.MSG_G2L_REPORT_STATE;

		/// <summary>
		/// The dist's state and open time are saved to the Dist redis at once, where the dists' HTTP server reads
		/// them (saving on each report is a guess: no file shows when the login server saves between reloads).
		/// </summary>
		protected override async ETTask Process(DData args)
		{
			LoginServerComponent self = ETModel.SingleComponent<ETModel.LoginServerComponent>.Instance;
			await LoginServerComponentSystem.MSG_G2L_REPORT_STATE(self, args);
			await self.SaveAll();
		}
	}
}

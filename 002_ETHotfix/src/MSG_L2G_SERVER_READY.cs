using ETModel;

namespace ETHotfix
{
	// L->G 登录服就绪
	[MessageHandler]
	public class MSG_L2G_SERVER_READY: AInnerMessage
	{
		public override ushort MsgID { get; } = IMSGID.MSG_L2G_SERVER_READY;

		/// <summary>
		/// The game server answers its login server with its dist's state and open time (MSG_G2L_REPORT_STATE, the
		/// keys that handler reads; that the game server reports on this message is a guess).
		/// </summary>
		protected override ETTask Process(DData args)
		{
			DData state = new DData("dist", App.DistId, "state", ServerStateComponent.Instance.GetState(), "time", (int) App.GameServerConfig.OpenTime);
			InnerCommand.Post(App.GameServerConfig.LoginServer.InnerIPPort, IMSGID.MSG_G2L_REPORT_STATE, state);
			return ETTask.CompletedTask;
		}
	}
}

/*
 * Answers M2A_Ping on any server type with the current state reported by ServerStateComponent,
 * replying immediately.
 */
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.AllServer)]
	public class M2A_PingHandler : AMRpcHandler<M2A_Ping, A2M_Ping>
	{
		protected override async ETTask Run(Session session, M2A_Ping request, A2M_Ping response, System.Action reply)
		{
            response.State = SingleComponent<ServerStateComponent>.Instance.GetState();

            reply();
            await ETTask.CompletedTask;
		}
    }
}

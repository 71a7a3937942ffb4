/*
 * Gate RPC that answers a client ping with the server's real time in milliseconds, taken from
 * DateMgr.Game, and replies at once.
 */
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.Gate)]
	public class C2G_PingHandler : AMRpcHandler<C2G_Ping, G2C_Ping>
	{
		protected override async ETTask Run(Session session, C2G_Ping request, G2C_Ping response, System.Action reply)
        {
            response.Time = DateMgr.Game.GetRealMillisecond();
            reply();
            await ETTask.CompletedTask;
        }
    }
}

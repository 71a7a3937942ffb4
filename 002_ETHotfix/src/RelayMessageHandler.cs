/*
 * On the relayer, forwards a one-way RelayMessage to the game server chosen by DistId as an
 * InnerMessage on that server's inner session. Any failure, including a missing dist config, is
 * only logged.
 */
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.XLRelayer)]
	public class RelayMessageHandler : AMHandler<RelayMessage>
	{
		protected override async ETTask Run(Session session, RelayMessage message)
		{
            try
            {
                GameServerConfig config = GameServerConfigCategory.Instance.GetDist(message.DistId);
                Session distSession = App.GetSession(config.InnerIPPort);
                distSession.Send(new InnerMessage { MsgId = message.MsgId, Data = message.Data });
            }
            catch (System.Exception e)
            {
                Log.Error(e);
            }

            await ETTask.CompletedTask;
        }
	}
}

/*
 * Zone handler that relays a one-way message to game servers in the cross-server config. A DistId
 * of 0 broadcasts to every configured server, optionally leaving out the one whose DistId equals
 * Skip. Any other DistId goes to that single server, with a warning if it is not configured. All
 * errors are caught and logged.
 */
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.Zone)]
    public class ZoneRelayMessageHandler : AMHandler<ZoneRelayMessage>
    {
        protected override async ETTask Run(Session session, ZoneRelayMessage message)
        {
            try
            {
                CrossServerConfig config = App.Config.CrossServer;
                if (message.DistId == 0)
                {
                    // The same InnerMessage instance is sent to every server in the broadcast.
                    var innerMsg = new InnerMessage { MsgId = message.MsgId, Data = message.Data };
                    int skip = message.Skip;
                    // Skip only counts when positive. For example, Skip 3 sends to every server
                    // except dist 3, while Skip 0 falls through to the plain broadcast below.
                    if (skip > 0)
                    {
                        foreach (var dist in config.Servers.Values)
                        {
                            if (dist.DistId == skip)
                            {
                                continue;
                            }

                            Session distSession = App.GetSession(dist.InnerIPPort);
                            distSession.Send(innerMsg);
                        }

                        return;
                    }

                    foreach (var dist in config.Servers.Values)
                    {
                        Session distSession = App.GetSession(dist.InnerIPPort);
                        distSession.Send(innerMsg);
                    }

                    return;
                }

                // A nonzero DistId must be in this zone's cross-server config, or the message is
                // dropped with a warning.
                GameServerConfig server = config.GetDist(message.DistId);
                if (server == null)
                {
                    Log.Warning($"{nameof(ZoneRelayMessage)} dist {message.DistId} not join {App.AppId}");
                    return;
                }

                Session serverSession = App.GetSession(server.InnerIPPort);
                serverSession.Send(new InnerMessage { MsgId = message.MsgId, Data = message.Data });
            }
            catch (System.Exception e)
            {
                Log.Error(e);
            }

            await ETTask.CompletedTask;
        }
    }
}

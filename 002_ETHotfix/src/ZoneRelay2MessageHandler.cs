/*
 * Zone handler that fans a one-way message out to several game servers. Dists is deserialized from
 * JSON binary into integer ids. Each id that has a dist in the cross-server config gets an
 * InnerMessage with the same id and data. Unconfigured ids are warned about and skipped.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    [MessageHandler(AppType.Zone)]
    public class ZoneRelay2MessageHandler : AMHandler<ZoneRelay2Message>
    {
        protected override async ETTask Run(Session session, ZoneRelay2Message message)
        {
            // One try wraps the whole loop, so an exception on one dist stops delivery to the
            // dists after it.
            try
            {
                // If Dists does not deserialize to IEnumerable<int>, the as-cast gives null, the
                // foreach throws, and the catch logs it.
                var dists = Serializer.JsonBinary.Deserialize(message.Dists) as IEnumerable<int>;
                var innerMsg = new InnerMessage { MsgId = message.MsgId, Data = message.Data };
                CrossServerConfig config = App.Config.CrossServer;
                foreach (var distId in dists)
                {
                    GameServerConfig dist = config.GetDist(distId);
                    if (dist == null)
                    {
                        Log.Warning($"{nameof(ZoneRelay2Message)} dist {distId} not join {App.AppId}");
                        continue;
                    }

                    Session distSession = App.GetSession(dist.InnerIPPort);
                    distSession.Send(new InnerMessage { MsgId = message.MsgId, Data = message.Data });
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e);
            }

            await ETTask.CompletedTask;
        }
    }
}

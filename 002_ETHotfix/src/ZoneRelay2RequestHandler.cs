/*
 * Zone RPC that sends one request to several game servers concurrently and gathers all answers
 * into a single reply. Dists is deserialized into a list of ids, and one SendDistAsync task per id
 * is added to a MultiTask. Once all tasks have run, the shared dictionary of per-dist results is
 * stored under "result" in a DData and returned as bytes.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.Zone)]
    public class ZoneRelay2RequestHandler : AMRpcHandler<ZoneRelay2Request, ZoneRelayResponse>
    {
        protected override async ETTask Run(Session session, ZoneRelay2Request request, ZoneRelayResponse response, System.Action reply)
        {
            CrossServerConfig config = App.Config.CrossServer;
            IList<int> dists = Serializer.JsonBinary.Deserialize(request.Dists) as IList<int>;
            var resultData = new DData();
            // The dictionary is shared by all tasks; each adds the entry for its own dist id, and
            // Add throws if that key already exists.
            var result = new Dictionary<int, DData>(dists.Count);
            using (MultiTask task = MultiTask.Create())
            {
                foreach (var dist in dists)
                {
                    task.Add(SendDistAsync(request, config, dist, result));
                }

                await task.Run();
            }

            resultData.Set("result", result);

            response.Data = resultData.ToBytes();
            reply();
        }

        /// <summary>
        /// Turns every expected failure into a CommonError entry for this dist instead of throwing:
        /// a missing dist config, a nonzero response Error, an RpcException, or any other
        /// exception.
        /// </summary>
        private async ETTask SendDistAsync(ZoneRelay2Request request, CrossServerConfig config, int dist, Dictionary<int, DData> result)
        {
            GameServerConfig distConfig = config.GetDist(dist);
            if (distConfig == null)
            {
                result.Add(dist, ResponseUtil.CommonError("Server_Zone_Error"));
                return;
            }

            try
            {
                Session distSession = App.GetSession(distConfig.InnerIPPort);
                var distResponse = (InnerResponse)await distSession.Call(
                        new InnerRequest { MsgId = request.MsgId, Data = request.Data },
                        useTimer: false);
                // A nonzero Error hides the server's message and becomes a generic Server_Error
                // entry.
                if (distResponse.Error != 0)
                {
                    result.Add(dist, ResponseUtil.CommonError("Server_Error"));
                }
                else
                {
                    result.Add(dist, DData.FromBytes(distResponse.Data));
                }
            }
            catch (RpcException e)
            {
                // Same threshold as the single relay: for example, code 100001 gives Server_Error,
                // while 100000 gives Server_Connect_Fail.
                result.Add(dist, ResponseUtil.CommonError(
                    e.Error > 100000 ? "Server_Error" : "Server_Connect_Fail"));
            }
            catch (Exception e)
            {
                Log.Error(e);
                result.Add(dist, ResponseUtil.CommonError("Server_Error"));
            }
        }
    }
}

/*
 * Relays a zone request to game servers listed in the cross-server config and returns their
 * answers to the caller. A DistId of 0 fans the inner request out to every server except the one
 * named by Skip, waits for all of them, and packs a map of dist id to response data under
 * "result". Any other DistId forwards the request to that one server and copies back its Error,
 * Message and Data. Failures become error payloads instead of exceptions, and reply is called once
 * when the work finishes.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.ZoneGate)]
    public class ZoneRelayRequestHandler : AMRpcHandler<ZoneRelayRequest, ZoneRelayResponse>
    {
        protected override async ETTask Run(Session session, ZoneRelayRequest request, ZoneRelayResponse response, Action reply)
        {
            var serverConfigs = App.Config.CrossServer;
            // A DistId of 0 means broadcast, and a Skip of 0 or less excludes no server.
            if (request.DistId == 0)
            {
                var result = new Dictionary<int, DData>();
                var distMap = serverConfigs.Servers;
                var allCount = serverConfigs.Count;
                // The count is only a capacity for the result dictionary; the loop below does the
                // actual exclusion.
                if (request.Skip > 0)
                {
                    allCount--;
                }
                result = new (allCount);
                var multitask = MultiTask.Create();
                try
                {
                    foreach (var config in distMap.Values)
                    {
                        // A server is included when no skip is set or when its DistId differs from
                        // Skip.
                        if (request.Skip <= 0 || config.DistId != request.Skip)
                        {
                            multitask.Add(SendDistAsync(request, config, result));
                        }
                    }
                    // Waits until every SendDistAsync has finished; the finally block disposes the
                    // MultiTask even if Run throws.
                    await multitask.Run();
                }
                finally
                {
                    multitask.Dispose();
                }
                var rdata = new DData();
                rdata.Set("result", result);
                response.Data = rdata.ToBytes();
            }
            else
            {
                var config = serverConfigs.GetDist(request.DistId);
                if (config == null)
                {
                    response.Data = InnerCommand.Server_Zone_Error;
                }
                else
                {
                    try
                    {
                        var session2 = App.GetSession(config.InnerIPPort);
                        var innerResp = (InnerResponse)await session2.Call(new InnerRequest()
                        {
                            MsgId = request.MsgId,
                            Data = request.Data
                        });
                        response.Error = innerResp.Error;
                        response.Message = innerResp.Message;
                        response.Data = innerResp.Data;

                    }
                    catch (RpcException exp)
                    {
                        // RPC errors above 100000 are reported as Server_Error; lower codes are
                        // reported as a connection failure.
                        response.Data = exp.Error > 100000 ? InnerCommand.Server_Error : InnerCommand.Server_Connect_Fail;
                    }
                    catch (Exception exp)
                    {
                        response.Data = InnerCommand.Server_Error;
                        Log.Error(exp);
                    }
                }
            }
            // Reached on every path above, since the error paths write an error payload instead of
            // rethrowing.
            reply();
        }

        /// <summary>
        /// Adds exactly one entry for the given server's DistId, whether the call succeeds or
        /// fails, so one failing server does not abort the broadcast.
        /// </summary>
        async ETTask SendDistAsync(ZoneRelayRequest request, GameServerConfig config, Dictionary<int, DData> result)
        {
            try
            {
                var session2 = App.GetSession(config.InnerIPPort);
                var innerResp = (InnerResponse)await session2.Call(new InnerRequest()
                {
                    MsgId = request.MsgId,
                    Data = request.Data
                });
                // A non-zero inner error is reduced to a generic Server_Error entry; the inner
                // Data is not decoded.
                if (innerResp.Error != 0)
                {
                    result.Add(config.DistId, ResponseUtil.CommonError("Server_Error"));
                    return;
                }
                result.Add(config.DistId, DData.FromBytes(innerResp.Data));
            }
            catch (RpcException exp)
            {
                result.Add(config.DistId, ResponseUtil.CommonError(exp.Error > 100000 ? "Server_Error" : "Server_Connect_Fail"));
            }
            catch (Exception exp)
            {
                Log.Error(exp);
                result.Add(config.DistId, ResponseUtil.CommonError("Server_Error"));
            }
        }
    }
}

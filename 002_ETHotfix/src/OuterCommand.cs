/*
 * Proxy-side handlers that forward area-level traffic either to game servers found by dist ID or
 * to local play-service proxies looked up by service name. Relay handlers choose their targets
 * this way: a nonzero DistId means one server; zero means a serialized dist list, the region
 * group, or every dist joined to a service, with one dist optionally skipped. One-way messages are
 * posted or sent without waiting. Requests fan out concurrently through MultiTask and collect one
 * DData per dist into a dictionary returned under "result". When the app is not ready, messages
 * are logged and dropped, while requests answer Server_Maintain unless the app runs as AllServer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Proxy转发服务器(客户端外网服务器)
    /// </summary>
    [MessageHandler(AppType.Proxy)]
    public class AreaRelayMessageHandler : AMHandler<AreaRelayMessage>
    {
        protected override async ETTask Run(Session session, AreaRelayMessage message)
        {
            // A message has no reply channel, so when the app is not ready the only trace is this
            // warning with the decoded args.
            if (!App.IsReady)
            {
                Log.Warning($"Region server({App.Name}/{App.AppId}) is not ready when handle relay message({message.MsgId})"
                    + $" with args: {DData.FromBytes(message.Data)}");
                await ETTask.CompletedTask;
                return;
            }

            // One InnerMessage is built once and posted to every chosen target.
            InnerMessage msg = new InnerMessage
            {
                MsgId = message.MsgId,
                Data = message.Data
            };
            // DistId 0 selects broadcast mode; any other value targets exactly one dist.
            if (message.DistId == 0)
            {
                if (message.Dists != null && message.Dists.Length > 0)
                {
                    //发往指定的多个服
                    if (Serializer.JsonBinary.Deserialize(message.Dists) is IList<int> dists)
                    {
                        foreach(int dist in dists)
                        {
                            // Dists with no config are skipped silently, so a list [3, 99] where
                            // only 3 exists posts once.
                            GameServerConfig config = GameServerConfigCategory.Instance.GetDist(dist);
                            if (config != null)
                            {
                                InnerCommand.Post(config.InnerIPPort, msg);
                            }
                        }
                    }
                }
                else
                {
                    //发往当前跨服战
                    List<GameServerConfig> configs = GameServerConfigCategory.Instance.GetGroup(App.Config.RegionServer.Group);
                    // The group comes from this app's RegionServer config; a null group sends
                    // nothing.
                    if (configs != null)
                    {
                        foreach (GameServerConfig config in configs)
                        {
                            InnerCommand.Post(config.InnerIPPort, msg);
                        }
                    }
                }
            }
            else
            {
                // An unknown DistId drops the message without a log.
                GameServerConfig config = GameServerConfigCategory.Instance.GetDist(message.DistId);
                if (config != null)
                {
                    InnerCommand.Post(config.InnerIPPort, msg);
                }
            }
            await ETTask.CompletedTask;
        }
    }

    /// <summary>
    /// Proxy转发服务器(客户端外网服务器)
    /// </summary>
    [MessageHandler(AppType.Proxy)]
    public class AreaRelayRequestHandler : AMRpcHandler<AreaRelayRequest, InnerResponse>
    {
        protected override async ETTask Run(Session session, AreaRelayRequest request, InnerResponse response, Action reply)
        {
            // Every path of this handler ends in reply, and in AllServer mode requests are served
            // even when the app is not ready.
            if (!App.IsReady && App.AppType != AppType.AllServer)
            {
                response.Data = InnerCommand.Server_Maintain;
            }
            else if (request.DistId == 0)
            {
                // If Dists does not deserialize to IList<int>, response.Data is left as it was and
                // the reply is still sent.
                if (Serializer.JsonBinary.Deserialize(request.Dists) is IList<int> dists)
                {
                    // All SendDistAsync tasks run together and write into this one dictionary
                    // keyed by dist; Dictionary.Add throws for a key already present, so each dist
                    // should appear once in the list.
                    Dictionary<int, DData> result = new Dictionary<int, DData>(dists.Count);
                    using (MultiTask task = MultiTask.Create())
                    {
                        foreach (int dist in dists)
                        {
                            task.Add(SendDistAsync(request, dist, result));
                        }
                        await task.Run();
                    }
                    // The per-dist answers are nested under "result", so dists [3, 5] give a reply
                    // shaped like {"result": {3: …, 5: …}}, where each value is either the
                    // server's DData or a CommonError.
                    DData data = new DData(1);
                    data.Set("result", result);
                    response.Data = data.ToBytes();
                }
            }
            else
            {
                // For a single dist, an error DData from SendDistAsync is serialized as the reply
                // just like a real answer.
                DData data = await SendDistAsync(request, request.DistId);
                response.Data = data.ToBytes();
            }
            reply.Invoke();
        }

        /// <summary>
        /// Turns every outcome into a DData instead of throwing: an unknown dist gives
        /// "Server_Dist_Null", and a non-success Error gives "Server_Error". An RpcException gives
        /// "Server_Connect_Fail" when its Error is at most 100000 (so 100000 maps to connect-fail
        /// and 100001 to Server_Error). Any other exception is logged and gives "Server_Error".
        /// </summary>
        async ETTask<DData> SendDistAsync(AreaRelayRequest request, int dist)
        {
            GameServerConfig config = GameServerConfigCategory.Instance.GetDist(dist);
            if (config == null)
            {
                return ResponseUtil.CommonError("Server_Dist_Null");
            }

            try
            {
                Session session = App.GetSession(config.InnerIPPort);
                IResponse response = await session.Call(new InnerRequest
                {
                    MsgId = request.MsgId,
                    Data = request.Data
                }, false);
                if (response.Error != ErrorCode.ERR_Success)
                {
                    return ResponseUtil.CommonError("Server_Error");
                }

                // The cast assumes an InnerResponse; any other response type throws
                // InvalidCastException, which the general catch logs and turns into
                // "Server_Error".
                return DData.FromBytes(((InnerResponse)response).Data);
            }
            catch (RpcException ex)
            {
                return ResponseUtil.CommonError(ex.Error <= 100000 ? "Server_Connect_Fail" : "Server_Error");
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return ResponseUtil.CommonError("Server_Error");
            }
        }

        /// <summary>
        /// Adapts the DData-returning call into a task for MultiTask by storing its result under
        /// dist in the shared dictionary.
        /// </summary>
        async ETTask SendDistAsync(AreaRelayRequest request, int dist, Dictionary<int, DData> results)
        {
            DData result = await SendDistAsync(request, dist);
            results.Add(dist, result);
        }
    }

    /// <summary>
    /// 区域服务器
    /// </summary>
    [MessageHandler(AppType.Proxy)]
    public class AreaServiceMessageHandler : AMHandler<AreaServiceMessage>
    {
        protected override async ETTask Run(Session session, AreaServiceMessage message)
        {
            if (!App.IsReady)
            {
                Log.Warning($"Region server({App.Name}/{App.AppId}) is not ready when handle message({message.MsgId}) of"
                    + $" service({message.Service}), with args: {DData.FromBytes(message.Data)}");
                await ETTask.CompletedTask;
                return;
            }

            // The service name selects a proxy registered on the local AreaPlayServiceComponent;
            // an unknown name is logged and the message dropped.
            IPlayServiceProxy proxy = PlayServiceSystem.GetProxy(SingleComponent<AreaPlayServiceComponent>.Instance, message.Service);
            if (proxy == null)
            {
                Log.Warning($"Area service can't find proxy({message.Service}) of message({message.MsgId})");
                await ETTask.CompletedTask;
                return;
            }

            try
            {
                ushort opcode = message.MsgId;
                DData args = DData.FromBytes(message.Data);
                // The DData returned by Invoke is discarded, and failures are only logged, since a
                // message has no one to answer.
                await proxy.Invoke(opcode, args);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }

    /// <summary>
    /// 区域服务器
    /// </summary>
    [MessageHandler(AppType.Proxy)]
    public class AreaServiceRelayMessageHandler : AMHandler<AreaServiceRelayMessage>
    {
        protected override async ETTask Run(Session session, AreaServiceRelayMessage message)
        {
            if (!App.IsReady)
            {
                Log.Warning($"Region server({App.Name}/{App.AppId}) is not ready when handle relay message({message.MsgId}) of"
                    + $" service({message.Service}), with args: {DData.FromBytes(message.Data)}");
                await ETTask.CompletedTask;
                return;
            }

            IPlayServiceProxy proxy = PlayServiceSystem.GetProxy(SingleComponent<AreaPlayServiceComponent>.Instance, message.Service);
            if (proxy == null)
            {
                Log.Warning($"Area service can't find proxy({message.Service}) of relay message({message.MsgId})");
                await ETTask.CompletedTask;
                return;
            }

            try
            {
                // The proxy's config supplies DistConfigs, the game servers joined to this
                // service, which bound every broadcast below.
                PlayServiceConfig config = proxy.Config;
                if (message.DistId == 0)
                {
                    GameServiceMessage msg = new GameServiceMessage
                    {
                        Service = message.Service,
                        MsgId = message.MsgId,
                        Data = message.Data
                    };
                    // Skip > 0 excludes the dist equal to Skip; with dists 1, 2, 3 and Skip 2,
                    // only 1 and 3 receive the message. Zero or a negative Skip sends to all.
                    if (message.Skip > 0)
                    {
                        foreach (GameServerConfig gameConfig in config.DistConfigs)
                        {
                            if (gameConfig.DistId != message.Skip)
                            {
                                Session gameSession = App.GetSession(gameConfig.InnerIPPort);
                                gameSession.Send(msg, false);
                            }
                        }
                    }
                    else
                    {
                        foreach (GameServerConfig gameConfig in config.DistConfigs)
                        {
                            Session gameSession = App.GetSession(gameConfig.InnerIPPort);
                            gameSession.Send(msg, false);
                        }
                    }
                }
                else
                {
                    // Only dists joined to this service can be targeted; any other DistId is
                    // logged and dropped.
                    GameServerConfig gameConfig = config.GetDist(message.DistId);
                    if (gameConfig != null)
                    {
                        Session gameSession = App.GetSession(gameConfig.InnerIPPort);
                        gameSession.Send(new GameServiceMessage
                        {
                            Service = message.Service,
                            MsgId = message.MsgId,
                            Data = message.Data
                        }, false);
                    }
                    else
                    {
                        Log.Warning($"Area service({message.Service}) dist {message.DistId} not join region server({App.Name}/{App.AppId})");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception inside a broadcast loop ends it here, so servers after the failing
                // one get no copy.
                Log.Error(ex);
            }
        }
    }

    /// <summary>
    /// 区域服务器
    /// </summary>
    [MessageHandler(AppType.Proxy)]
    public class AreaServiceRelayRequestHandler : AMRpcHandler<AreaServiceRelayRequest, InnerResponse>
    {
        protected override async ETTask Run(Session session, AreaServiceRelayRequest request, InnerResponse response, Action reply)
        {
            if (!App.IsReady && App.AppType != AppType.AllServer)
            {
                response.Data = InnerCommand.Server_Maintain;
            }
            else
            {
                IPlayServiceProxy proxy = PlayServiceSystem.GetProxy(SingleComponent<AreaPlayServiceComponent>.Instance, request.Service);
                if (proxy == null)
                {
                    // An unknown service name is answered with Server_Area_Service_Error instead
                    // of being dropped.
                    response.Data = InnerCommand.Server_Area_Service_Error;
                }
                else
                {
                    PlayServiceConfig config = proxy.Config;
                    if (request.DistId == 0)
                    {
                        DData data = new DData(1);

                        // count sizes the result dictionary and gates the fan-out: with Count 3
                        // and Skip 2 it becomes 2. When it reaches 0, no call is made and the
                        // reply carries an empty result.
                        int count = config.Count;
                        if (request.Skip > 0)
                        {
                            --count;
                        }
                        Dictionary<int, DData> result = new Dictionary<int, DData>(count);
                        if (count > 0)
                        {
                            if (request.Skip > 0)
                            {
                                int skip = request.Skip;
                                using (MultiTask task = MultiTask.Create())
                                {
                                    foreach (GameServerConfig gameConfig in config.DistConfigs)
                                    {
                                        if (gameConfig.DistId != skip)
                                        {
                                            task.Add(SendDistAsync(request, gameConfig, result));
                                        }
                                    }
                                    await task.Run();
                                }
                            }
                            else
                            {
                                using (MultiTask task = MultiTask.Create())
                                {
                                    foreach (GameServerConfig gameConfig in config.DistConfigs)
                                    {
                                        task.Add(SendDistAsync(request, gameConfig, result));
                                    }
                                    await task.Run();
                                }
                            }
                        }
                        
                        data.Set("result", result);
                        response.Data = data.ToBytes();
                    }
                    else
                    {
                        GameServerConfig gameConfig = config.GetDist(request.DistId);
                        if (gameConfig == null)
                        {
                            // A dist not joined to this service is answered with
                            // Server_Join_Area_Error.
                            response.Data = InnerCommand.Server_Join_Area_Error;
                        }
                        else
                        {
                            try
                            {
                                Session gameSession = App.GetSession(gameConfig.InnerIPPort);
                                IResponse gameResponse = await gameSession.Call(new GameServiceRequest
                                {
                                    Service = request.Service,
                                    MsgId = request.MsgId,
                                    Data = request.Data
                                }, false);
                                // For a single dist, Error, Message and Data are copied from the
                                // game server as they are, whereas the fan-out path wraps failures
                                // as CommonError entries.
                                response.Error = gameResponse.Error;
                                response.Message = gameResponse.Message;
                                response.Data = ((InnerResponse)gameResponse).Data;
                            }
                            catch (RpcException ex)
                            {
                                // Same split as SendDistAsync: an RpcException Error of at most
                                // 100000 gives Server_Connect_Fail, and anything higher gives
                                // Server_Error.
                                response.Data = ex.Error <= 100000 ? InnerCommand.Server_Connect_Fail : InnerCommand.Server_Error;
                            }
                            catch (Exception ex)
                            {
                                response.Data = InnerCommand.Server_Error;
                                Log.Error(ex);
                            }
                        }
                    }
                }
            }
            reply.Invoke();
        }

        /// <summary>
        /// Adds exactly one entry under config.DistId on every path, so each targeted dist appears
        /// in the result even when its call fails.
        /// </summary>
        async ETTask SendDistAsync(AreaServiceRelayRequest request, GameServerConfig config, Dictionary<int, DData> result)
        {
            try
            {
                Session session = App.GetSession(config.InnerIPPort);
                IResponse response = await session.Call(new GameServiceRequest
                {
                    Service = request.Service,
                    MsgId = request.MsgId,
                    Data = request.Data
                }, false);
                // A non-success Error from the game server is reduced to a generic "Server_Error"
                // entry, and its own message is not kept.
                if (response.Error != ErrorCode.ERR_Success)
                {
                    result.Add(config.DistId, ResponseUtil.CommonError("Server_Error"));
                    return;
                }

                result.Add(config.DistId, DData.FromBytes(((InnerResponse)response).Data));
            }
            catch (RpcException ex)
            {
                result.Add(config.DistId, ResponseUtil.CommonError(ex.Error <= 100000 ? "Server_Connect_Fail" : "Server_Error"));
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                result.Add(config.DistId, ResponseUtil.CommonError("Server_Error"));
            }
        }
    }

    /// <summary>
    /// 区域服务器
    /// </summary>
    [MessageHandler(AppType.Proxy)]
    public class AreaServiceRequestHandler : AMRpcHandler<AreaServiceRequest, InnerResponse>
    {
        protected override async ETTask Run(Session session, AreaServiceRequest request, InnerResponse response, Action reply)
        {
            if (!App.IsReady && App.AppType != AppType.AllServer)
            {
                response.Data = InnerCommand.Server_Maintain;
            }
            else
            {
                IPlayServiceProxy proxy = PlayServiceSystem.GetProxy(SingleComponent<AreaPlayServiceComponent>.Instance, request.Service);
                if (proxy == null)
                {
                    response.Data = InnerCommand.Server_Area_Service_Error;
                }
                else
                {
                    try
                    {
                        ushort opcode = request.MsgId;
                        DData args = DData.FromBytes(request.Data);
                        DData result = await proxy.Invoke(opcode, args);
                        // A null result from Invoke makes ToBytes throw, which the catch below
                        // logs and answers with Server_Error.
                        response.Data = result.ToBytes();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                        response.Data = InnerCommand.Server_Error;
                    }
                }
            }
            // reply is invoked once on every path, including the maintenance and unknown-service
            // answers.
            reply.Invoke();
        }
    }
}

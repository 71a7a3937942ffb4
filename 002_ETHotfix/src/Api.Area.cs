/*
 * Routes a game server's commands to other dists through the proxy server's area relay, and to its
 * region server directly. SendDistFromGame packs the args as bytes into an AreaRelayRequest on the
 * session to the proxy's inner address. It awaits the reply and decodes its Data back into a
 * DData, and every failure comes back as a common error DData rather than an exception.
 * PostDistFromGame sends the same payload as a one-way AreaRelayMessage. SendArea and PostArea
 * hand off to InnerCommand with the region server config, and each method first logs an error when
 * its config is absent.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public partial class Api
    {
        /// <summary>
        /// A game server reaches the other dists through the area relay: the proxy server forwards
        /// the command (AreaRelayMessage, AreaRelayRequest) to the dist's game server.
        /// </summary>
        public partial class Area
        {
            /// <summary>
            /// Every failure comes back as a common error DData, as with the zone relay.
            /// </summary>
            public static async ETTask<DData> SendDistFromGame(int distId, ushort msgId, DData args)
            {
                // Without a proxy server config there is no relay address, so the call is logged
                // and answered as Server_Error instead of throwing.
                ProxyServerConfig config = App.Config.ProxyServer;
                if (config == null)
                {
                    Log.Error($"Bad {nameof(SendDistFromGame)} of {Tracer.Inner.GetName(msgId)} from" +
                              $" {App.AppType}/{App.AppId} to {distId}");
                    return ResponseUtil.CommonError("Server_Error");
                }

                // The session is looked up by the proxy's inner address, so every relayed call
                // shares the session to that one proxy.
                Session session = App.GetSession(config.InnerIPPort);
                try
                {
                    Tracer.Area.Trace("Send area dist({0}) command({1}), with args: {2}", distId, msgId, args);
                    IResponse response = await session.Call(new AreaRelayRequest
                    {
                        DistId = distId,
                        MsgId = msgId,
                        Data = args.ToBytes()
                    });
                    // A reply with an error code is not decoded, because its Data need not hold a
                    // DData, and the caller gets Server_Error.
                    if (response.Error != ErrorCode.ERR_Success)
                    {
                        return ResponseUtil.CommonError("Server_Error");
                    }

                    // A successful reply is cast to InnerResponse; if the cast or the decode
                    // throws, the general catch below answers Server_Error.
                    DData result = DData.FromBytes(((InnerResponse)response).Data);
                    Tracer.Area.Trace("Response area dist({0}) command({1}), with result: {2}", distId, msgId, result);
                    return result;
                }
                catch (RpcException e)
                {
                    Log.Warning($"Send {Tracer.Inner.GetName(msgId)} with args {args} error:\n {e}");
                    // RPC error codes up to 100000 answer Server_Connect_Fail and larger ones
                    // Server_Error; for example, 100000 gives Server_Connect_Fail and 100001 gives
                    // Server_Error.
                    return ResponseUtil.CommonError(e.Error <= 100000 ? "Server_Connect_Fail" : "Server_Error");
                }
                catch (Exception e)
                {
                    // Any other exception is logged as an error, not a warning, and answered as
                    // Server_Error.
                    Log.Error(e);
                    return ResponseUtil.CommonError("Server_Error");
                }
            }

            public static void PostDistFromGame(int distId, ushort msgId, DData args)
            {
                ProxyServerConfig config = App.Config.ProxyServer;
                if (config == null)
                {
                    Log.Error($"Bad {nameof(PostDistFromGame)} of {Tracer.Inner.GetName(msgId)} from" +
                              $" {App.AppType}/{App.AppId} to {distId}");
                    // A post has no reply, so a missing config is only logged and the message is
                    // dropped.
                    return;
                }

                Tracer.Area.Trace("Post area relay dist({0}) message({1}), with args: {2}", distId, msgId, args);
                // Send is neither awaited nor wrapped in a catch, so no result or send error
                // reaches the caller.
                App.GetSession(config.InnerIPPort).Send(new AreaRelayMessage
                {
                    DistId = distId,
                    MsgId = msgId,
                    Data = args.ToBytes()
                });
            }

            /// <summary>
            /// A game server reaches its area (region) server directly; without one it answers
            /// Server_Error, as SendDistFromGame does.
            /// </summary>
            public static ETTask<DData> SendArea(ushort msgId, DData args)
            {
                RegionServerConfig config = App.Config.RegionServer;
                if (config == null)
                {
                    Log.Error($"Bad {nameof(SendArea)} of {Tracer.Inner.GetName(msgId)} from {App.AppType}/{App.AppId}");
                    // Wrapping the error in a finished task lets callers await it the same way as
                    // a real reply.
                    return ETTask.FromResult(ResponseUtil.CommonError("Server_Error"));
                }
                return InnerCommand.Send(config, msgId, args);
            }

            public static void PostArea(ushort msgId, DData args)
            {
                RegionServerConfig config = App.Config.RegionServer;
                if (config == null)
                {
                    Log.Error($"Bad {nameof(PostArea)} of {Tracer.Inner.GetName(msgId)} from {App.AppType}/{App.AppId}");
                    return;
                }
                // Only the region's inner address is passed here, where SendArea passes the whole
                // config.
                InnerCommand.Post(config.InnerIPPort, msgId, args);
            }
        }
    }
}

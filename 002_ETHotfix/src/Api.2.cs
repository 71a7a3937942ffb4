/*
 * Routes commands between game servers (dists) and the cross-server "zone" node, either as awaited
 * requests that give back a DData result or as one-way posts. Code on a Gate cannot reach other
 * dists directly, so it wraps each message in a ZoneRelay message sent to the cross server's
 * InnerIPPort. Other app types post straight to each dist's InnerIPPort, taken from
 * App.Config.CrossServer. Tracker sends a message on a coroutine and records any non-success reply
 * with MessageTrackerSystem. IPlayerApi turns guid-based calls into actorId or appId-based
 * abstract calls, and GamePlayerApi answers them locally or by zone or area relay, depending on
 * which app owns the actor.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using MongoDB.Bson;
using ETModel;
#pragma warning disable CS0162
#pragma warning disable CS1998
#pragma warning disable CS1587
// ReSharper disable InconsistentNaming
// ReSharper disable ArrangeThisQualifier
// ReSharper disable RedundantNameQualifier
namespace ETHotfix
{
    public partial class Api
    {
        public partial class Zone
        {
             #region SendZone/SendDistFromGame
            /// <summary>
            /// Sends one awaited ZoneRelayRequest to the cross server, which forwards msgId and
            /// args to distId, and turns the reply back into DData. Once the call is made, every
            /// failure comes back as an error DData from ResponseUtil.CommonError rather than an
            /// exception. Callers can therefore check the result with ErrType.IsSuccess and need no
            /// try/catch.
            /// </summary>
            private static async ETTask<DData> SendZoneRelay(CrossServerConfig config, int distId, ushort msgId, DData args, int skip)
            {
                // With no cross-server config there is no relay endpoint, so the caller gets
                // "Server_Zone_Error" and nothing is sent.
                if (config == null)
                {
                    Log.Error($"Bad {nameof(SendZoneRelay)} of {Tracer.Inner.GetName(msgId)} from" +
                              $" {App.AppType}/{App.AppId} to {distId}");
                    return ResponseUtil.CommonError("Server_Zone_Error");
                }
                
                // The session is fetched before the try block, so an exception thrown here goes to
                // the caller instead of becoming an error DData.
                Session session = App.GetSession(config.InnerIPPort);
                try
                {
                    Tracer.Inner.Trace("Send zone dist command({0}), with args: {1}", msgId, args);
                    var response = await session.Call(new ZoneRelayRequest
                    {
                        DistId = distId,
                        MsgId = msgId,
                        Data = args.ToBytes(),
                        Skip = skip
                    });
                    
                    // A non-success error code means the reply carries no usable Data, so only a
                    // generic "Server_Error" is returned to the caller.
                    if (response.Error != ErrorCode.ERR_Success)
                    {
                        return ResponseUtil.CommonError("Server_Error");
                    }

                    // Data is the serialized DData that the target dist produced, so the result is
                    // that dist's own response, error DData included.
                    DData result = DData.FromBytes(((ZoneRelayResponse)response).Data);
                    Tracer.Inner.Trace("Response zone dist({0}) command({1}), with result: {2}", distId, msgId, result);
                    return result;
                }
                catch (RpcException e)
                {
                    Log.Warning($"Send {Tracer.Inner.GetName(msgId)} with args {args} error:\n {e}");
                    // RPC error codes up to 100000 are reported as connection failures and larger
                    // codes as server errors. For example, e.Error = 100000 gives
                    // "Server_Connect_Fail" and 100001 gives "Server_Error".
                    string errType = e.Error <= 100000 ? "Server_Connect_Fail" : "Server_Error";
                    return ResponseUtil.CommonError(errType);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                    return ResponseUtil.CommonError("Server_Error");
                }
            }
            
            /// <summary>
            /// Works like SendZoneRelay but names several dists at once. The list is serialized
            /// with Serializer.JsonBinary into the request, and the cross server returns one
            /// combined response. The config always comes from App.Config.CrossServer, and the
            /// request carries no skip value.
            /// </summary>
            private static async ETTask<DData> SendZoneRelay2(IEnumerable<int> dists, ushort msgId, DData args)
            {
                var config = App.Config.CrossServer;
                if (config == null)
                {
                    Log.Error($"Bad {nameof(SendZoneRelay2)} of {Tracer.Inner.GetName(msgId)} from" +
                              $" {App.AppType}/{App.AppId} to {dists}");
                    return ResponseUtil.CommonError("Server_Zone_Error");
                }
                
                Session session = App.GetSession(config.InnerIPPort);
                try
                {
                    Tracer.Inner.Trace("Send zone2 dist command({0}), with args: {1}", msgId, args);
                    var response = await session.Call(new ZoneRelay2Request
                    {
                        MsgId = msgId,
                        Data = args.ToBytes(),
                        Dists = Serializer.JsonBinary.Serialize(dists)
                    });
                    
                    if (response.Error != ErrorCode.ERR_Success)
                    {
                        return ResponseUtil.CommonError("Server_Error");
                    }

                    // The multi-dist reply is read as a ZoneRelayResponse, the same type the
                    // single-dist relay uses, so both paths unpack Data the same way.
                    DData result = DData.FromBytes(((ZoneRelayResponse)response).Data);
                    Tracer.Inner.Trace("Response zone2 command({0}), with result: {1}", msgId, result);
                    return result;
                }
                catch (RpcException e)
                {
                    Log.Warning($"Send {Tracer.Inner.GetName(msgId)} with args {args} error:\n {e}");
                    string errType = e.Error <= 100000 ? "Server_Connect_Fail" : "Server_Error";
                    return ResponseUtil.CommonError(errType);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                    return ResponseUtil.CommonError("Server_Error");
                }
            }
            
            /// <summary>
            /// Sends one request straight to a known dist and stores the reply under that dist's
            /// DistId. Several of these tasks can fill one shared dictionary, which lets a caller
            /// fan out to many dists and read all the answers by id.
            /// </summary>
            internal static async ETTask SendDistOneAsync(GameServerConfig dist, 
                Dictionary<int, DData> result, ushort msgId, DData args)
            {
                DData resp = await InnerCommand.Send(dist.InnerIPPort, msgId, args);
                // The entry is written only after the await finishes, so the dictionary fills in
                // whatever order the replies arrive.
                result[dist.DistId] = resp;
            }
            
            /// <summary>
            /// Like the overload above, but it resolves the dist id through the cross-server config
            /// first, so callers can pass plain ids.
            /// </summary>
            internal static async ETTask SendDistOneAsync(CrossServerConfig config, int dist, 
                Dictionary<int, DData> result, ushort msgId, DData args)
            {
                // An unknown dist still gets an entry, set to "Server_Zone_Error". A caller that
                // counts entries against the ids it requested therefore sees every id answered.
                var gsc = config.GetDist(dist);
                if (gsc == null)
                {
                    result[dist] = ResponseUtil.CommonError("Server_Zone_Error");
                    return;
                }
                
                DData resp = await InnerCommand.Send(gsc.InnerIPPort, msgId, args);
                result[dist] = resp;
            }
            #endregion
            
            #region Post Command
            /// <summary>
            /// Fire-and-forget post to the cross server named in this app's own config.
            /// </summary>
            public static void PostDefaultZone(ushort msgId, DData args)
            {
                PostZone(App.Config.CrossServer, msgId, args);
            }
            
            /// <summary>
            /// One-way post to the zone node itself; no reply comes back. A null config only logs
            /// an error, so the message is silently dropped for the caller.
            /// </summary>
            public static void PostZone(CrossServerConfig config, ushort msgId, DData args)
            {
                if (config == null)
                {
                    Log.Error($"Bad {nameof(PostZone)} of {Tracer.Inner.GetName(msgId)} from {App.AppType}/{App.AppId}");
                    return;
                }
                
                InnerCommand.Post(config.InnerIPPort, msgId, args);
            }
            
            /// <summary>
            /// Resolves the dist that owns a guid by turning it into an app id and looking up that
            /// game server. If the app id is unknown, distId becomes 0, which PostDist(int) on a
            /// Gate treats as a local message.
            /// </summary>
            public static void PostDist(string guid, ushort msgId, DData args)
            {
                var gsc = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(guid));
                // Using 0 as the fallback sends an unresolved target down the same path as "this
                // dist".
                int distId = gsc == null ? 0 : gsc.DistId;
                PostDist(distId, msgId, args);
            }
            
            /// <summary>
            /// Same resolution as the guid overload, but it takes the app id from the actorId.
            /// </summary>
            public static void PostDist(long actorId, ushort msgId, DData args)
            {
                var gsc = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(actorId));
                int distId = gsc == null ? 0 : gsc.DistId;
                PostDist(distId, msgId, args);
            }
            
            /// <summary>
            /// Picks the route by app type. A Gate handles its own dist in-process and relays any
            /// other dist through the zone, while any other app type posts straight to the dist's
            /// address from the cross-server config.
            /// </summary>
            public static void PostDist(int distId, ushort msgId, DData args)
            {
                if (AppTypeHelper.Is(App.AppType, AppType.Gate))
                {
                    // Both the app's own DistId and 0 run the command here through
                    // InnerCommand.Handle, with no network hop. For example, on a Gate with DistId
                    // 3, PostDist(3, …) and PostDist(0, …) both run locally, and PostDist(5, …) is
                    // relayed.
                    if (distId == App.DistId || distId == 0)
                    {
                        InnerCommand.Handle(msgId, args);
                        return;
                    }
               
                    PostDistFromGame(distId, msgId, args);
                    return;
                }
               
                // Outside a Gate, distId 0 is not special, so it is looked up like any other dist.
                PostDistFromZone(distId, msgId, args);
            }
            
            /// <summary>
            /// Used by the zone side, which knows every dist's address. An id missing from
            /// CrossServer.GetDist is logged and the message is dropped.
            /// </summary>
            public static void PostDistFromZone(int distId, ushort msgId, DData args)
            {
                var config = App.Config.CrossServer.GetDist(distId);
                if (config == null)
                {
                    Log.Error($"Bad {nameof(PostDistFromZone)} of {Tracer.Inner.GetName(msgId)} from" +
                              $" {App.AppType}/{App.AppId} to {distId}");
                    return;
                }
                
                InnerCommand.Post(config.InnerIPPort, msgId, args);
            }
            
            /// <summary>
            /// Gate-side one-way send to a single dist: a zone relay with skip 0, so no dist is
            /// excluded.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static void PostDistFromGame(int distId, ushort msgId, DData args)
            {
                PostZoneRelay(distId, msgId, args, 0);
            }
            
            /// <summary>
            /// Broadcasts to all dists, choosing the relay path on a Gate and direct posts
            /// elsewhere. The skip argument names one dist id to leave out.
            /// </summary>
            public static void PostDists(ushort msgId, DData args, int skip = 0)
            {
                if (AppTypeHelper.Is(App.AppType, AppType.Gate))
                {
                    PostDistsFromGame(msgId, args, skip);
                    return;
                }
               
                PostDistsFromZone(msgId, args, skip);
            }
            
            /// <summary>
            /// Posts the same message to every server in CrossServer.Servers from the zone side,
            /// optionally leaving out the dist whose DistId equals skip.
            /// </summary>
            public static void PostDistsFromZone(ushort msgId, DData args, int skip = 0)
            {
                Tracer.Inner.Trace("Post zone dists message({0}), with args: {1}", msgId, args);
                CrossServerConfig config = App.Config.CrossServer;
                // The InnerMessage is built and serialized once, then reused for every target, so
                // args are turned into bytes only a single time per broadcast.
                var innerMessage = new InnerMessage {MsgId = msgId, Data = args.ToBytes()};
                // Only a positive skip excludes anything, so 0 or a negative value reaches all
                // servers. For example, with dists 1, 2 and 3 and skip = 2, posts go to dists 1
                // and 3.
                if (skip > 0)
                {
                    foreach (var config2 in config.Servers.Values)
                    {
                        if (config2.DistId == skip) continue;
                        InnerCommand.Post(config2.InnerIPPort, innerMessage);
                    }
                }
                else
                {
                    foreach (var config2 in config.Servers.Values)
                    {
                        InnerCommand.Post(config2.InnerIPPort, innerMessage);
                    }
                }
            }
            
            /// <summary>
            /// Gate-side broadcast: it sends one ZoneRelayMessage with DistId 0 and the skip value,
            /// leaving the fan-out to the cross server.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static void PostDistsFromGame(ushort msgId, DData args, int skip = 0)
            {
                PostZoneRelay(0, msgId, args, skip);
            }
            
            /// <summary>
            /// Sends to an explicit list of dists, again relaying on a Gate and posting directly on
            /// other app types.
            /// </summary>
            public static void PostDists(IEnumerable<int> dists, ushort msgId, DData args)
            {
                if (AppTypeHelper.Is(App.AppType, AppType.Gate))
                {
                    PostDistsFromGame(dists, msgId, args);
                    return;
                }
               
                PostDistsFromZone(dists, msgId, args);
            }
            
            /// <summary>
            /// Zone-side post to each listed dist, reusing one serialized InnerMessage for all of
            /// them. The dists sequence is enumerated once, in its own order.
            /// </summary>
            public static void PostDistsFromZone(IEnumerable<int> dists, ushort msgId, DData args)
            {
                Tracer.Inner.Trace("Post zone dists message({0}), with args: {1}", msgId, args);
                CrossServerConfig config = App.Config.CrossServer;
                var innerMessage = new InnerMessage {MsgId = msgId, Data = args.ToBytes()};
                foreach (int dist in dists)
                {
                    // The result of GetDist is used without a null check, unlike the single-dist
                    // path that logs and returns.
                    var gsc = config.GetDist(dist);
                    InnerCommand.Post(gsc.InnerIPPort, innerMessage);
                }
            }
            
            /// <summary>
            /// Gate-side multi-dist post that hands the whole id list to the cross server in a
            /// single ZoneRelay2Message.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static void PostDistsFromGame(IEnumerable<int> dists, ushort msgId, DData args)
            {
                PostZoneRelay2(dists, msgId, args);
            }
            
            /// <summary>
            /// Uses this app's own cross-server config as the relay endpoint.
            /// </summary>
            private static void PostZoneRelay(int distId, ushort msgId, DData args, int skip)
            {
                PostZoneRelay(App.Config.CrossServer, distId, msgId, args, skip);
            }
            
            /// <summary>
            /// One-way counterpart of SendZoneRelay. It uses session.Send instead of Call, so there
            /// is no reply, no error mapping, and nothing to await.
            /// </summary>
            private static void PostZoneRelay(CrossServerConfig config, int distId, ushort msgId, DData args, int skip)
            {
                if (config == null)
                {
                    Log.Error($"Bad {nameof(PostZoneRelay)} of {Tracer.Inner.GetName(msgId)} from" +
                              $" {App.AppType}/{App.AppId} to {distId}");
                    return;
                }
                
                Tracer.Inner.Trace("Post zone relay dist({0}) message({1}), with args: {2}", distId, msgId, args);
                var session = App.GetSession(config.InnerIPPort);
                // DistId and Skip travel as they are, and the cross server decides which dists
                // receive the message.
                session.Send(new ZoneRelayMessage
                {
                    DistId = distId,
                    MsgId = msgId,
                    Data = args.ToBytes(),
                    Skip = skip
                });
            }
            
            /// <summary>
            /// One-way counterpart of SendZoneRelay2, carrying the list of dists as JsonBinary
            /// bytes.
            /// </summary>
            private static void PostZoneRelay2(IEnumerable<int> dists, ushort msgId, DData args)
            {
                var config = App.Config.CrossServer;
                if (config == null)
                {
                    Log.Error($"Bad {nameof(PostZoneRelay2)} of {Tracer.Inner.GetName(msgId)} from" +
                              $" {App.AppType}/{App.AppId} to {dists}");
                    return;
                }
                
                // There is no single target dist, so -1 fills the dist slot of the shared trace
                // format.
                Tracer.Inner.Trace("Post zone relay2 dist({0}) message({1}), with args: {2}", -1, msgId, args);
                var session = App.GetSession(config.InnerIPPort);
                session.Send(new ZoneRelay2Message
                {
                    Dists = Serializer.JsonBinary.Serialize(dists),
                    MsgId = msgId,
                    Data = args.ToBytes()
                });
            }
            #endregion
        }
        
        /// <summary>
        /// Sends a tracked message on a background coroutine and records it with
        /// MessageTrackerSystem whenever the target replies with a non-success result.
        /// </summary>
        public class Tracker
        {
            /// <summary>
            /// Chooses the transport from the caller's app type and where the target sits. On a
            /// Gate, a target in the cross-server set goes through the zone relay and any other
            /// target through the area relay. On any other app type, the message goes directly to
            /// the target's InnerIPPort.
            /// </summary>
            public static void SendMessage(TrackerMessage message, int appId, ushort msgId, DData args)
            {
                if (AppTypeHelper.Is(App.AppType, AppType.Gate))
                {
                    if (App.Config.CrossServer.Contains(appId))
                    {
                        SendZoneRelay(message, appId, msgId, args);
                        return;
                    }
               
                    SendAreaRelay(message, appId, msgId, args);
                    return;
                }
               
                // Any app type other than Gate reaches the target directly, without a relay.
                SendDist(message, appId, msgId, args);
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static void SendZoneRelay(TrackerMessage type, int appId, ushort msgId, DData args)
            {
                // Coroutine() starts the async work without awaiting it, so the caller returns at
                // once and learns nothing about the outcome.
                SendZoneRelayAsync(type, appId, msgId, args).Coroutine();
            }
            
            /// <summary>
            /// Resolves the target's DistId from its appId, then awaits a zone-relayed request to
            /// that dist.
            /// </summary>
            private static async ETVoid SendZoneRelayAsync(TrackerMessage type, int appId, ushort msgId, DData args)
            {
                var gsc = GameServerConfigCategory.Instance.Get(appId);
                // If the game server is unknown, the send is only logged as a red event and is not
                // recorded with the tracker.
                if (gsc == null)
                {
                    Log.EventRed($"[{type}] 目标服务器不存在({appId}/{args})");
                    return;
                }
                
                try
                {
                    var result = await Zone.SendDistFromGame(gsc.DistId, msgId, args);
                    // Only a reply that came back with a non-success result is recorded, flagged
                    // with true. Because relay failures become error DData, a connection failure
                    // is recorded here too.
                    if (!ErrType.IsSuccess(result))
                    {
                        MessageTrackerSystem.Record(SingleComponent<MessageTrackerComponent>.Instance, type, appId, args, true);
                    }
                }
                catch (Exception e)
                {
                    // An exception is logged but, unlike a failed reply, never passed to
                    // MessageTrackerSystem.Record.
                    Log.EventRed($"[{type}] 消息发送异常({appId}/{args})\n{e}");
                }
            }
           
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static void SendAreaRelay(TrackerMessage type, int appId, ushort msgId, DData args)
            {
                // Starts the area-relay send without awaiting it, in the same way as
                // SendZoneRelay.
                SendAreaRelayAsync(type, appId, msgId, args).Coroutine();
            }
            
            /// <summary>
            /// Same flow as SendZoneRelayAsync, except the request goes through
            /// Area.SendDistFromGame for targets outside the cross-server set.
            /// </summary>
            private static async ETVoid SendAreaRelayAsync(TrackerMessage type, int appId, ushort msgId, DData args)
            {
                var gsc = GameServerConfigCategory.Instance.Get(appId);
                if (gsc == null)
                {
                    Log.EventRed($"[{type}] 目标服务器不存在({appId}/{args})");
                    return;
                }
                
                try
                {
                    DData result = await Area.SendDistFromGame(gsc.DistId, msgId, args);
                    if (!ErrType.IsSuccess(result))
                    {
                        MessageTrackerSystem.Record(SingleComponent<MessageTrackerComponent>.Instance, type, appId, args, true);
                    }
                }
                catch (Exception e)
                {
                    Log.EventRed($"[{type}] 消息发送异常({appId}/{args})\n{e}");
                }
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static void SendDist(TrackerMessage type, int appId, ushort msgId, DData args)
            {
                // Starts the direct send without awaiting it, in the same way as the relay
                // variants.
                SendDistAsync(type, appId, msgId, args).Coroutine();
            }
            
            /// <summary>
            /// Calls the target game server directly at its InnerIPPort without any relay, then
            /// applies the same tracking rule to a non-success result.
            /// </summary>
            private static async ETVoid SendDistAsync(TrackerMessage type, int appId, ushort msgId, DData args)
            {
                var gsc = GameServerConfigCategory.Instance.Get(appId);
                if (gsc == null)
                {
                    Log.EventRed($"[{type}] 目标服务器不存在({appId}/{args})");
                    return;
                }
                
                try
                {
                    DData result = await InnerCommand.Send(gsc.InnerIPPort, msgId, args);
                    if (!ErrType.IsSuccess(result))
                    {
                        MessageTrackerSystem.Record(SingleComponent<MessageTrackerComponent>.Instance, type, appId, args, true);
                    }
                }
                catch (Exception e)
                {
                    Log.EventRed($"[{type}] 消息发送异常({appId}/{args})\n{e}");
                }
            }
        }
        
        /// <summary>
        /// Player-facing operations keyed by actorId, for subclasses to implement. The concrete
        /// guid overloads turn a guid into an actorId with RadixHelper.UID, so a subclass only has
        /// to handle the long-keyed form.
        /// </summary>
        public abstract class IPlayerApi
        {
            public abstract void SendMessage(long actorId, ushort msgId, DData args);
            public abstract void Notice(long actorId, string content, params object[] msgArgs);
            public abstract void Confirm(long actorId, string content, params object[] msgArgs);
            public abstract void Confirm(long actorId, int id, DData args, string content, params object[] msgArgs);
            public abstract void Option(long actorId, int id, DData args, string content, params object[] msgArgs);

            /// <summary>
            /// Push and mail take the owning app id plus the guid string, so the Push and SendMail
            /// overloads below derive both before calling these.
            /// </summary>
            protected abstract void PushRoleCore(int appId, string guid, string type, DData args);
            protected abstract void SendMailCore(int appId, string guid, DData mail);
           
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void SendMessage(string guid, ushort msgId, DData args)
            {
                // The guid overloads from here on only convert the guid to an actorId and forward
                // to the matching abstract method, adding no logic of their own.
                this.SendMessage(RadixHelper.UID(guid), msgId, args);
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void Notice(string guid, string content, params object[] msgArgs)
            {
                this.Notice(RadixHelper.UID(guid), content, msgArgs);
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void Confirm(string guid, string content, params object[] msgArgs)
            {
                this.Confirm(RadixHelper.UID(guid), content, msgArgs);
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void Confirm(string guid, int id, DData args, string content, params object[] msgArgs)
            {
                this.Confirm(RadixHelper.UID(guid), id, args, content, msgArgs);
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void Option(string guid, int id, DData args, string content, params object[] msgArgs)
            {
                this.Option(RadixHelper.UID(guid), id, args, content, msgArgs);
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void Push(string guid, string type, DData args)
            {
                // A guid already is the string key, so only its app id has to be derived.
                this.PushRoleCore(RadixHelper.AppId(guid), guid, type, args);
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void Push(long actorId, string type, DData args)
            {
                // From an actorId both keys are derived: the owning app id, and the guid string
                // through RadixHelper.UID(actorId).
                this.PushRoleCore(RadixHelper.AppId(actorId), RadixHelper.UID(actorId), type, args);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void SendMail(string guid, DData mail)
            {
                // Every SendMail overload ends here or in the actorId version, so SendMailCore
                // always receives the mail as exported DData.
                this.SendMailCore(RadixHelper.AppId(guid), guid, mail);
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void SendMail(long actorId, DData mail)
            {
                this.SendMailCore(RadixHelper.AppId(actorId), RadixHelper.UID(actorId), mail);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void SendMail(string guid, Mail.Personal mail)
            {
                // Mail.Personal is turned into DData with Export before it goes down the DData
                // path.
                SendMail(guid, mail.Export());
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void SendMail(long actorId, Mail.Personal mail)
            {
                SendMail(actorId, mail.Export());
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void SendMail(string guid, string title, string content, long time = 0)
            {
                // Builds a personal mail from a title and content and applies the send time. The
                // default time of 0 is passed through to SetSendTime unchanged.
                SendMail(guid, Mail.Personal.Create(title, content).SetSendTime(time));
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void SendMail(string guid, string title, string content,
                int[] bonusList, string logFrom, long time = 0)
            {
                // Same as the plain mail, but it attaches an int bonus list tagged with logFrom
                // before the send time is set.
                SendMail(guid, Mail.Personal.Create(title, content)
                    .SetAttach(bonusList, logFrom).SetSendTime(time));
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void SendMail(string guid, string title, string content,
                IList<BonusInfo> bonusInfos, string logFrom, long time = 0)
            {
                // Variant that takes BonusInfo objects instead of an int list and builds the mail
                // the same way.
                SendMail(guid, Mail.Personal.Create(title, content)
                    .SetAttach(bonusInfos, logFrom).SetSendTime(time));
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void SendMail(string guid, string title, string content,
                BonusInfos bonusInfos, string logFrom, long time = 0)
            {
                // Variant that takes a BonusInfos collection. Only the SetAttach overload differs
                // from the ones above.
                SendMail(guid, Mail.Personal.Create(title, content)
                    .SetAttach(bonusInfos, logFrom).SetSendTime(time));
            }
            
            /// <summary>
            /// Async queries for a player's role data and team, which subclasses must answer for
            /// actors that may live on another app.
            /// </summary>
            public abstract ETTask<DData> GetRoleInfoAsync(long actorId, int type);
            public abstract ETTask<DData> GetRoleDuelAsync(long actorId);
            public abstract ETTask<DData> GetTeamAsync(long actorId, TeamType teamType);
            public abstract ETTask<long> GetTeamPowerAsync(long actorId, TeamType teamType);
            
            #region about attr
            /// <summary>
            /// GetIntAttrAsync returns an int and GetAttrAsync a Fix64 value; each also has a guid
            /// overload below.
            /// </summary>
            public abstract ETTask<int> GetIntAttrAsync(long actorId, string attrKey);
            public abstract ETTask<Fix64> GetAttrAsync(long actorId, string attrKey);
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask<DData> GetRoleInfoAsync(string guid, int type)
            {
                // These guid overloads return the subclass's task directly, without awaiting it,
                // so they add no async step.
                return this.GetRoleInfoAsync(RadixHelper.UID(guid), type);
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask<DData> GetRoleDuelAsync(string guid)
            {
                return this.GetRoleDuelAsync(RadixHelper.UID(guid));
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask<DData> GetTeamAsync(string guid, TeamType teamType)
            {
                return this.GetTeamAsync(RadixHelper.UID(guid), teamType);
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask<long> GetTeamPowerAsync(string guid, TeamType teamType)
            {
                return this.GetTeamPowerAsync(RadixHelper.UID(guid), teamType);
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask<int> GetIntAttrAsync(string guid, string attrKey)
            {
                return this.GetIntAttrAsync(RadixHelper.UID(guid), attrKey);
            }
            
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask<Fix64> GetAttrAsync(string guid, string attrKey)
            {
                return this.GetAttrAsync(RadixHelper.UID(guid), attrKey);
            }
            #endregion
        }
        
        public partial class GamePlayerApi: IPlayerApi
        {
            /// <summary>
            /// Sends a confirm prompt to the player's owner. On this app it goes to PlayerComponent
            /// directly. Otherwise it is relayed with message id 7024, through the zone for
            /// cross-server apps and through the area for all others.
            /// </summary>
            public override void Confirm(long actorId, string content, params object[] msgArgs)
            {
                int appId = RadixHelper.AppId(actorId);
                // The app id comes from the actorId, so which server handles the call depends only
                // on the actor's id.
                if (appId == App.AppId)
                {
                    PlayerComponentSystem.SendConfirm(SingleComponent<PlayerComponent>.Instance, actorId, content, msgArgs);
                    return;
                }
                
                // Membership in the cross-server set decides the relay; every other remote app
                // falls through to the area relay below.
                if (App.Config.CrossServer.Contains(appId))
                {
                    Api.PostZoneRelay(appId, 7024,
                        MsgArgs.BuildConfirmArgs(actorId, content, msgArgs));
                    return;
                }
                
               Api.PostAreaRelay(appId, 7024,
                    MsgArgs.BuildConfirmArgs(actorId, content, msgArgs));
            }
            
            /// <summary>
            /// Confirm with an extra id and a DData payload. It routes the same way and uses the
            /// same message id, differing only in the arguments it builds.
            /// </summary>
            public override void Confirm(long actorId, int id, DData args, string content, params object[] msgArgs)
            {
                int appId = RadixHelper.AppId(actorId);
                if (appId == App.AppId)
                {
                    PlayerComponentSystem.SendConfirm(SingleComponent<PlayerComponent>.Instance, actorId, id, args, content, msgArgs);
                    return;
                }
                
                if (App.Config.CrossServer.Contains(appId))
                {
                    Api.PostZoneRelay(appId, 7024,
                        MsgArgs.BuildConfirmArgs(actorId, id, args, content, msgArgs));
                    return;
                }
                
                Api.PostAreaRelay(appId, 7024,
                    MsgArgs.BuildConfirmArgs(actorId, id, args, content, msgArgs));
            }
            
            /// <summary>
            /// Reads a player attribute as Fix64. It asks PlayerComponent when the actor lives on
            /// this app, and otherwise sends an awaited relay request with message id 7028 and
            /// reads the int in "value". The result is scaled by the attribute config.
            /// </summary>
            public override async ETTask<Fix64> GetAttrAsync(long actorId, string attrKey)
            {
                var pac = PlayerAttrConfigCategory.Instance.GetConfig(attrKey);
                // An attribute key with no config returns 0 at once, and no local or remote query
                // is made.
                if (pac == null) return (Fix64)0;
                
                Fix64 intAttrCore;
                int appId = RadixHelper.AppId(actorId);
                // Local actors skip the network, and the attribute is read by pac.Id, the same id
                // the remote request sends.
                if (appId == App.AppId)
                {
                    intAttrCore = (Fix64)await PlayerComponentSystem.GetPlayerAttrAsync(SingleComponent<PlayerComponent>.Instance, 
                        actorId, pac.Id);
                }
                else
                {
                    DData result;
                    // Which relay to use follows the same cross-server membership test as Confirm.
                    if (App.Config.CrossServer.Contains(appId))
                    {
                        result = await Api.SendZoneRelay(appId, 7028,
                            MsgArgs.BuildAttrArgs(actorId, pac.Id));
                    }
                    else
                    {
                        result = await Api.SendAreaRelay(appId, 7028,
                            MsgArgs.BuildAttrArgs(actorId, pac.Id));
                    }
                    
                    // The remote side returns an int under "value", which goes through the same
                    // Fix64 conversion as the local path.
                    intAttrCore = (Fix64)result.QueryInt("value");
                }

                // Attributes with IsValue set are returned as they are, and all others are divided
                // by 10000. For example, a raw 2500 becomes 2500 when IsValue is true and 0.25
                // when it is false.
                return pac.IsValue ? intAttrCore : intAttrCore / 10000;
            }
        }
    }
}

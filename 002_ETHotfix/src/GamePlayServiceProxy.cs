/*
 * Game-server side of a play service. Rank operations go to the local rank component, and
 * cross-server and sub-service commands go to the player, mail, log, friend, rank and
 * push-notification systems. It also sends or posts messages through the area server. Send methods
 * use Call, wait for a reply and turn errors into common error responses. Post methods use Send
 * and return nothing. A message addressed to this process's own district skips the network and is
 * invoked in process. Relays carry a target district id and a skip value, with district 0 used for
 * batch sends to many districts.
 */
#nullable enable

using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    // 游戏服服务代理类
    public class GamePlayServiceProxy : APlayServiceProxy
    {
        #region 排行榜服务

        /// <summary>
        /// Each rank method forwards its arguments unchanged to RankComponentSystem on the single
        /// RankComponent instance. A default rankDate or joinTime of 0 is passed through as given.
        /// </summary>
        public override ETTask<bool> TryInsertAsync(int type, int subType, string guid, long score, long rankDate = 0L, long joinTime = 0L)
            => RankComponentSystem.TryInsertAsync(SingleComponent<RankComponent>.Instance, type, subType, guid, score, rankDate, joinTime);

        /// <summary>
        /// Map overloads insert many members at once, keyed by guid, with int or long scores.
        /// </summary>
        public override ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, int> scores, long rankDate = 0L, long joinTime = 0L)
            => RankComponentSystem.TryInsertAsync(SingleComponent<RankComponent>.Instance, type, subType, scores, rankDate, joinTime);

        public override ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, long> scores, long rankDate = 0L, long joinTime = 0L)
            => RankComponentSystem.TryInsertAsync(SingleComponent<RankComponent>.Instance, type, subType, scores, rankDate, joinTime);

        /// <summary>
        /// Parallel lists pair guids with scores by position; joinTimes is optional and may be
        /// null.
        /// </summary>
        public override ETTask<bool> TryInsertAsync(int type, int subType, IList<string> guids, IList<int> scores, IList<int>? joinTimes = null, long rankDate = 0L)
            => RankComponentSystem.TryInsertAsync(SingleComponent<RankComponent>.Instance, type, subType, guids, scores, joinTimes, rankDate);

        /// <summary>
        /// The increment variant returns a long from the rank system rather than a bool.
        /// </summary>
        public override ETTask<long> TryIncrementAsync(int type, int subType, string guid, long score, long rankDate = 0L, long joinTime = 0L)
            => RankComponentSystem.TryIncrementAsync(SingleComponent<RankComponent>.Instance, type, subType, guid, score, rankDate, joinTime);

        public override ETTask<bool> DeleteAsync(int type, int subType, string guid, long rankDate = 0L)
            => RankComponentSystem.DeleteAsync(SingleComponent<RankComponent>.Instance, type, subType, guid, rankDate);

        public override ETTask<bool> DropAsync(int type, int subType, long rankDate = 0L)
            => RankComponentSystem.DropAsync(SingleComponent<RankComponent>.Instance, type, subType, rankDate);

        public override ETTask<int> CountAsync(int type, int subType, long rankDate = 0L)
            => RankComponentSystem.CountAsync(SingleComponent<RankComponent>.Instance, type, subType, rankDate);

        public override ETTask<int> TruncateAsync(int type, int subType, int capacity, long rankDate = 0L)
            => RankComponentSystem.TruncateAsync(SingleComponent<RankComponent>.Instance, type, subType, capacity, rankDate);

        /// <summary>
        /// The guid overload looks up one member's entry; the int overload below looks up whoever
        /// holds a given rank.
        /// </summary>
        public override ETTask<IRankEntry?> QueryAsync(int type, int subType, string guid, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryAsync(SingleComponent<RankComponent>.Instance, type, subType, guid, rankDate, withMember);

        public override ETTask<IRankEntry?> QueryAsync(int type, int subType, int rank, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryAsync(SingleComponent<RankComponent>.Instance, type, subType, rank, rankDate, withMember);

        public override ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(int type, int subType, int from, int count, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryRangeAsync(SingleComponent<RankComponent>.Instance, type, subType, from, count, rankDate, withMember);

        public override ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int type, int subType, long from, long to, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryByScoreAsync(SingleComponent<RankComponent>.Instance, type, subType, from, to, rankDate, withMember);

        public override ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryAroundAsync(SingleComponent<RankComponent>.Instance, type, subType, guid, above, below, rankDate, withMember);

        /// <summary>
        /// balanceType defaults to 0 and is forwarded together with the settlement time.
        /// </summary>
        public override ETTask BalanceRankAsync(int type, int subType, long rankDate, long time, int balanceType = 0)
            => RankComponentSystem.BalanceRankAsync(SingleComponent<RankComponent>.Instance, type, subType, rankDate, time, balanceType);

        #endregion

        #region 跨服调用
        /// <summary>
        /// Cross-server message handlers await the component method and then return the fixed
        /// Success reply. They do not pass on a result from the component.
        /// </summary>
        [ServerCommand(7016)]
        public async ETTask<DData> MSG_G2G_PLAYER_PUSH(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_PLAYER_PUSH(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }

        /// <summary>
        /// The mail handler resolves its component through SingleEntity, while the others here use
        /// SingleComponent.
        /// </summary>
        [ServerCommand(7033)]
        public async ETTask<DData> MSG_G2G_SEND_MAIL(DData args)
        {
            await MailComponentSystem.MSG_G2G_SEND_MAIL(SingleEntity<MailComponent>.Instance, args);
            return Success;
        }

        [ServerCommand(7019)]
        public async ETTask<DData> MSG_G2G_ROLE_MESSAGE(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_ROLE_MESSAGE(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }

        [ServerCommand(7023)]
        public async ETTask<DData> MSG_G2G_ROLE_NOTICE(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_ROLE_NOTICE(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }

        [ServerCommand(7024)]
        public async ETTask<DData> MSG_G2G_ROLE_CONFIRM(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_ROLE_CONFIRM(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }

        [ServerCommand(7025)]
        public async ETTask<DData> MSG_G2G_ROLE_OPTION(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_ROLE_OPTION(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }

        [ServerCommand(7022)]
        public async ETTask<DData> MSG_G2G_LOG_RECORD(DData args)
        {
            await LogRecordComponentSystem.MSG_G2G_LOG_RECORD(SingleComponent<LogRecordComponent>.Instance, args);
            return Success;
        }

        [ServerCommand(7032)]
        public async ETTask<DData> MSG_G2G_CLEAR_LOG_RECORD(DData args)
        {
            await LogRecordComponentSystem.MSG_G2G_CLEAR_LOG_RECORD(SingleComponent<LogRecordComponent>.Instance, args);
            return Success;
        }

        [ServerCommand(7020)]
        public async ETTask<DData> MSG_G2G_HORN_ROLE(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_HORN_ROLE(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }

        [ServerCommand(7021)]
        public async ETTask<DData> MSG_G2G_HORN_SERVER(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_HORN_SERVER(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }

        /// <summary>
        /// Command handlers from here on return the component's own response instead of a fixed
        /// Success.
        /// </summary>
        [ServerCommand(7026)]
        public ETTask<DData> CMD_G2G_ROLE_TEAM(DData args)
            => PlayerComponentSystem.CMD_G2G_ROLE_TEAM(SingleComponent<PlayerComponent>.Instance, args);

        [ServerCommand(7027)]
        public ETTask<DData> CMD_G2G_ROLE_TEAM_POWER(DData args)
            => PlayerComponentSystem.CMD_G2G_ROLE_TEAM_POWER(SingleComponent<PlayerComponent>.Instance, args);

        [ServerCommand(7010)]
        public ETTask<DData> CMD_G2G_QUERY_PALYER(DData args)
            => PlayerComponentSystem.CMD_G2G_QUERY_PALYER(SingleComponent<PlayerComponent>.Instance, args);

        [ServerCommand(7028)]
        public ETTask<DData> CMD_G2G_ROLE_ATTRIB(DData args)
            => PlayerComponentSystem.CMD_G2G_ROLE_ATTRIB(SingleComponent<PlayerComponent>.Instance, args);

        [ServerCommand(7105)]
        public ETTask<DData> CMD_G2G_FRIEND_DUEL(DData args)
            => FriendComponentSystem.CMD_G2G_FRIEND_DUEL(SingleComponent<FriendComponent>.Instance, args);
        #endregion

        #region 跨服调用处理(子服务)
        /// <summary>
        /// Sub-service handlers hand the request straight to the rank component and return its
        /// response.
        /// </summary>
        [ServerCommand(10018)]
        public ETTask<DData> CMD_AS2G_RANK_BALANCE(DData args)
            => RankComponentSystem.CMD_AS2G_RANK_BALANCE(SingleComponent<RankComponent>.Instance, args);

        [ServerCommand(10019)]
        public ETTask<DData> CMD_AS2G_RANK_BALANCE_DIST(DData args)
            => RankComponentSystem.CMD_AS2G_RANK_BALANCE_DIST(SingleComponent<RankComponent>.Instance, args);

        [ServerCommand(10020)]
        public ETTask<DData> CMD_AS2G_RANK_INSERT(DData args)
            => RankComponentSystem.CMD_AS2G_RANK_INSERT(SingleComponent<RankComponent>.Instance, args);

        [ServerCommand(10021)]
        public ETTask<DData> CMD_AS2G_RANK_BATCH_INSERT(DData args)
            => RankComponentSystem.CMD_AS2G_RANK_BATCH_INSERT(SingleComponent<RankComponent>.Instance, args);

        /// <summary>
        /// Reads the target guid, title and content, then pushes a notification to the platform
        /// stored for that user.
        /// </summary>
        [ServerCommand(10026)]
        public async ETTask<DData> CMD_AS2G_PUSHNOTIFACTION(DData args)
        {
            string guid = args.QueryString("guid");
            string title = args.QueryString("title");
            string content = args.QueryString("content");

            // Reads the fbt field of the user's sp hash in the USER Redis store. With no stored
            // value the push is skipped, yet the caller still gets Success.
            string? platform = await Redis.USER.GetHashAsync(RedisConst.GenerateKey(guid, "sp"), "fbt");
            if (string.IsNullOrEmpty(platform))
            {
                return ResponseUtil.Success;
            }

            PushNotificationSystem.PushNotification(SingleComponent<PushNotificationComponent>.Instance, platform, title, content);

            return ResponseUtil.Success;
        }

        #endregion

        #region 同服调用
        /// <summary>
        /// Request and reply call to the area server at Config.Area.InnerIPPort, tagged with this
        /// service's Id and the message id. It returns the decoded reply or a common error, so the
        /// caller gets a DData instead of an exception.
        /// </summary>
        public override async ETTask<DData> SendArea(ushort msgId, DData args)
        {
            Tracer.Area.Trace("Game service({0}) send area command({1}), with args: {2}", Id, this.GetInvokerName(msgId), args);

            try
            {
                var client = App.GetSession(Config.Area.InnerIPPort);
                var response = await client.Call(new AreaServiceRequest()
                {
                    Service = Id,
                    MsgId = msgId,
                    Data = args.ToBytes()
                });
                // A reply with any error code is reduced to Server_Error; the payload is decoded
                // only on success.
                if (response.Error != ErrorCode.ERR_Success)
                {
                    return ResponseUtil.CommonError("Server_Error");
                }
                return DData.FromBytes(((InnerResponse)response).Data);
            }
            catch (ETModel.RpcException e)
            {
                Log.Warning($"Send {this.GetInvokerName(msgId)} error:\n {e}");
                // RPC error codes up to 100000 are reported as connection failures and larger ones
                // as server errors. For example, 100000 gives Server_Connect_Fail and 100001 gives
                // Server_Error.
                var text = e.Error <= 100000 ? "Server_Connect_Fail" : "Server_Error";
                return ResponseUtil.CommonError(text);
            }
            catch (Exception e)
            {
                // Any other exception is logged in full and mapped to Server_Error rather than
                // thrown to the caller.
                Log.Error(e);
                return ResponseUtil.CommonError("Server_Error");
            }
        }

        /// <summary>
        /// Posting counterpart of SendArea: no reply is read and there is no try block, so nothing
        /// here maps errors from Send.
        /// </summary>
        public override void PostArea(ushort msgId, DData args)
        {
            Tracer.Area.Trace("Game service({0}) post area message({1}), with args: {2}", Id, this.GetInvokerName(msgId), args);

            var client = App.GetSession(Config.Area.InnerIPPort);
            client.Send(new AreaServiceMessage
            {
                Service = Id,
                MsgId = msgId,
                Data = args.ToBytes()
            });
        }
        #endregion

        #region 跨服调用
        /// <summary>
        /// Rejects districts that have not joined this service with Server_Join_Area_Error. A call
        /// to this process's own district runs through Invoke. Any other district is relayed
        /// through the area server with skip 0.
        /// </summary>
        public override async ETTask<DData> SendDist(int distId, ushort msgId, DData args)
        {
            if (!Config.IsDistJoin(distId))
            {
                return ResponseUtil.CommonError("Server_Join_Area_Error");
            }
            Tracer.Area.Trace("Game service({0}) send command({2}) to dist {1}, with args: {3}", Id, distId, this.GetInvokerName(msgId), args);

            if (distId == App.DistId)
            {
                return await Invoke(msgId, args);
            }

            return await SendRelay(distId, 0, msgId, args);
        }

        /// <summary>
        /// Batch send to the districts in the service config. The count is Config.Count, minus one
        /// when skip is positive: 3 configured districts with skip 1 gives 2. At zero or below
        /// nothing is sent and an empty dictionary is returned.
        /// </summary>
        public override async ETTask<Dictionary<int, DData>> SendDists(ushort msgId, DData args, int skip = 0)
        {
            var count = Config.Count;
            if (skip > 0)
            {
                count--;
            }
            if (count <= 0)
            {
                return new Dictionary<int, DData>();
            }
            Tracer.Area.Trace("Game service({0}) send batch command({1}), with args: {2}", Id, this.GetInvokerName(msgId), args);
            // The relay targets district 0 and passes skip on. A failed relay returns null rather
            // than an empty dictionary.
            var response = await SendRelay(0, skip, msgId, args);
            if (!response.IsSuccess())
            {
                return null;
            }
            // The as cast yields null when the result entry is missing or is not a Dictionary<int,
            // DData>.
            return response.Query("result") as Dictionary<int, DData>;
        }

        /// <summary>
        /// Unlike SendDist, an unjoined district here is only logged as an error and the message is
        /// dropped.
        /// </summary>
        public override void PostDist(int distId, ushort msgId, DData args)
        {
            if (!Config.IsDistJoin(distId))
            {
                Log.Error($"区组{distId}尚未加入服务({Id})，发送消息{this.GetInvokerName(msgId)}，参数：{args}");
                return; 
            }
            Tracer.Area.Trace("Game service({0}) post message({2}) to dist {1}, with args: {3}", Id, distId, this.GetInvokerName(msgId), args);

            // Coroutine starts Invoke without awaiting it, so PostDist returns before the local
            // handler finishes.
            if (distId == App.DistId)
            {
                // 不考虑时序性，异步执行
                Invoke(msgId, args).Coroutine();
                return;
            }

            PostRelay(distId, 0, msgId, args);
        }

        /// <summary>
        /// Broadcast with district 0. PostDists has no join check of its own and relies on
        /// PostRelay's count check to drop the message when no district would receive it.
        /// </summary>
        public override void PostDists(ushort msgId, DData args, int skip = 0)
        {
            Tracer.Area.Trace("Game service({0}) post batch message({1}), with args: {2}", Id, this.GetInvokerName(msgId), args);

            PostRelay(0, skip, msgId, args);
        }

        /// <summary>
        /// Shared request path for SendDist and SendDists. It maps errors the same way as SendArea
        /// and puts distId and skip into the relay request.
        /// </summary>
        private async ETTask<DData> SendRelay(int distId, int skip, ushort msgId, DData args)
        {
            try
            {
                var client = App.GetSession(Config.Area.InnerIPPort);
                var response = await client.Call(new AreaServiceRelayRequest()
                {
                    DistId = distId,
                    Skip = skip,
                    Service = Id,
                    MsgId = msgId,
                    Data = args.ToBytes()
                });
                if (response.Error != ErrorCode.ERR_Success)
                {
                    return ResponseUtil.CommonError("Server_Error");
                }
                return DData.FromBytes(((InnerResponse)response).Data);
            }
            catch (ETModel.RpcException e)
            {
                Log.Warning($"Send {this.GetInvokerName(msgId)} error:\n {e}");
                var text = e.Error <= 100000 ? "Server_Connect_Fail" : "Server_Error";
                return ResponseUtil.CommonError(text);
            }
            catch (Exception e)
            {
                Log.Error(e);
                return ResponseUtil.CommonError("Server_Error");
            }
        }

        /// <summary>
        /// Same count check as SendDists. Single-district posts use skip 0, so they are dropped
        /// only when Config.Count is zero or less.
        /// </summary>
        private void PostRelay(int distId, int skip, ushort msgId, DData args)
        {
            var count = Config.Count;
            if (skip > 0)
            {
                count--;
            }
            if (count <= 0)
            {
                return;
            }

            var client = App.GetSession(Config.Area.InnerIPPort);
            client.Send(new AreaServiceRelayMessage()
            {
                DistId = distId,
                Skip = skip,
                Service = Id,
                MsgId = msgId,
                Data = args.ToBytes()
            });
        }

        /// <summary>
        /// Checks this process's own district, App.DistId, against the service config through
        /// Config.IsFirstDist.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsFirstDist() => Config.IsFirstDist(App.DistId);
        #endregion
    }
}

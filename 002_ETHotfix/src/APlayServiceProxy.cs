/*
 * Acts as the abstract base for a play-service module proxy. Subclasses supply the rank storage
 * operations and the raw transports (SendDist, SendDists, PostDist, PostDists, SendArea,
 * PostArea), and this class layers convenience overloads on top. Rank overloads without a subType
 * forward with subType 0, and the void variants start the async call with Coroutine and drop its
 * result. Message, log, horn, role, team and attribute helpers turn a guid into an actor id with
 * RadixHelper, build a DData payload through MsgArgs, and route it to the dist server configured
 * for that actor's app id. Initialize copies the config, then scans the runtime type for
 * attributed methods to fill the tables that the two Invoke methods dispatch through.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 对一个使用模块的代理
    /// </summary>
    public abstract class APlayServiceProxy : IPlayServiceProxy
    {
        #region RankService

        /// <summary>
        /// Implemented by the subclass; every single-guid TryInsert overload in this class ends up
        /// here, passing subType 0 when the caller leaves it out, and rankDate and joinTime default
        /// to 0.
        /// </summary>
        public abstract ETTask<bool> TryInsertAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0);

        public abstract ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0);

        public abstract ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0);

        /// <summary>
        /// Batch form taking parallel lists of guids and scores; joinTimes may stay null, and the
        /// wrappers below pass it through unchanged.
        /// </summary>
        public abstract ETTask<bool> TryInsertAsync(int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0);

        /// <summary>
        /// Returns a long rather than a bool; the fire-and-forget TryIncrement wrappers start it
        /// and discard that value.
        /// </summary>
        public abstract ETTask<long> TryIncrementAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0);

        public abstract ETTask<bool> DeleteAsync(int type, int subType, string guid, long rankDate = 0);

        public abstract ETTask<bool> DropAsync(int type, int subType, long rankDate = 0);

        public abstract ETTask<int> CountAsync(int type, int subType, long rankDate = 0);

        /// <summary>
        /// The int result reaches the caller only through the TruncateAsync overload without
        /// subType; the Truncate wrappers drop it.
        /// </summary>
        public abstract ETTask<int> TruncateAsync(int type, int subType, int capacity, long rankDate = 0);

        /// <summary>
        /// The guid and rank lookups are told apart only by the type of the third argument (string
        /// or int); QueryIndexAsync relies on the guid form.
        /// </summary>
        public abstract ETTask<IRankEntry> QueryAsync(int type, int subType, string guid, long rankDate = 0, bool withMember = false);

        public abstract ETTask<IRankEntry> QueryAsync(int type, int subType, int rank, long rankDate = 0, bool withMember = false);

        public abstract ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(int type, int subType, int from, int count, long rankDate = 0, bool withMember = false);

        public abstract ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int type, int subType, long from, long to, long rankDate = 0, bool withMember = false);

        public abstract ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0, bool withMember = false);

        /// <summary>
        /// Unlike the other rank operations, rankDate has no default here and must be supplied
        /// along with time.
        /// </summary>
        public abstract ETTask BalanceRankAsync(int type, int subType, long rankDate, long time, int balanceType = 0);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> TryInsertAsync(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Forwarding with subType 0 keeps a single code path in the subclass for both the
            // typed and untyped forms.
            return TryInsertAsync(type, 0, guid, score, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Coroutine starts the task without awaiting it, so the caller gets no bool back and
            // cannot see whether the insert succeeded.
            TryInsertAsync(type, 0, guid, score, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            TryInsertAsync(type, subType, guid, score, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> TryInsertAsync(int type, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            // Same subType-0 forwarding for the dictionary form, where each key is a guid and each
            // value its int score.
            return TryInsertAsync(type, 0, scores, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            TryInsertAsync(type, subType, scores, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            TryInsertAsync(type, 0, scores, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> TryInsertAsync(int type, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            // The long-valued dictionary resolves to its own abstract overload, so int and long
            // score maps never share an implementation.
            return TryInsertAsync(type, 0, scores, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            TryInsertAsync(type, subType, scores, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            TryInsertAsync(type, 0, scores, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> TryInsertAsync(int type, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            // The list form takes joinTimes before rankDate, the reverse of the single-guid form,
            // and the arguments are forwarded in that same order.
            return TryInsertAsync(type, 0, guids, scores, joinTimes, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            TryInsertAsync(type, subType, guids, scores, joinTimes, rankDate).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            TryInsertAsync(type, 0, guids, scores, joinTimes, rankDate).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<long> TryIncrementAsync(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Forwards with subType 0 and hands back the long result of the abstract increment
            // unchanged.
            return TryIncrementAsync(type, 0, guid, score, rankDate, joinTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryIncrement(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Fire-and-forget: the returned long is lost, so callers that need the new value must
            // use TryIncrementAsync.
            TryIncrementAsync(type, 0, guid, score, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryIncrement(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            TryIncrementAsync(type, subType, guid, score, rankDate, joinTime).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> DeleteAsync(int type, string guid, long rankDate = 0)
        {
            // Deletes a single guid's entry under subType 0; the bool comes straight from the
            // abstract DeleteAsync.
            return DeleteAsync(type, 0, guid, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Delete(int type, string guid, long rankDate = 0)
        {
            DeleteAsync(type, 0, guid, rankDate).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Delete(int type, int subType, string guid, long rankDate = 0)
        {
            DeleteAsync(type, subType, guid, rankDate).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> DropAsync(int type, long rankDate = 0)
        {
            // Drop takes no guid, so it acts on the whole board identified by type, subType 0 and
            // rankDate.
            return DropAsync(type, 0, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Drop(int type, long rankDate = 0)
        {
            DropAsync(type, 0, rankDate).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Drop(int type, int subType, long rankDate = 0)
        {
            DropAsync(type, subType, rankDate).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<int> CountAsync(int type, long rankDate = 0)
        {
            return CountAsync(type, 0, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<int> TruncateAsync(int type, int capacity, long rankDate = 0)
        {
            // The subType-0 form keeps the capacity argument in the same position it has in the
            // abstract method.
            return TruncateAsync(type, 0, capacity, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Truncate(int type, int subType, int capacity, long rankDate = 0)
        {
            TruncateAsync(type, subType, capacity, rankDate).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Truncate(int type, int capacity, long rankDate = 0)
        {
            TruncateAsync(type, 0, capacity, rankDate).Coroutine();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IRankEntry> QueryAsync(int type, string guid, long rankDate = 0, bool withMember = false)
        {
            return QueryAsync(type, 0, guid, rankDate, withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<int> QueryIndexAsync(int type, string guid, long rankDate = 0)
        {
            // Forwards to the subType overload below, which derives the index from a full entry
            // lookup.
            return QueryIndexAsync(type, 0, guid, rankDate);
        }

        public async ETTask<int> QueryIndexAsync(int type, int subType, string guid, long rankDate = 0)
        {
            // withMember is left at its default false, since only the rank is read from the entry.
            var entry = await QueryAsync(type, subType, guid, rankDate);

            // A missing entry yields 0, so 0 means the guid has no place on the board; an entry
            // with Rank 5 yields 5.
            return entry == null ? 0 : entry.Rank;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IRankEntry> QueryAsync(int type, int rank, long rankDate = 0, bool withMember = false)
        {
            return QueryAsync(type, 0, rank, rankDate, withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(int type, int from, int count, long rankDate = 0, bool withMember = false)
        {
            return QueryRangeAsync(type, 0, from, count, rankDate, withMember);
        }

        public async ETTask<RankRecord[]> QueryRecordsAsync(int type, int from, int count, long rankDate = 0)
        {
            // withMember stays false, so the entries come back without member data.
            var entries = await QueryRangeAsync(type, 0, from, count, rankDate);

            // The as cast gives null instead of throwing when the sequence returned by
            // QueryRangeAsync is not a RankRecord array.
            return entries as RankRecord[];
        }

        public async ETTask<RankRecord[]> QueryRecordsAsync(int type, int subType, int from, int count, long rankDate = 0)
        {
            // Same as the subType-0 form above, with the caller's subType passed through.
            var entries = await QueryRangeAsync(type, subType, from, count, rankDate);

            return entries as RankRecord[];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<RankRecord[]> QueryTopRecordsAsync(int type, int count, long rankDate = 0)
        {
            // Passes 1 as from with the requested count, so the range starts at rank 1; for
            // example count 10 asks for from 1, count 10.
            return QueryRecordsAsync(type, 0, 1, count, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<RankRecord[]> QueryTopRecordsAsync(int type, int subType, int count, long rankDate = 0)
        {
            return QueryRecordsAsync(type, subType, 1, count, rankDate);
        }

        public async ETTask<RankMember[]> QueryMembersAsync(int type, int from, int count, long rankDate = 0)
        {
            // withMember is passed as true here, the only difference from QueryRecordsAsync
            // besides the target array type.
            var entries = await QueryRangeAsync(type, 0, from, count, rankDate, true);

            // As with records, the as cast yields null when the returned sequence is not a
            // RankMember array.
            return entries as RankMember[];
        }

        public async ETTask<RankMember[]> QueryMembersAsync(int type, int subType, int from, int count, long rankDate = 0)
        {
            var entries = await QueryRangeAsync(type, subType, from, count, rankDate, true);

            return entries as RankMember[];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<RankMember[]> QueryTopMembersAsync(int type, int count, long rankDate = 0)
        {
            // Top-members shorthand: subType 0, from 1, and the caller's count.
            return QueryMembersAsync(type, 0, 1, count, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<RankMember[]> QueryTopMembersAsync(int type, int subType, int count, long rankDate = 0)
        {
            return QueryMembersAsync(type, subType, 1, count, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int type, long from, long to, long rankDate = 0, bool withMember = false)
        {
            return QueryByScoreAsync(type, 0, from, to, rankDate, withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, string guid, int above, int below, long rankDate = 0, bool withMember = false)
        {
            return QueryAroundAsync(type, 0, guid, above, below, rankDate, withMember);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryRecordsAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0)
        {
            // Unlike the record and member range queries, these around-queries return the raw
            // IEnumerable without any cast; the record forms keep withMember false.
            return QueryAroundAsync(type, subType, guid, above, below, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryRecordsAroundAsync(int type, string guid, int above, int below, long rankDate = 0)
        {
            return QueryAroundAsync(type, 0, guid, above, below, rankDate);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryMembersAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0)
        {
            // The member around-queries differ from the record ones only by passing true for
            // withMember.
            return QueryAroundAsync(type, subType, guid, above, below, rankDate, true);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryMembersAroundAsync(int type, string guid, int above, int below, long rankDate = 0)
        {
            return QueryAroundAsync(type, 0, guid, above, below, rankDate, true);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask BalanceRankAsync(int type, long rankDate, long time, int balanceType = 0)
        {
            // Forwards with subType 0; rankDate and time remain required.
            return BalanceRankAsync(type, 0, rankDate, time, balanceType);
        }

        #endregion

        #region Message

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SendMessage(string guid, ushort msgId, DData args)
        {
            // The guid overload converts to an actor id with RadixHelper.UID and defers to the
            // long overload, so routing lives in one place.
            SendMessage(RadixHelper.UID(guid), msgId, args);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SendMessage(long actorId, ushort msgId, DData args)
        {
            // PostDist(long) resolves the dist server from the actor's app id; if no server is
            // configured, nothing is sent and nothing is logged.
            PostDist(actorId, 7019, MsgArgs.BuildMessageArgs(actorId, msgId, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Notice(string guid, string content, params object[] msgArgs)
        {
            Notice(RadixHelper.UID(guid), content, msgArgs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Notice(long actorId, string content, params object[] msgArgs)
        {
            // Notice goes through the same actor-based PostDist path, with content and format
            // arguments packed by MsgArgs.BuildNoticeArgs.
            PostDist(actorId, 7023, MsgArgs.BuildNoticeArgs(actorId, content, msgArgs));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Confirm(string guid, string content, params object[] msgArgs)
        {
            Confirm(RadixHelper.UID(guid), content, msgArgs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Confirm(long actorId, string content, params object[] msgArgs)
        {
            // Confirm shares message id 7024 with the overload below, and both build their payload
            // through MsgArgs.BuildConfirmArgs.
            PostDist(actorId, 7024, MsgArgs.BuildConfirmArgs(actorId, content, msgArgs));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Confirm(string guid, int id, DData args, string content, params object[] msgArgs)
        {
            Confirm(RadixHelper.UID(guid), id, args, content, msgArgs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Confirm(long actorId, int id, DData args, string content, params object[] msgArgs)
        {
            PostDist(actorId, 7024, MsgArgs.BuildConfirmArgs(actorId, content, msgArgs));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Option(string guid, int id, DData args, string content, params object[] msgArgs)
        {
            // The guid overload converts to an actor id and forwards every other argument
            // unchanged.
            Option(RadixHelper.UID(guid), id, args, content, msgArgs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Option(long actorId, int id, DData args, string content, params object[] msgArgs)
        {
            // Option is the only prompt here whose payload builder receives the id and args
            // values.
            PostDist(actorId, 7025, MsgArgs.BuildOptionArgs(actorId, id, args, content, msgArgs));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Push(string guid, string type, DData args)
        {
            // The guid is kept as given and only its app id is derived for routing.
            PushRoleCore(RadixHelper.AppId(guid), guid, type, args);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Push(long actorId, string type, DData args)
        {
            // The actor id overload derives both the app id and the guid string from the same
            // actor id before reaching PushRoleCore.
            PushRoleCore(RadixHelper.AppId(actorId), RadixHelper.UID(actorId), type, args);
        }

        private void PushRoleCore(int appId, string guid, string type, DData args)
        {
            // Pushes go through SendAreaRelayAsync rather than PostDist so that a failed delivery
            // is recorded under TrackerMessage.PushRole; Coroutine leaves the caller unblocked.
            SendAreaRelayAsync(TrackerMessage.PushRole, appId, 7016, MsgArgs.BuildPushArgs(guid, type, args)).Coroutine();
        }

        /// <summary>
        /// Sends args to the dist server of appId, awaits the reply, and records non-successful
        /// replies in the message tracker; every failure path logs or records instead of throwing,
        /// since nothing awaits this ETVoid.
        /// </summary>
        private async ETVoid SendAreaRelayAsync(TrackerMessage type, int appId, ushort msgId, DData args)
        {
            var server = GameServerConfigCategory.Instance.Get(appId);
            // An unknown appId stops here with a log line, before any send is attempted, and
            // nothing is recorded in the tracker.
            if (server == null)
            {
                Log.EventRed($"[{type}] 目标服务器不存在({appId}/{args})");

                return;
            }

            try
            {
                // SendDist(int) is the abstract transport, so the dist id from the config is used
                // directly without another lookup.
                var resp = await SendDist(server.DistId, msgId, args);
                if (!ErrType.IsSuccess(resp))
                {
                    // A reply that ErrType.IsSuccess rejects is stored in the
                    // MessageTrackerComponent singleton together with the type, appId and original
                    // args.
                    MessageTrackerSystem.Record(SingleComponent<MessageTrackerComponent>.Instance, type, appId, args, true);
                }
            }
            catch (Exception e)
            {
                // Exceptions from the send are logged only; they are not recorded in the tracker
                // the way failed replies are.
                Log.EventRed($"[{type}] 消息发送异常({appId}/{args})\n{e}");
            }
        }

        #endregion

        #region LogRecord

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void LogRecord(string type, string guid, params object[] args)
        {
            // Converts the guid to an actor id so the record is routed to that actor's dist
            // server.
            LogRecord(type, RadixHelper.UID(guid), args);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void LogRecord(string type, long actorId, params object[] args)
        {
            PostDist(actorId, 7022, MsgArgs.BuildLogRecordSendArgs(type, actorId, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void LogRecordServer(string type, params object[] args)
        {
            // Uses PostDists with its default skip of 0 instead of routing by an actor; the
            // payload comes from the builder overload that takes no actor id.
            PostDists(7022, MsgArgs.BuildLogRecordSendArgs(type, args));
        }

        public void ClearLogRecordServer(string type, bool keepVersion = true)
        {
            // Passes 0 and keepVersion to the clear builder; keepVersion defaults to true.
            PostDists(7032, MsgArgs.BuildLogRecordClearArgs(type, 0, keepVersion));
        }

        #endregion

        #region Horn

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Horn(HornType type, string guid, params object[] args)
        {
            Horn(type, RadixHelper.UID(guid), args);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Horn(HornType type, long actorId, params object[] args)
        {
            // Actor-targeted horns are posted to that actor's dist server with the actor id packed
            // into the payload.
            PostDist(actorId, 7020, MsgArgs.BuildHornArgs(type, actorId, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void HornServer(HornType type, params object[] args)
        {
            // Horns with no actor use PostDists and a different message id from the actor-targeted
            // form.
            PostDists(7021, MsgArgs.BuildHornArgs(type, args));
        }

        #endregion

        #region Role

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<DData> GetRoleInfoAsync(string guid, int type)
        {
            return GetRoleInfoAsync(RadixHelper.UID(guid), type);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<DData> GetRoleInfoAsync(long actorId, int type)
        {
            // Returns the raw response DData; when no server is configured for the actor's app,
            // this is the Server_Dist_Null error response from SendDist(long).
            return SendDist(actorId, 7010, MsgArgs.BuildRoleInfoArgs(actorId, type));
        }

        #endregion

        #region Team

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<DData> GetTeamAsync(string guid, TeamType teamType)
        {
            return GetTeamAsync(RadixHelper.UID(guid), teamType);
        }

        public async ETTask<DData> GetTeamAsync(long actorId, TeamType teamType)
        {
            // Team data and team power use separate message ids but build their request with the
            // same MsgArgs.BuildTeamArgs call.
            var respDat = await SendDist(actorId, 7026, MsgArgs.BuildTeamArgs(actorId, teamType));

            // Only the "data" child of the response is handed back, not the response itself.
            return respDat.QueryData("data");
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<long> GetTeamPowerAsync(string guid, TeamType teamType)
        {
            return GetTeamPowerAsync(RadixHelper.UID(guid), teamType);
        }

        public async ETTask<long> GetTeamPowerAsync(long actorId, TeamType teamType)
        {
            var respDat = await SendDist(actorId, 7027, MsgArgs.BuildTeamArgs(actorId, teamType));

            // The power value is read from the "power" key of the response.
            return respDat.QueryLong("power");
        }

        #endregion

        #region Attr

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<int> GetIntAttrAsync(string guid, string attrKey)
        {
            return GetIntAttrAsync(RadixHelper.UID(guid), attrKey);
        }

        public async ETTask<int> GetIntAttrAsync(long actorId, string attrKey)
        {
            // Resolves the attribute key to its config so that the numeric config.Id, not the key
            // string, is sent.
            var config = PlayerAttrConfigCategory.Instance.GetConfig(attrKey);
            // An unknown key returns 0 without sending any request.
            if (config == null)
            {
                return 0;
            }

            var respDat = await SendDist(actorId, 7028, MsgArgs.BuildAttrArgs(actorId, config.Id));

            // The value is read from the "value" key of the response.
            return respDat.QueryInt("value");
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<Fix64> GetAttrAsync(string guid, string attrKey)
        {
            return GetAttrAsync(RadixHelper.UID(guid), attrKey);
        }

        public async ETTask<Fix64> GetAttrAsync(long actorId, string attrKey)
        {
            var config = PlayerAttrConfigCategory.Instance.GetConfig(attrKey);
            if (config == null)
            {
                // An unknown key yields Fix64 zero without a request, matching GetIntAttrAsync.
                return (Fix64)0;
            }

            var respDat = await SendDist(actorId, 7028, MsgArgs.BuildAttrArgs(actorId, config.Id));
            var value = respDat.QueryInt("value");

            // When IsValue is false the int is divided by 10000 before conversion, using integer
            // division: 25000 gives 2, and 9999 gives 0.
            return (Fix64)(config.IsValue ? value : value / 10000);
        }

        #endregion

        /// <summary>
        /// A single static instance shared by every proxy subclass.
        /// </summary>
        protected static readonly DData Success = new DData();

        /// <summary>
        /// The getter has no setter or backing assignment here, so it returns null unless a
        /// subclass overrides it.
        /// </summary>
        public virtual IPlayService Provider { get; }

        public PlayServiceConfig Config { get; protected set; }

        /// <summary>
        /// Id, No and Service are copied from the PlayServiceConfig in Initialize and stay at 0
        /// before that.
        /// </summary>
        public int Id { get; protected set; }
        public int No { get; protected set; }
        public int Service { get; protected set; }

        /// <summary>
        /// Sets the config fields first, so handler registration and OnInitialized overrides can
        /// read Id, No, Config and Service. Every table entry is added with Dictionary.Add, so a
        /// second Initialize on the same instance throws once an attributed method is found.
        /// </summary>
        public void Initialize(PlayServiceConfig config)
        {
            Id = config.Id;
            No = config.No;
            Config = config;
            Service = config.Service;

            RegisterHandlers();
            OnInitialized();
        }

        public void RegisterHandlers()
        {
            // Computed once per scan; role commands are registered only when the running app type
            // includes AppType.Role.
            var isRolePro = AppTypeHelper.Is(App.AppType, AppType.Role);

            var hfType = typeof(Func<DData, ETTask<DData>>);
            var rfType = typeof(Func<Role, DData, ETTask<DData>>);
            var attrType = typeof(MethodAttribute);

            // GetType returns the runtime subclass, so methods declared in subclasses are found
            // with the flags in Reflection.BindingPublicInvoker.
            var methods = GetType().GetMethods(Reflection.BindingPublicInvoker);
            foreach (var method in methods)
            {
                // IsDefined also matches derived attribute types, so ServerCommandAttribute and
                // RoleCommandAttribute methods both pass this filter.
                if (!method.IsDefined(attrType, true))
                {
                    continue;
                }

                var hAttr = method.GetCustomAttribute<ServerCommandAttribute>();
                if (hAttr != null)
                {
                    // The method must match Func<DData, ETTask<DData>> or CreateDelegate throws;
                    // two methods with the same MsgId make Add throw.
                    m_Invokers.Add(hAttr.MsgId, Delegate.CreateDelegate(hfType, this, method) as Func<DData, ETTask<DData>>);
                    // Stores a display name for tracing, for example msgId 12 on a method named
                    // Ping gives "12/Ping".
                    m_InvokerNames.Add(hAttr.MsgId, $"{hAttr.MsgId}/{method.Name}");
                }

                // Outside Role apps, RoleCommandAttribute methods are skipped and m_Commands stays
                // empty.
                if (isRolePro)
                {
                    var rAttr = method.GetCustomAttribute<RoleCommandAttribute>();
                    if (rAttr != null)
                    {
                        // The method must match Func<Role, DData, ETTask<DData>>; the delegate is
                        // bound to this instance.
                        m_Commands.Add(rAttr.MsgId, Delegate.CreateDelegate(rfType, this, method) as Func<Role, DData, ETTask<DData>>);
                        // Also registers the command with the CommandComponent singleton under the
                        // attribute's category, using the same "msgId/methodName" naming.
                        RoleCommandSystem.Register(SingleComponent<CommandComponent>.Instance, rAttr.Category, rAttr.MsgId, $"{rAttr.MsgId}/{method.Name}");
                    }
                }
            }
        }

        /// <summary>
        /// Runs after handler registration, so overrides see the tables already filled.
        /// </summary>
        protected virtual void OnInitialized()
        {

        }

        /// <summary>
        /// The lifecycle hooks do nothing by default; subclasses override the ones they need.
        /// </summary>
        public virtual async ETTask LoadAsync()
        {
        }

        public virtual async ETTask UnloadAsync()
        {
        }

        public virtual async ETTask ResetAsync()
        {
        }

        public virtual void Reload()
        {

        }

        public virtual void Start()
        {

        }

        /// <summary>
        /// Dispatches a server command by msgId through m_Invokers; an unregistered id returns the
        /// Server_Command_Missing error instead of throwing.
        /// </summary>
        public async ETTask<DData> Invoke(ushort msgId, DData args)
        {
            if (!m_Invokers.TryGetValue(msgId, out Func<DData, ETTask<DData>> invoker))
            {
                return ResponseUtil.CommonError("Server_Command_Missing");
            }

            // Traces the service Id, the registered "msgId/methodName" and the args before running
            // the handler.
            Tracer.Area.Trace("Service({0}) handle invoker({1}), with args: {2}", Id, GetInvokerName(msgId), args);

            return await invoker.Invoke(args);
        }

        /// <summary>
        /// Dispatches a role command through m_Commands; outside Role apps the table stays empty
        /// unless a subclass fills it, so the missing-command error is returned.
        /// </summary>
        public async ETTask<DData> Invoke(ushort msgId, Role role, DData args)
        {
            if (!m_Commands.TryGetValue(msgId, out Func<Role, DData, ETTask<DData>> command))
            {
                return ResponseUtil.CommonError("Server_Command_Missing");
            }

            return await command.Invoke(role, args);
        }

        /// <summary>
        /// Falls back to "msgId/unknow" for ids without a registered name, for example 12 gives
        /// "12/unknow".
        /// </summary>
        protected string GetInvokerName(ushort msgId)
        {
            if (m_InvokerNames.TryGetValue(msgId, out string name))
            {
                return name;
            }

            return $"{msgId}/unknow";
        }

        #region Server

        /// <summary>
        /// The transports that subclasses must supply; the guid and actor overloads below resolve a
        /// dist id and then call these.
        /// </summary>
        public abstract ETTask<DData> SendDist(int distId, ushort msgId, DData args);

        public abstract ETTask<Dictionary<int, DData>> SendDists(ushort msgId, DData args, int skip = 0);

        public abstract void PostDist(int distId, ushort msgId, DData args);

        public abstract void PostDists(ushort msgId, DData args, int skip = 0);

        public abstract ETTask<DData> SendArea(ushort msgId, DData args);

        public abstract void PostArea(ushort msgId, DData args);

        /// <summary>
        /// Looks up the game server by the app id in the guid and sends to its dist id; an unknown
        /// app returns the Server_Dist_Null error response.
        /// </summary>
        public async ETTask<DData> SendDist(string guid, ushort msgId, DData args)
        {
            var server = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(guid));
            if (server == null)
            {
                return ResponseUtil.CommonError("Server_Dist_Null");
            }

            return await SendDist(server.DistId, msgId, args);
        }

        /// <summary>
        /// Same routing as the guid form, with the app id taken from the actor id.
        /// </summary>
        public async ETTask<DData> SendDist(long actorId, ushort msgId, DData args)
        {
            var server = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(actorId));
            if (server == null)
            {
                return ResponseUtil.CommonError("Server_Dist_Null");
            }

            return await SendDist(server.DistId, msgId, args);
        }

        /// <summary>
        /// The post forms have no reply to carry an error, so an unknown app drops the message
        /// silently.
        /// </summary>
        public void PostDist(string guid, ushort msgId, DData args)
        {
            var server = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(guid));
            if (server == null)
            {
                return;
            }

            PostDist(server.DistId, msgId, args);
        }

        public void PostDist(long actorId, ushort msgId, DData args)
        {
            var server = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(actorId));
            if (server == null)
            {
                return;
            }

            PostDist(server.DistId, msgId, args);
        }

        #endregion

        /// <summary>
        /// Server command handlers keyed by msgId, filled by RegisterHandlers and read by
        /// Invoke(msgId, args).
        /// </summary>
        protected readonly Dictionary<ushort, Func<DData, ETTask<DData>>> m_Invokers = new Dictionary<ushort, Func<DData, ETTask<DData>>>();

        /// <summary>
        /// Trace names for the handlers above, read through GetInvokerName.
        /// </summary>
        protected readonly Dictionary<ushort, string> m_InvokerNames = new Dictionary<ushort, string>();

        /// <summary>
        /// Role command handlers keyed by msgId, filled only in Role apps and read by Invoke(msgId,
        /// role, args).
        /// </summary>
        protected readonly Dictionary<ushort, Func<Role, DData, ETTask<DData>>> m_Commands = new Dictionary<ushort, Func<Role, DData, ETTask<DData>>>();

        #region 方法拦截器

        /// <summary>
        /// Base marker that RegisterHandlers checks first; only methods carrying it or a derived
        /// attribute are inspected further.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method, Inherited = true)]
        protected class MethodAttribute : Attribute
        {
            public MethodAttribute()
            {
            }
        }

        /// <summary>
        /// Maps a method to a server command msgId; the method becomes a Func&lt;DData,
        /// ETTask&lt;DData&gt;&gt; handler.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method)]
        protected class ServerCommandAttribute : MethodAttribute
        {
            public readonly ushort MsgId;

            public ServerCommandAttribute(ushort msgId)
            {
                MsgId = msgId;
            }
        }

        /// <summary>
        /// Maps a method to a role command msgId and category; it is registered only when the app
        /// type includes Role.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method, Inherited = true)]
        protected class RoleCommandAttribute : MethodAttribute
        {
            public readonly ushort MsgId;
            public readonly ushort Category;

            public RoleCommandAttribute(ushort category, ushort msgId)
            {
                Category = category;
                MsgId = msgId;
            }
        }

        #endregion
    }
}

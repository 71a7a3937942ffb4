/*
 * Handles guilds for a LegionComponent: boss damage leaderboards kept in Redis sorted sets, client
 * command handlers (CMD_*) that check a role's request and then either act on a Legion this server
 * owns or forward the request with SendMaster to the owning server, and the CMD_G2G/MSG_G2G
 * handlers that do the forwarded work. Owned legions live in self.Legions, and legions owned
 * elsewhere are cached in self.Replicas and reached through GetZoneLegionAsync. Changed legions
 * gathered in self.Dirties are synced, flushed and saved in LateUpdate, and Unload keeps recycling
 * until no legion is left. Check* methods return null to mean success and otherwise an error key,
 * which the handlers wrap with ResponseUtil.CommonError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public static partial class LegionSystem
    {
        #region boss
        /// <summary>
        /// Builds the Redis key of one boss leaderboard. For example, legion "abc" with difficulty
        /// 3 gives "abc:boss:3". Every per-difficulty boss rank read and write below goes through
        /// this key, so changing the format would orphan scores already stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string BossTopKey(string legion, int difficulty)
        {
            return $"{legion}:boss:{difficulty}";
        }
        /// <summary>
        /// Pattern form that matches the keys of every difficulty of one legion, e.g. "abc:boss:*".
        /// It is used only by the legion-wide DropBossRankAsync, which hands it to
        /// RemoveByRegexAsync.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static string BossTopKey(string legion)
        {
            return legion + ":boss:*";
        }
        /// <summary>
        /// Fire-and-forget form. Coroutine starts the async increment and throws away the resulting
        /// score, so callers of this overload never see the new total or a failed write.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void IncrementBossRank(this LegionComponent self, string legion, int difficulty, string role, long damage)
        {
            self.IncrementBossRankAsync(legion, difficulty, role, damage).Coroutine();
        }
        /// <summary>
        /// Adds damage to the role's score in the sorted set of that difficulty, so repeated fights
        /// add up. The long in the returned task is whatever SafeIncrementItemInSortedSetAsync
        /// reports back.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<long> IncrementBossRankAsync(this LegionComponent self, string legion, int difficulty, string role, long damage)
        {
            return Redis.COMMON.SafeIncrementItemInSortedSetAsync(LegionSystem.BossTopKey(legion, difficulty), role, damage);
        }

        /// <summary>
        /// Fire-and-forget form of InsertBossRankAsync. The bool result is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void InsertBossRank(this LegionComponent self, string legion, int difficulty, string role, long damage)
        {
            self.InsertBossRankAsync(legion, difficulty, role, damage).Coroutine();
        }
        /// <summary>
        /// Unlike the increment variant above, this writes damage as the role's score through
        /// SafeAddItemToSortedSetAsync instead of adding it to the previous value.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<bool> InsertBossRankAsync(this LegionComponent self, string legion, int difficulty, string role, long damage)
        {
            return Redis.COMMON.SafeAddItemToSortedSetAsync(LegionSystem.BossTopKey(legion, difficulty), role, damage);
        }

        /// <summary>
        /// Bulk form: every role-to-damage pair in scores is written to one difficulty's set in a
        /// single call. The returned long comes from SafeAddRangeToSortedSetAsync.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<long> InsertBossRankAsync(this LegionComponent self, string legion, int difficulty, Dictionary<string, long> scores)
        {
            return Redis.COMMON.SafeAddRangeToSortedSetAsync(LegionSystem.BossTopKey(legion, difficulty), scores);
        }

        /// <summary>
        /// Fire-and-forget removal of one role from one difficulty's leaderboard.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void DeleteBossRank(this LegionComponent self, string legion, int difficulty, string role)
        {
            self.DeleteBossRankAsync(legion, difficulty, role).Coroutine();
        }
        /// <summary>
        /// Removes only this role's member from the sorted set. Other roles and other difficulties
        /// are untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<bool> DeleteBossRankAsync(this LegionComponent self, string legion, int difficulty, string role)
        {
            return Redis.COMMON.RemoveItemFromSortedSetAsync(LegionSystem.BossTopKey(legion, difficulty), role);
        }

        /// <summary>
        /// Fire-and-forget deletion of one difficulty's whole leaderboard.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void DropBossRank(this LegionComponent self, string legion, int difficulty)
        {
            self.DropBossRankAsync(legion, difficulty).Coroutine();
        }
        /// <summary>
        /// Deletes the whole key of one difficulty, which clears every role's score at that
        /// difficulty at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<bool> DropBossRankAsync(this LegionComponent self, string legion, int difficulty)
        {
            return Redis.COMMON.RemoveKeyAsync(LegionSystem.BossTopKey(legion, difficulty));
        }

        /// <summary>
        /// Fire-and-forget deletion of the boss leaderboards of every difficulty of a legion.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void DropBossRank(this LegionComponent self, string legion)
        {
            self.DropBossRankAsync(legion).Coroutine();
        }
        /// <summary>
        /// Uses the wildcard key, so every "legion:boss:&lt;difficulty&gt;" key is removed however
        /// many difficulties exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask DropBossRankAsync(this LegionComponent self, string legion)
        {
            return Redis.COMMON.RemoveByRegexAsync(LegionSystem.BossTopKey(legion));
        }

        /// <summary>
        /// Returns the member count of one leaderboard, narrowed from long to int.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static async ETTask<int> CountBossRankAsync(this LegionComponent self, string legion, int difficulty)
        {
            return (int)await Redis.COMMON.GetSortedSetCountAsync(LegionSystem.BossTopKey(legion, difficulty));
        }

        // 查询指定角色的公会boss排名
        public static async ETTask<int> QueryBossRankIndexAsync(this LegionComponent self, string legion, int difficulty, string role)
        {
            // Turns the entry into a 1-based rank. A role with no score gets 0, so callers must
            // read 0 as "unranked" and not as a position.
            var entry = await self.QueryBossRankAsync(legion, difficulty, role);

            return entry == null ? 0 : entry.Rank;
        }

        // 查询指定角色的公会boss排名信息和成员信息
        public static async ETTask<IRankEntry> QueryBossRankAsync(this LegionComponent self, string legion, int difficulty, string role, bool withMember = false)
        {
            // With withMember set, QueryAsync builds a RankMember, so the cast below succeeds.
            // Without it, a RankRecord is returned and the figure lookup is skipped.
            IRankEntry entry = await QueryAsync(LegionSystem.BossTopKey(legion, difficulty), role, withMember);
            // Fills name, icon and other display fields from the role's figure. If no figure is
            // found, the entry keeps only its guid, score and rank.
            if (withMember && entry != null) await ResolveAsync(entry as RankMember);

            return entry;
        }

        // 查询排名为特定排名的角色的公会boss排名
        public static async ETTask<IRankEntry> QueryBossRankAsync(this LegionComponent self, string legion, int difficulty, int rank, bool withMember = false)
        {
            // rank is 1-based: rank 1 reads the highest score, because QueryAsync reads the set in
            // descending order at index rank - 1.
            IRankEntry entry = await QueryAsync(LegionSystem.BossTopKey(legion, difficulty), rank, withMember);
            if (withMember && entry != null) await ResolveAsync(entry as RankMember);

            return entry;
        }

        // 查询公会boss排名特定范围的角色
        public static async ETTask<RankRecord[]> QueryBossRankRecordsAsync(this LegionComponent self, string legion, int difficulty, int from, int count)
        {
            // withMember is false, so the sequence under the interface is the RankRecord[] built
            // by CreateRankRecords and this cast yields it. An empty range gives null.
            var entries = await QueryBossRankAsync(legion, difficulty, from, count, false);

            return entries as RankRecord[];
        }

        // 查询公会boss排名特定范围的角色以及角色信息
        public static async ETTask<RankMember[]> QueryBossRankMembersAsync(this LegionComponent self, string legion, int difficulty, int from, int count)
        {
            // withMember is true, so the sequence is the RankMember[] from CreateRankMembers,
            // already filled with figure data. An empty range gives null.
            var entries = await QueryBossRankAsync(legion, difficulty, from, count, true);

            return entries as RankMember[];
        }

        // 查询公会boss排名前几的角色信息
        public static ETTask<DData> QueryBossTopAsync(this LegionComponent self, string legion, int difficulty, int count, string me = null)
        {
            // A top query is a range query that starts at rank 1. When me is given, the result
            // also holds the caller's own entry under "mine".
            return self.QueryBossRankWithMeAsync(legion, difficulty, 1, count, me);
        }

        // 查询公会boss排名特定范围的角色信息
        public static ETTask<DData> QueryBossTopRangeAsync(this LegionComponent self, string legion, int difficulty, int from, int count, string me = null)
        {
            // Same as QueryBossTopAsync but starts at a chosen 1-based rank instead of 1.
            return self.QueryBossRankWithMeAsync(legion, difficulty, from, count, me);
        }

        private static async ETTask<IEnumerable<IRankEntry>> QueryBossRankAsync(string legion, int difficulty, int from, int count, bool withMember)
        {
            // Turns the 1-based from into the 0-based start index from - 1, and passes from +
            // count - 1 as the end index. For example, from = 1 and count = 80 become 0 and 80.
            var list = await QueryAsync(BossTopKey(legion, difficulty), from - 1, from + count - 1, withMember);
            // Figure data for the whole page is fetched in one batch through
            // Api.Figure.ResolveAsync instead of one lookup per member.
            if (withMember && list != null) await ResolveAsync(list as RankMember[]);

            return list;
        }

        private static async ETTask<DData> QueryBossRankWithMeAsync(this LegionComponent self, string legion, int difficulty, int from, int count, string me)
        {
            // Capacity 2 matches the two keys this method can set: "list" and "mine".
            DData result = new DData(2);
            // Always loads members with figure data, because both "list" and "mine" go to clients
            // for display.
            var list = await QueryBossRankAsync(legion, difficulty, from, count, true);
            if (list != null)
            {
                result.Set("list", list);
                // The caller's entry is looked for in the page first, so a caller already on the
                // page costs no extra Redis calls.
                if (!string.IsNullOrEmpty(me))
                {
                    bool has = false;
                    // Matches on Guid. The first hit is stored as "mine" and the scan stops.
                    foreach (var item in list)
                    {
                        if (item.Guid == me)
                        {
                            has = true;
                            result.Set("mine", item);
                            break;
                        }
                    }
                    // The caller is not on this page, so their own rank and score are read
                    // straight from the sorted set, together with their figure.
                    if (!has)
                    {
                        // Returns null when the caller has no score at this difficulty. In that
                        // case "mine" stays unset here.
                        var entry = await self.QueryBossRankAsync(legion, difficulty, me, true);
                        if (entry != null) result.Set("mine", entry);
                    }
                }
            }
            if (!string.IsNullOrEmpty(me) && !result.ContainsKey("mine")) result.Set("mine", new RankMember { Guid = me });
            return result;
        }

        private static async ETTask ResolveAsync(RankMember member)
        {
            // Looks up one member's figure. A null figure leaves the member with only the guid,
            // score and rank set by QueryAsync.
            var figure = await Api.Figure.GetAsync(member.Guid);
            if (figure != null) Resolve(member, figure);
        }
        private static ETTask ResolveAsync(RankMember[] members)
        {
            // Batch form: guids are taken from each member and every figure found is written back
            // through Resolve.
            return Api.Figure.ResolveAsync(members, member => member.Guid, Resolve);
        }
        private static void Resolve(RankMember member, DData figure)
        {
            // Copies figure fields into the rank entry. Missing numeric fields fall back to 0,
            // except "sp", which falls back to 100.
            member.Name = figure.QueryString("n");
            member.Icon = figure.QueryInt("ic", 0);
            member.Frame = figure.QueryLong("hf", 0);
            member.Title = figure.QueryLong("tl", 0);
            member.Power = figure.QueryLong("mpw", 0);
            member.Payload = figure.QueryInt("sp", 100);
        }
        private static int Compare(IRankEntry lhs, IRankEntry rhs)
        {
            // Orders by SortValue first. Equal values fall through to an ordinal Guid comparison,
            // so two entries with the same score still get a fixed relative order.
            long ret = lhs.SortValue - rhs.SortValue;
            if (ret == 0)
            {
                // On a tie the ordinal Guid comparison is squeezed to -1 or 1, so 0 is never
                // returned, not even for equal guids.
                ret = string.CompareOrdinal(lhs.Guid, rhs.Guid);
                if (ret < 0) return -1;
                else return 1;
            }
            // Returns 1 when lhs has the smaller SortValue and -1 when it has the larger. With lhs
            // 500 and rhs 300, ret is 200 and the result is -1, which puts higher scores first
            // under the usual comparer meaning.
            if (ret <= 0) return 1;

            return -1;
        }
        /// <summary>
        /// Redis scores are doubles and are cut to long here. SortValue and Score hold the same
        /// value, and SortValue is the one Compare reads.
        /// </summary>
        private static RankMember CreateRankMember(string guid, double score) => new RankMember { Guid = guid, SortValue = (long)score, Score = (long)score };
        /// <summary>
        /// Same as CreateRankMember but builds the lighter RankRecord, which has no figure fields.
        /// </summary>
        private static RankRecord CreateRankRecord(string guid, double score) => new RankRecord { Guid = guid, SortValue = (long)score, Score = (long)score };
        private static async ETTask<IRankEntry> QueryAsync(string key, string guid, bool withMember = false)
        {
            // Reads the 0-based position in descending score order, so the highest score is at
            // index 0. A negative index is taken to mean the guid has no entry.
            long index = await Redis.COMMON.GetItemIndexInSortedSetDescAsync(key, guid);
            if (index < 0) return null;

            // A second call fetches the score, because the index call returns only the position.
            double score = await Redis.COMMON.GetItemScoreInSortedSetAsync(key, guid);
            IRankEntry entry = !withMember ? (IRankEntry)CreateRankRecord(guid, score) : CreateRankMember(guid, score);
            // Turns the 0-based index into a 1-based rank. Index 0 becomes rank 1.
            entry.Rank = (int)index + 1;
            return entry;
        }
        private static async ETTask<IRankEntry> QueryAsync(string key, int rank, bool withMember = false)
        {
            // Asks for the single-element range rank - 1 to rank - 1 in descending order. Rank 1
            // reads index 0, the top score.
            var sources = await Redis.COMMON.GetRangeWithScoresFromSortedSetDescAsync(key, rank - 1, rank - 1);

            if (sources != null && sources.Count > 0)
            {
                // The range has at most one pair, so the loop returns on its first pass. An empty
                // result falls through to null.
                foreach (KeyValuePair<string, double> pair in sources)
                {
                    IRankEntry entry = !withMember ? (IRankEntry)CreateRankRecord(pair.Key, pair.Value) : CreateRankMember(pair.Key, pair.Value);
                    entry.Rank = rank;
                    return entry;
                }
            }

            return null;
        }

        private static async ETTask<IEnumerable<IRankEntry>> QueryAsync(string key, int from, int to, bool withMember = false)
        {
            // from and to are 0-based descending indexes handed straight to Redis.
            var sources = await Redis.COMMON.GetRangeWithScoresFromSortedSetDescAsync(key, from, to);

            if (sources == null || sources.Count == 0) return null;
            // Passing from as the starting rank makes the builders number entries from + 1 onward.
            // For example, from 0 gives ranks 1, 2, 3.
            return withMember ? CreateRankMembers(sources, from) : CreateRankRecords(sources, from);
        }
        private static async ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(string key, double from, double to, bool withMember = false)
        {
            // Reads entries whose scores lie between from and to, highest first. These builders
            // are called without a starting rank, so Rank is assigned afterwards from the first
            // entry's position.
            var sources = await Redis.COMMON.GetRangeWithScoresFromSortedSetByHighestScoreAsync(key, from, to);

            if (sources == null || sources.Count == 0) return null;
            var list = withMember ? CreateRankMembers(sources) : CreateRankRecords(sources);

            // The descending index of the first sorted entry is the rank offset. If that entry
            // sits at index 4, the loop below gives ranks 5, 6, and so on.
            int rank = (int)await Redis.COMMON.GetItemIndexInSortedSetDescAsync(key, list.First().Guid);
            foreach (var entry in list) entry.Rank = ++rank;

            return list;
        }

        /// <summary>
        /// Builds RankMember entries from the Redis pairs, sorts them with Compare, and numbers
        /// them after the sort. The sort comes first so that Rank follows the sorted order and not
        /// the dictionary's enumeration order.
        /// </summary>
        private static IEnumerable<IRankEntry> CreateRankMembers(IDictionary<string, double> sources, int rank = -1)
        {
            int index = 0;
            var array = new RankMember[sources.Count];
            foreach (KeyValuePair<string, double> pair in sources)
                array[index++] = CreateRankMember(pair.Key, pair.Value);

            array.SortQ(Compare, true);
            // The pre-increment makes the first entry rank + 1. The default of -1 skips numbering
            // and leaves it to the caller.
            if (rank >= 0) foreach (var entry in array) entry.Rank = ++rank;
            return array;
        }
        /// <summary>
        /// Same as CreateRankMembers but builds RankRecord entries. The array type matters, because
        /// QueryBossRankRecordsAsync casts the result back to RankRecord[].
        /// </summary>
        private static IEnumerable<IRankEntry> CreateRankRecords(IDictionary<string, double> sources, int rank = -1)
        {
            int index = 0;
            var array = new RankRecord[sources.Count];
            foreach (KeyValuePair<string, double> pair in sources)
                array[index++] = CreateRankRecord(pair.Key, pair.Value);

            array.SortQ(Compare, true);
            if (rank >= 0) foreach (var entry in array) entry.Rank = ++rank;
            return array;
        }
        #endregion
        #region role api
        /// <summary>
        /// Returns the boss leaderboard page for the caller's own legion, which is always the top
        /// 80 from rank 1, with the caller's entry under "mine".
        /// </summary>
        public static async ETTask<DData> CMD_LEGIONBOSS_RANK(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            // "level" carries the boss difficulty that picks the leaderboard key.
            int level = args.QueryInt("level");
            var legion = role.Legion.Guid;
            // Only a legion this server owns has its leaderboard read here. Otherwise the request
            // is routed, by legion guid, to the server that answers it in
            // CMD_G2G_LEGION_BOSS_RANKS with the same range.
            var legionObj = self.GetLegion(legion);

            DData result;
            if (legionObj != null)
                result = await self.QueryBossRankWithMeAsync(legion, level, 1, 80, role.Guid);
            else
            {
                result = await Api.Legion.SendZoneDist(role.Legion.Guid, PID.LegionBossRank, new DData { { "id", legion }, { "role", role.Guid }, { "level", level }, { "from", 1 }, { "count", 80 } });
            }
            return result;
        }

        /// <summary>
        /// Creation runs cheap checks first, then the word filter, then claims the name, and only
        /// then charges diamonds. A rejected or taken name therefore costs nothing.
        /// </summary>
        public static async ETTask<DData> CMD_LEGION_CREATE(this LegionComponent self, Role role, DData args)
        {
            var name = args.QueryString("name");
            // verifyName is false because the name is checked by WordFilterSystem.VerifyLegionName
            // just below. CheckCreate still covers membership, cooldown, unlocks and the
            // 100-diamond balance.
            var ret = self.CheckCreate(role, name, false);
            if (ret != null)
                return ResponseUtil.CommonError(ret);
            ret = await WordFilterSystem.VerifyLegionName(SingleComponent<WordFilterComponent>.Instance, role.Player, name);
            if (ret != null)
                return ResponseUtil.CommonError(ret);
            // A new legion guid is made from the next generated id. Other code reads the owning
            // server back from guids through RadixHelper.AppId.
            var guid = RadixHelper.UID(IdGenerater.GenerateId());
            // The name is bound to the new guid before anything is created. If TrySetLegion
            // returns false, the request ends with Name_Repeat and no diamonds are taken.
            bool isSuccess = await NameComponentSystem.TrySetLegion(SingleComponent<NameComponent>.Instance, guid, name);
            if (!isSuccess)
                return ResponseUtil.CommonError("Name_Repeat");
            // The 100 charged here matches the CheckDiamond(100) in CheckCreate. It is taken
            // before CreateLegion, which also moves the role out of any earlier legion.
            role.UseDiamond(100, "创建军团");
      
            await self.CreateLegion(role, guid, name, args.QueryInt("icon"));
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_LEGION_DISMISS(this LegionComponent self, Role role, DData args)
        {
            // Dismissal by command is switched off. A legion is dissolved only when its last
            // member quits or when Scan picks it as abandoned.
            return ResponseUtil.CommonError(Language.FUNCTION_OFF);
        }

        public static async ETTask<DData> CMD_LEGION_SEARCH(this LegionComponent self, Role role, DData args)
        {
            // Builds the search list from every legion this server owns, each figure made for the
            // calling player.
            var player = role.Guid;
            List<LegionFigure> list = new List<LegionFigure>();
            foreach (var legion in self.Legions.Values)
            {
                list.Add(legion.BuildFigure(player));
            }

            // Only after the server has entered cross-server mode are other zone servers asked for
            // their legions too. Each success adds its "list" to the result.
            if (IsJoinZone(self))
            {
                var dists = await Api.Legion.SendZoneDists(PID.LegionSearch, new DData { { "role", role.Guid } }, App.DistId);
                if (dists != null)
                {
                    foreach (var result in dists.Values)
                    {
                        // Failed or empty server replies are skipped, so a search still returns
                        // whatever the reachable servers sent.
                        if (result.IsSuccess())
                        {
                            var array = result.QueryArray<LegionFigure>("list", false);
                            if (array != null) list.AddRange(array);
                        }
                    }
                }
            }

            return new DData { { "list", list } };
        }

        public static async ETTask<DData> CMD_LEGION_VIEW(this LegionComponent self, Role role, DData args)
        {
            // Forwards all client arguments to the server chosen by the legion guid in "id". That
            // server answers in CMD_G2G_LEGION_VIEW with the legion figure and member figures.
            var result = await Api.Legion.SendZoneDist(args.QueryString("id"), PID.LegionView, args);
            return result;
        }

        public static async ETTask<DData> CMD_LEGION_APPLY_JOIN(this LegionComponent self, Role role, DData args)
        {
            // "dist" names the server that owns the target legion. A local dist is handled in
            // place, and any other dist goes through the cross-server path below.
            int dist = args.QueryInt("dist");
            string guid = args.QueryString("id");
            if (dist == App.DistId)
            {
                Legion legion = self.GetLegion(guid);
                if (legion == null)
                    return ResponseUtil.CommonError("Legion_NoExist");

                // join = true asks to enter at once without approval, and join = false files an
                // application. CheckApply checks the two cases differently.
                var join = args.QueryBoolean("join");
                var ret = self.CheckApply(role, legion, join);
                // A rejected request still returns the legion's figure through RetLegion, so the
                // client can refresh its view of that legion.
                if (ret != null) return RetLegion(legion, role, ResponseUtil.CommonError(ret));

                if (join)
                {
                    var guid2 = role.Guid;
                    // The role's pending applications are dropped from every local legion, and
                    // from other zones when cross-server is on, before the membership scan and the
                    // join.
                    self.RemoveApplicant(guid2);
                    // Refuses if the role already belongs to any legion this server owns, even
                    // though the role-side IsJoin check passed.
                    foreach (var legion2 in self.Legions.Values)
                    {
                        if (legion2.IsMember(guid2))
                        {
                            return ResponseUtil.CommonError("Legion_Joined");
                        }
                    }
                    self.Join(legion, role, Post.Normal);
                }
                else
                {
                    // Records the role as an applicant. An officer later accepts through
                    // CMD_LEGION_AGREE_JOIN or refuses through CMD_LEGION_REJECT_JOIN.
                    legion.Apply(role);
                }

                return RetLegion(legion, role);
            }
            else
            {
                // A legion on another server can be reached only once this server is in
                // cross-server mode, so before that it is reported as missing.
                if (!IsJoinZone(self)) return ResponseUtil.CommonError("Legion_NoExist");

                // Without a legion this checks only the role side. Capacity, authorization and
                // power are checked on the owning server in CMD_G2G_LEGION_APPLY_JOIN.
                var ret = self.CheckApply(role);
                if (ret != null) return ResponseUtil.CommonError(ret);

                // The owning server cannot see this role, so the request carries what it needs:
                // the guid, MaxPower for the AuthPower check, and the member profile to store.
                args.Set("role", role.Guid);
                args.Set("power", role.MaxPower);
                args.Set("profile", BuildMemberProfile(role.Figure.GetDData()));

                bool join = args.QueryBoolean("join");
                // The aid payload is sent only for a direct join, because an application creates
                // no member entry that could hold it yet.
                if (join) args.Set("extra", BuildMemberPayload(role));

                var result = await Api.Legion.SendZoneDist(dist, PID.LegionApplyJoin, args);
                if (!result.IsSuccess()) return result;
                // After a successful direct join, the local replica is loaded if needed and
                // patched from the "_update" snapshot returned by the owner, so the role shows up
                // as a member at once.
                if (join)
                {
                    Legion legion = await self.GetZoneLegionAsync(guid);
                    if (legion != null && !legion.IsMember(role.Guid))
                    {
                        self.RefreshReplica(guid, result.QueryData("_update"));
                    }
                    // Marks the role as joined on this server, adds the join task record and logs
                    // the join, just as a local join does.
                    self.OnJoin(legion, role, Post.Normal);
                }
                return result;
            }
        }

        public static async ETTask<DData> CMD_LEGION_AGREE_JOIN(this LegionComponent self, Role role, DData args)
        {
            // Approval acts on the caller's own legion, so the caller must be in one.
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            var target = args.QueryString("target");
            // Checked here against the local copy, and checked again on the owning server in
            // CMD_G2G_LEGION_AGREE_JOIN before anything changes.
            var ret = self.CheckAgree(role, legion, target);
            if (ret != null) return ResponseUtil.CommonError(ret);

            if (legion.IsMaster)
            {
                // The target's applications are cleared everywhere first, and then the target is
                // refused if it is already a member of another legion this server owns.
                self.RemoveApplicant(target);
                foreach (var legion2 in self.Legions.Values)
                {
                    if (legion2.IsMember(target))
                    {
                        return ResponseUtil.CommonError("Legion_Joined_Other");
                    }
                }
                // AgreeJoin adds the target and then asks the target's own server to confirm. If
                // that fails, the target is removed again and the error is passed back.
                var resp = await self.AgreeJoin(legion, target, args.QueryData("profile"));
                if (!resp.IsSuccess()) return resp;
            }
            else
            {
                args.Set("role", role.Guid);
                var resp = await legion.SendMaster(PID.LegionAgreeJoin, args);
                if (!resp.IsSuccess()) return resp;
            }
            // Logged only after the join went through, on either path.
            DA.LogLegionAgree(role, legion, target);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_LEGION_REJECT_JOIN(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            var target = args.QueryString("target");
            // A null target means "refuse everyone". CheckRefuse then returns string.Empty when
            // there are no applicants at all.
            var ret = self.CheckRefuse(role, legion, target);
            if (ret != null) return ResponseUtil.CommonError(ret);

            if (legion.IsMaster)
                self.RefuseJoin(legion, target);
            else
            {
                var resp = await legion.SendMaster(PID.LegionRejectJoin, new DData { { "role", role.Guid }, { "target", target } });
                if (!resp.IsSuccess()) return resp;
            }
            DA.LogLegionReject(role, legion, target);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_LEGION_QUIT(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            // Runs the full quit with checks on, so leaving during the legion's last-member war or
            // during the caller's own WildRoar fight is refused.
            var result = await self.Quit(role, role.Legion.Guid);
            return result;
        }

        public static async ETTask<DData> CMD_LEGION_KICKOUT(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            var target = args.QueryString("target");
            // CheckKickout compares the caller's rights with the target's current post, so an
            // officer cannot remove someone of equal or higher rank when IsPermit rejects that
            // post.
            var ret2 = self.CheckKickout(role.Guid, legion, target);
            if (ret2 != null) return ResponseUtil.CommonError(ret2);

            // The post is read before the kick, because afterwards the target is no longer a
            // member and the log needs the post they held.
            var postBeforeKick = legion.GetPost(target);
            if (legion.IsMaster)
            {
                await self.Kickout(legion, target);
            }
            else
            {
                var resp = await legion.SendMaster(PID.LegionKickout, new DData { { "role", role.Guid }, { "target", target } });
                if (!resp.IsSuccess()) return resp;
            }
            DA.LogLegionKickout(role, legion, target, postBeforeKick);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_LEGION_RENAME(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            var name = args.QueryString("name");
            // verifyName is false because the word filter runs next. The 500-diamond balance is
            // still checked there, since role is passed as a Role.
            var ret = self.CheckRename(role, legion, name, false);
            if (ret != null) return ResponseUtil.CommonError(ret);

            ret = await WordFilterSystem.VerifyLegionName(SingleComponent<WordFilterComponent>.Instance, role.Player, name);
            if (ret != null) return ResponseUtil.CommonError(ret);


            // On the owning server Rename claims the new name through NameComponent. Otherwise the
            // owner does the same in CMD_G2G_LEGION_RENAME.
            DData result = legion.IsMaster ? await self.Rename(legion, role.Guid, name) : await legion.SendMaster(PID.LegionRename, new DData { { "role", role.Guid }, { "name", name } });
            // Diamonds are charged only after the rename succeeded, matching the 500 checked in
            // CheckRename, so a name clash costs nothing.
            if (result.IsSuccess()) role.UseDiamond(500, "军团改名");
            return result;
        }

        public static async ETTask<DData> CMD_LEGION_SET_ICON(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            int icon = args.QueryInt("icon");
            // An unchanged icon returns string.Empty as the error key. An icon the legion has not
            // unlocked returns Legion_Icon_Unlock.
            var ret = self.CheckSetIcon(role, legion, icon);
            if (ret != null) return ResponseUtil.CommonError(ret);

            if (!legion.IsMaster)
            {
                var result = await legion.SendMaster(PID.LegionSetIcon, new DData { { "role", role.Guid }, { "icon", icon } });
                return result;
            }
            else
            {
                self.SetIcon(legion, role.Guid, icon);
                return ResponseUtil.Success;
            }
        }

        public static async ETTask<DData> CMD_LEGION_SET_POST(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            var target = args.QueryString("target");
            int post = args.QueryInt("post");
            // Only Post.Normal and Post.ViceMaster are accepted as targets, and vice masters are
            // capped by the legion level's ViceLeader count.
            var ret = self.CheckSetPost(role, legion, target, post);
            if (ret != null) return ResponseUtil.CommonError(ret);

            // The target's old post is kept for the log before it changes.
            var before = legion.GetPost(target);
            if (legion.IsMaster)
            {
                legion.SetMemberPost(target, post);
            }
            else
            {
                var resp = await legion.SendMaster(PID.LegionSetPost, new DData { { "role", role.Guid }, { "target", target }, { "post", post } });
                if (!resp.IsSuccess()) return resp;
            }
            DA.LogLegionPost(role, legion, target, before);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_LEGION_TRANSFER(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            var target = args.QueryString("target");
            // Only the current leader may hand over leadership, and the target must be a member.
            var ret = self.CheckTransfer(role.Guid, legion, target);
            if (ret != null) return ResponseUtil.CommonError(ret);

            // Read before the change so the second log call can record the target's old post.
            var before = legion.GetPost(target);
            if (legion.IsMaster)
            {
                // Transfer demotes the caller to Normal and then promotes the target to Master.
                self.Transfer(legion, role.Guid, target);
            }
            else
            {
                var resp = await legion.SendMaster(PID.LegionTransfer, new DData { { "role", role.Guid }, { "target", target } });
                if (!resp.IsSuccess()) return resp;
            }
            // Both log overloads are called, one for the leader's action and one for the target's
            // change of post.
            DA.LogLegionTransfer(role, legion);
            DA.LogLegionTransfer(role, legion, target, before);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_LEGION_IMPEACH(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            // Refused for the leader, and refused until the leader has been offline long enough:
            // three days for a vice master and five for anyone else.
            var ret = self.CheckImpeach(role.Guid, legion);
            if (ret != null) return ResponseUtil.CommonError(ret);

            if (!legion.IsMaster)
            {
                var result = await legion.SendMaster(PID.LegionImpeach, new DData { { "role", role.Guid } });
                return result;
            }
            else
            {
                // The caller becomes Master and the leader named in Profile.Leader drops to
                // Normal.
                self.Impeach(legion, role.Guid, legion.Profile.Leader);
                return ResponseUtil.Success;
            }
        }

        public static async ETTask<DData> CMD_LEGION_SET_NOTICE(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            var text = args.QueryString("text");
            // Notices are blocked while the legion's BanTime is running. The last argument skips
            // PlayerHelper text checks because WordFilterSystem checks the text next.
            var ret = self.CheckSetNotice(role.Guid, legion, text, false);
            if (ret != null) return ResponseUtil.CommonError(ret);
            ret = await WordFilterSystem.VerifyLegionNotice(SingleComponent<WordFilterComponent>.Instance, role.Player, text);
            if (ret != null) return ResponseUtil.CommonError(ret);

            if (legion.IsMaster)
                self.SetNotice(legion, role.Guid, text);
            else
            {
                var resp = await legion.SendMaster(PID.LegionSetNotice, new DData { { "role", role.Guid }, { "text", text } });
                if (!resp.IsSuccess()) return resp;
            }
            DA.LogLegionNotice(role, legion);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_LEGION_SEND_SLOGAN(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            var text = args.QueryString("text");
            // CheckSendSlogan also refuses while the slogan cooldown runs or when the legion is
            // full, and it checks that the role holds 50 diamonds.
            var ret = self.CheckSendSlogan(role, legion, text, false);
            if (ret != null) return ResponseUtil.CommonError(ret);

            ret = await WordFilterSystem.VerifyLegionSlogan(SingleComponent<WordFilterComponent>.Instance, role.Player, text);
            if (ret != null) return ResponseUtil.CommonError(ret);

            if (legion.IsMaster)
                self.SendSlogan(legion, role.Guid, text);
            else
            {
                var resp = await legion.SendMaster(PID.LegionSendSlogan, new DData { { "role", role.Guid }, { "text", text } });
                if (!resp.IsSuccess()) return resp;
            }
            // The 50 diamonds checked in CheckSendSlogan are taken only after the slogan was
            // stored, on either path.
            role.UseDiamond(50, "军团宣言");
            DA.LogLegionSlogan(role, legion);

            // 通知聊天广播
            int channel = IsJoinZone(self) ? ChatChannel.World : ChatChannel.Cross;
            // Posts the legion's figure to a public chat channel. IsJoinZone true selects
            // ChatChannel.World, and false selects ChatChannel.Cross.
            LegionChatInfo(role, legion, channel);
            return ResponseUtil.Success;
        }

        static void LegionChatInfo(Role role, Legion legion, int channel)
        {
            // Sends a chat of type LegionJoin that carries the legion's figure, so readers see
            // which legion is posting.
            ChatComponentSystem.SendChat(SingleComponent<ChatComponent>.Instance, role, new Chat
            {
                Channel = channel,
                Type = ChatType.LegionJoin,
                Legion = legion.BuildFigure(),
            });
        }

        static void LegionChat(Role role, Legion legion)
        {
            // Posts a LegionAid chat to the Party channel. It carries no legion figure, only the
            // sending role.
            ChatComponentSystem.SendChat(SingleComponent<ChatComponent>.Instance, role, new Chat
            {
                Channel = ChatChannel.Party,
                Type = ChatType.LegionAid,
            });
        }

        public static async ETTask<DData> CMD_LEGION_SET_SETTINGS(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");
            // Permission is checked on the local copy. When the request is forwarded,
            // CMD_G2G_LEGION_SET_SETTINGS checks it again on the owner.
            if (!legion.IsPermit(role.Guid, Privilege.Settings))
                return ResponseUtil.CommonError("Legion_Privilege_Limit");
            var slogan = args.QueryString("slogan");
            // Of the settings, only the slogan is free text, so only it goes through the word
            // filter, and only when one is given.
            if (!string.IsNullOrEmpty(slogan))
            {
                var ret = await WordFilterSystem.VerifyLegionSlogan(SingleComponent<WordFilterComponent>.Instance, role.Player, slogan);

                if (ret != null) return ResponseUtil.CommonError(ret);
            }

            if (legion.IsMaster)
            {
                // SetSettings applies only the keys present in args and returns its own result,
                // which may be an error for a bad power value or an active ban.
                return self.SetSettings(legion, role.Guid, args);
            }
            else
            {
                args.Set("role", role.Guid);
                var resp = await legion.SendMaster(PID.LegionSetSettings, args);
                return resp;
            }
        }

        public static async ETTask<DData> CMD_LEGION_QUERY_RECORD(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            DData result;
            // Records live with the owning server's mailbox, so a non-owner forwards the whole
            // request, including "type" and "version".
            if (legion.IsMaster)
                result = await self.LoadRecords(legion, args.QueryString("type"), args.QueryLong("version"));
            else
                result = await legion.SendMaster(PID.LegionQueryRecord, args);

            return result;
        }

        public static async ETTask<DData> CMD_LEGION_LOAD_APPLICANTS(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            // Viewing applicants needs the same Join privilege as approving them.
            if (!legion.IsPermit(role.Guid, Privilege.Join))
                return ResponseUtil.CommonError(Language.LEGION_PRIVILEGE_LIMIT);

            // An empty applicant set is returned as an error key, not as an empty result.
            if (legion.Applicants.IsEmpty) return ResponseUtil.CommonError(Language.LEGION_NOAPPLICANT);

            // The result maps each applicant guid to its figure data. Applicants with no figure
            // found are left out.
            DData result = new DData(legion.ApplicantCount);

            var array = legion.Applicants.Keys.ToArray();
            await Api.Figure.ResolveAsync(array, (data, key, figure) => data.Set(key, figure), result);
            return result;
        }

        public static async ETTask<DData> CMD_LEGION_DONATE(this LegionComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id");
            // The config row picks the cost item, the cost per donation, the exp granted, the
            // bonus and the daily cap.
            var config = LegionDonateCostConfigCategory.Instance.Get(id);
            if (config == null)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            // times counts the role's donations of this id so far. It is compared with MaxTimes
            // and also used as the index into CostCount.
            int times = role.Legion.GetDonateTimes(id);
            if (times >= config.MaxTimes)
                return ResponseUtil.CommonError(Language.LEVEL_REWARD_NADDRAWN);

            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            int item = config.CostItem;
            // The price grows by donation count. With CostCount [10, 20, 30] and one donation
            // already made, times is 1 and the price is 20.
            int count = config.CostCount[times];
            if (!role.CheckCost(item, count)) return ResponseUtil.CommonError("NotEnough_Item");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            // Legion exp is added on the owning server, either here or through
            // CMD_G2G_LEGION_DONATE, before the role pays.
            if (legion.IsMaster)
            {
                legion.AddExp(config.Exp, role.Guid);
            }
            else
            {
                var resp = await legion.SendMaster(PID.LegionDonate, new DData { { "role", role.Guid }, { "exp", config.Exp } });
                if (!resp.IsSuccess()) return resp;
            }

            // Payment, the counter and the rewards come only after the exp was accepted, so a
            // failed forward costs the role nothing.
            role.Cost(item, count, "公会捐献");
            role.Legion.AddDonateTimes(id);
            role.GiveBonus(config.GetBonusInfos().ToList(), "公会捐献");

            role.AddThemeProg(ThemeType.LegionDonateCountInWeek, 1);

            // Donations paid in diamonds also feed a player-wide attribute record. Other cost
            // items do not.
            if (item == ItemConstId.Diamond)
            {
                PlayerExtension.AddGlobalAttrRecord(role.Player, GlobalAttrRequire.LegionDonateCount, 1);
            }
            role.AddTaskRecord(TaskType.LegionDonate, 1);
            return ResponseUtil.Success;
        }
        #endregion
        #region boss
        /// <summary>
        /// Settles one boss attack. It takes difficulty and damage directly, and
        /// CMD_LEGIONBOSS_SWEEP calls it with the role's stored damage.
        /// </summary>
        public static async ETTask<DData> CMD_LEGIONBOSS_BALANCE_GAME(this LegionComponent self, Role role, int difficulty, long damage)
        {
            // Zero or negative damage counts as success, but grants nothing and changes no
            // records.
            if (damage <= 0) return ResponseUtil.Success;
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            var config = LegionBossConfigCategory.Instance.GetConfig(difficulty);
            // Boss.BossHp is compared with the full config.Hp, so it works as damage taken. A
            // different difficulty or a boss already at full damage ends the fight.
            if (difficulty != legion.Boss.Difficulty || legion.Boss.BossHp >= config.Hp)
                return ResponseUtil.CommonError("Legion_Boss_Finish");

            if (legion.IsMaster)
            {
                // Clamps damage to the boss's remaining health. With Hp 1000 and BossHp 900, an
                // attack of 250 counts as 100.
                damage = Math.Min(damage, config.Hp - legion.Boss.BossHp);
                await legion.TryBalanceLegionBoss(role.Guid, damage, config.Hp);
            }
            else
            {
                var resp = await legion.SendMaster(PID.LegionBossBalance, new DData { { "role", role.Guid }, { "level", difficulty }, { "damage", damage } });
                if (!resp.IsSuccess()) return resp;
                // The owning server applies the same clamp and sends back the damage it actually
                // accepted, and that value drives the records and the log below.
                damage = resp.QueryLong("damage");
            }

            // LegionBossDamage is what a sweep replays. It is replaced when the new hit is higher,
            // or when the difficulty changed, even by a lower hit. For example, 500 at difficulty
            // 2 followed by 300 at difficulty 3 stores 300.
            if (damage > role.Legion.LegionBossDamage || role.Legion.LegionBossDifficulty != difficulty)
            {
                role.Legion.LegionBossDamage = damage;
                role.Legion.LegionBossDifficulty = difficulty;
            }
            // A separate all-time best damage that does not reset when the difficulty changes.
            if (damage > role.Legion.LegionBossMaxDamage) role.Legion.LegionBossMaxDamage = damage;
            // PlayerReward is a flat list of item and count pairs. [101, 5, 102, 3] gives 5 of
            // item 101 and 3 of item 102.
            int[] array = config.PlayerReward;
            for (int i = 0; i < array.Length; i += 2)
                role.GiveBonus(array[i], array[i + 1], "公会boss");
            // Also grants a diamond amount drawn by RandomX from the config's RandomDiamond table.
            role.GiveBonus(ItemConstId.Diamond, RandomX.I.SelectItem(config.RandomDiamond), "公会boss");

            role.AddThemeProg(ThemeType.LegionBossFinish, 1);
            role.AddRecord(RecordType.LegionBossDamage, 1);
            DA.LogLegionBossEnd(role, damage, legion.Boss.Difficulty);
            // 解锁
            await SingleComponent<UnlockHelper>.Instance.DoUnlock(role.Player, (int)UnlockType.LegionBossTimes);

            // Returns the bonus gathered by the GiveBonus calls above, as exported by
            // role.ExportBonus.
            return new DData { { "bonus", role.ExportBonus() } };
        }

        public static async ETTask<DData> CMD_LEGIONBOSS_ACHIEVE(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            int id = args.QueryInt("id");
            // Each damage achievement id can be claimed once per role, and ids above the config
            // table's MaxId are refused.
            if (role.Legion.CheckDamageAchieve(id) || LegionBossDamageAchieveConfigCategory.Instance.MaxId < id)
                return ResponseUtil.CommonError(Language.LEGION_BOSS_ACHIEVED);

            // Marked as claimed before the bonus is granted.
            role.Legion.SetDamageAchieve(id, true);
            var config = LegionBossDamageAchieveConfigCategory.Instance.Get(id);
            role.GiveBonus(config.GetBonusInfos().ToList(), "公会boss");

            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_LEGIONBOSS_SWEEP(this LegionComponent self, Role role, DData args)
        {
            // "id" holds the difficulty to sweep.
            int difficulty = args.QueryInt("id");
            // No IsJoin check is made here. A role without a legion has no legion guid, so the
            // lookup returns null and the request ends with LEGION_LOADFAILED.
            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError(Language.LEGION_LOADFAILED);

            if (difficulty != legion.Boss.Difficulty)
                return ResponseUtil.CommonError("Legion_Boss_Finish");

            // Two daily attempts plus any bought ones. With LegionBossBuyTimes 1, the third
            // attempt is the last one allowed.
            if (role.Legion.LegionBossTimes >= (2 + role.Legion.LegionBossBuyTimes))
                return ResponseUtil.CommonError("Legion_Boss_No_Times");


            // A sweep replays the stored damage, so a role needs a recorded hit at this exact
            // difficulty.
            if (role.Legion.LegionBossDamage == 0 || role.Legion.LegionBossDifficulty != difficulty)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            // The attempt is counted before settlement, so an error returned by
            // CMD_LEGIONBOSS_BALANCE_GAME leaves the counter already raised.
            role.Legion.LegionBossTimes += 1;

            // Replays the stored damage through the normal settlement, which clamps it to the
            // remaining health and grants the usual rewards.
            var dd = await CMD_LEGIONBOSS_BALANCE_GAME(self, role, difficulty, role.Legion.LegionBossDamage);
            return dd;
        }

        public static async ETTask<DData> CMD_LEGIONBOSS_BUY(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            int num = args.QueryInt("num");
            if (num <= 0)
                return ResponseUtil.CommonError(Language.DATA_ERROR);
            // At most four purchases in all. With 3 already bought, asking for 2 is refused.
            if ((role.Legion.LegionBossBuyTimes + num) > 4)
                return ResponseUtil.CommonError("Legion_Boss_No_Buy_Times");

            int price = 0;
            // Each purchase is priced by its own position. With one already bought and num = 2,
            // entries 1 and 2 of LegionBossBuyCost are added up.
            for (int i = 0; i < num; i++)
            {
                price += CommonConfig.LegionBossBuyCost[role.Legion.LegionBossBuyTimes + i];
            }
            if (!role.CheckCost(ItemConstId.Diamond, price))
                return ResponseUtil.CommonError("NotEnough_Diamond");

            // Paid in one charge after the balance check, then the bought count rises by num.
            role.Cost(ItemConstId.Diamond, price, "公会boss");
            role.Legion.LegionBossBuyTimes += num;

            return ResponseUtil.Success;
        }
        #endregion
        #region aid of boss
        public static async ETTask<DData> CMD_LEGION_ADD_AID(this LegionComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id");
            var config = LegionAidConfigCategory.Instance.Get(id);
            if (config == null)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            // Both the legion level and the role level must reach the config's lock levels.
            if (config.LockLevel > legion.Level || config.PlayerLockLevel > role.Level)
                return ResponseUtil.CommonError(Language.DATA_ERROR);
            // WarAid entries also need legion level 1 or more, on top of their LockLevel.
            if (config.Type == LegionAid.WarAid && legion.Level < 1)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            int type = config.Type;
            // A role may have only one open aid request of each type.
            if (legion.HasAid(role.Guid, type))
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            string guid = null;
            if (legion.IsMaster)
            {
                // Creates the request stamped with the current game time and the role's name, and
                // returns its guid for the log.
                guid = legion.CreateNewAid(id, type, role.Guid, DateMgr.Game.Now, role.Name);
            }
            else
            {
                var resp = await legion.SendMaster(PID.LegionAid, new DData { { "role", role.Guid }, { "name", role.Name }, { "key", id } });
                if (!resp.IsSuccess()) return resp;
                // The owning server creates the request in CMD_G2G_LEGION_ADD_AID and sends back
                // its guid.
                guid = resp.QueryString("guid");
            }
            DA.LogLegionAid(role.Player, guid, id, LegionAid.OpenLog);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_LEGION_ADD_AID_PROGRESS(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            string guid = args.QueryString("guid");
            var info = legion.GetAid(guid);
            if (info == null) return ResponseUtil.CommonError(Language.DATA_ERROR);

            // A role cannot help its own request.
            if (info.PlayerGuid == role.Guid)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            var config = LegionAidConfigCategory.Instance.Get(info.AidID);
            // The request's total progress is capped at config.Times, and its progress for the day
            // at config.DailyLimit.
            if (info.AidProgress >= config.Times)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            if (info.TodayProgress >= config.DailyLimit)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            // "diamond" picks paid help. Without it, help uses the role's free allowance.
            var flag = args.QueryBoolean("diamond");

            if (flag)
            {
                if (role.Legion.DiamondAidTimes >= 0)
                    return ResponseUtil.CommonError(Language.DATA_ERROR);

                if (!role.CheckDiamond(10))
                    return ResponseUtil.CommonError("NotEnough_Diamond");
            }
            else
            {
                // Free help is capped at 10 uses.
                if (role.Legion.FreeAidTimes >= 10)
                    return ResponseUtil.CommonError(Language.DATA_ERROR);
            }

            if (legion.IsMaster)
            {
                // On the owner both progress counters rise by one and a log line is written.
                // CMD_G2G_LEGION_AID_PROGRESS does the same for forwarded calls.
                info.AidProgress += 1;
                info.TodayProgress += 1;
                legion.RecordAidLog(info.AidType, role.Name, info.Name);
            }
            else
            {
                var resp = await legion.SendMaster(PID.LegionProgress, new DData { { "role", role.Guid }, { "name", role.Name }, { "guid", guid } });
                if (!resp.IsSuccess()) return resp;
            }

            // Diamonds and counters change only after the progress was accepted.
            if (flag)
            {
                role.UseDiamond(10, "军团互助");

                role.Legion.DiamondAidTimes += 1;
            }
            else
            {
                role.Legion.FreeAidTimes += 1;
            }
            // Every help, paid or free, counts toward the weekly total and pays 5 UnionCoin.
            role.Legion.WeeklyAidTimes += 1;
            role.GiveBonus(ItemConstId.UnionCoin, 5, "军团互助");
            role.AddThemeProg(ThemeType.LegionAidAdd, 1);

            // Logs the progress as AidProgress - 1 to AidProgress, read from the copy this server
            // holds.
            DA.LogLegionAid(role.Player, info.Guid, info.AidID, LegionAid.TryLog, info.AidProgress - 1, info.AidProgress, info.PlayerGuid);
            return new DData { { "bonus", role.ExportBonus() } };
        }

        public static async ETTask<DData> CMD_LEGION_REWARD_AID(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            string guid = args.QueryString("guid");
            var info = legion.GetAid(guid);
            // Only the role that opened the request may collect from it.
            if (info == null || info.PlayerGuid != role.Guid)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            var config = LegionAidConfigCategory.Instance.Get(info.AidID);
            // Progress above config.Times is cut back to Times, so over-helping never raises the
            // reward.
            int progress = Math.Min(info.AidProgress, config.Times);
            // UnlockAid requests pay out only once complete. Other types may pay out partly.
            if (info.AidType == LegionAid.UnlockAid && progress < config.Times)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            // remain is the progress not yet turned into items.
            int remain = progress - info.RewardProgress;
            if (remain <= 0)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            // The reward scales with progress, rounded down. With Times 10, Count 5, progress 7
            // and RewardProgress 0, remain is 7 and count is 7 * 5 / 10 = 3.
            int count = remain * config.Count / config.Times;
            if (count <= 0)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            if (legion.IsMaster)
            {
                // Only the progress spent on whole items is used up. In the example above, 3 * 10
                // / 5 = 6 is added, so 1 step is kept for the next claim.
                info.RewardProgress += count * config.Times / config.Count;
            }
            else
            {
                var resp = await legion.SendMaster(PID.LegionReward, new DData { { "role", role.Guid }, { "guid", guid } });
                if (!resp.IsSuccess()) return resp;
                // The owning server runs the same math in CMD_G2G_LEGION_AID_REWARD and sends back
                // the item count it allowed.
                count = resp.QueryInt("count");
            }

            role.GiveBonus(config.ItemId, count, "军团互助");

            DA.LogLegionAid(role.Player, info.Guid, info.AidID, LegionAid.CollectLog, progress, progress);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_LEGION_AID_ACHIEVE(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            int id = args.QueryInt("id");
            var config = LegionAidAchieveConfigCategory.Instance.Get(id);
            // Each aid achievement id can be claimed once per role. An unknown id is refused.
            if (config == null || role.Legion.CheckAidAchieve(id))
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            role.Legion.SetAidAchieve(id, true);
            role.GiveBonus(config.GetBonusInfos().ToList(), "公会boss");

            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_LEGION_SEND_AID_CHAT(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            // The time is stamped before the chat is sent, so the cooldown starts with this
            // message.
            if (role.Legion.IsAidChatCooling())
                return ResponseUtil.CommonError(Language.LEGION_AID_COOLING);
            role.Legion.AidChatTime = DateMgr.Game.Now;
            LegionChat(role, legion);
            return ResponseUtil.Success;
        }
        #endregion
        #region gvg
        public static async ETTask<DData> CMD_LEGION_WAR_ACHIEVE(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            int id = args.QueryInt("id");
            bool mine = args.QueryBoolean("mine");
            // "mine" picks the personal achievement table, checked against the role's war wins.
            // Otherwise the legion table is used, checked against the legion's war wins.
            if (mine)
            {
                var config = LegionWarSelfAchieveConfigCategory.Instance.Get(id);
                if (config == null || role.Legion.CheckWarSelfAchieve(id))
                    return ResponseUtil.CommonError(Language.DATA_ERROR);

                if (role.Legion.LegionWarWinTimes < config.Times)
                    return ResponseUtil.CommonError(Language.DATA_ERROR);

                // Marked as claimed before the bonus. Each id of each table is claimed once per
                // role.
                role.Legion.SetWarSelfAchieve(id, true);
                role.GiveBonus(config.GetBonusInfos().ToList(), "公会boss");
            }
            else
            {
                var config = LegionWarLegionAchieveConfigCategory.Instance.Get(id);
                if (config == null || role.Legion.CheckWarLegionAchieve(id))
                    return ResponseUtil.CommonError(Language.DATA_ERROR);

                if (legion.LegionWar.WinTimes < config.Times)
                    return ResponseUtil.CommonError(Language.DATA_ERROR);

                // The legion achievement is still recorded on the role, so every member may claim
                // it once.
                role.Legion.SetWarLegionAchieve(id, true);
                role.GiveBonus(config.GetBonusInfos().ToList(), "公会boss");
            }

            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_LEGION_WAR_GET_BALANCE_BOX(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            DData result;
            // The owning server picks the box. A forwarded request passes "index" through as sent,
            // and the owner converts it.
            if (legion.IsMaster) result = TryGetLegionWarBox(legion, role.Guid, args.QueryInt("index"));
            else result = await legion.SendMaster(PID.LegionGetBox, new DData { { "role", role.Guid }, { "index", args.Query("index") } });
            if (!result.IsSuccess()) return result;

            // The reward item and count come from the owner's reply, so both paths grant the same
            // thing.
            role.GiveBonus(result.QueryInt("id"), result.QueryInt("count"), "军团战");
            return ResponseUtil.Success;
        }

        private static DData TryGetLegionWarBox(Legion legion, string role, int index)
        {
            // Boxes can be opened only while the war's balance box is available.
            if (!legion.LegionWar.HasBalanceBox())
                return ResponseUtil.CommonError("Legion_War_Out_Get_Balance_Box_Time");

            // Only roles that took part in the war may open a box.
            if (!legion.IsPoint(role))
                return ResponseUtil.CommonError("Legion_War_No_Join");

            // The highest index allowed is at least 10, or the number of participants if larger.
            // With 4 participants, index 10 is allowed. With 15, index 15 is.
            if (index > Math.Max(10, legion.GetPointPlayerCount()))
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            // Taken boxes are kept in BalanceReward, keyed by the index as a string and holding
            // the taker's guid, item and count.
            var legionReward = legion.LegionWar.BalanceReward ?? new DData();
            // Each box index can be taken once.
            if (legionReward.ContainsKey(index.ToString()))
                return ResponseUtil.CommonError("Legion_War_Balance_Box_Used");

            // Each role can take only one box, found by scanning the stored guids.
            foreach (DData balanceData in legionReward.Values)
            {
                if (balanceData.QueryString("guid") == role)
                    return ResponseUtil.CommonError("Legion_War_Get_Balance_Box");
            }

            // Reward group 1 is used after a won war and group 2 after a lost one.
            var savageConfigGroup = LegionWarBalanceBoxConfigCategory.Instance.GetConfig(legion.LegionWar.LastWin ? 1 : 2);
            var selectReward = savageConfigGroup.Select(RandomX.I);
            legionReward.Set(index.ToString(), new DData { { "guid", role }, { "id", selectReward.ClassId }, { "count", selectReward.Amount } });
            // Stored back so that a freshly created reward table is kept.
            legion.LegionWar.BalanceReward = legionReward;

            return new DData { { "id", selectReward.ClassId }, { "count", selectReward.Amount } };
        }
        public static async ETTask<DData> CMD_LEGION_WAR_QUIT_MEMBERS(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            // Resolves the given guids to a five-field subset of their figures. An empty or
            // missing list gets plain success with no data.
            var list = args.QueryStringList("list", false);
            if (list != null && list.Count > 0)
            {
                var members = new DData(list.Count);
                await Api.Figure.ResolveAsync(list, (data, key, figure) =>
                {
                    var dd = new DData(5);
                    dd.Set("n", figure.Query("n"));
                    dd.Set("lv", figure.Query("lv"));
                    dd.Set("ic", figure.Query("ic"));
                    dd.Set("hf", figure.Query("hf"));
                    dd.Set("pvp", figure.Query("pvp"));
                    data.Set(key, dd);
                }, members);
                return new DData { { "data", members } };
            }

            return ResponseUtil.Success;
        }
        #endregion
        #region legion cup
        public static async ETTask<DData> CMD_ZONELEGIONCUP_SET_TEAM_LIST(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            // Choosing the cup team needs the LegionCupChooseTeam privilege. The owner checks it
            // again in CMD_G2G_ZONELEGIONCUP_SET_TEAM_LIST.
            if (!legion.IsPermit(role, Privilege.LegionCupChooseTeam))
                return ResponseUtil.CommonError("Legion_Privilege_Limit");

            var list = args.QueryStringList("list", false);
            if (!legion.IsMaster)
            {
                var resp = await legion.SendMaster(PID.LegionCupTeamList, new DData { { "role", role.Guid }, { "list", list } });
                return resp;
            }
            // The list replaces the team list as given. A missing "list" argument stores null.
            legion.CupInfo.TeamList = list;
            return ResponseUtil.Success;
        }
        #endregion
        #region activity
        //红包
        public static async ETTask<DData> CMD_LEGION_REDPACKET_SEND(this LegionComponent self, Role role, DData args)
        {
            // Sending a red packet uses up one earned send. Daily tasks carry a stock of sends.
            // Other tasks allow a single send once their task progress reaches the target.
            int id = args.QueryInt("id");

            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var taskCfg = LegionRedPacketTaskConfigCategory.Instance.Get(id);
            if (taskCfg == null)
                return ResponseUtil.CommonError("Data_Error");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            int times = role.Legion.GetRedPackTaskTimes(id);
            // Daily tasks need a positive stock, and one send is taken from it.
            if (taskCfg.IsDaily)
            {
                if (times <= 0)
                    return ResponseUtil.CommonError("Data_Error");
                role.Legion.SubRedPackTaskTimes(id);
            }
            else
            {
                // A non-daily task can be sent only once: it must not have been used, its recorded
                // progress must reach taskCfg.Times, and it is then marked used.
                if (times > 0)
                    return ResponseUtil.CommonError("Data_Error");
                if (role.GetTaskProg(taskCfg.Record, taskCfg.Args) < taskCfg.Times)
                    return ResponseUtil.CommonError("Data_Error");
                role.Legion.AddRedPackTaskTimes(id, 1);
            }
            // The changed send counters are synced before the packet is created.
            await role.Legion.SyncRedPacketData();

            string guid = string.Empty;

            if (legion.IsMaster)
            {
                // Picks a random reward table id, as RandomX.I.Select returns for 1 and MaxId. The
                // table decides the amounts inside the packet.
                int randId = RandomX.I.Select(1, LegionRedPacketRandomConfigCategory.Instance.MaxId);
                guid = legion.CreateNewRedPacket(role.Guid, role.Name, id, randId, DateMgr.Game.Now);
            }
            else
            {
                var resp = await legion.SendMaster(PID.LegionRedPacketSend, new DData { { "role", role.Guid }, { "name", role.Name }, { "key", id } });
                if (!resp.IsSuccess()) return resp;
                // The owning server creates the packet in CMD_G2G_LEGION_REDPACKET_SEND and sends
                // back its guid.
                guid = resp.QueryString("guid");
            }

            return new DData { { "guid", guid } };
        }

        public static async ETTask<DData> CMD_LEGION_REDPACKET_GET(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            string guid = args.QueryString("guid");
            var info = legion.GetRedPacket(guid);

            // A missing packet and a packet this role already opened both get the same expired
            // error.
            if (info == null || info.PlayerData.ContainsKey(role.Guid))
                return ResponseUtil.CommonError("Theme_RedPacket_OutTime");
            //领取已达最大次数
            if (role.Legion.DailyRedPacketCount >= 50)
                return ResponseUtil.CommonError("Theme_RedPacket_OutTime");
            //领取已达最大人数
            if (info.PlayerData.Count >= 10)
                return ResponseUtil.CommonError("Legion_RedPacketPlayerFull");

            // The daily claim counter is raised before the claim. If the owner refuses on the
            // forwarded path, it is lowered again.
            role.Legion.DailyRedPacketCount += 1;
            int num = 0;
            if (legion.IsMaster)
            {
                // The owner picks one unused slot and records this role in it. The slot index
                // selects the diamond amount in the packet's random table.
                var randomIndex = legion.RandomAndSetRedPacketReward(info, role.Guid);
                // The slot index is looked up in the table chosen when the packet was created. For
                // example, index 2 of [5, 8, 12] pays 12 diamonds.
                List<int> list = LegionRedPacketRandomConfigCategory.Instance.Get(info.RandomId).GetRandomList();
                role.GiveBonus(ItemConstId.Diamond, list[randomIndex], "军团红包");
                role.Legion.DailyRedPacketDiamond += list[randomIndex];
                num = list[randomIndex];
            }
            else
            {
                var resp = await legion.SendMaster(PID.LegionRedPacketGet, new DData { { "role", role.Guid }, { "guid", guid } });
                if (!resp.IsSuccess())
                {
                    role.Legion.DailyRedPacketCount -= 1;
                    return resp;
                }
                // The owner picks the slot in CMD_G2G_LEGION_REDPACKET_GET and sends back only the
                // index. The amount is read from this server's copy of the packet's RandomId.
                int randomIndex = resp.QueryInt("index");
                List<int> list = LegionRedPacketRandomConfigCategory.Instance.Get(info.RandomId).GetRandomList();
                role.GiveBonus(ItemConstId.Diamond, list[randomIndex], "军团红包");
                role.Legion.DailyRedPacketDiamond += list[randomIndex];
                num = list[randomIndex];
            }
            
            // Returns both the exported bonus and the raw diamond amount drawn.
            return new DData() { { "bonus", role.ExportBonus() },{ "num", num } };
        }


        public static async ETTask<DData> CMD_LEGION_REDPACKET_FIGURES(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            string guid = args.QueryString("guid");
            var info = legion.GetRedPacket(guid);
            if (info == null)
                return ResponseUtil.CommonError("Data_Error");

            DData figures = new DData();
            // Resolves every role that opened the packet to a friend-style figure, keyed by guid.
            var players = info.PlayerData.Keys;
            await Api.Figure.ResolveAsync(players, (data, key, figure) => data.Set(key, FriendExtension.BuildFriendFigure(figure)), figures);
            return figures;
        }
        #endregion
        #region halloween
        public static async ETTask<DData> CMD_LEGION_DAILYSHOP_BARGAIN(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            // Bargaining is closed from hour 22 of the game day to midnight.
            var hour = DateMgr.Game.NowDate.Hour;
            if (hour < 0 || hour >= 22)
                return ResponseUtil.CommonError("Data_Error");

            var config = LegionBargainConfigCategory.Instance.Get(legion.BargainInfo.GiftId);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            // A bargain is closed to new cuts once 20 members have cut, or once the price has
            // reached LimitedPrice.
            if (legion.BargainInfo.BargainData?.Count >= 20)
                return ResponseUtil.CommonError("Legion_Bargain_Failed");

            if (legion.BargainInfo.BuyCost <= config.LimitedPrice)
                return ResponseUtil.CommonError("Data_Error");
            // Each role may cut once. The flag is reset if the owner refuses the cut.
            if (role.Legion.DailyShopBargain)
                return ResponseUtil.CommonError("Data_Error");

            // The cut amount is worked out here from the local copy, and the owner applies that
            // amount as given.
            int p1 = legion.BargainInfo.GetBargain();
            // The flag is set before the forward, so two requests that arrive together cannot both
            // pass the check above.
            role.Legion.DailyShopBargain = true;
            if (legion.IsMaster)
            {
                legion.BargainInfo.BargainData = legion.BargainInfo.BargainData ?? new DData();
                // The cut is recorded under the role's display name, and the price drops by it.
                // For example, BuyCost 500 with p1 30 becomes 470.
                legion.BargainInfo.BargainData.Set(role.Name, p1);
                legion.BargainInfo.BargainData = legion.BargainInfo.BargainData;
                legion.BargainInfo.BuyCost -= p1;
            }
            else
            {
                var resp = await legion.SendMaster(PID.LegionDailyShopBargain, new DData { { "role", role.Guid }, { "name", role.Name }, { "p1", p1 } });
                if (!resp.IsSuccess())
                {
                    role.Legion.DailyShopBargain = false;
                    return resp;
                }
            }

            // Returns the amount cut, so the client can show it.
            return new DData { { "p1", p1 } };
        }

        public static async ETTask<DData> CMD_LEGION_DAILYSHOP_BUY(this LegionComponent self, Role role, DData args)
        {
            if (!role.Legion.IsJoin)
                return ResponseUtil.CommonError("Legion_NotJoin");

            var legion = await self.GetZoneLegionAsync(role.Legion.Guid);
            if (legion == null)
                return ResponseUtil.CommonError("Legion_LoadFailed");

            var hour = DateMgr.Game.NowDate.Hour;
            if (hour < 0 || hour >= 22)
                return ResponseUtil.CommonError("Data_Error");

            // Each role may buy once. The price is the legion's current BuyCost after all cuts.
            if (role.Legion.DailyShopBuy)
                return ResponseUtil.CommonError("Data_Error");

            var config = LegionBargainConfigCategory.Instance.Get(legion.BargainInfo.GiftId);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            int p1 = legion.BargainInfo.BuyCost;
            if (!role.CheckDiamond(p1))
                return ResponseUtil.CommonError("NotEnough_Diamond");

            // The flag is set before the charge and the bonus. The price comes straight from
            // BuyCost, so it is whatever the cuts left.
            role.Legion.DailyShopBuy = true;
            role.CostItem(ItemConstId.Diamond, p1, "军团砍价", true);
            role.GiveBonus(config.GetBonusInfos().ToList(), "军团砍价");
            return ResponseUtil.Success;
        }
        #endregion
        #region legion logic

        public static void Awake(this LegionComponent self)
        {

            // The ShareTask is what GetZoneLegionAsync and GetReplicaAsync wait on, keyed by guid,
            // while a replica is not yet cached.
            self.Task = ShareTask.Create();

            self.Load();
        }
        public static ILegionLogHandler GetLogHandler(this LegionComponent self, string type)
        {
            // Returns null for an unregistered type. LoadRecords turns that into Data_Error.
            if (self.LogHandlers.TryGetValue(type, out var handler)) return handler;

            return null;
        }

        public static async ETTask Init(this LegionComponent self)
        {
            // JoinZoneTime is the server open time plus a fixed offset. IsJoinZone and IsCross
            // both compare game time against it.
            self.JoinZoneTime = App.OpenDayTime + 777600; //跨服条件判断

            // Every legion guid in the id set is loaded at startup, all at once through MultiTask.
            // An empty or missing set loads nothing.
            var array = await Redis.COMMON.GetAllItemsFromSetAsync(HASH_KEY_IDS);
            if (array != null && array.Count > 0)
            {
                using (MultiTask task = MultiTask.Create())
                {
                    foreach (var guid in array)
                    {
                        task.Add(self.LoadLegion(guid));
                    }
                    await task.Run();
                }
            }
        }
        public static async ETTask Unload(this LegionComponent self)
        {
            Log.EventYellow("等待军团数据全部保存。");
            // Each pass flushes every legion and removes those no longer waiting on a save.
            // Legions still waiting are tried again on the next pass until none remain.
            while (self.Legions.Count > 0)
                await self.DoRecycle();

            Log.EventYellow("军团数据已全部保存完毕。");
        }
        private static async ETTask LoadLegion(this LegionComponent self, string guid)
        {
            // A guid in the id set with no stored data is skipped with a warning and not added to
            // Legions.
            var data = await Database.Instance.LoadLegionDataAsync(guid);
            if (data == null)
            {
                Log.Warning($"军团{guid}数据不存在。");
                return;
            }

            // Created without the update step, because Update runs below once the log versions are
            // in place.
            var legion = Create(guid, data, false);
            self.Legions.Add(guid, legion);

            var dict = await Redis.COMMON.GetHashAllAsync(RedisMailBox.GetVersionHash(legion.Guid));

            if (dict != null)
            {
                foreach (var pair in dict)
                {
                    // The hash values are parsed as long, so a non-numeric value throws and the
                    // legion's load stops here.
                    long version = long.Parse(pair.Value);

                    // Versions only move forward. A stored version at or below the legion's own is
                    // ignored.
                    if (version > legion.GetLogRecordVersion(pair.Key))
                        legion.SetLogRecordVersion(pair.Key, version);
                }
            }
            legion.Update();
        }

        private static async ETTask DoRecycle(this LegionComponent self)
        {
            // Takes a snapshot array because RecycleAsync removes entries from Legions while the
            // tasks run.
            var legions = self.GetAll();
            using (MultiTask task = MultiTask.Create())
            {
                foreach (var legion in legions)
                {
                    string guid = legion.Guid;
                    // Each recycle runs on the legion's own actor, with the 10000 passed as the
                    // dispatch limit. The guid is copied into a local so each closure keeps its
                    // own value.
                    task.Add(self.Dispatch(legion.ActorId, () => { return self.RecycleAsync(guid); }, "LegionSystem", 10000));
                }
                await task.Run();
            }
        }
        private static async ETTask RecycleAsync(this LegionComponent self, string guid)
        {
            var legion = self.GetLegion(guid);
            if (legion != null)
            {
                // Saves first and removes the legion only if no save is still pending, so nothing
                // unsaved leaves memory.
                await legion.FlushAsync();
                if (!legion.WaitForSave) self.Legions.Remove(guid);
            }
        }
        public static async ETTask DropLegionAsync(string legion)
        {
            // Removes every Redis key that starts with the legion guid and a colon, boss
            // leaderboards included, and then takes the guid off the deleted set.
            await Redis.COMMON.RemoveByRegexAsync(legion + ":*");
            await Redis.COMMON.RemoveItemFromSetAsync(HASH_KEY_DELETED, legion);
        }

        public static async ETTask DropLegionAsync()
        {
            // Cleans up every legion listed as deleted, one after another.
            var array = await Redis.COMMON.GetAllItemsFromSetAsync(HASH_KEY_DELETED);
            if (array != null && array.Count > 0)
            {
                foreach (var legion in array)
                {
                    await LegionSystem.DropLegionAsync(legion);
                }
            }
        }
        public static void LateUpdate(this LegionComponent self)
        {
            if (self.Dirties.Count > 0)
            {
                // IsJoinZone is read once for the whole batch, so every dirty legion syncs with
                // the same remote flag.
                var isRemote = IsJoinZone(self);
                foreach (var legion in self.Dirties.Values)
                {
                    LegionExtension.SyncToRemote(legion, isRemote);
                    legion.Flush();
                    legion.Save();
                }
                // Cleared after the loop, so a legion marked dirty again during this pass is
                // dropped along with the rest.
                self.Dirties.Clear();
            }
        }
        public static void OnDaily(this LegionComponent self)
        {
            // Runs the daily Update on every owned legion. Replicas are not touched.
            foreach (var legion in self.Legions.Values) legion.Update();
        }
        public static void Scan(this LegionComponent self)
        {
            // With 6 or fewer legions, nothing is dismissed.
            if (self.Legions.Count <= 6) return;

            int time = DateMgr.Game.Now;
            List<Legion> candidates = null;
            foreach (var legion in self.Legions.Values)
            {
                // Legions in a war are never picked. Others are picked only when every member has
                // been offline past the limit in IsAbandoned.
                if (legion.HasPlayingWar()) continue;
                if (!IsAbandoned(legion, time)) continue;

                candidates ??= new List<Legion>();
                candidates.Add(legion);
            }
            if (candidates != null)
            {
                // At most Legions.Count - 6 legions are dismissed, so 6 always remain. For
                // example, with 10 legions and 7 candidates, ceiling is 4.
                int ceiling = self.Legions.Count - 6;
                if (candidates.Count > ceiling)
                {
                    // The sort key puts NeedAuth at bit 16 and the member count in the low 10
                    // bits. After sorting, the front of the list is dropped, and the last ceiling
                    // candidates go on to dismissal.
                    candidates.SortQ(legion =>
                    {
                        ulong sortValue = 0;

                        SortHelper.SetSortValueBits(ref sortValue, 16, legion.Profile.NeedAuth);
                        SortHelper.SetSortValueBits(ref sortValue, 0, 10, legion.MemberCount);

                        return sortValue;
                    }, false);
                    candidates.RemoveRange(0, candidates.Count - ceiling);
                }
                // Dismissal runs in the background, so Scan returns right away. The log line
                // reports how many were picked.
                self.AutoDimiss(candidates).Coroutine();
                Log.EventRed($"检测到{candidates.Count}个无人军团。");
            }
        }

        private static bool IsAbandoned(Legion legion, long time)
        {
            foreach (LegionMember member in legion.Members.Values)
            {
                // One member seen within the limit keeps the legion. A legion with no members
                // counts as abandoned.
                if (member.GetOfflineTimeAgo(time) <= 604800) return false;
            }
            return true;
        }

        private static async ETVoid AutoDimiss(this LegionComponent self, List<Legion> candidates)
        {
            // Every picked legion is dismissed at the same time through MultiTask.
            using (MultiTask task = MultiTask.Create())
            {
                foreach (var legion in candidates)
                {
                    task.Add(self.Dismiss(legion));
                }
                await task.Run();
            }
        }
        public static void Broadcast(this LegionComponent self, string legion, ushort msgId, DData data)
        {
            // Works for owned legions and for cached replicas. An unknown guid is ignored.
            var mine = self.GetZoneLegion(legion);
            if (mine == null) return;

            mine.Broadcast(msgId, data);
        }

        private static async ETTask CreateLegion(this LegionComponent self, Role role, string guid, string name, int icon)
        {
            // The guid is added to the Redis id set before anything else, so Init loads the legion
            // after a restart.
            await Redis.COMMON.SafeAddItemToSetAsync(HASH_KEY_IDS, guid);
            // Starts from empty data with update on, then fills the profile from args.
            var legion = Create(guid, new DData(), true);
            self.Legions.Add(guid, legion);

            DData args = new DData(10);
            args.Set("ct", DateMgr.Game.Now);
            args.Set("leader", role.Guid);
            args.Set("name", name);
            args.Set("dist", App.DistId);
            args.Set("icon", icon);
            legion.Profile.Refresh(args, false);
            legion.RecordNews(role, LegionNews.Create);

            // Any earlier legion is left without the usual checks before the role joins the new
            // one as Master. A role with no legion guid skips this step.
            await self.Quit(role, role.Legion.Guid, false);
            self.Join(legion, role, Post.Master);
        }

        private static void Join(this LegionComponent self, Legion legion, Role role, int post)
        {
            // Builds the member profile with 2 spare slots, joins as the given post, adds the
            // role's aid requests to the legion, and then runs the role-side OnJoin.
            self.Join(legion, role.Guid, BuildMemberProfile(role.Figure.GetDData(), 2), null, post);
            legion.JoinAids(role.Legion.AidInfo);
            self.OnJoin(legion, role, post);
        }

        private static void Join(this LegionComponent self, Legion legion, string guid, DData profile, DData payload = null, int post = Post.Normal)
        {
            // Adds the member stamped with the current game time, then runs the legion's join hook
            // with the optional payload, such as aid info.
            legion.Join(guid, DateMgr.Game.Now, profile, post);
            legion.OnJoin(guid, payload);
        }

        private static void OnJoin(this LegionComponent self, Legion legion, Role role, int post)
        {
            // Marks the role as joined and adds the join task record. The log type depends on
            // post: Master is logged as creation, any other post as a join.
            role.Legion.OnJoin(legion.Guid);
            role.AddTaskRecord(TaskType.JoinLegion, 1);
            if (post == Post.Master)
                DA.LogLegionCreate(role, legion);
            else
                DA.LogLegionJoin(role, legion);
        }

        private static async ETTask<DData> Quit(this LegionComponent self, Role role, string guid, bool check = true)
        {
            // A role with no legion guid gets an empty result and nothing changes.
            if (!string.IsNullOrEmpty(guid))
            {
                var legion = await self.GetZoneLegionAsync(guid);
                if (legion != null)
                {
                    // check = false skips CheckQuit. CreateLegion uses that to pull a role out of
                    // its old legion without the war and WildRoar guards.
                    if (check)
                    {
                        var ret = self.CheckQuit(legion, role.Guid);

                        if (ret != null) return ResponseUtil.CommonError(ret);
                    }

                    // The post is read before leaving, for the quit log.
                    var postBeforeQuit = legion.GetPost(role.Guid);
                    // The forwarded request carries "limit" so the owner runs CheckQuit only when
                    // this side did.
                    DData quitResult = legion.IsMaster ? await self.Quit(legion, role.Guid) : await legion.SendMaster(PID.LegionQuit, new DData { { "role", role.Guid }, { "limit", check } });
                    if (!quitResult.IsSuccess())
                    {
                        // Only the unchecked path logs a failed quit, because there the caller
                        // never sees the result.
                        if (!check) role.LogError($"退出军团{guid}失败，{quitResult}。");

                        return quitResult;
                    }
                    //退出游戏
                    await WildRoarComponentSystem.ExitGame(SingleComponent<WildRoarComponent>.Instance, role, legion);
                    
                    // The role-side quit gets the owner's result and whether the legion is still
                    // active.
                    role.Legion.OnQuit(legion.Guid, DateMgr.Game.Now, quitResult, !legion.IsInactive());
                    DA.LogLegionQuit(role, legion, postBeforeQuit);
                    // The owner marks the result with "last" when this role was the final member
                    // and the legion was dismissed.
                    if (quitResult.QueryBoolean("last")) DA.LogLegionDimiss(role, legion);
                }
                else
                {
                    // If the legion cannot be found, the role is still cleared locally with empty
                    // quit data, so it is not stuck in a legion that no longer exists.
                    role.LogError($"退出军团{guid}时，获取军团对象失败。");
                    role.Legion.OnQuit(guid, DateMgr.Game.Now, DData.Empty, false);
                }
            }
            return new DData();
        }

        private static async ETTask<DData> Quit(this LegionComponent self, Legion legion, string role)
        {
            // A non-member gets an empty result and nothing changes.
            if (legion.IsMember(role))
            {
                // Read before Quit, because after removal the role is no longer the leader.
                bool leader = legion.IsLeader(role);
                legion.Quit(role, true);
                var result = legion.OnQuit(role, Notice.Initiative);

                // A departing leader is replaced by GetLeaderCandidate, as long as members remain.
                if (leader && !legion.IsEmpty)
                {
                    var candidate = legion.GetLeaderCandidate();
                    legion.SetMemberPost(candidate, Post.Master);
                }

                // The last member leaving dismisses the legion, and the result carries "last" so
                // the quitting side can log the dismissal.
                if (legion.IsEmpty)
                {
                    result.Set("last", true);
                    await self.Dismiss(legion);
                }
                return result;
            }
            return new DData();
        }

        private static async ETTask Dismiss(this LegionComponent self, Legion legion)
        {
            // The legion's entries are removed from all six related rank types before the members
            // are released.
            Api.Rank.Delete(RankType.Legion, legion.Guid);
            Api.Rank.Delete(RankType.MyLegionMembers, legion.Guid);
            Api.Rank.Delete(RankType.LegionContribution, legion.Guid);
            Api.Rank.Delete(RankType.LegionMemberContribution, legion.Guid);
            Api.Rank.Delete(RankType.Legioneworshiprank, legion.Guid);
            Api.Rank.Delete(RankType.LegionCupRank, legion.Guid);

            if (!legion.IsEmpty)
            {
                Log.Event("解散无人军团", $"开始解散军团({legion.Name}/{legion.Guid})，成员人数：{legion.MemberCount}");
                // Iterates a copy of the member keys, because Quit removes members from the
                // dictionary.
                foreach (var role in legion.Members.Keys.ToArray())
                {
                    if (legion.Quit(role, false))
                    {
                        // Every member still present is treated as kicked out and told about the
                        // dismissal with the legion name, id and time.
                        var result = legion.OnQuit(role, Notice.Kickout);
                        result.Set("n", legion.Name);
                        result.Set("id", legion.Guid);
                        result.Set("ti", DateMgr.Game.Now);
                        legion.PushZoneRole(role, "PushLegionDismiss", result);
                    }
                }
            }
            self.Legions.Remove(legion.Guid);
            // The guid moves from the id set to the deleted set. DropLegionAsync later removes its
            // keys, and Init will not load it again.
            await Redis.COMMON.SafeRemoveItemFromSetAsync(HASH_KEY_IDS, legion.Guid);
            await Redis.COMMON.SafeAddItemToSetAsync(HASH_KEY_DELETED, legion.Guid);
            // Other zone servers are told about the dismissal.
            Api.Legion.PostZoneDists(PID.LegionDimiss, new DData { { "legion", legion.Guid } }, 0);
        }
        public static async ETTask Kickout(this LegionComponent self, Legion legion, string guid)
        {
            // Acts only when the target was a member. The push carries the legion name, id, time,
            // whether the legion is still active, and the "s" value from the WildRoar kickout.
            if (legion.Quit(guid, true))
            {
                var data = legion.OnQuit(guid, Notice.Kickout);
                data.Set("n", legion.Name);
                data.Set("id", legion.Guid);
                data.Set("ti", DateMgr.Game.Now);
                data.Set("p", !legion.IsInactive());

                var out1 = await WildRoarComponentSystem.KickoutGame(SingleComponent<WildRoarComponent>.Instance, guid, legion);
                data.Set("s", out1.QueryLong("s"));
                legion.PushZoneRole(guid, "PushLegionKickout", data);
            }
        }

        private static DData BuildMemberPayload(Role role)
        {
            // Aid info travels with a join so the owning server can add the new member's aid
            // requests through Legion.OnJoin.
            return new DData { { "aid", role.Legion.AidInfo } };
        }

        private static void RemoveApplicant(this LegionComponent self, string target)
        {
            // Drops the target from applicant lists on this server. In cross-server mode the other
            // zones do the same through MSG_G2G_LEGION_REMOVE_APPLICANT.
            foreach (var legion in self.Legions.Values)
            {
                legion.Applicants.Remove(target);
            }
            if (self.IsJoinZone())
                Api.Legion.PostZoneDists(PID.LegionRemoveApplicant, new DData { { "target", target } }, App.DistId);
        }

        private static async ETTask<DData> AgreeJoin(this LegionComponent self, Legion legion, string guid, DData profile)
        {
            // The member is added before the target's server is asked, so the legion is full by
            // one while the request is out.
            self.Join(legion, guid, profile);
            #region agree join
            // Routed by the target guid to the target's own server, which runs CMD_G2G_LEGION_JOIN
            // on the role's data.
            var result = await Api.Legion.SendZoneDist(guid, PID.LegionJoin, new DData { { "id", legion.Guid }, { "role", guid } });
            #endregion

            if (!result.IsSuccess())
            {
                // If the target's server refuses, for example because the target already joined
                // elsewhere, the member added above is removed again.
                await self.Quit(legion, guid);
                return result;
            }

            var member = legion.GetMember(guid);
            if (member != null)
            {
                // The member's profile and payload are refreshed from the target server's answer,
                // which has the current figure and aid data.
                member.Refresh(result.QueryData("profile"), true);
                legion.OnJoin(guid, result.QueryData("extra"));
            }
            return ResponseUtil.Success;
        }

        private static void RefuseJoin(this LegionComponent self, Legion legion, string target)
        {
            // A named target is removed alone. A null target clears every application.
            if (target != null)
                legion.Applicants.Remove(target);
            else
                legion.Applicants.Clear();
        }

        private static async ETTask<DData> Rename(this LegionComponent self, Legion legion, string role, string name)
        {
            // The new name is claimed for this guid first. A clash ends with Name_Repeat before
            // anything changes.
            bool isSuccess = await NameComponentSystem.TrySetLegion(SingleComponent<NameComponent>.Instance, legion.Guid, name);
            if (!isSuccess) return ResponseUtil.CommonError("Name_Repeat");

            legion.SetName(name, true);
            legion.RecordNews(role, LegionNews.Rename, name);
            return ResponseUtil.Success;
        }

        private static void SetIcon(this LegionComponent self, Legion legion, string role, int icon)
        {
            legion.Profile.Icon = icon;
        }

        private static void Transfer(this LegionComponent self, Legion legion, string leader, string target)
        {
            // The old leader is demoted before the target is promoted, so the legion is never left
            // with two Masters.
            legion.SetMemberPost(leader, Post.Normal);
            legion.SetMemberPost(target, Post.Master);
        }

        private static void Impeach(this LegionComponent self, Legion legion, string member, string leader)
        {
            // Same order as Transfer, but the caller takes over from the current leader.
            legion.SetMemberPost(leader, Post.Normal);
            legion.SetMemberPost(member, Post.Master);
        }

        private static void SetNotice(this LegionComponent self, Legion legion, string role, string notice)
        {
            legion.Profile.Notice = notice;
        }

        private static void SendSlogan(this LegionComponent self, Legion legion, string role, string slogan)
        {
            // The slogan time is refreshed on every send, even when the text is unchanged.
            legion.Profile.SloganTime = DateMgr.Game.Now;
            if (legion.Profile.Slogan != slogan) legion.Profile.Slogan = slogan;
        }

        private static DData SetSettings(this LegionComponent self, Legion legion, string role, DData args)
        {
            // Settings are applied in order and each one is kept at once. For example, "auth" plus
            // a bad "power" changes NeedAuth and then returns Data_Error.
            if (args.ContainsKey("auth"))
                legion.Profile.NeedAuth = args.QueryBoolean("auth");

            if (args.ContainsKey("power"))
            {
                int power = args.QueryInt("power");
                // Only values listed in CommonConfig.LegionJoinPower are accepted as the required
                // join power.
                if (Array.IndexOf(CommonConfig.LegionJoinPower, power) < 0)
                    return ResponseUtil.CommonError("Data_Error");
                legion.Profile.AuthPower = power;
            }

            if (args.ContainsKey("slogan"))
            {
                // A new slogan is refused while BanTime runs, and any settings applied above stay
                // in force.
                if (DateMgr.Game.Now < legion.Profile.BanTime)
                    return ResponseUtil.CommonError("Legion_Ban_Time");
                legion.Profile.Slogan = args.QueryString("slogan");
            }
            return ResponseUtil.Success;
        }
        #endregion
        #region public
        public static Legion[] GetAll(this LegionComponent self)
        {
            // Returns a copy, so callers may change Legions while going through it.
            return self.Legions.Values.ToArray();
        }
        public static Legion GetLegion(this LegionComponent self, string guid)
        {
            // Looks only at legions this server owns. GetZoneLegion also checks replicas. A null
            // or empty guid gives null.
            if (string.IsNullOrEmpty(guid)) return null;
            if (self.Legions.TryGetValue(guid, out var legion)) return legion;
            return null;
        }

        public static bool Exists(this LegionComponent self, string guid)
        {
            return self.Legions.ContainsKey(guid);
        }
        public static Legion GetLegionByName(this LegionComponent self, string name)
        {
            // Linear scan that returns the first owned legion with that exact name, or null.
            foreach (var legion in self.Legions.Values)
            {
                if (legion.Name == name) return legion;
            }
            return null;
        }
        public static DData GetFigure(this LegionComponent self, string guid)
        {
            var legion = self.GetLegion(guid);
            if (legion == null) return null;
            return legion.Profile.GetDData();
        }

        public static void Resolve<T>(this LegionComponent self, IList<T> source, Func<T, string> selector, Action<T, DData> resolver)
        {
            // Items whose key is not an owned legion are skipped. The resolver sees only hits,
            // given the profile data.
            for (int index = 0, length = source.Count; index < length; ++index)
            {
                var item = source[index];
                var key = selector.Invoke(item);
                var legion = self.GetLegion(key);
                if (legion != null)
                {
                    resolver.Invoke(item, legion.Profile.GetDData());
                }
            }
        }
        public static void Resolve(this LegionComponent self, ICollection<string> guids, Action<string, DData> resolver)
        {
            // Same as the generic form but takes plain guids. Unknown guids are skipped.
            foreach (var guid in guids)
            {
                var player = self.GetLegion(guid);
                if (player != null)
                    resolver.Invoke(guid, player.Profile.GetDData());
            }
        }
        public static void Record(this LegionComponent self, string type, string target, params object[] args)
        {
            // Records to an owned legion only. Unknown targets are dropped without notice.
            var legion = self.GetLegion(target);
            if (legion == null) return;

            legion.Record(type, args);
        }
        public static async ETTask<DData> LoadRecords(this LegionComponent self, Legion legion, string type, long clientVersion)
        {
            var handler = self.GetLogHandler(type);
            if (handler == null) return ResponseUtil.CommonError("Data_Error");

            // Reads the mailbox from the client's version onward.
            var mailbox = await handler.MB.ReadRangeAsync(legion.Guid, clientVersion, null);
            // The version alone comes back when nothing is newer. For example, client version 5
            // and mailbox version 5 give just {"version": 5}.
            if (mailbox.Datas == null || clientVersion >= mailbox.Version) return new DData("version", mailbox.Version);

            // Only newer entries are turned back into records, together with the current version.
            var list = await handler.Restore(mailbox.Datas);
            return new DData { { "version", mailbox.Version }, { "data", list } };
        }
        public static async ETTask<DData> CMD_CS2G_LOAD_LEGION_FIGURES(this LegionComponent self, DData args)
        {
            DData result = new DData();
            // Exports every owned legion's figure, keyed by guid.
            foreach (var l in self.Legions)
            {
                result.Set(l.Key, LegionExtension.ExportFigure(l.Value));
            }
            return result;
        }
        #endregion

        #region zone
        public static async ETTask MSG_CS2G_LEGION_LOG_RECORD(this LegionComponent self, DData args)
        {
            // Writes a log record forwarded from another server into the owned legion named by
            // "guid". Unknown legions are ignored.
            self.Record(args.QueryString("type"), args.QueryString("guid"), args.QueryArray<object>("list", false));
        }
        /// <summary>
        /// 通知区服军团管理器重置跨服服务器座位信息
        /// </summary>
        /// <param name="self"></param>
        public static void ResetZoneData(this LegionComponent self)
        {
            // One message carries this server's dist id plus every owned legion's figure, so the
            // zone can rebuild its view of this server at once.
            DData args = new DData { { "dist", App.DistId } };
            foreach (var item in self.Legions)
            {
                args.Set(item.Key, LegionExtension.ExportFigure(item.Value));
            }
            #region set zone figures
            Api.Legion.PostZone(PID.LegionBroadFigure, args);
            #endregion
        }

        public static void SyncZoneFigure(this LegionComponent self, string guid, DData data)
        {
            // Sends one legion's figure with the same message id and dist tag as ResetZoneData.
            DData args = new DData { { guid, data }, { "dist", App.DistId } };
            #region set zone figures
            Api.Legion.PostZone(PID.LegionBroadFigure, args);
            #endregion
        }

        /// <summary>
        /// 是否已加入跨服
        /// </summary>
        public static bool IsJoinZone(this LegionComponent self)
        {
            // Becomes true once game time reaches the JoinZoneTime set in Init, and stays true
            // after that.
            return DateMgr.Game.Now >= self.JoinZoneTime;
        }

        /// <summary>
        /// 是否已加入跨服,给跨服服务器使用
        /// </summary>
        public static bool IsCross(this LegionComponent self)
        {
            // Uses the same test as IsJoinZone.
            return DateMgr.Game.Now >= self.JoinZoneTime;
        }
        public static Legion GetZoneLegion(this LegionComponent self, string guid)
        {
            if (string.IsNullOrEmpty(guid)) return null;
            // Owned legions are checked first, then cached replicas. Nothing is loaded, so an
            // uncached remote legion gives null.
            if (self.Legions.TryGetValue(guid, out var legion)) return legion;

            if (self.Replicas.TryGetValue(guid, out var replica)) return replica;
            return null;
        }
        public static async ETTask<Legion> GetZoneLegionAsync(this LegionComponent self, string guid)
        {
            if (string.IsNullOrEmpty(guid)) return null;
            if (self.Legions.TryGetValue(guid, out var legion)) return legion;

            // When no replica is cached, waits on the shared task for that guid and then reads
            // Replicas again. Null means it is still missing.
            if (!self.Replicas.ContainsKey(guid)) await self.Task.Wait(guid);
            if (self.Replicas.TryGetValue(guid, out var replica)) return replica;
            return null;
        }

        public static LegionReplica GetReplica(this LegionComponent self, string guid)
        {
            // Checks only Replicas, never owned legions, and does not wait.
            if (string.IsNullOrEmpty(guid)) return null;
            if (self.Replicas.TryGetValue(guid, out var replica)) return replica;

            return null;
        }
        public static async ETTask<LegionReplica> GetReplicaAsync(this LegionComponent self, string guid)
        {
            if (string.IsNullOrEmpty(guid)) return null;

            // Waits like GetZoneLegionAsync but skips owned legions entirely.
            if (!self.Replicas.ContainsKey(guid)) await self.Task.Wait(guid);
            if (self.Replicas.TryGetValue(guid, out var replica)) return replica;

            return null;
        }

        public static void RefreshReplica(this LegionComponent self, string guid, DData data)
        {
            if (data == null) return;

            // Updates an existing replica only. A guid with no replica is ignored and no new one
            // is made.
            if (self.Replicas.TryGetValue(guid, out LegionReplica replica)) replica.Refresh(data, true);
        }

        public static void RemoveReplica(this LegionComponent self, string guid)
        {
            self.Replicas.Remove(guid);
        }
        private static async ETTask LoadReplicaAsync(this LegionComponent self, string guid)
        {
            // The owning server is found from the app id encoded in the legion guid.
            var gsc = App.Config.CrossServer.GetDistById(RadixHelper.AppId(guid));
            if (gsc != null)
            {
                var result = await Api.Legion.SendZoneDist(gsc.DistId, PID.LegionLoadReplica, new DData { { "legion", guid } });
                if (result.IsSuccess())
                {
                    var data = result.QueryData("data");
                    if (data != null)
                    {
                        // A replica is cached only when the owner answered with data. On failure
                        // Replicas is left as it was.
                        var replica = new LegionReplica(guid, data);
                        self.Replicas[guid] = replica;
                    }
                }
            }
        }

        /// <summary>
        /// 获取区服排行
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static async ETTask<DData> CMD_G2G_LEGION_SEARCH(this LegionComponent self, DData args)
        {
            // Answers only when there are owned legions and cross-server mode is on. Otherwise it
            // returns plain success with no "list", which CMD_LEGION_SEARCH skips.
            if (self.Legions.Count > 0 && IsJoinZone(self))
            {
                var player = args.QueryString("role");
                int index = 0;
                var array = new LegionFigure[self.Legions.Count];
                foreach (var legion in self.Legions.Values)
                {
                    array[index++] = legion.BuildFigure(player);
                }
                return new DData { { "list", array } };
            }
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_VIEW(this LegionComponent self, DData args)
        {
            var legion = self.GetLegion(args.QueryString("id"));
            if (legion == null) return ResponseUtil.CommonError("Legion_NoExist");

            var figure = legion.BuildFigure();
            var mFigures = new List<LegionMemberFigure>(legion.MemberCount);
            // Member figures are built for every member of the owned legion, next to the legion's
            // own figure.
            foreach (LegionMember member in legion.Members.Values)
            {
                mFigures.Add(member.BuildMemberFigure());
            }
            return new DData { { "legion", figure }, { "list", mFigures } };
        }

        public static async ETTask<DData> CMD_G2G_LEGION_LOAD_REPLICA(this LegionComponent self, DData args)
        {
            var legion = self.GetLegion(args.QueryString("legion"));
            if (legion == null) return ResponseUtil.CommonError("Legion_NoExist");

            // The false argument is what a fresh replica gets. CMD_G2G_LEGION_APPLY_JOIN sends
            // ExportToReplica(true) as an update.
            return new DData { { "data", legion.ExportToReplica(false) } };
        }

        public static async ETTask MSG_G2G_LEGION_SYNC_REPLICA(this LegionComponent self, DData args)
        {
            // Replaces the cached copy's data when the owner pushes a change. An unknown guid is
            // ignored.
            self.RefreshReplica(args.QueryString("legion"), args.QueryData("data"));
        }

        public static async ETTask MSG_G2G_LEGION_REMOVE_REPLICA(this LegionComponent self, DData args)
        {
            // The cached copy is dropped, for example after a dismissal. A later
            // GetZoneLegionAsync waits for it again.
            self.RemoveReplica(args.QueryString("legion"));
        }

        /// <summary>
        /// 同步区服里的主服数据
        /// </summary>
        public static async ETTask MSG_G2G_LEGION_SYNC_MASTER(this LegionComponent self, DData args)
        {
            var legion = self.GetLegion(args.QueryString("legion"));
            // Applied only when this server owns the legion and it is marked IsMaster, so a stray
            // message cannot overwrite a copy.
            if (legion != null && legion.IsMaster)
            {
                legion.Refresh(args.QueryData("data"), true);
            }
        }

        /// <summary>
        /// 同步跨服移除的申请列表数据
        /// </summary>
        public static async ETTask MSG_G2G_LEGION_REMOVE_APPLICANT(this LegionComponent self, DData args)
        {
            var target = args.QueryString("target");
            // Removes the applicant only here and posts nothing on, so the message stops at each
            // server.
            foreach (var legion in self.Legions.Values)
            {
                legion.Applicants.Remove(target);
            }
        }
        /// <summary>
        /// 通知原军团的成员(服务器id， 广播类型， 其余参数)
        /// </summary>
        /// <param name="self"></param>
        /// <param name="args"></param>
        public static async ETTask MSG_G2G_LEGION_BROADCAST(this LegionComponent self, DData args)
        {
            var legion = self.GetZoneLegion(args.QueryString("legion"));
            if (legion != null)
            {
                // Sends the message to the members on this server only. The owned legion and its
                // replica copies each do the same on their servers.
                legion.SendLocalMembers(args.QueryUShort("id"), args.QueryData("data"));
            }
        }

        public static async ETTask MSG_G2G_LEGION_CHAT(this LegionComponent self, DData args)
        {
            var legion = self.GetLegion(args.QueryString("legion"));
            if (legion != null)
            {
                // Passes a chat from another server into this legion's Party chat box.
                ChatComponentSystem.SendToBox(SingleComponent<ChatComponent>.Instance, ChatChannel.Party, legion.Guid, args.Query<Chat>("chat"));
            }
        }

        public static async ETTask<DData> CMD_G2G_LEGION_SYNC_CHAT(this LegionComponent self, Legion legion, DData args)
        {
            if (legion == null)
                return ResponseUtil.CommonError(Language.LEGION_NOEXIST);
            // Returns the legion's chat data as ChatComponentSystem.Sync builds it.
            return ChatComponentSystem.Sync(SingleComponent<ChatComponent>.Instance, legion.Guid);
            
        }

        public static async ETTask<DData> CMD_G2G_LEGION_APPLY_JOIN(this LegionComponent self, DData args)
        {
            var legion = self.GetLegion(args.QueryString("id"));
            if (legion == null) return ResponseUtil.CommonError("Legion_NoExist");

            var role = args.QueryString("role");
            var power = args.QueryLong("power");
            var join = args.QueryBoolean("join");
            // Runs the legion-side checks with the power sent by the applicant's server, since
            // this server cannot see that role.
            var ret = self.CheckApply(legion, role, power, join);
            if (ret != null) return RetLegion(legion, role, ResponseUtil.CommonError(ret));

            if (join)
            {
                // A direct join clears the role's applications everywhere before adding it with
                // the profile and aid payload it sent.
                self.RemoveApplicant(role);
                self.Join(legion, role, args.QueryData("profile"), args.QueryData("extra"));
            }
            else
            {
                legion.Apply(role, args.QueryData("profile"));
            }

            var result = RetLegion(legion, role);
            // A direct join also returns a replica update that the applicant's server applies to
            // its cached copy.
            if (join) result.Set("_update", legion.ExportToReplica(true));
            return result;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_AGREE_JOIN(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            var target = args.QueryString("target");
            // The request was checked on the caller's server, and is checked again here against
            // the owned data before the join.
            var ret = self.CheckAgree(role, legion, target);
            if (ret != null) return ResponseUtil.CommonError(ret);

            self.RemoveApplicant(target);
            var resp = await self.AgreeJoin(legion, target, args.QueryData("profile"));
            return resp;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_REJECT_JOIN(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            var target = args.QueryString("target");
            var ret = self.CheckRefuse(role, legion, target);
            if (ret != null) return ResponseUtil.CommonError(ret);

            self.RefuseJoin(legion, target);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_JOIN(this LegionComponent self, DData args)
        {
            // The role may be offline, so its player is loaded if needed. The join is then run
            // inside PlayerSystem.Run.
            var player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(args.QueryString("role")));
            if (player == null) return ResponseUtil.CommonError("Data_Error");

            var result = await PlayerSystem.Run(player, async (role, result) =>
             {
                 var id = args.QueryString("id");
                 // 不能重复处理
                 if (role.Legion.IsJoin)
                 {
                     result.Copy(ResponseUtil.CommonError("Legion_Joined_Other"));
                     return;
                 }
                 var foo = await self.GetZoneLegionAsync(id);

                 // The result carries the role's current profile and aid payload, which AgreeJoin
                 // writes into the member entry.
                 result.Set("profile", BuildMemberProfile(role.Figure.GetDData()));
                 result.Set("extra", BuildMemberPayload(role));
                 self.OnJoin(foo, role, Post.Normal);
             }, "CMD_G2G_LEGION_JOIN");
            // The player may have been loaded just for this call, and it is recycled if it is not
            // active.
            player.RecycleIfInactive(true);
            return result;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_QUIT(this LegionComponent self, Legion legion, DData args)
        {
            // A missing legion counts as success, so the caller can still clear the role's own
            // side.
            if (legion != null)
            {
                var role = args.QueryString("role");
                // "limit" mirrors the caller's check flag, so an unchecked quit from CreateLegion
                // is not refused here.
                if (args.QueryBoolean("limit"))
                {
                    var ret = self.CheckQuit(legion, role);
                    if (ret != null) return ResponseUtil.CommonError(ret);
                }
                var result = await self.Quit(legion, role);
                return result;
            }
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_KICKOUT(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            var target = args.QueryString("target");

            // Checks the caller's rights against the target's post again on the owning server,
            // then kicks out and notifies the target.
            var ret = self.CheckKickout(role, legion, target);
            if (ret != null) return ResponseUtil.CommonError(ret);

            await self.Kickout(legion, target);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_RENAME(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            var name = args.QueryString("name");
            // The role is only a guid here, so CheckRename skips the diamond check. The caller
            // pays after this returns success.
            var ret = self.CheckRename(role, legion, name, false);
            if (ret != null) return ResponseUtil.CommonError(ret);

            var result = await self.Rename(legion, role, name);
            return result;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_SET_ICON(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            int icon = args.QueryInt("icon");
            // Icon checks run again on the owner. An unchanged icon returns string.Empty.
            var ret = self.CheckSetIcon(role, legion, icon);
            if (ret != null) return ResponseUtil.CommonError(ret);

            self.SetIcon(legion, role, icon);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_SET_POST(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            var target = args.QueryString("target");
            int post = args.QueryInt("post");
            // The same post rules run again here, including the vice-master cap from the legion
            // level config.
            var ret = self.CheckSetPost(role, legion, target, post);
            if (ret != null) return ResponseUtil.CommonError(ret);

            legion.SetMemberPost(target, post);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_TRANSFER(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            var target = args.QueryString("target");
            // Only the legion's current leader may transfer. The order is the same as in the local
            // path.
            var ret = self.CheckTransfer(role, legion, target);
            if (ret != null) return ResponseUtil.CommonError(ret);

            self.Transfer(legion, role, target);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_IMPEACH(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            // The offline-time rule is checked again against the owner's data before the post
            // changes.
            var ret = self.CheckImpeach(role, legion);
            if (ret != null) return ResponseUtil.CommonError(ret);

            self.Impeach(legion, role, legion.Profile.Leader);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_SET_NOTICE(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            var text = args.QueryString("text");
            // The ban time and permission are checked again. The text was filtered on the caller's
            // server.
            var ret = self.CheckSetNotice(role, legion, text, false);
            if (ret != null) return ResponseUtil.CommonError(ret);

            self.SetNotice(legion, role, text);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_SEND_SLOGAN(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            var text = args.QueryString("text");
            // The guid form skips the diamond check. The caller charges the 50 diamonds after
            // success.
            var ret = self.CheckSendSlogan(role, legion, text, false);
            if (ret != null) return ResponseUtil.CommonError(ret);

            self.SendSlogan(legion, role, text);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_SET_SETTINGS(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            // The permission check is repeated here because the caller checked only its local
            // copy.
            if (!legion.IsPermit(role, Privilege.Settings))
                return ResponseUtil.CommonError("Legion_Privilege_Limit");

            return self.SetSettings(legion, role, args);
        }

        public static async ETTask<DData> CMD_G2G_LEGION_QUERY_RECORD(this LegionComponent self, Legion legion, DData args)
        {
            // Reads the owned mailbox for the given type and version. The reply goes back to the
            // client unchanged.
            var result = await self.LoadRecords(legion, args.QueryString("type"), args.QueryLong("version"));
            return result;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_DONATE(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            // The donor must still be a member. The exp amount comes from the caller's config
            // lookup.
            if (!legion.IsMember(role))
                return ResponseUtil.CommonError("Legion_NotJoin");

            legion.AddExp(args.QueryInt("exp"), role);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_ACTIVE(this LegionComponent self, DData args)
        {
            var legion = self.GetLegion(args.QueryString("legion"));
            if (legion != null)
            {
                // Adds activity for a role to an owned legion. Unknown legions are ignored.
                legion.AddActive(args.QueryString("role"), args.QueryInt("value"));
            }
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_BOSS_BALANCE(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            if (!legion.IsMember(role))
                return ResponseUtil.CommonError("Legion_NotJoin");

            int difficulty = args.QueryInt("level");
            var config = LegionBossConfigCategory.Instance.GetConfig(difficulty);
            // Same guard as the local path: the difficulty must match and the boss must not yet be
            // at full damage.
            if (difficulty != legion.Boss.Difficulty || legion.Boss.BossHp >= config.Hp)
                return ResponseUtil.CommonError("Legion_Boss_Finish");

            // Clamped to the remaining health here. The reply's "damage" is the amount the caller
            // uses for its records.
            long damage = Math.Min(args.QueryLong("damage"), config.Hp - legion.Boss.BossHp);
            await legion.TryBalanceLegionBoss(role, damage, config.Hp);

            return new DData { { "damage", damage } };
        }

        public static async ETTask<DData> CMD_G2G_LEGION_BOSS_RANKS(this LegionComponent self, DData args)
        {
            var legion = self.GetLegion(args.QueryString("id"));
            if (legion == null) return ResponseUtil.CommonError("Legion_NoExist");

            // Serves the boss leaderboard page for callers on other servers, with the same "mine"
            // handling as the local query.
            var result = await self.QueryBossRankWithMeAsync(legion.Guid, args.QueryInt("level"), args.QueryInt("from"), args.QueryInt("count"), args.QueryString("role"));
            return result;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_ADD_AID(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            if (!legion.IsMember(role))
                return ResponseUtil.CommonError("Legion_NotJoin");

            // "key" is the aid config id chosen by the requester. The one-open-request-per-type
            // rule is checked again here.
            var config = LegionAidConfigCategory.Instance.Get(args.QueryInt("key"));
            if (legion.HasAid(role, config.Type))
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            // The name comes from the caller's server, since this server has no role object.
            var guid = legion.CreateNewAid(config.Id, config.Type, role, DateMgr.Game.Now, args.QueryString("name"));
            return new DData("guid", guid);
        }

        public static async ETTask<DData> CMD_G2G_LEGION_AID_PROGRESS(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            if (!legion.IsMember(role))
                return ResponseUtil.CommonError("Legion_NotJoin");

            string guid = args.QueryString("guid");
            var info = legion.GetAid(guid);
            if (info == null) return ResponseUtil.CommonError(Language.DATA_ERROR);

            // Adds one step to the total and the daily progress. The per-request limits were
            // checked on the caller's server.
            info.AidProgress += 1;
            info.TodayProgress += 1;
            legion.RecordAidLog(info.AidType, args.QueryString("name"), info.Name);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_G2G_LEGION_AID_REWARD(this LegionComponent self, Legion legion, DData args)
        {
            string guid = args.QueryString("guid");
            var info = legion.GetAid(guid);
            if (info == null)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            var config = LegionAidConfigCategory.Instance.Get(info.AidID);
            // Same proportional math as CMD_LEGION_REWARD_AID. The reply's count is what the
            // requester receives.
            int progress = Math.Min(info.AidProgress, config.Times);

            int remain = progress - info.RewardProgress;
            if (remain <= 0)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            int count = remain * config.Count / config.Times;
            if (count <= 0)
                return ResponseUtil.CommonError(Language.DATA_ERROR);

            // Only progress spent on whole items is used up, and the rest stays for later claims.
            info.RewardProgress += count * config.Times / config.Count;
            return new DData { { "count", count } };
        }

        public static async ETTask<DData> CMD_G2G_LEGION_WAR_GET_BOX(this LegionComponent self, Legion legion, DData args)
        {
            // Uses the same box rules as the local path, with the index taken from the forwarded
            // request.
            return TryGetLegionWarBox(legion, args.QueryString("role"), args.QueryInt("index"));
        }

        public static async ETTask<DData> CMD_G2G_ZONELEGIONCUP_SET_TEAM_LIST(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");

            // The permission is checked here with the guid. The list replaces the current team
            // list.
            if (!legion.IsPermit(role, Privilege.LegionCupChooseTeam))
                return ResponseUtil.CommonError("Legion_Privilege_Limit");

            var list = args.QueryStringList("list", false);
            legion.CupInfo.TeamList = list;
            return ResponseUtil.Success;
        }
        #endregion
        #region activity
        //红包
        public static async ETTask<DData> CMD_G2G_LEGION_REDPACKET_SEND(this LegionComponent self, Legion legion, DData args)
        {
            // Only members may send. The task config id must exist, though the task counters were
            // handled on the caller's server.
            var role = args.QueryString("role");
            if (!legion.IsMember(role))
                return ResponseUtil.CommonError("Legion_NotJoin");
            int id = args.QueryInt("key");
            if (!LegionRedPacketTaskConfigCategory.Instance.Contains(id))
                return ResponseUtil.CommonError("Data_Error");

            // The reward table is chosen here, on the owner, so every server that reads the packet
            // sees the same table.
            int randId = RandomX.I.Select(1, LegionRedPacketRandomConfigCategory.Instance.MaxId);
            string guid = legion.CreateNewRedPacket(role, args.QueryString("name"), id, randId, DateMgr.Game.Now);
            return new DData { { "guid", guid } };
        }
        public static async ETTask<DData> CMD_G2G_LEGION_REDPACKET_GET(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            if (!legion.IsMember(role))
                return ResponseUtil.CommonError("Legion_NotJoin");

            string guid = args.QueryString("guid");
            var info = legion.GetRedPacket(guid);

            // A packet already opened by this role, or a missing packet, is refused. At most 10
            // roles can open a packet.
            if (info == null || info.PlayerData.ContainsKey(role))
                return ResponseUtil.CommonError("Theme_RedPacket_OutTime");
            //领取已达最大人数
            if (info.PlayerData.Count >= 10)
                return ResponseUtil.CommonError("Legion_RedPacketPlayerFull");

            // Only the slot index is returned. The caller turns it into a diamond amount from its
            // copy of the packet's table.
            var randomIndex = legion.RandomAndSetRedPacketReward(info, role);

            return new DData { { "index", randomIndex } };
        }
        #endregion
        #region halloween
        public static async ETTask<DData> CMD_G2G_LEGION_DAILYSHOP_BARGAIN(this LegionComponent self, Legion legion, DData args)
        {
            var role = args.QueryString("role");
            var name = args.QueryString("name");
            if (!legion.IsMember(role))
                return ResponseUtil.CommonError("Legion_NotJoin");
            // The cut was worked out on the caller's server. Zero or negative cuts are refused.
            int p1 = args.QueryInt("p1");
            if (p1 <= 0)
                return ResponseUtil.CommonError("Data_Error");

            // The 20-cut cap is checked again against the owner's data.
            if (legion.BargainInfo.BargainData?.Count >= 20)
                return ResponseUtil.CommonError("Legion_Bargain_Failed");

            legion.BargainInfo.BargainData = legion.BargainInfo.BargainData ?? new DData();
            legion.BargainInfo.BargainData.Set(name, p1);
            legion.BargainInfo.BargainData = legion.BargainInfo.BargainData;
            // The cut lowers BuyCost directly, and the amount is recorded under the member's name.
            legion.BargainInfo.BuyCost -= p1;
            return ResponseUtil.Success;
        }
        #endregion

        #region static
        public static Legion Create(string guid, DData data, bool update = true)
        {
            // The constructor's third argument is false. Update runs only when update is set.
            // LoadLegion passes false and runs Update itself after restoring log versions.
            Legion legion = new Legion(guid, data, false);
            if (update) legion.Update();
            return legion;
        }
        /// <summary>
        /// 构造军团成员信息
        /// </summary>
        /// <param name="args">区分全局数据和区服数据</param>
        /// <param name="extraSize"></param>
        /// <returns></returns>
        public static DData BuildMemberProfile(DData args, int extraSize = 0)
        {
            // Copies the member figure keys plus "dist" from a role figure. Capacity is the key
            // count plus one for "dist" plus extraSize spare slots.
            var figureKeys = FigureType.LegionMemberFigures;
            var data = new DData(figureKeys.Count + 1 + extraSize);
            foreach (var key in figureKeys) data.Set(key, args.Query(key));

            data.Set("dist", args.Query("dist"));
            return data;
        }

        internal static DData RetLegion(Legion legion, Role role, DData data = null)
        {
            // Adds the legion's serialized figure, as seen by the role, under "data", either on a
            // fresh result or on an error result passed in.
            if (data == null) data = new DData();
            data.Set("data", legion.BuildFigure(role.Guid).Serialize());
            return data;
        }

        internal static DData RetLegion(Legion legion, string role, DData data = null)
        {
            // Same as the Role overload but takes the guid, for handlers that serve other servers.
            if (data == null) data = new DData();
            data.Set("data", legion.BuildFigure(role).Serialize());
            return data;
        }
        #endregion

        #region check
        public static string CheckCreate(this LegionComponent self, Role role, string name, bool verifyName = true)
        {
            // Checks in order: not already in a legion, join cooldown over, legion feature
            // unlocked, create feature unlocked, and 100 diamonds held. The create-unlock check is
            // skipped when the player's IsInReviewHide is set.
            if (role.Legion.IsJoin) return "Legion_Create_Joined";
            if (role.Legion.InJoinCooling()) return "Legion_Join_Span_Limit";
            if (!role.IsUnlock(FunctionType.Legion)) return "Unlock_Function";

            if (!role.IsUnlock(FunctionType.LegionCreate) && !role.Player.IsInReviewHide) return "Legion_Create_Vip_Limit";

            if (!role.CheckDiamond(100)) return "NotEnough_Diamond";

            // Name rules run only on request. CMD_LEGION_CREATE turns this off and uses the word
            // filter instead.
            if (verifyName)
            {
                var ret = SingleComponent<PlayerHelper>.Instance.VerifyLegionName(name, true, true);
                if (ret != null) return ret;
            }

            return null;
        }

        public static string CheckApply(this LegionComponent self, Role role, Legion legion = null, bool join = false)
        {
            if (!role.IsUnlock(FunctionType.Legion)) return string.Empty;
            if (role.Legion.InJoinCooling()) return "Legion_Join_Span_Limit";
            if (role.Legion.IsJoin) return "Legion_Joined";

            // Role-side checks always run. Legion-side checks run only when a legion is given,
            // using the role's MaxPower.
            return legion != null ? self.CheckApply(legion, role.Guid, role.MaxPower, join) : null;
        }

        public static string CheckApply(this LegionComponent self, Legion legion, string role, long power, bool join = false)
        {
            // A direct join is refused when the legion requires approval. An application is
            // refused if the role already applied.
            if (join)
            {
                if (legion.Profile.NeedAuth)
                    return "Legion_Join_Fail";
            }
            else
            {
                if (legion.IsApplicant(role))
                    return "Legion_Applied";
            }

            // Both kinds of request need a free slot and enough power. For example, with AuthPower
            // 50000, power 42000 gets Legion_Join_Auth.
            if (legion.IsFull())
                return "Legion_Num_Limit";
            if (power < legion.Profile.AuthPower)
                return "Legion_Join_Auth";

            return null;
        }

        public static string CheckRename(this LegionComponent self, object role, Legion legion, string name, bool verifyName = true)
        {
            // role may be a Role or a guid string. The diamond check at the end runs only for a
            // Role.
            if (!legion.IsPermit(role, Privilege.Rename))
                return "Legion_Privilege_Limit";
            // While the rename cooldown runs, string.Empty is returned as the error key.
            if (legion.IsRenameCooling())
            {
                return string.Empty;
            }
            if (name == legion.Name)
                return "Name_Same";

            if (verifyName)
            {
                var ret = SingleComponent<PlayerHelper>.Instance.VerifyLegionName(name, true, true);
                if (ret != null) return ret;
            }

            if (role is Role && !((Role)role).CheckDiamond(500))
                return "NotEnough_Diamond";

            return null;
        }

        public static string CheckSetIcon(this LegionComponent self, object role, Legion legion, int icon)
        {
            if (!legion.IsPermit(role, Privilege.SetIcon))
                return "Legion_Privilege_Limit";
            // An unchanged icon returns string.Empty, not null.
            if (icon == legion.Icon)
            {
                return string.Empty;
            }

            if (!legion.HasIcon(icon))
                return "Legion_Icon_Unlock";

            return null;
        }

        public static string CheckAgree(this LegionComponent self, object role, Legion legion, string target)
        {
            if (legion == null || legion.IsNull) return "Legion_NotJoin";
            // A target that is not an applicant gets a reason: already a member here, or the
            // application is gone.
            if (!legion.IsApplicant(target))
            {
                return legion.IsMember(target) ? "Legion_Joined_Ours" : "Legion_Apply_Expired";
            }

            if (!legion.IsPermit(role, Privilege.Join))
                return "Legion_Privilege_Limit";
            // Approval is refused when the legion is full, even with a pending application.
            if (legion.IsFull())
                return "Legion_Num_Limit";

            return null;
        }

        public static string CheckRefuse(this LegionComponent self, object role, Legion legion, string target)
        {
            if (legion == null || legion.IsNull) return "Legion_NotJoin";
            // A named target must still be an applicant. With no target, an empty applicant list
            // returns string.Empty.
            if (target != null) if (!legion.IsApplicant(target)) return "Legion_Apply_Expired";

            if (target == null)
                if (legion.ApplicantCount == 0) return string.Empty;

            if (!legion.IsPermit(role, Privilege.Join))
                return "Legion_Privilege_Limit";

            return null;
        }

        public static string CheckQuit(this LegionComponent self, Legion legion, string role)
        {
            if (legion != null && legion.IsMember(role))
            {
                // Only the last member is blocked during a war, and any member is blocked during
                // their own WildRoar fight. A non-member gets null.
                var count = legion.MemberCount;
                if (count == 1 && legion.HasPlayingWar())
                    return "Legion_War_In_Battle_Error";
                if (legion.HasPlayingWildRoar(role))
                    return "Legion_WildRoar_In_Battle_Error";
            }
            return null;
        }

        public static string CheckKickout(this LegionComponent self, string role, Legion legion, string target)
        {
            if (legion == null || legion.IsNull) return "Legion_NotJoin";
            var member = legion.GetMember(target);
            if (member == null) return "Legion_OtherNotJoin";

            // IsPermit is given the target's post, so the rights needed depend on who is being
            // kicked out.
            if (!legion.IsPermit(role, Privilege.Kickout, member.Post))
                return "Legion_Privilege_Limit";
            return null;
        }

        public static string CheckTransfer(this LegionComponent self, string role, Legion legion, string guid)
        {
            if (legion == null || legion.IsNull) return "Legion_NotJoin";
            // Only the leader may transfer, and the target must be a member. The target's post
            // does not matter.
            if (!legion.IsLeader(role))
                return "Legion_Privilege_Limit";

            var post = legion.GetMember(guid);
            if (post == null) return "Legion_OtherNotJoin";

            return null;
        }

        public static string CheckImpeach(this LegionComponent self, string role, Legion legion)
        {
            if (legion == null || legion.IsNull) return "Legion_NotJoin";
            // The leader cannot impeach. Other members must wait out the leader's offline time.
            var leader = legion.GetLeader();
            if (role == leader.Guid)
                return "Legion_Privilege_Limit";

            int time = 0;
            var member = legion.GetMember(role);
            int post = member.Post;
            // Vice masters wait 60*60*24*3 = 259200 and everyone else 60*60*24*5 = 432000,
            // compared with the leader's offline time.
            if (post == Post.ViceMaster)
            {
                time = 60 * 60 * 24 * 3;
            }
            else
            {
                time = 60 * 60 * 24 * 5;
            }
            if (leader.GetOfflineTimeAgo() < time) return "Legion_Impeach_Limit";

            return null;
        }

        public static string CheckSetPost(this LegionComponent self, object role, Legion legion, string guid, int post)
        {
            if (legion == null || legion.IsNull) return "Legion_NotJoin";
            var member = legion.GetMember(guid);
            if (member == null) return "Legion_OtherNotJoin";
            // IsPermit is given the target's current post, so an officer cannot change someone
            // ranked at or above them.
            if (!legion.IsPermit(role, Privilege.AppointVice, member.Post))
                return "Legion_Privilege_Limit";

            if (post != Post.Normal)
            {
                // Only Normal and ViceMaster can be set this way. Master changes go through
                // Transfer or Impeach.
                if (post != Post.ViceMaster) return "Data_Error";

                var leveConfig = LegionLevelConfigCategory.Instance.Get(legion.Level);
                // The number of vice masters is capped by the ViceLeader value of the legion's
                // level config.
                if (legion.GetMemberCount(Post.ViceMaster) >= leveConfig.ViceLeader)
                    return "Legion_Post_Upper";
            }

            return null;
        }

        public static string CheckSetNotice(this LegionComponent self, string role, Legion legion, string text, bool verifyNotice = true)
        {
            if (!legion.IsPermit(role, Privilege.Notice))
                return "Legion_Privilege_Limit";
            // Notices are blocked while BanTime runs. Text checks run only when verifyNotice is
            // true.
            if (DateMgr.Game.Now < legion.Profile.BanTime)
                return "Legion_Ban_Time";

            return verifyNotice ? SingleComponent<PlayerHelper>.Instance.VerifyLegionNotice(text, true) : null;
        }

        public static string CheckSendSlogan(this LegionComponent self, object role, Legion legion, string text, bool checkSlogan = true)
        {
            // Slogans use the Settings privilege. During the slogan cooldown, string.Empty is
            // returned.
            if (!legion.IsPermit(role, Privilege.Settings))
                return "Legion_Privilege_Limit";
            if (legion.IsSloganCooling())
            {
                return string.Empty;
            }
            // A full legion cannot post a recruiting slogan.
            if (legion.IsFull())
                return "Legion_Num_Limit";
            // During a ban the slogan may be sent again only with its current text. New text is
            // refused.
            if (DateMgr.Game.Now < legion.Profile.BanTime && text != legion.Profile.Slogan)
                return "Legion_Ban_Time";

            if (checkSlogan)
            {
                var ret = SingleComponent<PlayerHelper>.Instance.VerifyLegionSlogan(text, true);

                if (ret != null) return ret;
            }

            // Only a Role is checked for the 50 diamonds. Guid callers on the owning server skip
            // it.
            if (role is Role && !((Role)role).CheckDiamond(50))
                return "NotEnough_Diamond";

            return null;
        }
        #endregion

        /// <summary>
        /// Redis set of every live legion guid. Init loads from it, CreateLegion adds to it, and
        /// Dismiss removes from it.
        /// </summary>
        private static readonly string HASH_KEY_IDS = "LegionID";
        /// <summary>
        /// Redis set of dismissed legion guids. Dismiss adds to it, and DropLegionAsync removes
        /// each guid after deleting its keys.
        /// </summary>
        private static readonly string HASH_KEY_DELETED = "LegionBAK";
    }
}

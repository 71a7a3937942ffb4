/*
 * Runs a cross-server knockout cup seeded from the DestinyArena rank: timer-driven season steps,
 * client query and vote commands, and mailed rewards for correct votes. OnTimer dispatches on the
 * ChainTimer state. OnSeasonBegin loads up to 64 real players and fills eight group arrays of
 * member numbers, and OnFinalRace plays every group and final battle at once and writes the
 * winners into those arrays. Each later OnRaceDone settles points for one round and moves the
 * members' encoded Opponent values on. Bracket arrays, members and VoteUsers live in self.Data;
 * VoteCounters is an in-memory tally that Init rebuilds from VoteUsers and SetVote keeps in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using ETModel;

namespace ETHotfix
{
    public static partial class ZoneDestinyArenaCupComponentSystem
    {
        public static async ETTask MSG_G2CS_ZONEDESTINYARENACUP_SYNC_REMOTE(this ZoneDestinyArenaCupComponent self, DData args)
        {
            // Answers one server's request by posting the cup summary back to that dist only;
            // SyncRemote sends nothing while the cup is not working or has no timer.
            ZoneDestinyArenaCupComponentSystem.SyncRemote(self, args.QueryInt("dist"));
            await ETTask.CompletedTask;
        }

        /// <summary>
        /// Records a player's pick of up to three candidates for the current vote round, then
        /// announces it as bullet chat and as a broadcast. The round saved with the vote comes from
        /// the live state, while the client-supplied round is only echoed in the chat, the
        /// broadcast and the reply.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE(this ZoneDestinyArenaCupComponent self, DData args)
        {
            int round = args.QueryInt("round");
            // The timer's state is preferred, and the persisted profile state is the fallback when
            // no timer exists, for example after Reset.
            int state = self.Timer?.State ?? self.Data.Profile.State;
            int currentRound = ZoneDestinyArenaCupState.GetVoteRound(state);
            if (!ZoneDestinyArenaCupState.IsVote(state))
            {
                return ResponseUtil.CommonError("ZoneCup_Vote_Expired");
            }

            // The match is looked up by the round derived from the state, not by the round the
            // client sent.
            ZoneDestinyArenaCupMatch match = self.Data.VoteMatches.GetMatch(currentRound);
            if (match == null)
            {
                return ResponseUtil.CommonError("ZoneCup_Lack_VoteMatch");
            }

            string role = args.QueryString("role");
            int[] targets = args.QueryIntArray("targets", false);

            if (targets == null || targets.Length == 0)
            {
                // When no 'targets' array is given, a single positive 'target' value is used
                // instead.
                int single = args.QueryInt("target");
                if (single > 0)
                {
                    targets = new[] { single };
                }
            }

            // Normalising drops non-positive numbers and duplicates and keeps the first three, so
            // [5,5,0,9,2,7] becomes [5,9,2]; an empty result is rejected as Data_Error.
            targets = NormalizeVoteTargets(targets);
            if (targets.Length == 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // SetVote replaces any earlier vote by the same role in this round and shifts the
            // per-candidate counters by the difference.
            ZoneDestinyArenaCupComponentSystem.SetVote(self, role, currentRound, targets, args.QueryInt("num"));

            List<string> names = new(3);
            if (targets != null)
            {
                // Names are gathered one await at a time in target order. A target with no member,
                // or whose figure has no name, is left out of the chat text.
                foreach (int target in targets)
                {
                    ZoneDestinyArenaCupMember member = self.Data.Members.GetMember(target);
                    if (member != null)
                    {
                        DData figure = await ZoneDestinyArenaCupComponentSystem.ResolveFigure(member.Guid);
                        string name = figure?.QueryString("n");
                        if (!string.IsNullOrEmpty(name))
                        {
                            names.Add(name);
                        }
                    }
                }
            }
            // The chat carries the voter's name and dist from the request and the resolved names
            // joined with '/', for example 'A/B/C'.
            CrossServerComponentSystem.SendBulletChat(
                SingleComponent<CrossServerComponent>.Instance,
                role,
                args.QueryString("name"),
                args.QueryInt("dist"),
                CrossMsgType.BulletCupVote,
                round,
                4,
                string.Join("/", names),
                args.QueryInt("num")
            );

            // 广播弹幕推送
            var data = new DData("round", round, "num", args.QueryInt("num"), "targets", targets);
            // The same DData that is broadcast is returned as the reply, so the caller gets the
            // normalised targets back.
            CrossServerComponentSystem.BroadcastBullet(SingleComponent<CrossServerComponent>.Instance, CrossMsgType.BulletCupVote, 519, data);

            return data;
        }

        /// <summary>
        /// Never returns null, which lets the caller test Length directly.
        /// </summary>
        private static int[] NormalizeVoteTargets(int[] targets)
        {
            if (targets == null || targets.Length == 0)
            {
                return Array.Empty<int>();
            }

            return targets
                .Where(v => v > 0)
                .Distinct()
                .Take(3)
                .ToArray();
        }

        /// <summary>
        /// Lists every vote match and treats rounds as numbered 1 to Count, since each entry is
        /// fetched with GetMatch(i + 1). With no matches, only a success code is returned.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE_LIST(this ZoneDestinyArenaCupComponent self, DData args)
        {
            var matches = self.Data.VoteMatches;
            int count = matches.Count;
            if (count <= 0)
            {
                return ResponseUtil.Success;
            }

            DData[] datas = new DData[count];
            for (int i = 0; i < count; i++)
            {
                datas[i] = await ResolveVoteMatch(self, matches.GetMatch(i + 1));
            }
            return new DData("datas", datas);
        }

        /// <summary>
        /// Builds one list entry. match.Index is parsed as the round number, and missing top-three
        /// numbers become an empty array.
        /// </summary>
        private static async ETTask<DData> ResolveVoteMatch(ZoneDestinyArenaCupComponent self, ZoneDestinyArenaCupMatch match)
        {
            int round = int.Parse(match.Index);
            DData result = new(4);
            result.Set("round", round);
            result.Set("state", self.Timer?.State ?? self.Data.Profile.State);
            result.Set("roles", await ResolveVoteRoles(self, round, match.CandidateNos));
            result.Set("top3", match.Top3Nos ?? Array.Empty<int>());
            return result;
        }

        /// <summary>
        /// Detailed view of one vote round. It adds the full candidate list and the same version
        /// value that LOAD_GROUPS and LOAD_MATCH compare against; an unknown round returns just a
        /// success code.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE_MATCH(this ZoneDestinyArenaCupComponent self, DData args)
        {
            int round = args.QueryInt("round");
            ZoneDestinyArenaCupMatch match = self.Data.VoteMatches.GetMatch(round);
            if (match == null)
            {
                return ResponseUtil.Success;
            }

            DData result = new(6);
            result.Set("round", round);
            result.Set("state", self.Timer?.State ?? self.Data.Profile.State);
            result.Set("roles", await ResolveVoteRoles(self, round, match.CandidateNos));
            result.Set("top3", match.Top3Nos ?? Array.Empty<int>());
            result.Set("targets", match.CandidateNos ?? Array.Empty<int>());
            result.Set("version", self.Timer?.StartTime ?? self.Data.Profile.Version);
            return result;
        }

        /// <summary>
        /// Returns the whole bracket, but only to a caller holding the current version; any other
        /// version gets Data_Expired, and an empty cup gets a bare success.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_CUP_LOAD_GROUPS(this ZoneDestinyArenaCupComponent self, DData args)
        {
            long version = self.Timer?.StartTime ?? self.Data.Profile.Version;
            if (args.QueryLong("version") != version)
            {
                return ResponseUtil.CommonError("Data_Expired");
            }

            // 跨服没开
            if (self.Data.IsEmpty)
            {
                return ResponseUtil.Success;
            }

            ZoneDestinyArenaCupProfile profile = self.Data.Profile;
            DData result = new();
            DData groups = new();
            // Groups 0 to 7 are the group stages and group 8 is the final bracket, all keyed by
            // DDomain.KEY of their index.
            for (int i = 0; i < 8; i++)
            {
                groups.Set(DDomain.KEY(i), profile.GetFinalGroup(i));
            }
            groups.Set(DDomain.KEY(8), profile.GetFinalGroup(8));
            result.Set("groups", groups);
            result.Set("list", ZoneDestinyArenaCupComponentSystem.GetVoteIndexArray(profile));

            // Vote data exists only for round 1, because BuildVoteCandidates creates a single
            // round.
            ZoneDestinyArenaCupMatch match1 = self.Data.VoteMatches.GetMatch(1);
            if (match1 != null)
            {
                result.Set("voteCandidates", match1.CandidateNos ?? System.Array.Empty<int>());
                result.Set("voteTop3", match1.Top3Nos ?? System.Array.Empty<int>());
            }

            ZoneDestinyArenaCupMemberContainer members = self.Data.Members;
            // Ranks is rebuilt from all members here. OnFinalRace leaves it holding only the group
            // winners, so this restores the full order before the top 64 are taken.
            ZoneDestinyArenaCupComponentSystem.RefreshRank(members);

            // 需要附带成员时
            if (args.QueryBoolean("member"))
            {
                Dictionary<int, DData> dict = new();
                // Figures are keyed by member number and fetched one after another; players whose
                // figure cannot be found are omitted.
                foreach (var member in members.Ranks.Take(64))
                {
                    DData figure = await ZoneDestinyArenaCupComponentSystem.ResolveFigure(member.Guid);

                    // 玩家不存在时跳过
                    if (figure == null)
                    {
                        continue;
                    }

                    dict[member.No] = figure;
                }
                result.Set("members", dict);
            }

            return result;
        }

        /// <summary>
        /// Returns both teams, both role cards, the recorded winner and the battle seed of the
        /// match whose result sits at slot 'index' of 'group'. It has the same version and
        /// empty-cup checks as LOAD_GROUPS.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_CUP_LOAD_MATCH(this ZoneDestinyArenaCupComponent self, DData args)
        {
            long version = self.Timer?.StartTime ?? self.Data.Profile.Version;
            if (args.QueryLong("version") != version)
            {
                return ResponseUtil.CommonError("Data_Expired");
            }

            // 跨服没开
            if (self.Data.IsEmpty)
            {
                return ResponseUtil.Success;
            }

            int group = args.QueryInt("group");
            int index = args.QueryInt("index");

            ZoneDestinyArenaCupProfile profile = self.Data.Profile;
            int[] array = profile.GetFinalGroup(group);
            // The result slot must exist and hold a number, so an unplayed or empty match is
            // reported as Data_Error.
            if (array == null || array.Length <= index)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int winner = array[index];
            if (winner <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            DData result = new(5);
            // Same formula as the seed DoFinalMatch uses for that slot. For version V, group 8 and
            // index 14 it is V + 526.
            result.Set("seed", BuildFinalSeed(version, group, index));

            (int lhs, int rhs) = GetMatchPlayers(group, index);
            if (lhs <= 0 && rhs <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // A side whose slot resolves to no member is simply left out of the reply.
            ZoneDestinyArenaCupMember lhsMember = self.Data.Members.GetMember(array[lhs]);
            ZoneDestinyArenaCupMember rhsMember = self.Data.Members.GetMember(array[rhs]);

            if (lhsMember != null)
            {
                result.Set("team1", lhsMember.Team);
                result.Set("role1", await ResolveSimple(lhsMember.Guid));
                // Power is read from the first sub-team of the three-team snapshot and is 0 when
                // any level is missing.
                result.Set("power1", lhsMember.Team?.QueryData("p1")?.QueryData("team")?.QueryLong("Power", 0L) ?? 0L);
            }

            if (rhsMember != null)
            {
                result.Set("team2", rhsMember.Team);
                result.Set("role2", await ResolveSimple(rhsMember.Guid));
                result.Set("power2", rhsMember.Team?.QueryData("p1")?.QueryData("team")?.QueryLong("Power", 0L) ?? 0L);
            }
            result.Set("win", winner);
            result.Set("group", group);
            result.Set("index", index);
            return result;
        }

        /// <summary>
        /// Lets a member replace their stored team only while the state is at least Begin and below
        /// FinalRace. Outside that range, or with no team in the request, the call still returns
        /// success and changes nothing.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_CUP_UPDATE_TEAM(this ZoneDestinyArenaCupComponent self, DData args)
        {
            int state = self.Timer?.State ?? self.Data.Profile.State;
            if (state < ZoneDestinyArenaCupState.Begin || state >= ZoneDestinyArenaCupState.FinalRace)
            {
                return ResponseUtil.Success;
            }

            ZoneDestinyArenaCupMember member = self.Data.Members.GetMember(args.QueryString("guid"));
            if (member != null)
            {
                DData team = args.QueryData("team");
                if (team != null)
                {
                    member.Team = team;
                }
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Tells a member who they face next by unpacking Opponent, which RefreshFinalOpponent
        /// writes as target &lt;&lt; 13 | side &lt;&lt; 12 | seed. For example, 45257 unpacks to
        /// target 5, side bit set and seed 201, so the caller is shown as team2 and member 5 as
        /// team1. With no pending match, a bare success is returned.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_CUP_MY_MATCH(this ZoneDestinyArenaCupComponent self, DData args)
        {
            ZoneDestinyArenaCupMember lhsMember = self.Data.Members.GetMember(args.QueryString("guid"));
            if (lhsMember == null)
            {
                return ResponseUtil.Success;
            }
            if (lhsMember.Opponent <= 0)
            {
                return ResponseUtil.Success;
            }

            int target = lhsMember.Opponent >> 13;
            int seed = lhsMember.Opponent & 0xFFF;
            int side = lhsMember.Opponent & 0x1000;

            DData result = new(5);
            long version = self.Timer?.StartTime ?? self.Data.Profile.Version;
            // The low bits hold (group << 6) | slot, so adding them to the version gives the same
            // value as BuildFinalSeed(version, group, slot).
            result.Set("seed", version + seed);
            if (side == 0)
            {
                result.Set("team1", lhsMember.Team);
                result.Set("role1", await ResolveSimple(lhsMember.Guid));
                ZoneDestinyArenaCupMember rhsMember = self.Data.Members.GetMember(target);
                if (rhsMember != null)
                {
                    result.Set("team2", rhsMember.Team);
                    result.Set("role2", await ResolveSimple(rhsMember.Guid));
                }
            }
            else
            {
                result.Set("team2", lhsMember.Team);
                result.Set("role2", await ResolveSimple(lhsMember.Guid));
                ZoneDestinyArenaCupMember rhsMember = self.Data.Members.GetMember(target);
                if (rhsMember != null)
                {
                    result.Set("team1", rhsMember.Team);
                    result.Set("role1", await ResolveSimple(rhsMember.Guid));
                }
            }
            return result;
        }

        /// <summary>
        /// Reports the caller's entry in the DestinyArena rank, not the cup rank, or zeros when the
        /// role has no entry.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_DESTINYARENA_CUP_RANK(this ZoneDestinyArenaCupComponent self, DData args)
        {
            string guid = RadixHelper.UID(args.QueryLong("role"));
            IRankEntry record = await Api.Rank.QueryAsync(RankType.DestinyArena, guid);
            if (record != null)
            {
                return new DData("rank", record.Rank, "score", record.Score);
            }
            return new DData("rank", 0, "score", 0);
        }

        /// <summary>
        /// Builds candidate cards for a vote round and skips numbers with no member or no figure.
        /// Popularity is the live vote count times 100, so 7 votes show as 700.
        /// </summary>
        private static async ETTask<DData[]> ResolveVoteRoles(ZoneDestinyArenaCupComponent self, int round, int[] candidateNos)
        {
            if (candidateNos == null || candidateNos.Length == 0)
            {
                return Array.Empty<DData>();
            }

            List<DData> list = new(candidateNos.Length);
            foreach (int no in candidateNos)
            {
                ZoneDestinyArenaCupMember member = self.Data.Members.GetMember(no);
                if (member == null)
                {
                    continue;
                }
                DData data = await ResolveFigure(member.Guid);
                if (data == null)
                {
                    continue;
                }
                int voteCount = self.GetVoteCount(round, no);
                data.Set("no", member.No);
                data.Set("score", member.Score);
                data.Set("voteCount", voteCount);
                data.Set("popularity", voteCount * 100);
                list.Add(data);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Maps a result slot to the left slot of the pair that decides it; the right slot is the
        /// next one. Slots 8-11 come from pairs (0,1) to (6,7), slots 12-13 from (8,9) and (10,11),
        /// slot 14 from (12,13), and slot 17 from the third-place pair (15,16).
        /// </summary>
        private static readonly Dictionary<int, int> s_PlayerIndex = new()
        {
            /* 首轮 */
            { 8,0 }, { 9,2 }, { 10,4 }, { 11,6 },
            /* 次轮 */
            { 12,8 }, { 13,10},
            /* 总决赛 */
            { 14,12 }, { 17,15 }
        };

        public static async ETTask Init(this ZoneDestinyArenaCupComponent self)
        {
            // VoteCounters is rebuilt from the stored VoteUsers right after loading, so
            // GetVoteCount reflects stored votes only after this call.
            self.Data = await GameplayDomain.Create<ZoneDestinyArenaCup>();
            self.RebuildVoteCounters();
        }

        public static async ETTask Unload(this ZoneDestinyArenaCupComponent self)
        {
            // Only the timer is released; cup data is left as it is.
            self.Timer?.Dispose();
            self.Timer = null;
        }

        public static void Ready(this ZoneDestinyArenaCupComponent self)
        {
            // Recreates the timer from the stored version for a season that has one and has not
            // reached Finish.
            if (self.Data.Profile.Version > 0L && self.Data.Profile.State != ZoneDestinyArenaCupState.Finish)
            {
                self.CreateTimer(self.Data.Profile.Version);
            }
        }

        public static async ETTask Reset(this ZoneDestinyArenaCupComponent self)
        {
            // 整个榜单清空
            if (self.Data.Profile.Version > 0)
            {
                // The cup rank is dropped under the old version before Profile.Clear removes that
                // version. After clearing, every dist is told to reset and the timer is stopped.
                await Api.Rank.DropAsync(RankType.DestinyArenaCupRank, self.Data.Profile.Version);
            }

            self.Data.Profile.Clear();
            self.Data.Members.Clear();
            self.Data.VoteUsers.Clear();
            self.Data.VoteMatches.Clear();
            self.VoteCounters.Clear();

            //重置所有同服的铁域争锋数据
            Api.Zone.PostDists(IMSGID.MSG_CS2G_ZONEDESTINYARENACUP_RESET, DData.Empty);

            self.Timer?.Dispose();
            self.Timer = null;
            self.Trace("重置数据完成");
        }

        /// <summary>
        /// Starts a new cup at startTime unless a timer is still running an unfinished season.
        /// State 0 is written before CreateTimer takes over.
        /// </summary>
        public static void TryCreateByDestinyArena(this ZoneDestinyArenaCupComponent self, long startTime)
        {
            // 防止重复创建：如果已经有Timer且状态不是已结束，则不重新创建
            if (self.Timer != null && self.Timer.State != ZoneDestinyArenaCupState.Finish)
            {
                self.Trace($"已有进行中的Cup，忽略新的创建请求：{DateMgr.Game.GetTimeDesc(startTime, "yyyyMMddHHmmss")}");
                return;
            }

            self.Data.Profile.Version = startTime;
            self.Data.Profile.State = 0;
            self.Trace($"由DestinyArena创建Cup，开始时间：{DateMgr.Game.GetTimeDesc(startTime, "yyyyMMddHHmmss")}");
            self.CreateTimer(startTime);
        }

        static async ETTask OnTimer(this ZoneDestinyArenaCupComponent self, ChainTimer timer)
        {
            // The handler for the current state runs first, and the state is saved to the profile
            // afterwards. Ready and the commands that fall back to Profile.State therefore see the
            // last handled step.
            int state = self.Timer!.State;
            switch (state)
            {
                case ZoneDestinyArenaCupState.Begin:
                    {
                        await self.OnSeasonBegin(timer);
                        break;
                    }
                // 开启晋级赛阶段
                case ZoneDestinyArenaCupState.FinalRace:
                    {
                        await self.OnFinalRace(timer);
                        break;
                    }
                case ZoneDestinyArenaCupState.Finish:
                    {
                        await self.OnSeasonFinish(timer);
                        break;
                    }
                default:
                    {
                        // Any other state matters only when IsDone marks it as the end of a race
                        // round; other states are just recorded.
                        if (ZoneDestinyArenaCupState.IsDone(state))
                        {
                            await self.OnRaceDone(timer);
                        }
                        break;
                    }
            }

            self.Data.Profile.State = state;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void Trace(this ZoneDestinyArenaCupComponent self, string message)
        {
            // Log prefix uses the timer's start time or, without a timer, the profile version
            // formatted the same way.
            string startTimeDesc = self.Timer?.StartTimeDesc ?? DateMgr.Game.GetTimeDesc(self.Data.Profile.Version, "yyyyMMddHHmmss");
            Log.Event($"[{nameof(ZoneDestinyArenaCup)}({startTimeDesc})] {message}");
        }

        /// <summary>
        /// The mail title is localised once when the class is initialised, and both OnSeasonFinish
        /// and FixDestinyArenaCup share it.
        /// </summary>
        static readonly string Mail_ZoneDestinyArenaCupVoteTitle = Mail.Localize("Mail_ZoneDestinyArenaCupVoteTitle");

        static async ETTask OnSeasonBegin(this ZoneDestinyArenaCupComponent self, ChainTimer timer)
        {
            // Clears all single-season data and vote counters and stamps the new state and
            // version. While cross-server play works, it then loads members from the DestinyArena
            // rank. Groups and vote candidates are built only when members exist, and the summary
            // goes to all dists at the end.
            self.Trace("开始新赛季");
            var data = self.Data;

            // 单赛季数据清空
            data.Profile.Clear();
            data.Members.Clear();
            data.VoteUsers.Clear();
            data.VoteMatches.Clear();
            self.VoteCounters.Clear();

            // 数据初始化
            data.Profile.State = timer.State;
            data.Profile.Version = timer.StartTime;

            if (self.IsWorking())
            {
                var arena = SingleComponent<ZoneDestinyArenaComponent>.Instance;
                long arenaVersion = arena.Data.Profile.Version;
                await self.LoadFromDestinyArena(arenaVersion);
                // LastNumber is the size of the whole DestinyArena rank, not the cup member count,
                // and SyncRemote sends it out as 'last'.
                data.Profile.LastNumber = await Api.Rank.CountAsync(RankType.DestinyArena, arenaVersion);
            }

            if (!data.IsEmpty)
            {
                self.BuildFinalGroups();
                self.BuildVoteCandidates();
            }

            self.SyncRemote();
        }

        static async ETTask OnSeasonFinish(this ZoneDestinyArenaCupComponent self, ChainTimer timer)
        {
            // Settlement runs only while cross-server play works. It balances the cup rank, works
            // out the top three, mails vote rewards by number of hits, and then stores the result
            // on the DestinyArena profile.
            self.Trace("开始赛季结算");

            // 跨服没开，跳过赛季结算
            if (!self.IsWorking())
            {
                self.Trace("跨服未开放 跳过赛季结算");
                return;
            }

            // 铁域争锋榜
            await Api.Rank.BalanceRankAsync(RankType.DestinyArenaCupRank, self.Timer.StartTime, timer.GetNodeTime());

            // An empty top three ends settlement here, so neither rewards nor the stored result
            // are written.
            int[] top3 = self.ResolveTop3();
            if (top3.Length == 0)
            {
                self.Trace("赛季前三为空，跳过竞猜奖励结算");
                return;
            }

            // 计算SeasonRound：根据活动开始时间与DestinyArena开始时间的差值
            var arena = SingleComponent<ZoneDestinyArenaComponent>.Instance;
            int arenaSeasonRound = 0;
            if (arena != null)
            {
                long arenaStartTime = arena.Data.Profile.Version;
                long cupStartTime = timer.StartTime;
                // Dividing by 86400 counts whole days between the two start times. A cup starting
                // 3 days and 5 hours after the arena gives elapsedDays 3 and looks up season round
                // 4.
                int elapsedDays = (int)((cupStartTime - arenaStartTime) / 86400L);
                arenaSeasonRound = DestinyArenaConfig.GetCupSeasonRound(elapsedDays + 1);
            }

            // Only vote round 1 is settled, matching the single round BuildVoteCandidates creates.
            for (int i = 1; i <= 1; i++)
            {
                ZoneDestinyArenaCupMatch match = self.Data.VoteMatches.GetMatch(i);
                if (match == null)
                {
                    continue;
                }

                match.Top3Nos = top3;
                self.Trace($"赛季前三结算结果：[{string.Join(",", top3)}]");
                var voteUsers = self.Data.VoteUsers;
                if (voteUsers.Count > 0)
                {
                    self.Trace($"开始结算竞猜，共{voteUsers.Count}人");
                    var top3Set = new HashSet<int>(top3.Where(v => v > 0));

                    // Keys have the form guid#round, and votes from any other round are skipped.
                    foreach (var key in voteUsers.Keys)
                    {
                        if (GetVoteUserRound(key) != i)
                        {
                            continue;
                        }

                        var (targets, _) = voteUsers.GetVote(key);
                        if (targets == null || targets.Length == 0)
                        {
                            continue;
                        }

                        // hitCount is how many of the voter's picks finished in the top three;
                        // picks [4,9,12] against top three [9,4,30] give 2. The count selects the
                        // reward config, and a count with no config or no bonuses sends nothing.
                        int hitCount = 0;
                        foreach (int t in targets)
                        {
                            if (top3Set.Contains(t))
                            {
                                hitCount++;
                            }
                        }

                        var voteConfig = ZoneDestinyArenaCupVoteConfigCategory.Instance?.GetByVoteCount(hitCount);
                        if (voteConfig == null)
                        {
                            continue;
                        }
                        var bonusList = voteConfig.GetBonusInfos();
                        if (bonusList != null && bonusList.Count > 0)
                        {
                            // The mail goes to the guid part of the vote key.
                            var role = GetVoteUserGuid(key);
                            MailComponentSystem.Post(
                                Mail.Personal.Create(Mail_ZoneDestinyArenaCupVoteTitle, Mail.Localize("Mail_ZoneDestinyArenaCupVoteContent", arenaSeasonRound, hitCount), null).SetAttach(bonusList, "铁域争锋", false),
                                role
                            );
                        }
                    }
                }
            }

            // The season result is stored after the mails and is written even when vote round 1
            // has no match.
            await self.StoreSeasonVoteResult(top3, timer.StartTime);
            self.Trace("赛季结束");
        }

        /// <summary>
        /// 赛季结算后将竞猜结果存储到DestinyArena元数据
        /// </summary>
        static async ETTask StoreSeasonVoteResult(this ZoneDestinyArenaCupComponent self, int[] top3, long cupStartTime)
        {
            // 获取DestinyArena的SeasonRound（当前赛季）
            var arenaComponent = SingleComponent<ZoneDestinyArenaComponent>.Instance;
            if (arenaComponent == null)
            {
                return;
            }

            // Uses the same day-count formula as OnSeasonFinish, and a non-positive round stops
            // without storing anything.
            long seasonStartTime = arenaComponent.Data.Profile.Version;
            int elapsedDays = (int)((cupStartTime - seasonStartTime) / 86400L);
            int seasonRound = DestinyArenaConfig.GetCupSeasonRound(elapsedDays + 1);
            if (seasonRound <= 0)
            {
                self.Trace($"无法确定SeasonRound，跳过赛季竞猜存储 cupStart={cupStartTime} seasonStart={seasonStartTime}");
                return;
            }

            // Every member with a figure is stored under its number as a string key, together with
            // that number; members without a figure are skipped.
            DData memberDict = new();
            foreach (ZoneDestinyArenaCupMember member in self.Data.Members.Values)
            {
                DData figure = await ResolveFigure(member.Guid);
                if (figure == null)
                {
                    continue;
                }

                figure.Set("no", member.No);
                // 以编号为key存储每个参赛成员的图文信息
                memberDict.Set(member.No.ToString(), figure);
            }

            var data = new DData(
                "round", seasonRound,
                "seasonVersion", seasonStartTime,
                "top3", top3,
                "members", memberDict
            );

            //注意与其他玩法的赛季绑定
            arenaComponent.Data.Profile.SetSeasonVote(seasonRound, data);
            self.Trace($"赛季竞猜存储成功：SeasonRound={seasonRound} Top3=[{string.Join(",", top3)}]");
        }

        static void JoinFinal(this ZoneDestinyArenaCupProfile profile, ZoneDestinyArenaCupMemberContainer members, ZoneDestinyArenaCupMember member, long time)
        {
            // Entering the knockout resets the win streak and adds 200 points, then re-inserts the
            // member's cup rank score at the given time.
            member.WinTimes = 0;
            member.Score += 200;
            Api.Rank.TryInsert(RankType.DestinyArenaCupRank, member.Guid, member.GetRankScore(), time);
        }

        static void BuildFinalGroups(this ZoneDestinyArenaCupComponent self)
        {
            // Seeds the eight groups. The top eight ranked members each take slot SlotOrder[0] of
            // their own group; up to 56 more are shuffled and dealt in blocks of eight, block k
            // filling slot SlotOrder[k] in groups 0 onwards. With 20 members, block 1 fills all
            // eight groups and block 2 only groups 0-3.
            var profile = self.Data.Profile;
            var members = self.Data.Members;
            long time = self.Timer!.StartTime;
            // 刷新排行榜
            members.RefreshRank();
            self.Trace($"开始构建淘汰赛分组，共{members.Ranks.Count}名选手");

            for (int group = 0; group < 8; group++)
            {
                // Every group starts as an empty 15-slot array, so groups without a seed still
                // exist. Slots 0-7 hold players, and slots 8-11, 12-13 and 14 hold the winners of
                // the three rounds.
                profile.SetFinalGroup(group, new int[15]);
            }

            var topMembers = members.Ranks.Take(64).ToList();
            int total = topMembers.Count;

            int index = 0, slotIdx = ZoneDestinyArenaCupConfig.SlotOrder[index++];

            // 构建首轮
            for (int i = 0; i < Math.Min(8, total); i++)
            {
                int[] array = new int[15];
                var member = topMembers[i];
                profile.JoinFinal(members, member, time);
                array[slotIdx] = member.No;
                profile.SetFinalGroup(i, array);
            }

            // 参赛选手人数大于8人时，还需要附加处理
            if (total > 8)
            {
                topMembers = topMembers.Skip(8).Take(56).ToList();
                // BuildFinalSeed with group -1 and slot 0 gives startTime - 64, so the shuffle
                // repeats for a given start time.
                RandomX random = new(ZoneDestinyArenaCupComponentSystem.BuildFinalSeed(self.Timer!.StartTime, -1, 0));
                random.Disorder(topMembers);

                for (int i = 0; i < topMembers.Count;)
                {
                    slotIdx = ZoneDestinyArenaCupConfig.SlotOrder[index++];
                    for (int j = 0; j < 8 && i < topMembers.Count; j++)
                    {
                        var member = topMembers[i++];
                        profile.JoinFinal(members, member, time);
                        // Member j of each block goes to group j, so the lower groups fill first
                        // when members run short.
                        profile.SetFinalGroupSlot(j, slotIdx, member.No);
                    }
                }
            }

            // 确定对阵与对手
            foreach (ZoneDestinyArenaCupMember member in members.Values)
            {
                member.Opponent = 0;
            }

            self.RefreshFinalOpponent(0, 8);
            self.Trace("淘汰赛分组完成，已生成首轮对手");
        }

        static void BuildVoteCandidates(this ZoneDestinyArenaCupComponent self)
        {
            // Creates the only vote round. Its candidates are the top 64 members' numbers in rank
            // order, with no top three yet, and vote index slot 1 is set to 1.
            int[] guids = self.Data.Members.Ranks.Take(64).Select(m => m.No).ToArray();
            for (int r = 1; r <= 1; r++)
            {
                self.Data.VoteMatches.AddMatch(r, new DData("p9", guids, "p10", Array.Empty<int>()));
                self.Data.Profile.SetVoteIndex(r, r);
            }
            self.Trace($"竞猜候选列表已生成，共{guids.Length}名选手");
        }

        /// <summary>
        /// 进入晋级赛阶段
        /// </summary>
        static async ETTask OnFinalRace(this ZoneDestinyArenaCupComponent self, ChainTimer timer)
        {
            // Loads every member's current teams, then plays all group rounds and the whole final
            // in one go, writing each winner into its slot. Points are not given here; OnRaceDone
            // pays them round by round later from these stored winners.
            self.Trace("开始晋级赛匹配");

            if (self.Data.IsEmpty)
            {
                self.Trace("参赛选手为0人");
                return;
            }

            self.Trace("同步晋级赛选手队伍数据");
            await self.LoadMembersTeam();
            self.Trace("晋级赛选手队伍数据同步完成");

            long time = timer.StartTime;
            for (int group = 0; group < 8; group++)
            {
                /* 进行分组赛 */
                self.Trace($"进行第{group + 1}小组第1轮战斗");
                // Within a group, round 1 pairs slots 0-7 with winners in 8-11, round 2 pairs 8-11
                // into 12-13, and round 3 decides slot 14, the group winner.
                await self.DoFinalMatch(group, 0, 8, time);
                self.Trace($"进行第{group + 1}小组第2轮战斗");
                await self.DoFinalMatch(group, 8, 4, time);
                self.Trace($"进行第{group + 1}小组第3轮战斗");
                await self.DoFinalMatch(group, 12, 2, time);
            }

            // 计算小组赛TOP8
            ZoneDestinyArenaCupProfile profile = self.Data.Profile;
            List<int> group8 = new(8);
            for (int group = 0; group < 8; group++)
            {
                // Slot 14 of each group holds its winner. Groups with none are skipped, so fewer
                // than eight can advance.
                int no = profile.GetFinalGroupSlot(group, 14);
                if (no > 0)
                {
                    group8.Add(no);
                }
            }

            // Ranks now holds only the group winners, ordered by their points after the group
            // stage.
            self.Data.Members.RefreshRank(group8);
            var ranks = self.Data.Members.Ranks;
            int[] array = new int[18];
            if (ranks.Count > 0)
            {
                // The best four take the first four SlotOrder slots in random order. The seed is
                // fixed by the start time and group 8, so the draw repeats for a given start time.
                int top4 = Math.Min(ranks.Count, 4);
                List<int> slots = new();
                for (int i = 0; i < top4; i++)
                {
                    slots.Add(ZoneDestinyArenaCupConfig.SlotOrder[i]);
                }

                /* 第一名随机插入 */
                RandomX random = new(ZoneDestinyArenaCupComponentSystem.BuildFinalSeed(time, 8, 0));
                int r1, idx = random.Next(slots.Count);
                array[r1 = slots[idx]] = ranks[0].No;
                slots.RemoveAt(idx);

                /* 第二名 - 第四名随机插入 */
                for (int i = 1; i < top4; i++)
                {
                    // When this branch runs, the slot that SemifinalSlotMap pairs with rank 1's
                    // slot is taken out of the pool while rank 2 is placed and then put back. Rank
                    // 2 never lands there, and rank 3 or 4 fills it.
                    int slot = -1;
                    // 第二名不与第一名在同一半区
                    if (i == 1 && random.Next(100) < 100)
                    {
                        slot = ZoneDestinyArenaCupConfig.SemifinalSlotMap[r1];
                        slots.Remove(slot);
                    }

                    idx = random.Next(slots.Count);
                    array[slots[idx]] = ranks[i].No;
                    slots.RemoveAt(idx);
                    if (slot >= 0)
                    {
                        slots.Add(slot);
                    }
                }

                /* 第五名以后随机插入 */
                if (ranks.Count > 4)
                {
                    // Ranks 5 and later are shuffled among themselves and take SlotOrder slots
                    // from index 4 onwards.
                    random.Disorder(ranks, 4, ranks.Count - 4);
                    for (int i = 4; i < ranks.Count; i++)
                    {
                        array[ZoneDestinyArenaCupConfig.SlotOrder[i]] = ranks[i].No;
                    }
                }
            }
            // Final layout: slots 0-7 play into 8-11, pair (8,9) decides 12 and pair (10,11)
            // decides 13. The two losers of those go to 15 and 16 for third place, decided in 17,
            // and (12,13) decides the champion in 14.
            profile.SetFinalGroup(8, array);

            /* 进行总决赛 */
            // 总决赛第1轮
            self.Trace("进行总决赛第1轮战斗");
            await self.DoFinalMatch(8, 0, 8, time);
            self.Trace("进行总决赛第2轮第一组战斗");
            await self.DoFinalMatch(8, 8, 9, 12, time);
            self.Trace("进行总决赛第2轮第二组战斗");
            // 总决赛第2轮
            await self.DoFinalMatch(8, 10, 11, 13, time);

            #region 季军赛对阵
            // 取总决赛第2轮两组的输家作为季军赛对阵
            array[15] = array[8] == array[12] ? array[9] : array[8];
            array[16] = array[10] == array[13] ? array[11] : array[10];
            #endregion

            // 季军赛
            self.Trace("进行季军赛战斗");
            await self.DoFinalMatch(8, 15, 16, 17, time);

            // 冠军赛
            self.Trace("进行冠军赛战斗");
            await self.DoFinalMatch(8, 12, 13, 14, time);

            self.Trace("晋级赛匹配及战斗完成");
        }

        /// <summary>
        /// 统计一轮比赛的积分
        /// </summary>
        static async ETTask OnRaceDone(this ZoneDestinyArenaCupComponent self, ChainTimer timer)
        {
            // Settles the round that just ended, as given by GetFinalRound. Chains 1-3 are the
            // three group rounds, applied to all eight groups, and chains 4-8 are final round 1,
            // the two semifinals, third place and the championship. Each case pays points from the
            // stored winners, clears that round's Opponent values and encodes the next round's
            // pairs.
            if (self.Data.IsEmpty)
            {
                return;
            }

            long time = timer.StartTime;
            int chain = ZoneDestinyArenaCupState.GetFinalRound(timer.State);
            ZoneDestinyArenaCupMemberContainer members = self.Data.Members;
            self.Trace($"晋级赛第{chain}轮已结束，结算积分");
            if (chain <= 3)
            {
                for (int group = 0; group < 8; group++)
                {
                    int[] array = self.Data.Profile.GetFinalGroup(group);
                    switch (chain)
                    {
                        case 1:
                            {
                                ZoneDestinyArenaCupComponentSystem.SettleMatches(members, array, 0, 8, time);
                                self.ClearFinalOpponent(group, 0, 8);
                                self.Trace($"更新第{group + 1}小组第2轮对手信息");
                                self.RefreshFinalOpponent(group, 8, 4);
                                break;
                            }
                        case 2:
                            {
                                ZoneDestinyArenaCupComponentSystem.SettleMatches(members, array, 8, 4, time);
                                self.ClearFinalOpponent(group, 8, 4);
                                self.Trace($"更新第{group + 1}小组第3轮对手信息");
                                self.RefreshFinalOpponent(group, 12, 2);
                                break;
                            }
                        case 3:
                            {
                                ZoneDestinyArenaCupComponentSystem.SettleMatches(members, array, 12, 2, time);
                                self.ClearFinalOpponent(group, 12, 2);
                                self.Trace($"更新总决赛第1轮对手信息");
                                // Once the third group round is paid, the final's first-round
                                // pairs in group 8 are encoded.
                                self.RefreshFinalOpponent(8, 0, 8);
                                break;
                            }
                    }
                }
            }
            else
            {
                int group = 8;
                int[] array = self.Data.Profile.GetFinalGroup(group);
                switch (chain)
                {
                    case 4:
                        {
                            // Wins in the final add a bonus: 100 in final round 1, 200 in each
                            // semifinal and 300 in the championship. A finalist on a three-win
                            // streak who wins chain 8 therefore gains 50 + 3 + 300 = 353.
                            ZoneDestinyArenaCupComponentSystem.SettleMatches(members, array, 0, 8, time, 100);
                            self.ClearFinalOpponent(group, 0, 8);
                            self.Trace($"更新总决赛第2轮第一组对手信息");
                            self.RefreshFinalOpponent(group, 8, 2);
                            break;
                        }
                    case 5:
                        {
                            // Semifinal winners do not sit right after their pair, so the result
                            // slot is passed explicitly: (8,9) goes to 12 and (10,11) to 13.
                            ZoneDestinyArenaCupComponentSystem.SettleSingleMatch(members, array, 8, 9, 12, time, 200);
                            self.ClearFinalOpponent(group, 8, 2);
                            self.Trace($"更新总决赛第2轮第二组对手信息");
                            self.RefreshFinalOpponent(group, 10, 2);
                            break;
                        }
                    case 6:
                        {
                            ZoneDestinyArenaCupComponentSystem.SettleSingleMatch(members, array, 10, 11, 13, time, 200);
                            self.ClearFinalOpponent(group, 10, 2);
                            if (array != null)
                            {
                                // 取总决赛第2轮两组的输家作为季军赛对阵
                                array[15] = array[8] == array[12] ? array[9] : array[8];
                                array[16] = array[10] == array[13] ? array[11] : array[10];
                                self.Data.Profile.SetFinalGroup(group, array);
                            }
                            self.Trace($"更新季军赛对手信息");
                            self.RefreshFinalOpponent(group, 15, 2);
                            break;
                        }
                    case 7:
                        {
                            ZoneDestinyArenaCupComponentSystem.SettleMatches(members, array, 15, 2, time);
                            self.ClearFinalOpponent(group, 15, 2);
                            self.Trace($"更新冠军赛对手信息");
                            self.RefreshFinalOpponent(group, 12, 2);
                            break;
                        }
                    case 8:
                        {
                            ZoneDestinyArenaCupComponentSystem.SettleMatches(members, array, 12, 2, time, 300);
                            self.ClearFinalOpponent(group, 12, 2);
                            self.Trace($"总决赛全部轮次结算完成");
                            break;
                        }
                }

            }

            await ETTask.CompletedTask;
        }

        /// <summary>
        /// 刷新后续对手信息
        /// </summary>
        static void RefreshFinalOpponent(this ZoneDestinyArenaCupComponent self, int begin, int num)
        {
            // Applies the same block to all eight group-stage arrays.
            for (int group = 0; group < 8; group++)
            {
                self.RefreshFinalOpponent(group, begin, num);
            }
        }

        static void RefreshFinalOpponent(this ZoneDestinyArenaCupComponent self, int group, int begin, int num)
        {
            // For each pair in the block, each present side gets the other side's number, a seed
            // of (group << 6) | slot and a side flag, 0 for left and 1 for right. The slot counts
            // up from begin + num, so group 2 with begin 0 and num 8 gives seeds 136 to 139.
            int[] array = self.Data.Profile.GetFinalGroup(group);
            if (array == null)
            {
                return;
            }

            int end = begin + num;
            int index = begin + num;
            var members = self.Data.Members;
            for (int i = begin; i < end; i += 2)
            {
                int lhs = array[i], rhs = array[i + 1];
                int seed = ZoneDestinyArenaCupComponentSystem.BuildFinalSeed(group, index++);
                if (lhs > 0)
                {
                    members.GetMember(lhs).Opponent = ZoneDestinyArenaCupComponentSystem.EncodeOpponent(rhs, seed, 0);
                }
                if (rhs > 0)
                {
                    members.GetMember(rhs).Opponent = ZoneDestinyArenaCupComponentSystem.EncodeOpponent(lhs, seed, 1);
                }
            }
        }

        static void ClearFinalOpponent(this ZoneDestinyArenaCupComponent self, int group, int begin, int num)
        {
            // Resets Opponent to 0 for each present player in the block, so MY_MATCH reports no
            // pending match until the next round is encoded.
            int[] array = self.Data.Profile.GetFinalGroup(group);
            if (array == null)
            {
                return;
            }

            int end = begin + num;
            var members = self.Data.Members;
            for (int i = begin; i < end; i += 2)
            {
                int lhs = array[i], rhs = array[i + 1];
                if (lhs > 0)
                {
                    members.GetMember(lhs).Opponent = 0;
                }
                if (rhs > 0)
                {
                    members.GetMember(rhs).Opponent = 0;
                }
            }
        }

        static async ETTask DoFinalMatch(this ZoneDestinyArenaCupComponent self, int group, int begin, int num, long time)
        {
            // Plays each pair in a block and writes the winners to the slots after the block. An
            // empty pair leaves its result at 0; if only one side resolves to a member, that
            // number advances without a battle.
            int[] array = self.Data.Profile.GetFinalGroup(group);
            if (array == null)
            {
                return;
            }

            int end = begin + num;
            int index = begin + num;
            var members = self.Data.Members;
            for (int i = begin; i < end; i += 2)
            {
                int lhs = array[i], rhs = array[i + 1];
                if (lhs == 0 && rhs == 0) { index++; continue; }
                var lhsMember = members.GetMember(lhs);
                var rhsMember = members.GetMember(rhs);
                if (rhsMember == null) { array[index++] = lhs; continue; }
                if (lhsMember == null) { array[index++] = rhs; continue; }
                // Each battle seed is the start time plus (group << 6) | result slot, the same
                // value LOAD_MATCH reports for that slot.
                long seed = ZoneDestinyArenaCupComponentSystem.BuildFinalSeed(time, group, index);
                array[index++] = await ZoneDestinyArenaCupComponentSystem.StartBattle(seed, lhsMember.Team, rhsMember.Team) ? lhs : rhs;
            }
            self.Data.Profile.SetFinalGroup(group, array);
        }

        static async ETTask DoFinalMatch(this ZoneDestinyArenaCupComponent self, int group, int lhsIndex, int rhsIndex, int resultIndex, long time)
        {
            // Single-pair form for pairs whose result slot is not next to them, such as the
            // semifinals and third place. The same bye rules apply, and the array is saved on
            // every path that writes a winner.
            int[] array = self.Data.Profile.GetFinalGroup(group);
            if (array == null)
            {
                return;
            }

            int lhs = array[lhsIndex], rhs = array[rhsIndex];
            if (lhs == 0 && rhs == 0)
            {
                return;
            }

            var members = self.Data.Members;
            var lhsMember = members.GetMember(lhs);
            var rhsMember = members.GetMember(rhs);
            if (rhsMember == null)
            {
                array[resultIndex] = lhs;
                self.Data.Profile.SetFinalGroup(group, array);
                return;
            }
            if (lhsMember == null)
            {
                array[resultIndex] = rhs;
                self.Data.Profile.SetFinalGroup(group, array);
                return;
            }

            long seed = ZoneDestinyArenaCupComponentSystem.BuildFinalSeed(time, group, resultIndex);
            array[resultIndex] = await ZoneDestinyArenaCupComponentSystem.StartBattle(seed, lhsMember.Team, rhsMember.Team) ? lhs : rhs;
            self.Data.Profile.SetFinalGroup(group, array);
        }

        static async ETTask<bool> StartBattle(long seed, DData team1, DData team2)
        {
            // If either side carries the three-team snapshot, three battles are fought between
            // sub-teams in orders shuffled from the seed (seed + 1000 for the right side), and two
            // wins decide it. Otherwise one battle uses the teams as given. True means team1 wins.
            if ((team1?.QueryData("p1") != null) || (team2?.QueryData("p1") != null))
            {
                int[] myOrder = ZoneDestinyArenaCupComponentSystem.GetShuffledOrder(3, seed);
                int[] enemyOrder = ZoneDestinyArenaCupComponentSystem.GetShuffledOrder(3, seed + 1000);

                int win = 0;
                for (int i = 0; i < 3; i++)
                {
                    var myTeam = team1?.QueryData($"p{myOrder[i] + 1}");
                    var enemyTeam = team2?.QueryData($"p{enemyOrder[i] + 1}");
                    bool result = await ZoneDestinyArenaCupComponentSystem.StartSingleBattle(seed, myTeam, enemyTeam);
                    if (result)
                    {
                        win++;
                    }
                }
                return win >= 2;
            }

            bool r = await ZoneDestinyArenaCupComponentSystem.StartSingleBattle(seed, team1, team2);
            return r;
        }

        static int[] GetShuffledOrder(int count, long seed)
        {
            // Fisher–Yates shuffle of 0..count-1 driven by a 64-bit linear congruential step that
            // relies on long multiplication wrapping. The high bits after >> 33 pick each swap
            // index, so the same seed always gives the same order.
            int[] order = new int[count];
            for (int i = 0; i < count; i++)
            {
                order[i] = i;
            }

            long hashSeed = seed;
            for (int i = count - 1; i > 0; i--)
            {
                hashSeed = hashSeed * 6364136223846793005 + 1442695040888963407;
                int j = (int)((uint)(hashSeed >> 33) % (uint)(i + 1));
                int temp = order[i];
                order[i] = order[j];
                order[j] = temp;
            }
            return order;
        }

        static async ETTask<bool> StartSingleBattle(long seed, DData team1, DData team2)
        {
            // A missing team loses: team1 alone returns true, and both missing returns false.
            if (team1 == null || team2 == null)
            {
                return team1 != null && team2 == null;
            }

            int retry = 2;
            try
            {
                // The battle service is asked at most twice. If neither reply succeeds or an
                // exception is thrown, higher Power decides, with ties going to team1.
                while (retry-- > 0)
                {
                    DData args = new("seed", seed, "team", team1, "eteam", team2);
                    DData result = await BattleHelper.QueryBattle(BattleType.ZoneDestinyArenaCup, args);
                    if (result != null && ErrType.IsSuccess(result))
                    {
                        // iswin from the battle log is taken as team1's result.
                        return result.QueryData("logDb").QueryBoolean("iswin");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return ZoneDestinyArenaCupComponentSystem.ComparePower(team1, team2);
        }

        static bool ComparePower(DData team1, DData team2)
        {
            if (team2 == null)
            {
                return true;
            }

            if (team1 == null)
            {
                return false;
            }

            long power1 = ZoneDestinyArenaCupComponentSystem.GetTeamPower(team1);
            long power2 = ZoneDestinyArenaCupComponentSystem.GetTeamPower(team2);
            return power1 >= power2;
        }

        static long GetTeamPower(DData team)
        {
            if (team == null)
            {
                return 0L;
            }

            // Falls back to the node itself when it has no 'team' child, so both snapshot
            // sub-teams and bare teams yield a Power value.
            DData data = team.QueryData("team") ?? team;
            return data.QueryLong("Power");
        }

        public static async ETTask LoadFromDestinyArena(this ZoneDestinyArenaCupComponent self, long date)
        {
            // Takes DestinyArena rank records 1 to 256 for the given version and keeps real
            // players only. They are numbered 1, 2, 3 in rank order and added with the value 1000,
            // stopping once the 64th is in.
            var records = await Api.Rank.QueryRecordsAsync(RankType.DestinyArena, 1, 256, date);
            if (records != null)
            {
                var members = self.Data.Members;
                int no = 1;
                foreach (var record in records)
                {
                    if (ZoneDestinyArenaCupComponentSystem.IsRealDestinyArenaCupMember(record))
                    {
                        members.AddMember(record.Guid, no++, 1000);
                        // 最多有64人参加淘汰赛
                        if (no > 64)
                        {
                            break;
                        }
                    }
                }
                members.RefreshMembers();
                members.RefreshRank();
            }
            self.Trace($"加载参赛选手，共{self.Data.Members.Count}人");
        }

        public static async ETTask LoadMembersTeam(this ZoneDestinyArenaCupComponent self)
        {
            if (self.Data.Members.Count <= 0)
            {
                return;
            }

            // All members' team loads go into one MultiTask and are awaited together.
            using (MultiTask task = MultiTask.Create())
            {
                foreach (ZoneDestinyArenaCupMember member in self.Data.Members.Values)
                {
                    task.Add(self.LoadMemberTeam(member));
                }

                await task.Run();
            }
            self.Trace($"队伍数据加载完成，共{self.Data.Members.Count}人");
        }

        public static async ETTask LoadMemberTeam(this ZoneDestinyArenaCupComponent self, ZoneDestinyArenaCupMember member)
        {
            // Replaces the member's team with a snapshot of three DestinyArena teams under p1, p2
            // and p3, the shape StartBattle checks for.
            DData team1 = await Api.Player.GetTeamAsync(member.Guid, TeamType.DestinyArenaA);
            DData team2 = await Api.Player.GetTeamAsync(member.Guid, TeamType.DestinyArenaD);
            DData team3 = await Api.Player.GetTeamAsync(member.Guid, TeamType.DestinyArenaK);
            member.Team = ZoneDestinyArenaCupComponentSystem.BuildDestinyArenaCupTeamSnapshot(team1, team2, team3);
        }

        public static void SetVote(this ZoneDestinyArenaCupComponent self, string guid, int round, int[] targets, int num)
        {
            // Old targets are read before the new ones are stored, then subtracted from the
            // counters before the new ones are added. A repeated identical vote therefore leaves
            // the counts unchanged.
            var key = BuildVoteUserKey(guid, round);
            int[] oldTargets = self.Data.VoteUsers.GetVote(key).Item1;
            int[] newTargets = targets ?? System.Array.Empty<int>();
            self.Data.VoteUsers.SetVote(key, newTargets, num);
            self.ApplyVoteCounterDelta(round, oldTargets, -1);
            self.ApplyVoteCounterDelta(round, newTargets, 1);
        }

        private static void RebuildVoteCounters(this ZoneDestinyArenaCupComponent self)
        {
            // Counts each stored vote once under its round and ignores keys whose round cannot be
            // parsed.
            self.VoteCounters.Clear();
            var voteUsers = self.Data?.VoteUsers;
            if (voteUsers == null || voteUsers.Count <= 0)
            {
                return;
            }

            foreach (var key in voteUsers.Keys)
            {
                int round = GetVoteUserRound(key);
                if (round <= 0)
                {
                    continue;
                }

                var (targets, _) = voteUsers.GetVote(key);
                self.ApplyVoteCounterDelta(round, targets, 1);
            }
        }

        private static void ApplyVoteCounterDelta(this ZoneDestinyArenaCupComponent self, int round, int[] targets, int delta)
        {
            // Adds delta to each positive target's count in one round. Counts that fall to 0 or
            // below are removed, and so is a round whose table empties; a negative delta for a
            // round with no table does nothing. Target 7 at 1 with delta -1 is dropped, and the
            // round goes too if 7 was its only entry.
            if (round <= 0 || targets == null || targets.Length == 0 || delta == 0)
            {
                return;
            }

            if (!self.VoteCounters.TryGetValue(round, out var counters))
            {
                if (delta < 0)
                {
                    return;
                }

                counters = new Dictionary<int, int>();
                self.VoteCounters[round] = counters;
            }

            foreach (int target in targets)
            {
                if (target <= 0)
                {
                    continue;
                }

                counters.TryGetValue(target, out int oldCount);
                int newCount = oldCount + delta;
                if (newCount <= 0)
                {
                    counters.Remove(target);
                }
                else
                {
                    counters[target] = newCount;
                }
            }

            if (counters.Count == 0)
            {
                self.VoteCounters.Remove(round);
            }
        }

        public static int GetVoteCount(this ZoneDestinyArenaCupComponent self, int round, int targetNo)
        {
            // Missing rounds, missing targets and non-positive arguments all count as 0 votes.
            if (round <= 0 || targetNo <= 0)
            {
                return 0;
            }

            return self.VoteCounters.TryGetValue(round, out var counters) && counters.TryGetValue(targetNo, out int count)
                ? count
                : 0;
        }

        private static string BuildVoteUserKey(string guid, int round)
        {
            // A guid G voting in round 1 is stored as 'G#1'. Parsing splits at the last '#', so a
            // guid containing '#' still yields the right round.
            return $"{guid}{VoteUserRoundSeparator}{round}";
        }

        private static string GetVoteUserGuid(string key)
        {
            var index = key?.LastIndexOf(VoteUserRoundSeparator) ?? -1;
            // A key with no '#', or with '#' first, is returned whole as the guid.
            return index > 0 ? key[..index] : key;
        }

        private static int GetVoteUserRound(string key)
        {
            var index = key?.LastIndexOf(VoteUserRoundSeparator) ?? -1;
            // Returns 0 when there is no '#', nothing after it, or a tail that is not an integer.
            return index >= 0 && index + 1 < key.Length && int.TryParse(key[(index + 1)..], out int round)
                ? round
                : 0;
        }

        public static void SetVote(this ZoneDestinyArenaCupComponent self, string guid, int target, int num)
        {
            // Single-target form. The round comes from the running timer's state, so a timer is
            // required.
            self.SetVote(guid, ZoneDestinyArenaCupState.GetVoteRound(self.Timer.State), new[] { target }, num);
        }

        const char VoteUserRoundSeparator = '#';

        public static void SyncRemote(this ZoneDestinyArenaCupComponent self, int dist = 0)
        {
            // Sends the cup version, member count and DestinyArena rank size to one dist when dist
            // is positive, otherwise to all dists. Nothing is sent unless cross-server play works
            // and data and timer exist.
            if (!self.IsWorking() || self.Data?.Members == null || self.Data.Profile == null || self.Timer == null)
            {
                return;
            }
            DData data = new("version", self.Timer.StartTime, "num", self.Data.Members.Count, "last", self.Data.Profile.LastNumber);
            if (dist > 0)
            {
                Api.Zone.PostDist(dist, IMSGID.MSG_CS2G_ZONEDESTINYARENACUP_SYNC_REMOTE, data);
                return;
            }
            Api.Zone.PostDists(IMSGID.MSG_CS2G_ZONEDESTINYARENACUP_SYNC_REMOTE, data);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static long GetRankScore(this ZoneDestinyArenaCupMember self)
        {
            // Points sit above ten low bits holding 64 - No, so equal points rank the lower number
            // first. Score 1200 with No 5 gives 1200 * 1024 + 59 = 1228859.
            return (self.Score << 10) + (64 - self.No);
        }

        /// <summary>
        /// 排除机器人，只保留真实玩家
        /// </summary>
        private static bool IsRealDestinyArenaCupMember(IRankEntry record)
        {
            // Rejects empty guids, the literal 'robot', and guids flagged as robots by either the
            // DestinyArena or the CastlePeak config.
            return record != null
                && !string.IsNullOrEmpty(record.Guid)
                && record.Guid != "robot"
                && !DestinyArenaConfig.IsDestinyArenaRobotGuid(record.Guid)
                && !CastlePeakConfig.IsRobot(RadixHelper.UID(record.Guid));
        }

        static DData BuildDestinyArenaCupTeamSnapshot(DData team1, DData team2, DData team3)
        {
            return new DData(
                "p1", team1,
                "p2", team2,
                "p3", team3
            );
        }

        public static void RefreshRank(this ZoneDestinyArenaCupMemberContainer self)
        {
            // Rebuilds Ranks from every member and sorts it by GetRankScore; callers treat index 0
            // as first place.
            self.Ranks.Clear();
            foreach (ZoneDestinyArenaCupMember member in self.Values)
            {
                self.Ranks.Add(member);
            }
            SortHelper.SortQ(self.Ranks, (v) => (ulong)v.GetRankScore(), false);
        }

        public static void RefreshRank(this ZoneDestinyArenaCupMemberContainer self, List<int> members)
        {
            // Same sort over only the listed numbers, skipping numbers with no member; afterwards
            // Ranks no longer holds everyone.
            self.Ranks.Clear();
            foreach (var no in members)
            {
                var member = self.GetMember(no);
                if (member != null)
                {
                    self.Ranks.Add(member);
                }
            }
            SortHelper.SortQ(self.Ranks, (v) => (ulong)v.GetRankScore(), false);
        }

        private static int[] ResolveTop3(this ZoneDestinyArenaCupComponent self)
        {
            // Reads the final bracket: the champion is slot 14, the runner-up is whichever of
            // slots 12 and 13 is not the champion, and third is slot 17. Zeros and duplicates are
            // dropped, so an unfinished final can give fewer than three.
            int[] array = self.Data.Profile.GetFinalGroup(8);
            if (array == null || array.Length < 18)
            {
                return Array.Empty<int>();
            }

            // 总决赛最终结构: 第1名 = 冠军赛胜者, 第2名 = 冠军赛败者, 第3名 = 季军赛胜者
            int championNo = array[14];
            int runnerUpNo = championNo == array[12] ? array[13] : array[12];
            int thirdNo = array[17];
            return new[] { championNo, runnerUpNo, thirdNo }.Where(v => v > 0).Distinct().ToArray();
        }

        static (int lhs, int rhs) GetMatchPlayers(int group, int index)
        {
            if (!ZoneDestinyArenaCupComponentSystem.s_PlayerIndex.TryGetValue(index, out var lhs))
            {
                return (0, 0);
            }
            return (lhs, lhs + 1);
        }

        static async ETTask<DData> ResolveSimple(string guid)
        {
            // Short card (name, icon, frame, level) for match views, or null when the guid is
            // empty or no figure exists.
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }

            DData figure = await Api.Figure.GetAsync(guid);
            if (figure == null)
            {
                return null;
            }

            return new DData(
                "name", figure.Query("n"),
                "icon", figure.Query("ic"),
                "frame", figure.Query("hf"),
                "level", figure.Query("lv")
            );
        }

        static async ETTask<DData> ResolveFigure(string guid)
        {
            // Full card that adds guid, title, dist and power, or null when the guid is empty or
            // the figure cannot be loaded.
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }

            string key = guid;
            DData figure = await Api.Figure.GetAsync(guid);
            return BuildFigure(key, figure);
        }

        static DData BuildFigure(string guid, DData figure)
        {
            if (figure == null)
            {
                return null;
            }

            return new DData(
                "guid", guid,
                "name", figure.Query("n"),
                "icon", figure.Query("ic"),
                "frame", figure.Query("hf"),
                "title", figure.Query("tl"),
                "level", figure.Query("lv"),
                "dist", figure.Query("dist"),
                "power", figure.Query("mpw")
            );
        }

        public static void SetVoteIndex(this ZoneDestinyArenaCupProfile self, int round, int value)
        {
            // Vote index values live in an eight-entry array under p6, created on first use; round
            // must be 1 to 8.
            int[] array = self.GetIntArray("p6");
            if (array == null)
            {
                array = new int[8];
            }

            array[round - 1] = value;
            self.Set("p6", array);
        }

        public static int[] GetVoteIndexArray(this ZoneDestinyArenaCupProfile self)
        {
            // Can return null before any round has been set.
            return self.GetIntArray("p6");
        }

        /// <summary>
        /// 打印排行榜
        /// </summary>
        public static void PrintFinal(this ZoneDestinyArenaCupComponent self)
        {
            // Prints each non-empty pair of a block with its winner, reading results from the
            // slots that follow the block. An empty pair still advances the result index.
            static void Build(StringBuilder builder, ZoneDestinyArenaCupMemberContainer members, int[] array, int begin, int num, int indent)
            {
                if (array == null)
                {
                    builder.AppendLine("  暂未开始");
                    return;
                }

                int end = begin + num;
                int index = begin + num;
                for (int i = begin; i < end; i += 2)
                {
                    int result = array[index++];
                    var lhs = members.GetMember(array[i]);
                    var rhs = members.GetMember(array[i + 1]);
                    if (lhs == null && rhs == null)
                    {
                        continue;
                    }
                    string lhsGuid = lhs == null ? "空" : $"[{lhs.No}]{lhs.Guid}";
                    string rhsGuid = rhs == null ? "空" : $"[{rhs.No}]{rhs.Guid}";
                    for (int j = 0; j < indent; j++)
                    {
                        builder.Append("  ");
                    }
                    builder.AppendLine($"({lhsGuid}:{rhsGuid}->{(result == array[i] ? lhsGuid : rhsGuid)})");
                }
            }

            // Logs every group's three rounds, then the final's first round, both semifinals,
            // third place and the championship.
            var profile = self.Data.Profile;
            var members = self.Data.Members;
            StringBuilder builder = new();
            builder.AppendLine($"当前赛季{self.Timer!.StartTimeDesc}");
            for (int group = 0; group < 8; group++)
            {
                builder.AppendLine($"第{group + 1}小组比赛结果：");
                Build(builder, members, profile.GetFinalGroup(group), 0, 8, 1);
                Build(builder, members, profile.GetFinalGroup(group), 8, 4, 2);
                Build(builder, members, profile.GetFinalGroup(group), 12, 2, 3);
            }

            builder.AppendLine("总决赛比赛结果：");
            int n = 8;
            Build(builder, members, profile.GetFinalGroup(n), 0, 8, 1);
            Build(builder, members, profile.GetFinalGroup(n), 8, 2, 2);
            Build(builder, members, profile.GetFinalGroup(n), 10, 2, 2);
            Build(builder, members, profile.GetFinalGroup(n), 15, 2, 3);
            Build(builder, members, profile.GetFinalGroup(n), 12, 2, 3);
            Log.Info(builder.ToString());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        static long BuildFinalSeed(long time, int group, int index)
        {
            // Battle seed: the start time plus the group from bit 6 upwards and the slot in the
            // low six bits.
            return time + ((group << 6) | index);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        static int BuildFinalSeed(int group, int index)
        {
            // Same packing without the time. It fits the 12 seed bits of an Opponent value; group
            // 8 with slot 17 gives 529.
            return (group << 6) | index;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        static int EncodeOpponent(int target, int seed, int side)
        {
            // The opponent's number sits from bit 13, the side flag in bit 12 and the seed in bits
            // 0-11; MY_MATCH unpacks it the same way.
            return (target << 13) | (side << 12) | seed;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsWorking(this ZoneDestinyArenaCupComponent self)
        {
            // The zone API decides by the DestinyArena version, which is -1 when that component or
            // its data is absent.
            long? version = SingleComponent<ZoneDestinyArenaComponent>.Instance?.Data?.Profile?.Version;
            return Api.Zone.IsWorking(version ?? -1L);
        }

        /// <summary>
        /// GM指令：开启铁域争锋赛季（测试用）
        /// </summary>
        public static async ETTask<string> GMDestinyArenaCupSeasonBegin(this ZoneDestinyArenaCupComponent self)
        {
            // 数据初始化（与赛季开始逻辑一致）
            if (self.IsWorking())
            {
                // Runs the loading part of OnSeasonBegin without first clearing data or setting
                // state and version.
                var arena = SingleComponent<ZoneDestinyArenaComponent>.Instance;
                long arenaVersion = arena.Data.Profile.Version;
                await self.LoadFromDestinyArena(arenaVersion);
                self.Data.Profile.LastNumber = await Api.Rank.CountAsync(RankType.DestinyArena, arenaVersion);
            }

            if (!self.Data.IsEmpty)
            {
                self.BuildFinalGroups();
                self.BuildVoteCandidates();
            }

            self.SyncRemote();
            // The reply gives the timer start time and member count, or a not-started message when
            // cross-server play is off.
            return self.IsWorking() ? $"赛季已开始，版本号{self.Timer?.StartTime}，成员数{self.Data?.Members?.Count}" : "赛季未开始";
        }

        /// <summary>
        /// GM指令：一键修复并重跑本周期的铁域争锋决赛
        /// </summary>
        public static async ETTask FixDestinyArenaCup(this ZoneDestinyArenaCupComponent self, System.Action<string> logger)
        {
            // Rebuilds a missing final from ranking alone, with no battles. Every bracket is
            // filled so the better-ranked side wins; then the top three, the stored vote result
            // and the vote rewards are produced as in OnSeasonFinish. Nothing happens when slot 14
            // of the final already holds a champion.
            logger.Invoke($"开始尝试修复并重跑本周期的跨服巅峰赛决赛数据...");
            var profile = self.Data.Profile;

            // 检查决赛状态
            int[] finalArray = profile.GetFinalGroup(8);
            if (finalArray != null && finalArray.Length >= 18 && finalArray[14] > 0)
            {
                logger.Invoke($"决赛数据(冠军{finalArray[14]})看起来是完整的，跳过修复");
                return;
            }

            long version = profile.Version;

            logger.Invoke("检测到比赛发生断档，开始按实际名次重构对阵图...");

            // Seeding uses the current rank. The top eight head groups 0-7, and ranks 9 to 64 are
            // dealt seven per group in order, so group 1 gets ranks 16 to 22.
            self.Data.Members.RefreshRank();

            // 重演淘汰赛分组(只重新排前64个)
            var ranks = self.Data.Members.Ranks;
            List<ZoneDestinyArenaCupMember> firstRoundPlayers = ranks.Take(8).ToList();
            List<ZoneDestinyArenaCupMember> unplacedPlayers = ranks.Skip(8).Take(56).ToList();

            // 把这 8 个人填到 8 个小组的第一个位置 (索引 0)
            for (int group = 0; group < firstRoundPlayers.Count; group++)
            {
                int[] groupArray = profile.GetFinalGroup(group);
                // Arrays shorter than 18 slots, including the usual 15-slot group arrays, are
                // replaced by new 18-slot ones.
                if (groupArray == null || groupArray.Length < 18)
                {
                    groupArray = new int[18];
                }

                int guaranteedNo = firstRoundPlayers[group].No;
                groupArray[0] = guaranteedNo;

                // 剩下的 7 个位置按排名顺次填充
                for (int j = 1; j < 8; j++)
                {
                    int unplacedIdx = group * 7 + (j - 1);
                    groupArray[j] = unplacedIdx < unplacedPlayers.Count ? unplacedPlayers[unplacedIdx].No : 0;
                }

                // Results are filled so that slot 0 wins every round: slots 8-11 take the left
                // players, 12-13 the left winners, and 14 the group's seed.
                groupArray[8]  = groupArray[0];
                groupArray[9]  = groupArray[2];
                groupArray[10] = groupArray[4];
                groupArray[11] = groupArray[6];
                groupArray[12] = groupArray[8];
                groupArray[13] = groupArray[10];
                groupArray[14] = groupArray[12];

                profile.SetFinalGroup(group, groupArray);
            }

            // 构建总决赛对阵
            int[] array = new int[18];
            // With no ranked members, the group loop above did nothing and the method stops before
            // touching the final.
            if (firstRoundPlayers.Count == 0)
            {
                logger.Invoke("异常：当前没有任何晋级成员(0人)，无法完成修复。");
                return;
            }
            // Missing top-eight positions become 0 and leave empty slots in the final.
            int p1 = firstRoundPlayers.Count > 0 ? firstRoundPlayers[0].No : 0;
            int p2 = firstRoundPlayers.Count > 1 ? firstRoundPlayers[1].No : 0;
            int p3 = firstRoundPlayers.Count > 2 ? firstRoundPlayers[2].No : 0;
            int p4 = firstRoundPlayers.Count > 3 ? firstRoundPlayers[3].No : 0;
            int p5 = firstRoundPlayers.Count > 4 ? firstRoundPlayers[4].No : 0;
            int p6 = firstRoundPlayers.Count > 5 ? firstRoundPlayers[5].No : 0;
            int p7 = firstRoundPlayers.Count > 6 ? firstRoundPlayers[6].No : 0;
            int p8 = firstRoundPlayers.Count > 7 ? firstRoundPlayers[7].No : 0;

            // Final pairs are rank 1 v 5, 3 v 6, 2 v 7 and 4 v 8, with the left side winning. The
            // semifinals 1 v 3 and 2 v 4 give 1 and 2, third place 3 v 4 gives 3, and 1 is
            // champion, so the top three are ranks 1, 2 and 3.
            array[0] = p1; array[1] = p5; array[8] = p1;
            array[2] = p3; array[3] = p6; array[9] = p3;
            array[4] = p2; array[5] = p7; array[10] = p2;
            array[6] = p4; array[7] = p8; array[11] = p4;
            
            array[12] = p1; array[15] = p3;
            array[13] = p2; array[16] = p4;
            array[14] = p1;

            array[17] = p3; // 表示季军

            profile.SetFinalGroup(8, array);

            // 获取排名前三
            int championNo = array[14];
            int runnerUpNo = championNo == array[12] ? array[13] : array[12];
            int thirdNo = array[17];
            int[] top3 = new[] { championNo, runnerUpNo, thirdNo }.Where(v => v > 0).Distinct().ToArray();
            string tag = ",";
            logger.Invoke("决赛重演完成！前三名为: " + string.Join(tag, top3));

            if (top3.Length > 0)
            {
                var arena = SingleComponent<ZoneDestinyArenaComponent>.Instance;
                long arenaStartTime = arena?.Data?.Profile?.Version ?? 0;
                // Season round uses the profile version and the same day count as OnSeasonFinish;
                // arenaStartTime falls back to 0 when the arena data is missing.
                int elapsedDays = (int)((version - arenaStartTime) / 86400L);
                int seasonRound = DestinyArenaConfig.GetCupSeasonRound(elapsedDays + 1);

                // 投票结算
                for (int i = 1; i <= 1; i++)
                {
                    var match = self.Data.VoteMatches.GetMatch(i);
                    if (match != null)
                    {
                        // The top three is saved on vote round 1 before the result is stored and
                        // rewards are mailed.
                        match.Top3Nos = top3;
                    }
                }

                // 赛季竞猜结果保存
                await self.StoreSeasonVoteResult(top3, version);

                // 竞猜给予奖励
                int rewardCount = 0;
                var voteUsers = self.Data.VoteUsers;
                if (voteUsers.Count > 0)
                {
                    var top3Set = new System.Collections.Generic.HashSet<int>(top3.Where(v => v > 0));
                    for (int i = 1; i <= 1; i++)
                    {
                        // Rewards follow OnSeasonFinish's rules, and every mail sent is counted
                        // for the final log line.
                        foreach (var key in voteUsers.Keys)
                        {
                            if (GetVoteUserRound(key) != i) continue;
                            var (targets, _) = voteUsers.GetVote(key);
                            if (targets == null || targets.Length == 0) continue;

                            int hitCount = 0;
                            foreach (int t in targets)
                            {
                                if (top3Set.Contains(t)) hitCount++;
                            }

                            var voteConfig = ZoneDestinyArenaCupVoteConfigCategory.Instance?.GetByVoteCount(hitCount);
                            if (voteConfig != null)
                            {
                                var bonusList = voteConfig.GetBonusInfos();
                                if (bonusList != null && bonusList.Count > 0)
                                {
                                    var role = GetVoteUserGuid(key);
                                    MailComponentSystem.Post(
                                        Mail.Personal.Create(Mail_ZoneDestinyArenaCupVoteTitle, Mail.Localize("Mail_ZoneDestinyArenaCupVoteContent", seasonRound, hitCount), null).SetAttach(bonusList, "铁域争锋", false),
                                        role
                                    );
                                    rewardCount++;
                                }
                            }
                        }
                    }
                }
                logger.Invoke($"已成功为您补发了 {rewardCount} 位玩家的竞猜奖励。");

                // 广播同步
                self.SyncRemote();
            }
        }
    }
}

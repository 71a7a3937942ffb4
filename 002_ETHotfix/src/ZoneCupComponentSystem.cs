using System.Linq;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ZoneCupComponentAwakeSystem : AwakeSystem<ZoneCupComponent>
    {
        public override void Awake(ZoneCupComponent self)
        {
            self.Init().Coroutine();
        }
    }

    [ObjectSystem]
    public class ZoneCupComponentLoadSystem : LoadSystem<ZoneCupComponent>
    {
        public override void Load(ZoneCupComponent self)
        {
            self.Load();
        }
    }

    /// <summary>
    /// 跨服杯赛 on the zone: its data and its season timer (ZoneCupConfig's chain, whose state and
    /// start time the cup board and the dists read), and the commands the dists send (CupMatchSystem's
    /// CMD_ZONECUP_*). What the zone does at each state is in no file: a new season (the timer's start
    /// time) starts from no members and votes; a role joins the cup's members when it sends its team,
    /// numbered as it comes in (MembersNum at most), its group its number's rest by GroupNum, and plays
    /// its group's members two by two in number order. These rules are guessed.
    /// </summary>
    public static class ZoneCupComponentSystem
    {
        public static async ETTask Init(this ZoneCupComponent self)
        {
            self.Data = await GameplayDomain.Create<ZoneCup>();
            self.StartTimer();
        }

        private static void StartTimer(this ZoneCupComponent self)
        {
            self.Timer?.Dispose();
            self.Timer = ZoneCupConfig.CreateTimer();
            self.Timer.SetHandler(OnTimer).ConfigSkipLoop(true).Start();
        }

        /// <summary>
        /// A hotfix reload points the timer at the reloaded handler.
        /// </summary>
        public static void Load(this ZoneCupComponent self)
        {
            self.Timer?.SetHandler(OnTimer);
        }

        private static void OnTimer(ChainTimer timer)
        {
            SingleComponent<ZoneCupComponent>.Instance?.TryBegin(timer.StartTime);
        }

        /// <summary>
        /// A season not yet seen (its start time) clears the last one's members and votes.
        /// </summary>
        public static void TryBegin(this ZoneCupComponent self, long version)
        {
            if (self.Data == null || self.Data.Profile.Version == version)
            {
                return;
            }
            self.Data.Members.Clear();
            self.Data.VoteUsers.Clear();
            self.Data.Profile.Version = version;
            self.Data.SaveAsync().Coroutine();
        }

        private static int GetState(this ZoneCupComponent self)
        {
            return self.Timer?.State ?? ZoneCupState.Null;
        }

        private static int GetGroup(ZoneDestinyArenaCupMember member)
        {
            return (member.No - 1) % ZoneCupConfig.GroupNum;
        }

        private static DData Export(this ZoneCupComponent self, ZoneDestinyArenaCupMember member, int round)
        {
            if (member == null)
            {
                return null;
            }
            return new DData("no", member.No, "guid", member.Guid, "name", member.GetString("n"), "dist", member.GetInt("d"),
                "score", member.Score, "group", GetGroup(member), "voteCount", self.GetVoteCount(round, member.No));
        }

        private static string VoteKey(string guid, int round)
        {
            return $"{guid}#{round}";
        }

        /// <summary>
        /// The coins staked on a member number in a round, by every voter of the season.
        /// </summary>
        public static int GetVoteCount(this ZoneCupComponent self, int round, int no)
        {
            int count = 0;
            foreach (string key in self.Data.VoteUsers.Keys)
            {
                (int[] targets, int num) = self.Data.VoteUsers.GetVote(key);
                if (key.EndsWith($"#{round}") && System.Array.IndexOf(targets, no) >= 0)
                {
                    count += num;
                }
            }
            return count;
        }

        /// <summary>
        /// A vote of "num" coins on a member number ("target") in the round now voting, one a round.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONECUP_VOTE(this ZoneCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            int round = ZoneCupState.GetVoteRound(self.GetState());
            string key = VoteKey(args.QueryString("guid"), round);
            if (round <= 0 || round != args.QueryInt("round") || self.Data.VoteUsers.GetVote(key).Item1.Length > 0)
            {
                return ResponseUtil.CommonError("ZoneCup_Vote_Expired");
            }
            ZoneDestinyArenaCupMember member = self.Data.Members.GetMember(args.QueryInt("target"));
            if (member == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            self.Data.VoteUsers.SetVote(key, new[] { member.No }, args.QueryInt("num"));
            self.Data.SaveAsync().Coroutine();
            return self.Export(member, round);
        }

        /// <summary>
        /// The role's votes of the season, a round each.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONECUP_VOTE_LIST(this ZoneCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            string guid = args.QueryString("guid");
            System.Collections.Generic.List<DData> list = new System.Collections.Generic.List<DData>();
            for (int round = 1; round <= ZoneCupConfig.TotalVoteRounds; round++)
            {
                (int[] targets, int num) = self.Data.VoteUsers.GetVote(VoteKey(guid, round));
                if (targets.Length > 0)
                {
                    list.Add(new DData("round", round, "target", targets[0], "num", num));
                }
            }
            return new DData("list", list);
        }

        /// <summary>
        /// The members one may vote for in a round ("round", the cup's own by default), with their votes.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONECUP_VOTE_MATCH(this ZoneCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            int round = args.QueryInt("round", ZoneCupState.GetRound(self.GetState()));
            System.Collections.Generic.List<DData> roles = new System.Collections.Generic.List<DData>();
            foreach (ZoneDestinyArenaCupMember member in self.Data.Members.Values)
            {
                roles.Add(self.Export(member, round));
            }
            return new DData("round", round, "state", self.GetState(), "roles", roles, "version", self.Data.Profile.Version);
        }

        /// <summary>
        /// The role's own match: it and the member numbered beside it, with their teams.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONECUP_MY_MATCH(this ZoneCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            ZoneDestinyArenaCupMember member = self.Data.Members.GetMember(args.QueryString("guid"));
            if (member == null)
            {
                return ResponseUtil.Success;
            }
            return self.ExportMatch(GetGroup(member), (member.No - 1) / (2 * ZoneCupConfig.GroupNum));
        }

        /// <summary>
        /// The role's team (its Pvp3 team) for the cup: a role not in the cup joins it while it has room.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONECUP_UPDATE_TEAM(this ZoneCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            string guid = args.QueryString("guid");
            ZoneDestinyArenaCupMember member = self.Data.Members.GetMember(guid);
            if (member == null)
            {
                if (self.Data.Members.Keys.Count >= ZoneCupConfig.MembersNum)
                {
                    return ResponseUtil.CommonError("ZoneCup_Members_Full"); // the error's name guessed
                }
                member = self.Data.Members.AddMember(guid, self.Data.Members.Keys.Count + 1, ZoneCupConfig.InitScore);
                self.Data.Members.RefreshMembers();
            }
            member.SetString("n", args.QueryString("name"));
            member.SetInt("d", args.QueryInt("dist"));
            member.Team = args.QueryData("team");
            self.Data.SaveAsync().Coroutine();
            return self.Export(member, ZoneCupState.GetRound(self.GetState()));
        }

        /// <summary>
        /// The cup's groups (member numbers by group) and its members.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONECUP_LOAD_GROUPS(this ZoneCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            int round = ZoneCupState.GetRound(self.GetState());
            DData groups = new DData();
            DData members = new DData();
            foreach (ZoneDestinyArenaCupMember member in self.Data.Members.Values)
            {
                string group = DDomain.KEY(GetGroup(member));
                groups.Set(group, (groups.QueryIntList(group) ?? new System.Collections.Generic.List<int>()).Append(member.No).ToList());
                members.Set(DDomain.KEY(member.No), self.Export(member, round));
            }
            return new DData("groups", groups, "members", members, "version", self.Data.Profile.Version);
        }

        /// <summary>
        /// A match of a group ("group", "index": its pairs in number order), with both teams.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONECUP_LOAD_MATCH(this ZoneCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            return self.ExportMatch(args.QueryInt("group"), args.QueryInt("index"));
        }

        private static DData ExportMatch(this ZoneCupComponent self, int group, int index)
        {
            int first = group + 1 + 2 * index * ZoneCupConfig.GroupNum;
            ZoneDestinyArenaCupMember lhs = self.Data.Members.GetMember(first);
            if (lhs == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            ZoneDestinyArenaCupMember rhs = self.Data.Members.GetMember(first + ZoneCupConfig.GroupNum);
            int round = ZoneCupState.GetRound(self.GetState());
            return new DData("group", group, "index", index, "role1", self.Export(lhs, round), "team1", lhs.Team,
                "role2", self.Export(rhs, round), "team2", rhs?.Team);
        }

        /// <summary>
        /// The role's place on the zone dan's board ("iid"), for the cup's dan board.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONECUP_DAN_RANK(this ZoneCupComponent self, DData args)
        {
            IRankEntry entry = await SingleComponent<ZoneDanComponent>.Instance.QueryRankAsync(RadixHelper.UID(args.QueryLong("iid")));
            return entry == null ? new DData("rank", 0, "score", ZoneCupConfig.InitScore) : new DData("rank", entry.Rank, "score", entry.Score);
        }

        /// <summary>
        /// The GM's reset of the zone cup (repair_data): its season starts again, from no members and votes,
        /// with its timer.
        /// </summary>
        public static async ETTask Reset(this ZoneCupComponent self)
        {
            self.Data?.Profile.Clear();
            self.StartTimer();
            await ETTask.CompletedTask;
        }
    }
}

using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ZoneLegionCupComponentAwakeSystem : AwakeSystem<ZoneLegionCupComponent>
    {
        public override void Awake(ZoneLegionCupComponent self)
        {
            self.Init().Coroutine();
        }
    }

    [ObjectSystem]
    public class ZoneLegionCupComponentLoadSystem : LoadSystem<ZoneLegionCupComponent>
    {
        public override void Load(ZoneLegionCupComponent self)
        {
            self.Timer?.SetHandler(t => self.SetRound(t.StartTime, t.State));
        }
    }

    /// <summary>
    /// 军团杯赛 on the zone: the legions in the cup (Members, in the order they came in), drawn into
    /// groups of GroupSize and paired in that order for the matches; the players' votes on a legion
    /// count per round (kept on the legion as "v{round}"). The round is what the profile holds (0: not
    /// open), set by the cup's weekly timer and sent to the dists. No file lays out the schedule or who
    /// plays: guessed, the cup's week is the legion war's, one round a day for Rounds days, closed on the
    /// rest, and a new season takes the legions of the zone's legion war; the group size is guessed too.
    /// </summary>
    public static class ZoneLegionCupComponentSystem
    {
        private const int GroupSize = 4;

        private const int Rounds = 6;

        public static async ETTask Init(this ZoneLegionCupComponent self)
        {
            self.Data = await GameplayDomain.Create<ZoneLegionCup>();
            self.Timer?.Dispose();
            self.Timer = CreateTimer();
            self.Timer.SetHandler(t => self.SetRound(t.StartTime, t.State)).ConfigSkipLoop(true).ConfigSkipNode().Start();
            self.SetRound(self.Timer.StartTime, self.Timer.State);
        }

        public static ChainTimer CreateTimer()
        {
            ChainTimer timer = ChainTimer.Create("ZoneLegionCup").SetTime(LegionWarConfig.StartTime).SetInterval(1, TimeUnitType.Weekly);
            for (int round = 1; round <= Rounds; round++)
            {
                timer.AddNode((round - 1) * DateMgr.DayS, round);
            }
            return timer.AddNode(Rounds * DateMgr.DayS, 0);
        }

        /// <summary>
        /// The cup plays the round of its season (version), and its dists hear of it; a new season
        /// starts with the legions of the zone's legion war.
        /// </summary>
        public static void SetRound(this ZoneLegionCupComponent self, long version, int round)
        {
            if (self.Data == null)
            {
                return;
            }
            if (self.Data.Profile.Version != version)
            {
                self.Data.Members.Clear();
                foreach (string legion in SingleComponent<ZoneLegionWarComponent>.Instance?.Data?.Teams.Keys ?? new List<string>())
                {
                    self.Data.Members.New(legion, null);
                }
                self.Data.Profile.Version = version;
            }
            self.Data.Profile.Round = round;
            self.Data.SaveAsync().Coroutine();
            self.MSG_G2CS_ZONELEGIONCUP_SYNC_REMOTE(new DData()).Coroutine();
        }

        private static string VoteKey(int round)
        {
            return $"v{round}";
        }

        private static bool IsOpen(this ZoneLegionCupComponent self)
        {
            return self.Data != null && self.Data.Profile.Round > 0;
        }

        private static DData NotOpen()
        {
            return ResponseUtil.CommonError("ZoneLegionCup_Not_Open"); // the error's name guessed
        }

        private static List<ZoneLegionCupMember> GetMembers(this ZoneLegionCupComponent self)
        {
            return new List<ZoneLegionCupMember>(self.Data.Members.Values);
        }

        private static DData Export(ZoneLegionCupMember member, int round)
        {
            return new DData("guid", member.Guid, "vote", member.GetInt(VoteKey(round)));
        }

        /// <summary>
        /// A game server asks for the cup's round and version ("dist": it alone, else every dist).
        /// </summary>
        public static async ETTask MSG_G2CS_ZONELEGIONCUP_SYNC_REMOTE(this ZoneLegionCupComponent self, DData args)
        {
            if (self.Data == null)
            {
                return;
            }
            DData sync = new DData("round", self.Data.Profile.Round, "version", self.Data.Profile.Version);
            int dist = args.QueryInt("dist");
            if (dist > 0)
            {
                Api.Zone.PostDist(dist, IMSGID.MSG_CS2G_ZONELEGIONCUP_SYNC_REMOTE, sync);
            }
            else
            {
                Api.Zone.PostDists(IMSGID.MSG_CS2G_ZONELEGIONCUP_SYNC_REMOTE, sync);
            }
            await ETTask.CompletedTask;
        }

        /// <summary>
        /// A vote of "num" on a legion ("target") in the round the cup plays ("round"); answers the
        /// legion's votes of the round.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONELEGIONCUP_VOTE(this ZoneLegionCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (!self.IsOpen())
            {
                return NotOpen();
            }
            int round = args.QueryInt("round");
            int num = args.QueryInt("num");
            ZoneLegionCupMember member = self.Data.Members.Query<ZoneLegionCupMember>(args.QueryString("target") ?? "");
            if (round != self.Data.Profile.Round)
            {
                return ResponseUtil.CommonError("ZoneLegionCup_Round_Over");
            }
            if (member == null || num <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            string key = VoteKey(round);
            member.SetInt(key, member.GetInt(key) + num);
            self.Data.SaveAsync().Coroutine();
            return Export(member, round);
        }

        /// <summary>
        /// Every legion's votes of a round ("round", the cup's own by default).
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONELEGIONCUP_VOTE_LIST(this ZoneLegionCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (!self.IsOpen())
            {
                return NotOpen();
            }
            int round = args.QueryInt("round", self.Data.Profile.Round);
            return new DData("list", self.GetMembers().ConvertAll(member => Export(member, round)), "round", round);
        }

        /// <summary>
        /// The votes of a legion ("target") in a round.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONELEGIONCUP_VOTE_MATCH(this ZoneLegionCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (!self.IsOpen())
            {
                return NotOpen();
            }
            ZoneLegionCupMember member = self.Data.Members.Query<ZoneLegionCupMember>(args.QueryString("target") ?? "");
            if (member == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            return Export(member, args.QueryInt("round", self.Data.Profile.Round));
        }

        /// <summary>
        /// The cup's groups: its legions in the order they came in, GroupSize to a group.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONELEGIONCUP_LOAD_GROUPS(this ZoneLegionCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (!self.IsOpen())
            {
                return NotOpen();
            }
            List<ZoneLegionCupMember> members = self.GetMembers();
            List<List<string>> groups = new List<List<string>>();
            for (int i = 0; i < members.Count; i++)
            {
                if (i % GroupSize == 0)
                {
                    groups.Add(new List<string>());
                }
                groups[groups.Count - 1].Add(members[i].Guid);
            }
            return new DData("groups", groups, "round", self.Data.Profile.Round);
        }

        /// <summary>
        /// The matches of the round: the legions paired in their order (first with second, ...).
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONELEGIONCUP_LOAD_MATCH(this ZoneLegionCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (!self.IsOpen())
            {
                return NotOpen();
            }
            int round = self.Data.Profile.Round;
            List<ZoneLegionCupMember> members = self.GetMembers();
            List<DData> matches = new List<DData>();
            for (int i = 0; i + 1 < members.Count; i += 2)
            {
                matches.Add(new DData("a", Export(members[i], round), "b", Export(members[i + 1], round)));
            }
            return new DData("list", matches, "round", round);
        }

        public static async ETTask<DData> CMD_G2CS_ZONELEGIONCUP_LAST_CHAMPION(this ZoneLegionCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            return self.Data == null ? NotOpen() : new DData("guid", self.Data.Profile.Champion);
        }

        /// <summary>
        /// The team list a legion in the cup ("legion") fights with.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONELEGIONCUP_GET_TEAM(this ZoneLegionCupComponent self, DData args)
        {
            await ETTask.CompletedTask;
            if (!self.IsOpen())
            {
                return NotOpen();
            }
            ZoneLegionCupMember member = self.Data.Members.Query<ZoneLegionCupMember>(args.QueryString("legion") ?? "");
            return member == null ? ResponseUtil.CommonError("Data_Error") : new DData("list", member.TeamList ?? new List<string>());
        }

        /// <summary>
        /// GM "resetcup": the cup starts again, empty and not open, and its game servers hear of it.
        /// </summary>
        public static async ETTask Reset(this ZoneLegionCupComponent self)
        {
            if (self.Data == null)
            {
                return;
            }
            long version = self.Data.Profile.Version;
            self.Data.Members.Clear();
            self.Data.Profile.Clear();
            Api.Zone.PostDists(IMSGID.MSG_CS2G_ZONELEGIONCUP_RESET, new DData("version", version));
            await self.Data.SaveAsync();
        }
    }
}

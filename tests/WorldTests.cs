/*
 * Drives the server's plays end to end against a local redis: play-service rules from the
 * settings, match teams, area trains, legions and their logs, rank boards, figures, and the zone's
 * cups, wars and dice matches. Start writes a temporary settings file and builds a fresh scene for
 * the server type a fact needs. Run and RunGet pump the frame loop until a task finishes, while
 * WhenLoaded and Until poll on the timer as awake loads or background writes land. Several facts
 * seed redis, save, then create the play again, so that their asserts read what came back. A few
 * facts need no scene and call role infos, handlers or components directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Most facts that build a scene close it in a finally block. Guids and keys written to the
    /// shared redis database are mostly built from IdGenerater ids, so repeated runs don't read
    /// each other's data.
    /// </summary>
    public class WorldTests
    {
        /// <summary>
        /// A fresh scene with the Model and Hotfix registered, as server 1 of the role given, with
        /// every redis role on the local redis (.ci/run starts it on 6380); with other servers
        /// given, redis goes to the region server 100 among them and is not started.
        /// </summary>
        private static void Start(string appType, string servers = "", string services = "")
        {
            // the parts' awake loads go on on the test's thread, whose continuations the frames pump
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            // The settings go through a file because ServerConfigComponent.Load takes a path; the
            // file is deleted once it has been loaded.
            string settings = Path.GetTempFileName();
            string redis = string.Join(", ", Array.ConvertAll(new[] { "Common", "Dist", "Region", "Cross" }, type => $@"{{ ""AppId"": {(servers == "" ? 1 : 100)}, ""Type"": ""{type}"", ""Host"": ""127.0.0.1"", ""Port"": 6380, ""DbNo"": 9 }}"));
            // servers is spliced in right after server 1's object, so a non-empty value has to
            // start with a comma, as the play-service fact's string does. services goes into the
            // Services array as given.
            File.WriteAllText(settings, $@"{{ ""Servers"": [ {{ ""AppId"": 1, ""AppType"": ""{appType}"", ""DistId"": 1 }}{servers} ], ""Redis"": [ {redis} ], ""Services"": [ {services} ] }}");
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (MathTeamSystem).Assembly);
            // The arguments make this process app 1 of the given type, matching the first server
            // entry written to the settings.
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", appType });
            Game.Scene.AddSingleton<TimerComponent>();
            // The config is loaded before RedisComponent is added because the redis entries it
            // reads come from this file.
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            // Only the play-service fact passes servers, and it reads settings alone, so no redis
            // connection is made for it.
            if (servers == "")
            {
                Game.Scene.AddSingleton<RedisComponent>();
            }
            File.Delete(settings);
        }

        /// <summary>
        /// Runs the task to its end, pumping the main-thread continuations as the frame loop does.
        /// </summary>
        private static void Run(ETTask task)
        {
            // Pump returns false if the task hasn't finished before its limit. GetResult then
            // brings the task's outcome, including an exception it ended with, into the test.
            Assert.True(Frames.Pump(task), "timed out");
            task.GetResult();
        }

        /// <summary>
        /// Polls once per timer step until the component's awake load has set Data; if the load
        /// never lands, the pump's time limit ends the wait.
        /// </summary>
        private static async ETTask WhenLoaded(MatchTeamComponent component)
        {
            while (component.Data == null)
            {
                await SingleComponent<TimerComponent>.Instance.WaitAsync(1);
            }
        }

        /// <summary>
        /// Run has already checked the outcome, so the second GetResult here only takes the value
        /// of the finished task.
        /// </summary>
        private static T RunGet<T>(ETTask<T> task)
        {
            Run(task);
            return task.GetResult();
        }

        [Fact]
        public void PlayServicesOfTheSettingsServeTheDistsTheirRulesName()
        {
            // Adds Game servers for dists 2, 3 and 4, with dist 2 in group 1 and dists 3 and 4 in
            // group 2, plus region server 100. Because servers is not empty, the redis entries
            // point at 100 and no redis is started.
            const string servers = @", { ""AppId"": 2, ""AppType"": ""Game"", ""DistId"": 2, ""Group"": 1 }, { ""AppId"": 3, ""AppType"": ""Game"", ""DistId"": 3, ""Group"": 2 }, { ""AppId"": 4, ""AppType"": ""Game"", ""DistId"": 4, ""Group"": 2 }, { ""AppId"": 100, ""AppType"": ""Region"" }";
            // Service 11 has two configs in area 100, with rules "1-2" and then "*". Service 51
            // has "2*" in area 100 and "1, 9" in area 200, an area none of the servers defines.
            Start("Game", servers, @"{ ""service"": 11, ""area"": 100, ""rule"": ""1-2"" }, { ""service"": 11, ""area"": 100, ""rule"": ""*"" }, { ""service"": 51, ""area"": 100, ""rule"": ""2*"" }, { ""service"": 51, ""area"": 200, ""rule"": ""1, 9"" }");
            try
            {
                PlayServiceCategory services = ServerConfigComponent.Instance.Services;
                // A dist goes to the first config of its service type that names it; "*" takes the rest.
                Assert.Equal(11001, services.GetGameService(11, 2).Id);
                // Dist 4 lies outside "1-2", so it falls to the "*" config. In these asserts an id
                // is service × 1000 plus the config's order within its service: 11001, 11002,
                // 51001, 51002.
                Assert.Equal(11002, services.GetGameService(11, 4).Id);
                // "2*" is expected to name dists 3 and 4, the two servers whose Group is 2, in
                // that order.
                Assert.Equal(new[] { 3, 4 }, new System.Collections.Generic.List<int>(services.GetGameService(51, 4).DistKeys).ToArray());
                // Dist 2 is in group 1, and the only other service-51 config is disabled, so no
                // service 51 serves it.
                Assert.Null(services.GetGameService(51, 2));
                // Dist 3 is the first of 51001's dist keys [3, 4].
                Assert.True(services.Get(51001).IsFirstDist(3));
                // An unknown area disables a config and keeps it out of every area's services.
                Assert.True(services.Get(51002).Disable);
                // The area list keeps config order and leaves out the disabled 51002: both service
                // 11 configs, then 51001.
                Assert.Equal(new[] { 11001, 11002, 51001 }, new System.Collections.Generic.List<PlayServiceConfig>(services.GetAreaServices(100)).ConvertAll(c => c.Id).ToArray());
            }
            finally
            {
                Game.Close();
            }
            // Load rejects the open range "3-" with a FormatException. The throw comes out of
            // Start itself, so the Close for that scene runs on the next line rather than in a
            // finally block.
            Assert.Throws<FormatException>(() => Start("Game", servers, @"{ ""service"": 11, ""area"": 100, ""rule"": ""3-"" }"));
            Game.Close();
        }

        [Fact]
        public void MatchTeamsAreAddedReplacedAndKeptInRedis()
        {
            Start("Game");
            try
            {
                MatchTeamComponent component = Game.Scene.AddSingleton<MatchTeamComponent>();
                // The awake already loads the teams; a second load here could land after the adds
                // below and drop them, so the test waits for that one.
                Run(WhenLoaded(component));
                // A generated index keeps this run's team apart from any others stored in the
                // shared database.
                string index = "t" + IdGenerater.GenerateId();
                // Add returns the entity that holds the team. Power is set on the entity itself,
                // apart from the team data, and the reload below checks each of them separately.
                MatchTeamEntity entity = component.Add(new DData("power", 10), index);
                entity.Power = 10;
                // Add refuses to overwrite; AddOrReplace replaces the team of the same entity.
                Assert.Same(entity, component.Add(new DData("power", 20), index));
                // The refused Add leaves the first team's power at 10.
                Assert.Equal(10, component.GetTeam(index).QueryInt("power"));
                Assert.Same(entity, component.AddOrReplace(new DData("power", 30), index));
                Assert.Equal(30, component.GetTeam(index).QueryInt("power"));
                // GetTeams answers in the order of the indexes asked and holds null for an unknown
                // one, mapped to -1 here: 30 for the index, -1 for "missing".
                Assert.Equal(new[] { 30, -1 }, component.GetTeams(new() { index, "missing" }).ConvertAll(t => t?.QueryInt("power") ?? -1).ToArray());

                // Saving and then running Init again reloads the teams from redis.
                Run(component.Data.SaveAsync());
                Run(component.Init());
                // The reload is expected to build a new entity object that carries the replaced
                // team (30) and its own Power (10).
                Assert.NotSame(entity, component.Get(index));
                Assert.Equal(30, component.GetTeam(index).QueryInt("power"));
                Assert.Equal(10, component.Get(index).Power);
                // Remove takes the entity out, so a later Get returns null.
                component.Remove(index);
                Assert.Null(component.Get(index));
            }
            finally
            {
                Game.Close();
            }
        }
            [Fact]
        public void AreaTrainIsRebuiltFromRedisWithCampsSeatsAndTrainingOrder()
        {
            Start("Area");
            try
            {
                // Maps a generated id into 11000000–11999999 by adding 11000000 to the id modulo
                // one million. For example, an id ending in 123456 gives 11123456.
                int id = (int) (IdGenerater.GenerateId() % 1000000) + 11000000;
                // Create returns the train for this id. Calling it again after SaveAsync is how
                // the test reads the saved members back.
                AreaTrain train = RunGet(GameplayDomain.Create<AreaTrain>(id));
                string early = IdGenerater.GenerateId().UID(), late = IdGenerater.GenerateId().UID(), idle = IdGenerater.GenerateId().UID();
                // NewMember takes a guid and a camp. late goes to camp 1 with Time 200 and seat 3,
                // early goes to camp 2 with Time 100 and OverTime 150, idle goes to camp 2 with no
                // times, and a robot goes to camp 1 with Time 50.
                AreaTrainMember member = train.Members.NewMember(late, 1);
                member.Time = 200;
                member.Seat = 3;
                member = train.Members.NewMember(early, 2);
                member.Time = 100;
                member.OverTime = 150;
                // idle has no Time, so it counts in camp 2 but stays out of TrainList.
                train.Members.NewMember(idle, 2);
                // The robot's Time 50 is the earliest of all, yet the asserts below keep it out of
                // TrainList and in RobotList alone.
                train.Members.NewRobotMember(RadixHelper.UID(7), 1).Time = 50;
                Run(train.SaveAsync());

                train = RunGet(GameplayDomain.Create<AreaTrain>(id));
                // Robots count in no camp; members train when Time is set, earliest (OverTime before Time) first.
                Assert.Equal(1, train.Members.GetCampNum(1));
                // Camp 1 has one human (late) and camp 2 has two (early and idle). With camps 1
                // and 2 in use, the next camp is expected to be 3.
                Assert.Equal(2, train.Members.GetCampNum(2));
                Assert.Equal(3, train.Members.GetNextCamp());
                // early's OverTime 150 is compared with late's Time 200, so early trains first.
                Assert.Equal(new[] { early, late }, train.Members.TrainList.ConvertAll(m => m.Guid).ToArray());
                Assert.Single(train.Members.RobotList);
                // GetMember takes a camp and a seat. late sits at camp 1 seat 3, and nobody in
                // camp 2 was given a seat.
                Assert.Equal(late, train.Members.GetMember(1, 3).Guid);
                Assert.Null(train.Members.GetMember(2, 3));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void LegionWarTeamsAndPointsAreKeptInTheZoneRedisAndPointsServedByHoldingLegion()
        {
            Start("Zone");
            try
            {
                string legion = IdGenerater.GenerateId().UID(), other = IdGenerater.GenerateId().UID();
                ZoneLegionWar war = RunGet(GameplayDomain.Create<ZoneLegionWar>());
                // Clearing after Create keeps teams and points saved by earlier runs out of the
                // asserts below.
                war.Teams.Clear();
                war.Points.Clear();
                // The team's "name" and "p1" are expected back as Name "A" and MemberCount 12.
                war.Teams.New(legion, new DData { { "name", "A" }, { "p1", 12 } });
                ((LegionWarTeam) war.Teams.Query(legion)).AddScore(30, 500);
                ((LegionWarPoint) war.Points.New("1", new DData())).Legion = legion;
                ((LegionWarPoint) war.Points.New("2", new DData())).Legion = other;
                ((LegionWarPoint) war.Points.New("3", new DData())).Legion = legion;
                // After the save, a new component is built over a second Create, so every assert
                // below reads what came back from the zone redis.
                Run(war.SaveAsync());

                var component = new ZoneLegionWarComponent { Data = RunGet(GameplayDomain.Create<ZoneLegionWar>()) };
                LegionWarTeam team = component.GetTeam(legion);
                // AddScore(30, 500) leaves the team's Score at 30.
                Assert.Equal(("A", 12, 30), (team.Name, team.MemberCount, team.Score));
                // The order of the points GetLegionPoints returns is not relied on, so the guids
                // are sorted before they are compared; legion holds points 1 and 3.
                Assert.Equal(new[] { "1", "3" }, component.GetLegionPoints(legion).ConvertAll(p => p.Guid).OrderBy(g => g).ToArray());
                Assert.Equal(other, component.GetPoint("2").Legion);
                // other holds point 2 but was given no team, so GetTeam returns null.
                Assert.Null(component.GetTeam(other));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// A board of the tests, on the Common redis; it opens the protected board calls.
        /// </summary>
        private sealed class Board : AIRankHandler
        {
            /// <summary>
            /// Whether tied scores share a rank; it is passed out through SupportSameRank.
            /// </summary>
            private readonly bool sameRank;

            public Board(bool sameRank)
            {
                this.sameRank = sameRank;
            }

            public override int Type => 90000;
            protected override int Period => TimePeriod.Forever;
            protected override int RankKind => RANK_KIND_DIST;
            public override RedisProxyComponent Redis => ETModel.Redis.COMMON;
            public override bool SupportSameRank => this.sameRank;
            /// <summary>
            /// Appending a name to the board's top key for (0, 0) lets each run use a board of its
            /// own.
            /// </summary>
            public string Key(string name) => TOPKEY(0, 0) + name;
            /// <summary>
            /// Score and join time are packed into one sort value. Range shows the score coming
            /// back without the join time.
            /// </summary>
            public ETTask<bool> Insert(string key, string guid, long score, long joinTime) => InsertAsync(key, guid, BuildSortValue(0, score, joinTime));
            public ETTask<IEnumerable<IRankEntry>> Range(string key, int from, int to) => QueryAsync(key, 0, from, to, true);
            public ETTask<IRankEntry> Find(string key, string guid) => QueryAsync(key, 0, guid);
            /// <summary>
            /// Returns how many entries were cut: a capacity of 2 over 3 entries removes 1.
            /// </summary>
            public ETTask<int> Truncate(string key, int capacity) => TruncateAsync(key, capacity);
        }

        [Fact]
        public void RankBoardsOrderByScoreThenEarlierJoinAndShareRanksOnTies()
        {
            Start("Game");
            try
            {
                Board board = new Board(false);
                string key = board.Key(IdGenerater.GenerateId().ToString());
                // The join times are base+100 for late, base+50 for early and base+900 for top.
                // top leads on score 9 even though it joined last, and early beats late on their
                // tie at 5.
                Assert.True(RunGet(board.Insert(key, "late", 5, 1704038400 + 100)));
                Assert.True(RunGet(board.Insert(key, "early", 5, 1704038400 + 50)));
                Assert.True(RunGet(board.Insert(key, "top", 9, 1704038400 + 900)));
                // Equal scores: the earlier join ranks higher; the score comes back without the join time.
                IRankEntry[] list = RunGet(board.Range(key, 0, 9)).ToArray();
                Assert.Equal(new[] { "top", "early", "late" }, list.Select(e => e.Guid).ToArray());
                Assert.Equal(new[] { 1, 2, 3 }, list.Select(e => e.Rank).ToArray());
                Assert.Equal(new long[] { 9, 5, 5 }, list.Select(e => e.Score).ToArray());
                // Entries come back as RankMember objects.
                Assert.IsType<RankMember>(list[0]);
                Assert.Equal(3, RunGet(board.Find(key, "late")).Rank);
                Assert.Null(RunGet(board.Find(key, "missing")));
                // Truncating keeps the top entries.
                Assert.Equal(1, RunGet(board.Truncate(key, 2)));
                Assert.Null(RunGet(board.Find(key, "late")));

                // With shared ranks on and every join time 0, the tie between a and b is not
                // split.
                board = new Board(true);
                key = board.Key(IdGenerater.GenerateId().ToString());
                RunGet(board.Insert(key, "a", 100, 0));
                RunGet(board.Insert(key, "b", 100, 0));
                RunGet(board.Insert(key, "c", 90, 0));
                // Tied scores share the rank of the first of the tie: 100, 100, 90 rank 1, 1, 3.
                Assert.Equal(new[] { 1, 1, 3 }, RunGet(board.Range(key, 0, 9)).Select(e => e.Rank).ToArray());
                // Find gives a and b the same rank, 1, that Range gives them, and c gets 3.
                Assert.Equal(1, RunGet(board.Find(key, "a")).Rank);
                Assert.Equal(1, RunGet(board.Find(key, "b")).Rank);
                Assert.Equal(3, RunGet(board.Find(key, "c")).Rank);
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// Log writes finish in the background without handing back a task, so the test polls a
        /// condition every 10 timer units until it holds.
        /// </summary>
        private static async ETTask Until(Func<bool> done)
        {
            while (!done())
            {
                await TimerComponent.Instance.WaitAsync(10);
            }
        }

        [Fact]
        public void LegionLogsAreWrittenByTypeVersionedOnTheLegionAndCleared()
        {
            Start("Game");
            try
            {
                LegionComponent component = Game.Scene.AddSingleton<LegionComponent>();
                // Load fills LogHandlers; four log types, p1 to p4, are expected.
                component.Load();
                Assert.Equal(new[] { "p1", "p2", "p3", "p4" }, component.LogHandlers.Keys.OrderBy(k => k).ToArray());
                string guid = "lg" + IdGenerater.GenerateId();
                // The legion data's "p" entry holds its profile, whose "name" becomes Name.
                Legion legion = new Legion(guid, new DData { { "p", new DData("name", "L") } }, false);
                Assert.Equal("L", legion.Name);
                Assert.Equal(guid, legion.Guid);

                ALegionLogHandler handler = (ALegionLogHandler) component.LogHandlers["p2"];
                // Write hands back nothing to await. The legion's p2 record version moving to 1,
                // and then to 2, marks each write as done.
                handler.Write(legion, new DData("who", "a"));
                Run(Until(() => legion.GetLogRecordVersion("p2") == 1));
                handler.Write(legion, new DData { { "who", "b" }, { "time", 7 } });
                Run(Until(() => legion.GetLogRecordVersion("p2") == 2));
                // Reads the p2 mailbox from position 0 with no end given; its Version of 2 matches
                // the two writes.
                RedisMailData mails = RunGet(handler.MB.ReadRangeAsync(guid, 0, null));
                Assert.Equal(2, mails.Version);
                // Restore turns the stored mail entries into one DData, with one value per entry.
                DData list = RunGet(handler.Restore(mails.Datas));
                Assert.Equal(2, list.Count);
                // The time is stamped only when the entry has none.
                DData[] entries = list.Values.Cast<DData>().OrderBy(d => d.QueryString("who")).ToArray();
                Assert.True(entries[0].QueryLong("time") > 7);
                Assert.Equal(7, entries[1].QueryLong("time"));
                // The p1 mailbox is separate from p2's, so the p2 writes leave p1's version at 0.
                Assert.Equal(0, RunGet(component.LogHandlers["p1"].MB.GetVersionAsync(guid)));

                // Clear brings the p2 version back to 0, and the mailbox then holds no data.
                handler.Clear(legion, guid);
                Run(Until(() => legion.GetLogRecordVersion("p2") == 0));
                Assert.Null(RunGet(handler.MB.ReadRangeAsync(guid, 0, null)).Datas);
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void ALegionJoinedAsMasterIsLedAndItsReplicaExportCarriesOnlyChanges()
        {
            Start("Game");
            try
            {
                Legion legion = new Legion("lg" + IdGenerater.GenerateId(), new DData { { "p", new DData("name", "L") } }, false);
                // A clean legion has nothing to send to its replicas, so no _update is attached.
                Assert.Null(legion.ExportToReplica(true));
                // A second Apply from the same guid, this time with null data, still leaves one
                // applicant.
                legion.Apply("a", new DData("dist", 2));
                legion.Apply("a", null);
                Assert.Equal(1, legion.ApplicantCount);
                Assert.True(legion.IsApplicant("a"));
                // Join takes a guid, a join time, data and a post. m joins as Master at time 5
                // from dist 3 and becomes the leader, and n joins as Normal with no data.
                legion.Join("m", 5, new DData("dist", 3), Post.Master);
                legion.Join("n", 6, null, Post.Normal);
                Assert.Equal(("m", 5L, 3), (legion.GetLeader().Guid, legion.GetMember("m").JoinTime, legion.GetMember("m").Dist));
                // a is still only an applicant, and a guid outside the members has post 0.
                Assert.Equal(0, legion.GetPost("a"));

                // Exporting with true takes the changes since the last export and clears them, so
                // the next such call returns null again.
                DData update = legion.ExportToReplica(true);
                Assert.NotNull(update);
                Assert.Null(legion.ExportToReplica(true));
                // Exporting with false gives the whole state, whatever was flushed before. The
                // replica built from it has both members, the applicant and m as leader.
                LegionReplica replica = new LegionReplica(legion.Guid, legion.ExportToReplica(false));
                Assert.Equal((2, true, "m"), (replica.MemberCount, replica.IsApplicant("a"), replica.GetLeader().Guid));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void EveryLegionObjectIsSavedUnderAKeyTheLegionIsLoadedBy()
        {
            Start("Game");
            try
            {
                Legion legion = new Legion("lg" + IdGenerater.GenerateId(), new DData(), false);
                legion.Apply("a", null);
                // The applicant list and WinTimes on the legion war part are two separate objects,
                // and each has to be saved under a key of its own.
                legion.LegionWar.WinTimes = 2;
                // Database.LoadLegionDataAsync reads only the auto-load keys back.
                DData saved = legion.ExportToDbase();
                Assert.All(saved.Keys, key => Assert.Contains(key, RedisConst.LegionAutoLoadKeys));
                // Building a new Legion from the export is the round trip: the applicant and
                // WinTimes 2 have to survive it.
                Legion loaded = new Legion(legion.Guid, saved, false);
                Assert.Equal((true, 2), (loaded.IsApplicant("a"), loaded.LegionWar.WinTimes));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void LegionPostsArePermittedByRankAndActOnlyOnLowerPosts()
        {
            Start("Game");
            try
            {
                Legion legion = new Legion("lg" + IdGenerater.GenerateId(), new DData(), false);
                // All three join at time 1 with no data, one at each post.
                legion.Join("m", 1, null, Post.Master);
                legion.Join("v", 1, null, Post.ViceMaster);
                legion.Join("n", 1, null, Post.Normal);
                // The last argument of IsPermit is the target's post. The same Kickout passes
                // against Normal and fails against ViceMaster, which is the rule that posts act
                // only on lower posts.
                Assert.True(legion.IsPermit("m", Privilege.AppointVice, Post.ViceMaster));
                Assert.True(legion.IsPermit("v", Privilege.Kickout, Post.Normal));
                Assert.False(legion.IsPermit("v", Privilege.Kickout, Post.ViceMaster));
                Assert.False(legion.IsPermit("v", Privilege.Rename));
                // A Normal member lacks Join, and a guid that is not a member gets no privilege at
                // all.
                Assert.False(legion.IsPermit("n", Privilege.Join));
                Assert.False(legion.IsPermit("outsider", Privilege.Notice));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void LegionMembersAreIndexedByHomeServerAndCrossLastsWhileOthersRemain()
        {
            Start("Game");
            try
            {
                // The "m" entry holds members by guid, each with its "dist": a is on dist 1, this
                // server, and b is on dist 2.
                Legion legion = new Legion("lg" + IdGenerater.GenerateId(), new DData { { "m", new DData { { "a", new DData("dist", 1) }, { "b", new DData("dist", 2) } } } }, false);
                LegionMembers members = legion.Members;
                // Loaded members are indexed; only servers other than this one (1) make the legion cross-server.
                Assert.True(members.HasCross);
                Assert.Equal(new[] { 2 }, members.OtherDists.ToArray());
                Assert.Equal(new[] { "a" }, members.GetDistMembers(1).ToArray());
                // New indexes c under dist 2 beside b.
                members.New("c", new DData("dist", 2));
                Assert.Equal(new[] { "b", "c" }, members.GetDistMembers(2).OrderBy(g => g).ToArray());
                // Removing b leaves c on dist 2, so the legion is still cross-server.
                members.Remove("b");
                Assert.True(members.HasCross);
                members.Remove("c");
                // The last member of a server takes the server out of both indexes.
                Assert.False(members.HasCross);
                Assert.Null(members.GetDistMembers(2));
                // Removing the last member empties both the dist index and the legion.
                members.Remove("a");
                Assert.Null(members.GetDistMembers(1));
                Assert.True(legion.IsEmpty);
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void AreaFiguresAreServedFromTheCacheAndEveryWaitOnAMissingOneEndsAfterOneLoad()
        {
            Start("Region");
            try
            {
                AreaFigureComponent component = Game.Scene.AddSingleton<AreaFigureComponent>();
                // The fact relies on this process being the master region server before it asks
                // for any figure.
                Assert.True(ETModel.App.Config.RegionServer.IsMaster);
                // A figure put straight into Datas is served with no load: "n" gives the name and
                // "ic" gives the icon.
                component.Datas["cached"] = new DData { { "n", "N" }, { "ic", 5 } };
                Assert.Equal("N", RunGet(component.GetNameAsync("cached")));
                Assert.Equal(5, RunGet(component.GetIconAsync("cached")));
                // A player of a server the settings don't name: both waits end once its load is over,
                // with nothing cached (the defaults).
                string missing = ((7L << 48) + 1).UID();
                // Both requests start before either is pumped, so the second one meets the load
                // the first has already begun.
                ETTask<DData> first = component.GetAsync(missing);
                ETTask<int> second = component.GetIconAsync(missing);
                Assert.Null(RunGet(first));
                // 30001 is the icon expected when no figure is found.
                Assert.Equal(30001, RunGet(second));
                // A failed load caches nothing, so a later request for this guid loads again.
                Assert.False(component.Datas.ContainsKey(missing));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void ACampWarSeasonsDataIsClearedWhenItEndsAndItsStagesGateTheRequests()
        {
            // No scene is needed; Role and its infos are built over plain DData.
            Player player = new Player { Id = "cw1".UID(), Guid = "cw1" };
            // With both p1 and p2 set, the role counts as joined and assigned, and ClearSeasonData
            // is expected to reset both.
            player.Role = new Role(player, new DData("campwar", new DData("p1", 20260801L, "p2", 3)));
            CampWarInfo info = player.Role.CampWarInfo;
            Assert.True(info.IsJoin() && info.IsAssigned());
            info.ClearSeasonData();
            Assert.False(info.IsJoin() || info.IsAssigned());
            // Votes only in the vote stage; entry from registration to the end stage, not after.
            Assert.Equal((true, false), (CampWarInfoExtension.CanRequestVote(CampWarState.Vote), CampWarInfoExtension.CanRequestVote(CampWarState.Running)));
            // Compensation still lets a role enter, while Finish does not.
            Assert.Equal((true, false), (CampWarInfoExtension.CanRequestEntry(CampWarState.Compensation), CampWarInfoExtension.CanRequestEntry(CampWarState.Finish)));
        }

        [Fact]
        public void ZoneDanCountsResetDailyAndTheWeeksBestAndRankRewardsWeekly()
        {
            Player player = new Player { Id = "zd1".UID(), Guid = "zd1" };
            // p3's 7 is read back as MaxRankId, which the daily reset keeps and the weekly reset
            // clears. r30 and r31 are rank-reward entries.
            player.Role = new Role(player, new DData("zonedan", new DData("p1", 4, "p2", 2, "p3", 7, "p4", 3, "r30", 1, "r31", 1)));
            ZoneDanInfo info = player.Role.ZoneDanInfo;
            info.UpdateDaily();
            Assert.Equal((0, 0, 7), (info.BattleCount, info.WinCount, info.MaxRankId));
            info.UpdateWeekly();
            Assert.Equal((0, 0), (info.MaxRankId, info.HornWinTimes));
            // The weekly reset drops the first 30 rank rewards only.
            Assert.Equal((false, true), (info.ContainsKey("r30"), info.ContainsKey("r31")));
        }

        [Fact]
        public void ADestinyArenaDefencePushOnlyMovesTheRankChangeTimeForward()
        {
            Start("Game");
            try
            {
                // The handler is found by its type name among the IPushHandler subclasses the
                // event system registered, and it is created through its parameterless
                // constructor.
                Type type = Game.EventSystem.GetSubclass(typeof (IPushHandler)).Single(t => t.Name == "DestinyArenaDefendResult");
                IPushHandler handler = (IPushHandler) Activator.CreateInstance(type);
                Player player = new Player { Id = "da1".UID(), Guid = "da1" };
                player.Role = new Role(player, new DData());
                // A push with time 200 comes before one with time 100, and the smaller, later time
                // is ignored.
                Run(handler.Run(player.Role, new DData("time", 200)));
                Run(handler.Run(player.Role, new DData("time", 100)));
                Assert.Equal(200, player.Role.DestinyArenaInfo.RankChangeTime);
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void ALegionCupVoteCountsOnTheLegionOnlyInTheRoundTheCupPlays()
        {
            Start("Zone");
            try
            {
                var cup = new ZoneLegionCupComponent { Data = RunGet(GameplayDomain.Create<ZoneLegionCup>()) };
                cup.Data.Members.Clear();
                // Five legions, so groups of four give sizes 4 and 1.
                string[] legions = Enumerable.Range(0, 5).Select(i => IdGenerater.GenerateId().UID()).ToArray();
                foreach (string legion in legions)
                {
                    cup.Data.Members.New(legion, new DData());
                }
                // Round 0 means the cup is not open, so the vote is refused.
                cup.Data.Profile.Round = 0;
                Assert.Equal("ZoneLegionCup_Not_Open", ErrType.GetErrorDesc(RunGet(cup.CMD_G2CS_ZONELEGIONCUP_VOTE(new DData("target", legions[0], "num", 10, "round", 0)))));

                cup.Data.Profile.Round = 2;
                // Two votes in round 2 on legions[0], 20 and then 30, add up to 50 on that legion.
                RunGet(cup.CMD_G2CS_ZONELEGIONCUP_VOTE(new DData("target", legions[0], "num", 20, "round", 2)));
                Assert.Equal(50, RunGet(cup.CMD_G2CS_ZONELEGIONCUP_VOTE(new DData("target", legions[0], "num", 30, "round", 2))).QueryInt("vote"));
                // A vote that names round 1 while the cup stands at round 2 is refused as over.
                Assert.Equal("ZoneLegionCup_Round_Over", ErrType.GetErrorDesc(RunGet(cup.CMD_G2CS_ZONELEGIONCUP_VOTE(new DData("target", legions[1], "num", 10, "round", 1)))));
                // legions[1] got no counted vote, so its total is 0.
                Assert.Equal(0, RunGet(cup.CMD_G2CS_ZONELEGIONCUP_VOTE_MATCH(new DData("target", legions[1]))).QueryInt("vote"));

                // Four legions to a group, paired in their order.
                Assert.Equal(new[] { 4, 1 }, RunGet(cup.CMD_G2CS_ZONELEGIONCUP_LOAD_GROUPS(new DData())).QueryList<List<string>>("groups").Select(g => g.Count).ToArray());
                // The group of four pairs into two matches, and the lone fifth legion adds none.
                Assert.Equal(2, RunGet(cup.CMD_G2CS_ZONELEGIONCUP_LOAD_MATCH(new DData())).QueryDataList("list").Count);
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void ALegionCupVoteTakesTheRolesCoinsOnceARoundAndOnlyWhileTheCupPlays()
        {
            // No scene is needed: the component is used directly, and its commands return finished
            // tasks that are read with GetResult.
            Player player = new Player { Id = "lc1".UID(), Guid = "lc1" };
            player.Role = new Role(player, new DData());
            var match = new LegionCupMatchComponent();
            // Before Round is set, the cup reads as not open.
            Assert.Equal("ZoneLegionCup_Not_Open", ErrType.GetErrorDesc(match.CMD_ZONELEGIONCUP_VOTE(player.Role, new DData("num", 10)).GetResult()));

            match.Round = 1;
            match.Version = 5;
            player.Role.LegionCupRoleInfo.VoteCoin = 5;
            // A new version of the cup starts the role's vote info again.
            Assert.Equal("ZoneCup_Lack_VoteItem", ErrType.GetErrorDesc(match.CMD_ZONELEGIONCUP_VOTE(player.Role, new DData("num", 10)).GetResult()));
            player.Role.LegionCupRoleInfo.VoteCoin = 20;
            // With a vote already recorded through SetVote(1, 1), a vote in round 1 is refused as
            // expired even with 20 coins.
            player.Role.LegionCupRoleInfo.SetVote(1, 1);
            Assert.Equal("ZoneCup_Vote_Expired", ErrType.GetErrorDesc(match.CMD_ZONELEGIONCUP_VOTE(player.Role, new DData("num", 10)).GetResult()));
        }

        [Fact]
        public void AGodRegionSeatIsHeldByItsWinnerAndFoughtForOneBattleAtATime()
        {
            Start("Zone");
            try
            {
                var god = new ZoneGodRegionComponent { Data = RunGet(GameplayDomain.Create<ZoneGod>()) };
                god.Data.Regions.Clear();
                god.Data.Courts.Clear();
                string a = IdGenerater.GenerateId().UID(), b = IdGenerater.GenerateId().UID();

                // Nobody holds seat 3, so a fights a robot for it. The seat stays in battle until
                // the result comes back, which is why b is turned away.
                DData seat = RunGet(god.CMD_G2CS_GODREGION_CHECK_BATTLE(new DData("guid", a, "name", "A", "rank", 3)));
                Assert.True(seat.QueryBoolean("robot"));
                Assert.Equal("GodRegion_In_Battle", ErrType.GetErrorDesc(RunGet(god.CMD_G2CS_GODREGION_CHECK_BATTLE(new DData("guid", b, "rank", 3)))));
                // a's win gives it rank 3, and the holder shows third (index 2) in GET_ALL.
                Assert.Equal(3, RunGet(god.CMD_G2CS_GODREGION_BATTLE_OVER(new DData("guid", a, "rank", 3, "win", true))).QueryInt("rank"));
                Assert.Equal(a, RunGet(god.CMD_G2CS_GODREGION_GET_ALL(new DData())).QueryDataList("list")[2].QueryString("guid"));

                // A holder fights only for a better seat; a lost battle leaves the seat to its holder.
                Assert.Equal("GodRegion_Rank_Error", ErrType.GetErrorDesc(RunGet(god.CMD_G2CS_GODREGION_CHECK_BATTLE(new DData("guid", a, "rank", 5)))));
                // b's challenge on seat 3 now faces the holder a instead of a robot.
                Assert.Equal(a, RunGet(god.CMD_G2CS_GODREGION_CHECK_BATTLE(new DData("guid", b, "rank", 3))).QueryString("guid"));
                RunGet(god.CMD_G2CS_GODREGION_BATTLE_OVER(new DData("guid", b, "rank", 3, "win", false)));
                // GetRank gives 0 for a role with no seat.
                Assert.Equal((3, 0), (god.Data.Regions.GetRank(a), god.Data.Regions.GetRank(b)));
                RunGet(god.CMD_G2CS_GODREGION_CHECK_BATTLE(new DData("guid", b, "rank", 3)));
                RunGet(god.CMD_G2CS_GODREGION_BATTLE_OVER(new DData("guid", b, "rank", 3, "win", true)));
                // b's win swaps them: b holds 3 and a loses its seat.
                Assert.Equal((0, 3), (god.Data.Regions.GetRank(a), god.Data.Regions.GetRank(b)));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void AGodRegionHostTakesAsksIntoItsCourtAndAGuardBlessesIt()
        {
            Start("Zone");
            try
            {
                var god = new ZoneGodRegionComponent { Data = RunGet(GameplayDomain.Create<ZoneGod>()) };
                god.Data.Regions.Clear();
                god.Data.Courts.Clear();
                string host = IdGenerater.GenerateId().UID(), guard = IdGenerater.GenerateId().UID();
                // host holds no seat yet, so guard's request to it is refused.
                Assert.Equal("GodRegion_Host_Error", ErrType.GetErrorDesc(RunGet(god.CMD_G2CS_GODREGION_REQUEST_GRAYER(new DData("guid", guard, "host", host, "max", 1)))));

                // Gives host seat 1; SYNC_DATA then records its name and power.
                god.Data.Regions.SetInt(host, 1);
                RunGet(god.CMD_G2CS_GODREGION_SYNC_DATA(new DData("guid", host, "name", "H", "power", 9)));
                // join is false: guard does not join at once, and its ask waits in the host's
                // request list.
                Assert.False(RunGet(god.CMD_G2CS_GODREGION_REQUEST_GRAYER(new DData("guid", guard, "host", host, "max", 1))).QueryBoolean("join"));
                Assert.Equal(new[] { guard }, RunGet(god.CMD_G2CS_GODREGION_HOST_REQUEST(new DData("guid", host))).QueryStringList("requests").ToArray());
                // The host agreeing takes guard into its court, so guard's data names host.
                Assert.True(ErrType.IsSuccess(RunGet(god.CMD_G2CS_GODREGION_REQUEST_GRAYER_ARGEE(new DData("guid", host, "target", guard)))));
                Assert.Equal(host, RunGet(god.CMD_G2CS_GODREGION_HOST_ALL_DATA(new DData("guid", guard))).QueryString("host"));
                // Ending a blessing gives the guard a bless count of 1.
                Assert.Equal(1, RunGet(god.CMD_G2CS_GODREGION_OVER_BLESSING(new DData("guid", guard))).QueryInt("bless"));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void ACastlePeakWinIsAPointAndTenPointsLiftTheRoleARegion()
        {
            Start("Game");
            try
            {
                Player player = new Player { Id = "cp1".UID(), Guid = "cp1" };
                player.Role = new Role(player, new DData());
                var peak = new CastlePeakComponent { Data = RunGet(GameplayDomain.Create<CastlePeak>()) };
                peak.Data.Members.Clear();
                // Nobody else stands in the role's region: no opponent.
                Assert.Equal("CastlePeak_No_Enemy", ErrType.GetErrorDesc(RunGet(peak.CMD_CASTLEPEAK_MATCH(player.Role, new DData()))));

                // SetScore(1, 9) puts the role in region 1 with 9 points, one short of ten.
                // AddPoint then takes it to region 2 with score 0.
                player.Role.CastlePeakInfo.SetScore(1, 9);
                peak.AddPoint(player.Role);
                Assert.Equal((2, 0), (player.Role.CastlePeakInfo.Region, player.Role.CastlePeakInfo.Score));
                Assert.Equal(2, peak.Data.GetMember("cp1").Region);
                // The peak's member can be found through (2, 0) as well as through its guid, and
                // both give the same object.
                Assert.Same(peak.Data.GetMember("cp1"), peak.Data.GetMember(2, 0));
                peak.AddPoint(player.Role);
                // A second point gives a MaxScore of BuildScore(2, 1), that is region 2 with one
                // point.
                Assert.Equal(CastlePeakConfig.BuildScore(2, 1), player.Role.CastlePeakInfo.MaxScore);
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void ADiceRollMovesTheRoleOnTheMapAndItsTilePaysOnLanding()
        {
            Start("Game");
            try
            {
                // The helpers the dice commands use are created through ComponentFactory. The
                // CommandComponent then holds 8400 for the roll and 8401 for finishing a tile's
                // event.
                ComponentFactory.Create<ConfigComponent>();
                ComponentFactory.Create<DiceMapHelper>();
                ComponentFactory.Create<ItemHelper>();
                CommandComponent commands = ComponentFactory.Create<CommandComponent>();
                DData bag = new DData();
                // The bag holds 3 of item 1139 under item id 7. The guide's roll uses one of them,
                // which leaves 2.
                bag[7L.UID()] = new DData("ClassId", 1139, "num", 3);
                Player player = new Player { Id = "dm1".UID(), Guid = "dm1" };
                player.Role = new Role(player, new DData(RedisConst.KEY_USER_ITEM, bag));
                // BindProxy is set before Items.Bind so that the role's bag binds through
                // ItemContainerExtension.Bind.
                ItemContainer.BindProxy = ItemContainerExtension.Bind;
                player.Role.Items.Bind();
                // The role starts on level 1 at position 1.
                player.DiceMapInfo.Level = 1;
                player.DiceMapInfo.PosIndex = 1;
                RoleCommand command = null;
                Assert.True(commands.TryGetValue(8400, ref command));

                // The first roll of a new player is the guide's: two tiles, onto a gold tile, for a die.
                DData response = command.Execute(player, 8400, new DData()).GetResult();
                // The response holds f, t and r: it goes from tile 1 to tile 3 on a roll of 2,
                // since 1 + 2 = 3.
                Assert.Equal((1, 3, 2), (response.QueryInt("f"), response.QueryInt("t"), response.QueryInt("r")));
                Assert.Equal(3, player.DiceMapInfo.PosIndex);
                Assert.Equal(2, player.Role.GetItemNum(1139));
                Assert.True(player.DiceMapNodeContainer.GetNode(1, 3).IsDone);
                // CheckGold(100) passing shows that the gold tile paid on landing.
                Assert.True(player.Role.CheckGold(100));
                // A tile paid on landing has no event left to finish.
                Assert.True(commands.TryGetValue(8401, ref command));
                Assert.Equal(ErrType.DiceMap_Event_IsDone, ErrType.GetErrorDesc(command.Execute(player, 8401, new DData()).GetResult()));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// Polls once per timer step until the given condition holds; the pump's time limit ends it
        /// if the condition never does.
        /// </summary>
        private static async ETTask WhenLoaded(Func<bool> loaded)
        {
            while (!loaded())
            {
                await SingleComponent<TimerComponent>.Instance.WaitAsync(1);
            }
        }

        [Fact]
        public void TheZonesPlaysLoadTheirDataWhenTheyStart()
        {
            Start("Zone");
            try
            {
                // Each of the four components loads on its own awake. The wait ends once each has
                // its Data, or, for the cup board, its Timer.
                var god = Game.Scene.AddSingleton<ZoneGodRegionComponent>();
                var cup = Game.Scene.AddSingleton<ZoneLegionCupComponent>();
                var dan = Game.Scene.AddSingleton<ZoneDanComponent>();
                var zoneCup = Game.Scene.AddSingleton<ZoneCupComponent>();
                Run(WhenLoaded(() => god.Data != null && cup.Data != null && dan.Data != null && zoneCup.Timer != null));
                // The dan's season timer runs once its data is in; the cup's gives the cup board its season.
                Run(WhenLoaded(() => dan.Timer != null));
                // A started season timer has a StartTime above 0.
                Assert.True(zoneCup.Timer.StartTime > 0);
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void AZoneLegionWarAttackIsOnTheEnemysStrongholdsAndHoldsItUntilItIsBalanced()
        {
            Start("Zone");
            try
            {
                var war = new ZoneLegionWarComponent { Data = RunGet(GameplayDomain.Create<ZoneLegionWar>()) };
                war.Data.Teams.Clear();
                war.Data.Points.Clear();
                string mine = IdGenerater.GenerateId().UID(), enemy = IdGenerater.GenerateId().UID();
                ((LegionWarTeam) war.Data.Teams.New(mine, new DData("name", "A"))).Enemy = enemy;
                ((LegionWarTeam) war.Data.Teams.New(enemy, new DData("name", "B"))).Enemy = mine;
                ((LegionWarPoint) war.Data.Points.New("p1", new DData())).Legion = enemy;
                ((LegionWarPoint) war.Data.Points.New("p2", new DData())).Legion = mine;

                // The battle list shows mine's enemy, B.
                Assert.Equal("B", RunGet(war.CMD_G2CS_ZONE_LEGIONWAR_GET_BATTLE_LIST_ZONE(new DData("guid", mine))).QueryData("enemy").QueryString("name"));
                // An attack on p2, mine's own point, is a Data_Error.
                Assert.Equal("Data_Error", ErrType.GetErrorDesc(RunGet(war.CMD_G2CS_ZONE_LEGIONWAR_BATTLE_CHECK(new DData("guid", mine, "pointGuid", "p2")))));
                // With lock true the check locks p1 for this battle, and the reply's "p10" carries
                // the point's holder, enemy.
                Assert.Equal(enemy, RunGet(war.CMD_G2CS_ZONE_LEGIONWAR_BATTLE_CHECK(new DData("guid", mine, "pointGuid", "p1", "lock", true))).QueryString("p10"));
                // While p1 is locked, a further check on it is refused until the battle is
                // balanced.
                Assert.Equal("Legion_War_Point_Busy", ErrType.GetErrorDesc(RunGet(war.CMD_G2CS_ZONE_LEGIONWAR_BATTLE_CHECK(new DData("guid", mine, "pointGuid", "p1")))));

                var battle = new LegionWarData { Attacker = "r1", AttackLegion = mine, Defender = "p1", Winner = "r1", TargetStar = 3, FinishTime = 100 };
                // A winning attack with TargetStar 3 scores 3.
                Assert.Equal(3, RunGet(war.CMD_G2CS_ZONE_LEGIONWAR_BATTLE_BALANCE(new DData("data", battle))).QueryInt("score"));
                // Balancing frees p1, so a new check on it passes.
                Assert.True(ErrType.IsSuccess(RunGet(war.CMD_G2CS_ZONE_LEGIONWAR_BATTLE_CHECK(new DData("guid", mine, "pointGuid", "p1")))));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void AZoneWildRoarRacerJoinsItsLegionOnceAndLeavesIt()
        {
            Start("Zone");
            try
            {
                var roar = new ZoneWildRoarComponent { Data = RunGet(GameplayDomain.Create<ZoneWildRoarData>()) };
                roar.Data.Legions.Clear();
                string legion = IdGenerater.GenerateId().UID();
                // The keys are the legion guid, racer "r1", name "L", "i" 2 and "d" 1.
                DData join = new DData("guid", legion, "p", "r1", "n", "L", "i", 2, "d", 1);
                Assert.True(RunGet(roar.CMD_G2CS_ZONE_WILDROAR_JOIN(join)).QueryBoolean("j"));
                // A second JOIN with the same data is refused, and JoinPlayer stays at 1.
                Assert.Equal("Legion_WildRoar_In_Join", ErrType.GetErrorDesc(RunGet(roar.CMD_G2CS_ZONE_WILDROAR_JOIN(join))));
                Assert.Equal(1, roar.Data.Legions.GetLegion(legion).JoinPlayer);
                Assert.True(RunGet(roar.CMD_G2CS_ZONE_WILDROAR_EXIT(new DData("guid", legion, "p", "r1"))).QueryBoolean("e"));
                // EXIT reports true the first time and false once r1 has already left.
                Assert.False(RunGet(roar.CMD_G2CS_ZONE_WILDROAR_EXIT(new DData("guid", legion, "p", "r1"))).QueryBoolean("e"));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void ADiceMapMatchPairsTwoWaitingPlayersAndOffersNeitherToOthers()
        {
            Start("Zone");
            try
            {
                var match = new ZoneDiceMapMatchComponent { Data = RunGet(GameplayDomain.Create<ZoneDiceMapMatch>()) };
                match.Data.Players.Clear();
                foreach (string guid in new[] { "a", "b", "c" })
                {
                    // Three players, a, b and c, are all on dist 1 at level 1.
                    Run(match.MSG_G2CS_ZONE_DICEMAP_UPDATE_PLAYER(new DData("guid", guid, "dist", 1, "data", new DData("level", 1))));
                }
                // a is offered the other two.
                Assert.Equal(2, RunGet(match.CMD_G2CS_ZONE_DICEMAP_GET_MATCH(new DData("guid", "a"))).QueryDataList("list").Count);
                Assert.Equal("b", RunGet(match.CMD_G2CS_ZONE_DICEMAP_SELECT_MATCH(new DData("guid", "a", "target", "b"))).QueryString("guid"));
                // Once a has picked b, b is taken, so c can't select it. c's list is then empty,
                // because a and b are both paired.
                Assert.False(ErrType.IsSuccess(RunGet(match.CMD_G2CS_ZONE_DICEMAP_SELECT_MATCH(new DData("guid", "c", "target", "b")))));
                Assert.Empty(RunGet(match.CMD_G2CS_ZONE_DICEMAP_GET_MATCH(new DData("guid", "c"))).QueryDataList("list"));
                // Finishing a's match also removes b, its partner, from the players.
                Run(match.MSG_G2CS_ZONE_DICEMAP_FINISH_MATCH(new DData("guid", "a")));
                Assert.Null(match.Data.Players.GetData("b"));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void TheZonesWorldProfileReachesItsGameServersWholeAndByItsChanges()
        {
            // No scene is needed: ZoneWorld and the two handlers are used directly.
            ZoneWorld world = new ZoneWorld();
            world.Load(new DData());
            world.Zone.ZoneFirstTime = 100;
            world.Misc.DataVersion = 7;
            try
            {
                // LOAD_DATA gets the full export, and Flush then clears the recorded changes.
                new MSG_CS2G_WORLD_LOAD_DATA().Handle(world.ExportToReplica(false)).GetResult();
                world.Flush();
                world.Zone.ZoneLastTime = 200;
                // Only ZoneLastTime has changed since the flush, so SYNC_DATA gets that change
                // alone. GameWorld.I ends up holding both times, 100 and 200.
                new MSG_CS2G_WORLD_SYNC_DATA().Handle(world.ExportToReplica(true)).GetResult();
                Assert.Equal((100L, 200L), (GameWorld.I.Zone.ZoneFirstTime, GameWorld.I.Zone.ZoneLastTime));
                // The zone's own misc profile stays on the zone.
                Assert.NotEqual(7, GameWorld.I.Misc.GetInt("p1"));
            }
            finally
            {
                // GameWorld.I outlives this fact, so its zone profile is reset afterwards.
                GameWorld.I.Zone.Refresh(new DData());
            }
        }

        /// <summary>
        /// A timer standing at the state given (its one node already passed).
        /// </summary>
        private static ChainTimer AtState(int state)
        {
            // The start time is set 10 units before now, with one node at offset 0 that carries
            // the state. With ConfigSkipNode, Start passes that node at once.
            ChainTimer timer = ChainTimer.Create("test").SetTime(DateMgr.Game.Now - 10).AddNode(0, state).ConfigSkipNode();
            timer.Start();
            return timer;
        }

        [Fact]
        public void AZoneCupVoteCountsOnItsMemberOnceARoundWhileTheRoundVotes()
        {
            Start("Zone");
            var cup = new ZoneCupComponent();
            try
            {
                cup.Data = RunGet(GameplayDomain.Create<ZoneCup>());
                // TryBegin with a fresh id starts a season; calling it again with another id at
                // the end starts a new one.
                cup.TryBegin(IdGenerater.GenerateId());
                string a = IdGenerater.GenerateId().UID(), b = IdGenerater.GenerateId().UID();
                // A role joins the cup when it sends its team, numbered as it comes in.
                Assert.Equal(1, RunGet(cup.CMD_G2CS_ZONECUP_UPDATE_TEAM(new DData("guid", a, "name", "A", "dist", 1, "team", new DData()))).QueryInt("no"));
                Assert.Equal(2, RunGet(cup.CMD_G2CS_ZONECUP_UPDATE_TEAM(new DData("guid", b, "name", "B", "dist", 1))).QueryInt("no"));

                cup.Timer = AtState(ZoneCupState.ScorePlay1);
                // ScorePlay1 is a play stage, not a vote stage, so the vote is refused.
                Assert.Equal("ZoneCup_Vote_Expired", ErrType.GetErrorDesc(RunGet(cup.CMD_G2CS_ZONECUP_VOTE(new DData("guid", a, "round", 1, "target", 2, "num", 10)))));
                cup.Timer = AtState(ZoneCupState.ScoreVote1);
                // Target 3 names no member.
                Assert.Equal("Data_Error", ErrType.GetErrorDesc(RunGet(cup.CMD_G2CS_ZONECUP_VOTE(new DData("guid", a, "round", 1, "target", 3, "num", 10)))));
                // a's 30 on member 2 counts. Any second vote by a in round 1, even on another
                // target, is refused.
                Assert.Equal(30, RunGet(cup.CMD_G2CS_ZONECUP_VOTE(new DData("guid", a, "round", 1, "target", 2, "num", 30))).QueryInt("voteCount"));
                Assert.Equal("ZoneCup_Vote_Expired", ErrType.GetErrorDesc(RunGet(cup.CMD_G2CS_ZONECUP_VOTE(new DData("guid", a, "round", 1, "target", 1, "num", 10)))));
                // b adds 20 on member 2, so member 1 has 0 and member 2 has 30 + 20 = 50.
                RunGet(cup.CMD_G2CS_ZONECUP_VOTE(new DData("guid", b, "round", 1, "target", 2, "num", 20)));
                Assert.Equal(new[] { 0, 50 }, RunGet(cup.CMD_G2CS_ZONECUP_VOTE_MATCH(new DData())).QueryDataList("roles").OrderBy(r => r.QueryInt("no")).Select(r => r.QueryInt("voteCount")).ToArray());
                // a's vote list records target 2.
                Assert.Equal(2, RunGet(cup.CMD_G2CS_ZONECUP_VOTE_LIST(new DData("guid", a))).QueryDataList("list")[0].QueryInt("target"));

                // A new season starts from no members.
                cup.TryBegin(IdGenerater.GenerateId());
                Assert.Empty(RunGet(cup.CMD_G2CS_ZONECUP_VOTE_MATCH(new DData())).QueryDataList("roles"));
            }
            finally
            {
                cup.Dispose();
                Game.Close();
            }
        }

        [Fact]
        public void TheLegionCupPlaysARoundADayOfTheLegionWarsWeekAndANewSeasonTakesItsLegions()
        {
            ChainTimer timer = ZoneLegionCupComponentSystem.CreateTimer();
            // At one hour past the start of day n, the state is n + 1 for days 0 to 5 and 0 on day
            // 6. For example, StartTime + 2 days + 3600 gives 3.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 0 }, Enumerable.Range(0, 7).Select(day => timer.GetTimeState(timer.StartTime + day * DateMgr.DayS + 3600)).ToArray());

            Start("Zone");
            var cup = new ZoneLegionCupComponent();
            try
            {
                var war = Game.Scene.AddSingleton<ZoneLegionWarComponent>();
                // The cup's members come from the legion war's teams, so the war has to finish its
                // load first.
                Run(WhenLoaded(() => war.Data != null));
                war.Data.Teams.Clear();
                string first = IdGenerater.GenerateId().UID(), second = IdGenerater.GenerateId().UID();
                // Only first is a team when round 1 is set.
                war.Data.Teams.New(first, new DData());
                cup.Data = RunGet(GameplayDomain.Create<ZoneLegionCup>());
                long version = IdGenerater.GenerateId();

                cup.SetRound(version, 1);
                war.Data.Teams.New(second, new DData());
                // The same version takes the cup to round 2 but keeps the members taken at round
                // 1, so second, added in between, is left out.
                cup.SetRound(version, 2);
                Assert.Equal(2, cup.Data.Profile.Round);
                Assert.Equal(new[] { first }, cup.Data.Members.Keys);
                // A new version takes the current teams again: both legions, with first sorted
                // ahead of second.
                cup.SetRound(version + 1, 1);
                Assert.Equal(new[] { first, second }, cup.Data.Members.Keys.OrderBy(k => k == second).ToArray());
            }
            finally
            {
                cup.Dispose();
                Game.Close();
            }
        }

        [Fact]
        public void TheZoneDansSeasonIsTheWeekTheDistsSendAsItsVersion()
        {
            Start("Zone");
            // ConfigSkipLoop(true) is set before Start, so the started timer's StartTime equals
            // the week value from GetTimeVersion.
            ChainTimer timer = ZoneDanConfig.CreateTimer().ConfigSkipLoop(true);
            try
            {
                timer.Start();
                Assert.Equal(ZoneDanConfig.GetTimeVersion(), timer.StartTime);
            }
            finally
            {
                timer.Dispose();
                Game.Close();
            }
        }

        [Fact]
        public void VoteCoinsGivenAsItemsCountOnTheRolesCupInfoAndTheLegionCupsStayForItsVote()
        {
            Start("Game");
            try
            {
                Game.Scene.AddSingleton<ConfigComponent>();
                ComponentFactory.Create<ItemHelper>();
                LegionCupMatchComponent match = Game.Scene.AddSingleton<LegionCupMatchComponent>();
                match.Round = 1; // the cup's week, as the zone syncs it
                match.Version = 5;
                Player player = new Player { Id = "vc1".UID(), Guid = "vc1" };
                player.Role = new Role(player, new DData());
                player.Role.Items.Awake();
                // Vote coins given as bonuses go into the cup infos' counters, 50 and 30, and are
                // not kept in the bag.
                player.Role.GiveBonus(ItemConstId.ZoneCupVoteCoin, 50, "test");
                player.Role.GiveBonus(ItemConstId.ZoneLegionCupVoteCoin, 30, "test");
                Assert.Equal(50, player.Role.ZoneCup.VoteCoin);
                Assert.Equal(30, player.Role.LegionCupRoleInfo.VoteCoin);
                Assert.Equal(0, player.Role.GetItemNum(ItemConstId.ZoneCupVoteCoin));
                // The vote goes past the coins to the zone (none here), the coins still the role's.
                Assert.Equal("Server_Zone_Error", ErrType.GetErrorDesc(RunGet(match.CMD_ZONELEGIONCUP_VOTE(player.Role, new DData("num", 10)))));
                // The failed zone call leaves the role's 30 coins untouched.
                Assert.Equal(30, player.Role.LegionCupRoleInfo.VoteCoin);
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void ZoneFiguresLoadOnceGoOutAsListsAndAListenedFigureIsSyncedToTheZone()
        {
            Start("Cross");
            try
            {
                ZoneFigureComponent component = Game.Scene.AddSingleton<ZoneFigureComponent>();
                string missing = ((7L << 48) + 1).UID();
                // Both requests for a missing figure end with null.
                ETTask<DData> first = component.GetAsync(missing);
                ETTask<DData> second = component.GetAsync(missing);
                Assert.Null(RunGet(first));
                Assert.Null(RunGet(second));
                // The zone posts a set (7014) and a dictionary's keys (7015); the dists read both as lists.
                DData keys = new DData("a", 1, "b", 2);
                // The keys a and b, sent through ToBytes and back through FromBytes, read as the
                // string list [a, b].
                Assert.Equal(new[] { "a", "b" }, DData.FromBytes(new DData("list", keys.Keys).ToBytes()).QueryStringList("list"));
                Assert.Equal(new[] { "c" }, DData.FromBytes(new DData("list", new HashSet<string> { "c" }).ToBytes()).QueryStringList("list"));
                // A dist's figure synced again (a login, a logout) goes to the zone only when the zone listens to it.
                FigureComponent figures = Game.Scene.AddSingleton<FigureComponent>();
                Player player = new Player { Id = "zf1".UID(), Guid = "zf1" };
                player.Role = new Role(player, new DData());
                // Sync marks a player dirty for the zone only once its guid is in Sync2Zone: not
                // on the first call, and on the second call after it is added.
                figures.Sync(player);
                Assert.Empty(figures.Sync2ZoneDirty);
                figures.Sync2Zone.Add("zf1");
                figures.Sync(player);
                Assert.Equal(new[] { "zf1" }, figures.Sync2ZoneDirty);
            }
            finally
            {
                Game.Close();
            }
        }
    }
}

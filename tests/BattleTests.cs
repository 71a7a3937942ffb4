using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rules the battles rest on: a seeded fixed-point draw that replays, and a cancel hook a token
    /// can take back (the battle timers' waits).
    /// </summary>
    public class BattleTests
    {
        [Fact]
        public void FixedPointDrawsStayInRangeAndReplayFromTheSeed()
        {
            RandomX a = new RandomX(42), b = new RandomX(42);
            for (int i = 0; i < 200; i++)
            {
                Fix64 chance = a.Next(Fix64.one, 10000);
                Assert.Equal(chance, b.Next(Fix64.one, 10000));
                Assert.True(chance >= Fix64.zero && chance < Fix64.one);
                // 10000 steps: the value is a whole number of hundredths of a percent.
                int k = (int)Math.Round(chance.flt_value * 10000);
                Assert.Equal(Fix64.one * k / 10000, chance);

                Fix64 x = a.Next(Fix64.New(-3), Fix64.New(2.5f));
                Assert.Equal(x, b.Next(Fix64.New(-3), Fix64.New(2.5f)));
                Assert.True(x >= Fix64.New(-3) && x < Fix64.New(2.5f));
            }
        }

        [Fact]
        public void ACastleNodeIsFoundByModelAndSlotAndAMissingOneGivesTheDefaults()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (ConfigComponentHelper).Assembly);
            ComponentFactory.Create<ConfigComponent>().GetCategory<CastleNodeConfigCategory>("CastleNodeConfig");
            CastleHelper castle = new CastleHelper();

            Assert.Equal("turret_a", castle.GetCastleNode("12", 301));
            Assert.Equal(Fix64.New(1.5f), castle.GetCastleNodeOffset("12", 301).x);
            Assert.Equal(3, castle.GetCastleColumn("12", 301));
            // A model that is no number keys the slot alone; an unknown node gives the defaults.
            Assert.Equal(string.Empty, castle.GetCastleNode("wall", 96));
            Assert.Equal(Fix3.zero, castle.GetCastleNodeOffset("13", 301));
            Assert.Equal(-10, castle.GetCastleOrder("13", 301));
        }

        [Fact]
        public void TokenRunsARegisteredActionOnceUnlessItWasRemoved()
        {
            int calls = 0;
            long seen = 0;
            Action<int, long> onCancel = (n, id) => { calls += n; seen = id; };
            int one = 1;
            long removedId = 7, keptId = 9;
            IAction removed = ActionWrapper.Create(onCancel, ref one, ref removedId);
            IAction kept = ActionWrapper.Create(onCancel, ref one, ref keptId);

            ETCancellationToken token = ETCancellationToken.Create();
            token.Register(removed);
            token.Register(kept);
            token.Remove(removed, true);
            token.Cancel();
            token.Cancel();

            Assert.Equal(1, calls);
            Assert.Equal(9, seen);
        }

        private class HookStore : DDomain
        {
            public HookStore() : base("HookStore")
            {
            }

            protected override void Import(DData data)
            {
            }
        }

        [Fact]
        public void HookBattleOfATypeIsMadeOnceUnderItsTypeAndFoundAgain()
        {
            var hookBattles = new HookBattleContainer(new HookStore(), new DData());

            HookBattleEns first = hookBattles.TryGet(7);

            Assert.Equal(7, first.Type);
            Assert.Same(first, hookBattles.TryGet(7));
            Assert.Same(first, hookBattles.Get(7));
            Assert.Null(hookBattles.Get(8));
        }
        [Fact]
        public void DamageRecordSplitsATeamsCombinedUnitIdBackIntoCampAndUnit()
        {
            var second = new DamageInfo(DamageInfo.GetCombineId(2, 1234), 1, 5, 3, "m");
            Assert.Equal(20001234, DamageInfo.GetCombineId(2, 1234));
            Assert.Equal(2, second.CampNo);
            Assert.Equal(1234, second.UnitId);

            // The main team (camp number 0) keeps the plain unit id.
            var main = new DamageInfo(DamageInfo.GetCombineId(0, 1234), 1, 5, 3, "m");
            Assert.Equal(0, main.CampNo);
            Assert.Equal(1234, main.UnitId);
        }
        [Fact]
        public void BattleLogGoesToTheLogDatabaseAndComesBackWithoutItsStats()
        {
            // The MongoDB stand-in that .ci/run starts, or one of our own.
            int mongoPort;
            try
            {
                using TcpClient client = new TcpClient();
                client.Connect(IPAddress.Loopback, 27018);
                mongoPort = 27018;
            }
            catch (SocketException)
            {
                mongoPort = ((IPEndPoint) MongoServer.Program.Start(0).LocalEndpoint).Port;
            }
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string inner = probe.LocalEndpoint.ToString();
            probe.Stop();
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, $@"{{ ""Servers"": [ {{ ""AppId"": 1, ""AppType"": ""DB"", ""InnerAddress"": ""{inner}"", ""Connection"": ""mongodb://127.0.0.1:{mongoPort}"" }} ], ""Redis"": [ ] }}");
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (DBComponentSystem).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "DB" });
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(ETModel.App.Config.InnerIPPort);
            Game.Scene.AddSingleton<DBComponent, string>(ETModel.App.Config.MongoServer.Connection);
            Game.Scene.AddSingleton<DBProxyComponent>();
            try
            {
                var logs = Game.Scene.AddSingleton<BattleLogDataComponent>();
                DData log = new DData("seed", 42L, "stat", new DData("self", 1));

                string index = Pump(logs.AddLogAsync(log));
                DData stored = Pump(logs.GetLogAsync(index));

                Assert.Equal(42L, stored.QueryLong("seed"));
                Assert.False(stored.ContainsKey("stat"));
                // The caller's log keeps its stats.
                Assert.True(log.ContainsKey("stat"));
            }
            finally
            {
                Game.Close();
            }
        }

        private static T Pump<T>(ETTask<T> task)
        {
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            Stopwatch watch = Stopwatch.StartNew();
            while (!task.IsCompleted && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(1);
                Game.Update();
            }
            Assert.True(task.IsCompleted, "timed out");
            return task.GetResult();
        }

        [Fact]
        public void TheRefreshAddressCommandKeepsTheClientsIpAndAddressOnTheProfile()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            CommandComponent commands = ComponentFactory.Create<CommandComponent>();
            Player player = new Player { Id = "ra".UID(), Guid = "ra" };
            player.Role = new Role(player, new DData());
            ushort id = (ushort)OperatorCode.CMD_REFRESH_ADDRESS;
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(id, ref command));

            Assert.True(ErrType.IsSuccess(command.Execute(player, id, new DData("ip", "10.0.0.7", "address", "Seoul")).GetResult()));
            Assert.Equal("10.0.0.7", player.Role.Profile.Ip);
            Assert.Equal("Seoul", player.Role.Profile.Address);
            commands.Dispose();
        }

        /// <summary>
        /// A game server's scene on the shipped config, its redis roles on the local redis (.ci/run
        /// starts it on 6380), with the Hotfix's single-instance parts its start creates.
        /// </summary>
        private static void StartGame(string appType = "Game", string inner = "")
        {
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            string settings = Path.GetTempFileName();
            string redis = string.Join(", ", Array.ConvertAll(new[] { "Global", "Dist", "Account", "Login", "Cross", "Region", "Common", "User" }, type => $@"{{ ""AppId"": 1, ""Type"": ""{type}"", ""Host"": ""127.0.0.1"", ""Port"": 6380, ""DbNo"": 10 }}"));
            File.WriteAllText(settings, $@"{{ ""Servers"": [ {{ ""AppId"": 1, ""AppType"": ""{appType}"", ""DistId"": 1{(inner == "" ? "" : $@", ""InnerAddress"": ""{inner}""")} }} ], ""Redis"": [ {redis} ] }}");
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", appType });
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<ConfigComponent>();
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            // Api.Rank keeps the rank API of the app type it first met: an earlier test's is not this server's.
            typeof (Api).GetField("rank", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            File.Delete(settings);
            Game.Scene.AddSingleton<InnerCommandComponent>();
            Game.Scene.AddSingleton<RedisComponent>();
            Game.Scene.AddSingleton<LogRecordComponent>();
            Game.Scene.AddSingleton<ServerAchieveComponent>();
            Game.Scene.AddSingleton<RankComponent>();
            Game.Scene.AddSingleton<BattleRecordComponent>();
            Game.Scene.AddSingleton<ShopComponent>();
            Game.Scene.AddSingleton<FigureComponent>();
            Game.EventSystem.Run(HotfixLoad_AddSingletons.Name);
        }

        private static DData Run(Player player, ushort id, DData args)
        {
            RoleCommand command = null;
            Assert.True(SingleComponent<CommandComponent>.Instance.TryGetValue(id, ref command));
            ETTask<DData> task = command.Execute(player, id, args);
            Assert.True(Frames.Pump(task), "timed out");
            return task.GetResult();
        }

        /// <summary>
        /// A new role's castle, channel part and first hero in its main team, as RoleSystem.CreateRole makes them.
        /// </summary>
        private static Player NewRole(bool withHero = true)
        {
            DData units = new DData(RadixHelper.UID(1L), new DData("UnitId", 90001, "Level", 1), RadixHelper.UID(2L), new DData("UnitId", 12002), RadixHelper.UID(3L), new DData("UnitId", 91011));
            DData slots = withHero ? new DData("10000", 1L, "101", 2L, "301", 3L) : new DData("10000", 1L, "301", 3L);
            DData team = new DData("l", slots, "s", 100, "sa", new DData());
            long actorId = IdGenerater.GenerateId();
            Player player = new Player { Id = actorId, Guid = RadixHelper.UID(actorId) };
            player.Role = new Role(player, new DData("units", units, "teams", new DData("1", team)));
            player.Role.Castle = player.UnitContainer.GetUnit(1L);
            player.RefreshNextExp();
            return player;
        }

        // The tests' own rows of these tables (other tests' cases) take the place of the shipped
        // ones in the tests' Config folder; a battle reads the shipped rows.
        private const string ShippedConfig = "../../../../../002_ETHotfix/Config/";

        private class ShippedAttrs : AttrConfigCategory
        {
            public override string ConfigFile => ShippedConfig + base.ConfigFile;
        }

        private class ShippedUnits : UnitConfigCategory
        {
            public override string ConfigFile => ShippedConfig + base.ConfigFile;
        }

        private class ShippedShapes : ShapesConfigCategory
        {
            public override string ConfigFile => ShippedConfig + base.ConfigFile;
        }

        private class ShippedCommon : CommonConfigCategory
        {
            public override string ConfigFile => ShippedConfig + base.ConfigFile;
        }

        [Fact]
        public void TheFirstMainLevelIsWonAndKeptAndTheTowerFloorRanksTheRole()
        {
            StartGame();
            try
            {
                // The ladder the first win opens (unlock 16 joins the role), with no teams yet.
                LadderComponent.Instance = new LadderComponent { Teams = new List<LadderTeamData>(), TeamDict = new Dictionary<long, LadderTeamData>() };
                Player player = NewRole();
                string guid = player.Guid;

                // A chapter not yet passed does not open the next, and changes nothing.
                Assert.Equal("Data_Error", Run(player, (ushort)OperatorCode.CMD_ENTER_CHAPTER, new DData()).QueryString(ResponseUtil.ErrorKey));
                Assert.Equal(1, player.Profile.BattleChapter);
                DData start = Run(player, 5001, new DData());
                Assert.True(ErrType.IsSuccess(start), start.ToString());
                DData balance = Run(player, 5003, new DData("isWin", true, "level", 1, "seed", start.QueryLong("seed")));
                Assert.True(ErrType.IsSuccess(balance), balance.ToString());
                // Won: the level's gold paid, the chapter's only level passed, so the next chapter opens.
                Assert.Equal(100, player.Profile.Gold);
                Assert.Equal(2, player.Profile.BattleLevel);
                Assert.True(ErrType.IsSuccess(Run(player, (ushort)OperatorCode.CMD_ENTER_CHAPTER, new DData())));
                Assert.Equal(2, player.Profile.BattleChapter);
                Assert.Equal(1, player.Profile.BattleLevel);

                DData tower = Run(player, (ushort)MSGID.TOWER_START_BATTLE, new DData("level", 1));
                Assert.True(ErrType.IsSuccess(tower), tower.ToString());
                balance = Run(player, MSGID.TOWER_BALANCE_GAME, new DData("isWin", true, "level", 1));
                Assert.True(ErrType.IsSuccess(balance), balance.ToString());
                Assert.Equal(2, player.Profile.TowerLevel);
                DData top = Run(player, MSGID.CMD_RANK_QUERY_TOP, new DData("type", 8, "count", 100));
                // The reply as the client gets it, in the binary form.
                top = DData.FromBytes(top.ToBytes());
                Assert.Contains((RankMember[]) top.Query("list"), member => member.Guid == guid && member.Score == 1);
                Assert.True(Frames.Pump(Api.Rank.DeleteAsync(8, 0, guid)));
            }
            finally
            {
                LadderComponent.Instance = null;
                Game.Close();
            }
        }

        [Fact]
        public void TheFirstWinPutsTheMaxPowerTheRoleWasCreatedWithOnThePowerBoard()
        {
            StartGame();
            try
            {
                LadderComponent.Instance = new LadderComponent { Teams = new List<LadderTeamData>(), TeamDict = new Dictionary<long, LadderTeamData>() };
                Player player = NewRole();
                player.Role.SetMaxPower(110); // as the role's creation writes it, while the ranks are shut
                player.Role.EndProcess(new DData());
                DData start = Run(player, 5001, new DData());
                Assert.True(ErrType.IsSuccess(Run(player, 5003, new DData("isWin", true, "level", 1, "seed", start.QueryLong("seed")))));
                DData top = Run(player, MSGID.CMD_RANK_QUERY_TOP, new DData("type", RankId.Power, "count", 100));
                Assert.Contains((RankMember[]) top.Query("list"), member => member.Guid == player.Guid && member.Score == 110);
                Assert.True(Frames.Pump(Api.Rank.DeleteAsync(RankId.Power, 0, player.Guid)));
            }
            finally
            {
                LadderComponent.Instance = null;
                Game.Close();
            }
        }

        /// <summary>
        /// The first win leaves the role at chapter 1 level 2 until CMD_ENTER_CHAPTER, the level its idle battle
        /// (CMD_HOOK_BATTLE) has the Battle role fight: re-run there as a check asks (here without the network),
        /// that level's battle is built from its row and won.
        /// </summary>
        [Fact]
        public void TheIdleBattleAfterTheFirstWinIsFoughtAtTheLevelTheWinLeadsTo()
        {
            StartGame("AllServer");
            try
            {
                foreach (ACategory category in new ACategory[] { new ShippedAttrs(), new ShippedUnits(), new ShippedShapes() })
                {
                    category.BeginInit();
                    category.EndInit();
                }
                // The ladder the first win opens (unlock 16 joins the role), with no teams yet.
                LadderComponent.Instance = new LadderComponent { Teams = new List<LadderTeamData>(), TeamDict = new Dictionary<long, LadderTeamData>() };
                Player player = NewRole();
                player.Role.UnitContainer.Awake(); // its indexes, which the win's new hero joins
                DData start = Run(player, 5001, new DData());
                Assert.True(ErrType.IsSuccess(Run(player, 5003, new DData("isWin", true, "level", 1, "seed", start.QueryLong("seed")))));
                Assert.Equal((1, 2), (player.Profile.BattleChapter, player.Profile.BattleLevel));

                // The role's battle record at its level, as a check sends it to the Battle role (inner command 8001).
                AInnerCommand command;
                Assert.True(SingleComponent<InnerCommandComponent>.Instance.TryGetValue(IMSGID.CMD_G2B_BATTLE_CHECK, out command));
                player.AddBattle(BattleType.Normal, 7L, TeamType.Normal);
                DData record = BaseBattleArgs.Create(BattleType.Normal, player, new DData("seed", 7L)).GetBattleRecordDb(true);
                record.SetInt("checkKind", (int)BattleCheckKind.Direct);
                ETTask<DData> task = command.Handle(record);
                Assert.True(Frames.Pump(task, 30000), "timed out");
                DData log = task.GetResult();
                Assert.True(ErrType.IsSuccess(log), log?.ToString());
                Assert.Equal(2, log.QueryInt("checklv"));
                Assert.True(log.QueryBoolean("iswin"), log.ToString());
            }
            finally
            {
                LadderComponent.Instance = null;
                Game.Close();
            }
        }

        /// <summary> an action of a tree file that answers Progress until its last step, then its answer </summary>
        private class Steps : ANPActionData
        {
            private readonly int steps;
            private readonly NPBehave.Action.Result answer;
            public int Calls;

            public Steps(int steps, NPBehave.Action.Result answer = NPBehave.Action.Result.Success)
            {
                this.steps = steps;
                this.answer = answer;
            }

            public override Func<bool, NPBehave.Action.Result> GetFunc2ToBeDone()
            {
                return isStop => ++Calls < steps ? NPBehave.Action.Result.Progress : answer;
            }
        }

        private static (ETRuntimeTree, ETTask) Tree(NPBehave.Clock clock, params ANPActionData[] actions)
        {
            NPSequenceNodeData sequence = new NPSequenceNodeData();
            foreach (ANPActionData action in actions)
                sequence.Children.Add(new NPActionNodeData { Action = action });
            ETRuntimeTree tree = new ETRuntimeTree("t", new NPBehave.NPBehaveData { root = sequence }, clock);
            ETTask release = ETTask.Create();
            tree.DData.Set("ReleaseTask", release);
            return (tree, release);
        }

        [Fact]
        public void ASkillsTreeStepsOnTheBattleClockUntilItsActionsAnswerAndAFailureEndsIt()
        {
            NPBehave.Clock clock = new NPBehave.Clock(() => 0f);
            Steps first = new Steps(3), second = new Steps(1);
            (ETRuntimeTree tree, ETTask release) = Tree(clock, first, second);
            tree.StartRoot();
            clock.Update(0.2f);
            // The first action still goes on: the release waits.
            Assert.False(release.IsCompleted);
            clock.Update(0.2f);
            // Its third step answered, the next ran at once, the tree ended: the release goes on.
            Assert.True(release.IsCompleted);
            Assert.Equal((3, 1), (first.Calls, second.Calls));
            clock.Update(0.2f);
            Assert.Equal(3, first.Calls);

            // A failed action ends the tree there: the actions after it never run.
            Steps failing = new Steps(1, NPBehave.Action.Result.Failed), after = new Steps(1);
            (tree, release) = Tree(clock, failing, after);
            tree.StartRoot();
            Assert.True(release.IsCompleted);
            Assert.Equal(0, after.Calls);
        }

        /// <summary> the Battle role's re-run of the role's claimed win of the first main level </summary>
        private static DData Check(AInnerCommand command, Player player)
        {
            player.AddBattle(BattleType.Normal, 7L, TeamType.Main);
            DData record = BaseBattleArgs.Create(BattleType.Normal, player, new DData("isWin", true, "level", 1)).GetBattleRecordDb(true);
            record.SetInt("checkKind", (int)BattleCheckKind.Direct);
            ETTask<DData> task = command.Handle(record);
            Assert.True(Frames.Pump(task, 30000), "timed out");
            return task.GetResult();
        }

        [Fact]
        public void ATeamsUnitsStandAtTheirSlotsOfTheCastlePanel()
        {
            StartGame("Battle");
            try
            {
                foreach (ACategory category in new ACategory[] { new ShippedAttrs(), new ShippedUnits(), new ShippedShapes() })
                {
                    category.BeginInit();
                    category.EndInit();
                }
                Player player = NewRole();
                player.AddBattle(BattleType.Normal, 7L, TeamType.Main);
                DData record = BaseBattleArgs.Create(BattleType.Normal, player, new DData("isWin", true, "level", 1)).GetBattleRecordDb(true);
                BaseBattleField field = SingleEntity<BattleMgr>.Instance.BattleProcess.AnalyzeFullData(record, isLogic: true);
                Assert.True(Frames.Pump(field.EnterBattle(1, true)), "timed out");
                SubUnit castle = field.GetCastle(false);
                CastleComponent panel = castle.Logic.GetComponent<CastleComponent>();
                // The shipped panel puts slot 101 (the hero) 1.5 in front of the castle, 301 (the part) 1 above it.
                SubUnit hero = field.GetUnit(panel.GetAllUnits()[101]), part = field.GetUnit(panel.GetAllUnits()[301]);
                Assert.Equal(12002, hero.UnitId);
                Assert.Equal((castle.Position.x + Fix64.New(1.5f) * castle.Forward, castle.Position.y), (hero.Position.x, hero.Position.y));
                Assert.Equal((castle.Position.x, castle.Position.y + Fix64.one), (part.Position.x, part.Position.y));
                SingleEntity<BattleMgr>.Instance.RemoveBattle(field.BattleId);
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void TheBattleRoleAnswersACheckFromItsQueueAndABattleItCannotBuildIsAnError()
        {
            StartGame("Battle");
            try
            {
                AInnerCommand command;
                Assert.True(SingleComponent<InnerCommandComponent>.Instance.TryGetValue(IMSGID.CMD_G2B_BATTLE_CHECK, out command));
                // A record without its teams: the re-run cannot build the battle.
                ETTask<DData> task = command.Handle(new DData("type", (int)BattleType.Normal, "checkKind", (int)BattleCheckKind.Direct));
                Assert.True(Frames.Pump(task), "timed out");
                Assert.Equal("Battle_Error", task.GetResult().QueryString(ResponseUtil.ErrorKey));
                Assert.Equal(0, SingleComponent<BattleServerComponent>.Instance.GetDiagnostics().QueryInt("WaitingBattleCount"));

                // A new role's main team against the first main level, checked: the re-run builds
                // the battle from the record and runs it to its end, answering its log: the hero's
                // normal attack kills the level's monsters, a win.
                foreach (ACategory category in new ACategory[] { new ShippedAttrs(), new ShippedUnits(), new ShippedShapes() })
                {
                    category.BeginInit();
                    category.EndInit();
                }
                DData log = Check(command, NewRole());
                Assert.True(ErrType.IsSuccess(log), log.ToString());
                Assert.Equal(1, log.QueryInt("checklv"));
                Assert.Equal(7L, log.QueryLong("seed"));
                Assert.True(log.QueryBoolean("iswin"), log.ToString());
                Assert.Equal(3, log.QueryInt("killenemy"));
                Assert.Contains((System.Collections.Generic.List<DamageInfo>) log.QueryData("stat").Query("self"), unit => unit.UnitId == 12002);

                // Without its hero nobody attacks: the time runs out, a loss.
                log = Check(command, NewRole(false));
                Assert.True(ErrType.IsSuccess(log), log.ToString());
                Assert.False(log.QueryBoolean("iswin"));
                Assert.Equal(0, log.QueryInt("killenemy"));
            }
            finally
            {
                Game.Close();
            }
        }
            [Fact]
        public void ADailyBossFightOnTheBattleRoleDamagesTheBossAndItsBalanceRanksTheRole()
        {
            // The balance posts the damage to the zone (this server) over the inner network.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string inner = probe.LocalEndpoint.ToString();
            probe.Stop();
            StartGame("AllServer", inner);
            try
            {
                Game.Scene.AddSingleton<DailyBossComponent>();
                Game.Scene.AddSingleton<MessageDispatcherComponent>();
                Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(ETModel.App.Config.InnerIPPort);
                foreach (ACategory category in new ACategory[] { new ShippedAttrs(), new ShippedUnits(), new ShippedShapes() })
                {
                    category.BeginInit();
                    category.EndInit();
                }
                AInnerCommand command;
                Assert.True(SingleComponent<InnerCommandComponent>.Instance.TryGetValue(IMSGID.CMD_G2B_BATTLE_CHECK, out command));
                // The main team against the round's boss (60001, one step of 1000 hp): the hero hits
                // it for the fight's 90 seconds, a won fight (the boss fight always is) with its damage.
                Player player = NewRole();
                player.Role.SerProfile.DailyBossID = 60001;
                player.AddBattle(BattleType.DailyBoss, 7L, TeamType.Main);
                DData record = BaseBattleArgs.Create(BattleType.DailyBoss, player, new DData()).GetBattleRecordDb(true);
                record.SetInt("checkKind", (int)BattleCheckKind.Direct);
                ETTask<DData> task = command.Handle(record);
                Assert.True(Frames.Pump(task, 30000), "timed out");
                DData log = task.GetResult();
                Assert.True(ErrType.IsSuccess(log), log.ToString());
                Assert.True(log.QueryBoolean("iswin"));
                BattleHelper.DealCheckData(log);
                long damage = log.QueryLong("checkDamage");
                Assert.InRange(damage, 1, 999);

                // The balance counts the fight and keeps the role's best damage on the boss board.
                ETTask balance = CMD_DAILYBOSS_BALANCE_GAME.BalanceBattle(player.Role, log.QueryInt("checkStep"), damage, BattleType.DailyBoss);
                Assert.True(Frames.Pump(balance), "timed out");
                balance.GetResult();
                Assert.Equal((1, damage), (player.Role.DailyBossInfo.BattleUse, player.Role.DailyBossInfo.BossDamage));
                ETTask<IRankEntry> entry = Api.Rank.QueryAsync(RankKey.DailyBossFirst, player.Guid, player.Role.DailyBossInfo.StartTime, false);
                Assert.True(Frames.Pump(entry), "timed out");
                Assert.Equal(damage, entry.GetResult().Score);
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void ADestinyArenaWinTakesTheBeatenPlaceOnTheBoardWhichPutsPlaceOneFirst()
        {
            StartGame("Zone");
            try
            {
                Game.Scene.AddSingleton<ZoneRankComponent>();
                ETTask<ZoneDestinyArena> load = GameplayDomain.Create<ZoneDestinyArena>();
                Assert.True(Frames.Pump(load), "timed out");
                var arena = new ZoneDestinyArenaComponent { Data = load.GetResult() };
                // A season's start (2026-12-28), its board kept apart from others' by the test's redis db.
                long version = 1798416000L;
                arena.Data.Profile.Version = version;
                Assert.True(Frames.Pump(Api.Rank.DropAsync(RankType.DestinyArena, version)), "timed out");
                Assert.True(Frames.Pump(Api.Rank.TryInsertAsync(RankType.DestinyArena, new System.Collections.Generic.Dictionary<string, int> { { "robot_3", 3 }, { "robot_1", 1 }, { "robot_2", 2 } }, version)), "timed out");
                string guid = IdGenerater.GenerateId().UID();

                // A lost fight changes no place: the role stays off the board (257).
                ETTask<DData> task = arena.CMD_G2CS_ZONE_DESTINYARENA_BATTLE_BALANCE(new DData("guid", guid, "enemy", "robot_2", "myRank", 257, "enemyRank", 2, "win", false, "log", new DData()));
                Assert.True(Frames.Pump(task), "timed out");
                Assert.Equal(257, task.GetResult().QueryInt("rank"));
                // A won one takes the robot's place 2; place 1 stays on top.
                task = arena.CMD_G2CS_ZONE_DESTINYARENA_BATTLE_BALANCE(new DData("guid", guid, "enemy", "robot_2", "myRank", 257, "enemyRank", 2, "win", true, "log", new DData()));
                Assert.True(Frames.Pump(task), "timed out");
                Assert.Equal(2, task.GetResult().QueryInt("rank"));
                ETTask<RankRecord[]> board = Api.Rank.QueryRecordsAsync(RankType.DestinyArena, 1, 3, version);
                Assert.True(Frames.Pump(board), "timed out");
                Assert.Equal(new[] { ("robot_1", 1L), (guid, 2L), ("robot_3", 3L) }, Array.ConvertAll(board.GetResult(), e => (e.Guid, e.Score)));
                Assert.True(Frames.Pump(Api.Rank.DropAsync(RankType.DestinyArena, version)), "timed out");
            }
            finally
            {
                Game.Close();
            }
        }
    

        /// <summary> pumps the frame loop until the condition holds (10 s at most) </summary>
        private static bool Until(Func<bool> condition)
        {
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(1);
                Game.Update();
            }
            return condition();
        }

        /// <summary>
        /// An AllServer whose zone plays reach its own zone role over the inner network, as the started server's.
        /// </summary>
        private static void StartZone()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string inner = probe.LocalEndpoint.ToString();
            probe.Stop();
            StartGame("AllServer", inner);
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(ETModel.App.Config.InnerIPPort);
            Game.Scene.AddSingleton<CupMatchComponent>();
            Game.Scene.AddSingleton<ZoneRankComponent>();
        }

        [Fact]
        public void AZoneDanSeasonEndOnAnAllServerBalancesTheDistBoardAndWritesItsState()
        {
            StartZone();
            try
            {
                // The clock past the season's close (23:50 of its sixth day): the dan's timer, started
                // in the season, runs its finish, which balances the zone board and the dist board 23 on
                // this server's own boards, then keeps the finished state.
                long week = ZoneDanConfig.GetTimeVersion();
                DateMgr.Game.SetShiftTimeValue((week + 5 * 86400 + 23 * 3600 + 55 * 60 - DateMgr.Local.Now) * 1000L);
                var dan = new ZoneDanComponent { Data = Pump(GameplayDomain.Create<ZoneDan>()) };
                dan.Data.Members.Clear();
                dan.Data.Members.AddMember(IdGenerater.GenerateId().UID(), 1200);
                dan.Data.Profile.Version = week;
                dan.Data.Profile.State = ZoneDanState.Begin;
                dan.Ready();
                Assert.True(Until(() => dan.Data.Profile.State == ZoneDanState.Finish), "the season's finish did not end");
                dan.Unload();
            }
            finally
            {
                DateMgr.Game.SetShiftTimeValue(0);
                Game.Close();
            }
        }

        [Fact]
        public void TheDanBoardWrittenUnderItsSeasonsStartShowsTheRoleMidWeek()
        {
            StartZone();
            try
            {
                // Wednesday noon: a role joins the season begun on Monday; the board read today shows it.
                long week = ZoneDanConfig.GetTimeVersion();
                DateMgr.Game.SetShiftTimeValue((week + 2 * 86400 + 12 * 3600 - DateMgr.Local.Now) * 1000L);
                var dan = new ZoneDanComponent { Data = Pump(GameplayDomain.Create<ZoneDan>()) };
                dan.Data.Members.Clear();
                dan.Timer = ZoneDanConfig.CreateTimer();
                dan.Timer.Start(week, ZoneDanState.Begin);
                long iid = IdGenerater.GenerateId();
                Assert.True(Pump(dan.CMD_G2CS_ZONEDAN_JOIN(new DData("iid", iid, "version", week))).QueryBoolean("sign"));
                Assert.Equal(1, Pump(dan.CMD_G2CS_ZONEDAN_JOIN(new DData("iid", iid, "version", week))).QueryInt("rank"));
                Assert.True(Frames.Pump(Api.Rank.DropAsync(RankType.T1003_Dan, 0, week)) && Frames.Pump(Api.Rank.DropAsync(23, 0, week)), "timed out");
                dan.Timer.Dispose();
            }
            finally
            {
                DateMgr.Game.SetShiftTimeValue(0);
                Game.Close();
            }
        }

        [Fact]
        public void ADestinyArenaBattlesRecordIsKeptAndListed()
        {
            StartGame("AllServer");
            try
            {
                BattleRecordComponent records = SingleComponent<BattleRecordComponent>.Instance;
                Assert.True(Frames.Pump(records.Clear()), "timed out");
                // The arena's record of a fight (p25), its battle log in the sixth place, as the arena sends it.
                string guid = IdGenerater.GenerateId().UID();
                Api.LogRecord.Send("p25", guid, "robot", 242, DateMgr.Game.Now, true, "robot_242", new DData("seed", 7L));
                DData list = Pump(records.CMD_LOAD_BATTLE_RECORD(new DData("type", (int)BattleType.ZoneDestinyArena)));
                DData record = Assert.Single(list.QueryDataList("list"));
                Assert.Equal(guid, record.QueryString("guid"));
                DData log = Pump(records.CMD_QUERY_BATTLE_RECORD(null, new DData("type", (int)BattleType.ZoneDestinyArena, "group", 1L, "id", record.QueryString("id"))));
                Assert.Equal(7L, DData.FromBytes((byte[])log.Query("b")).QueryLong("seed"));
                Assert.True(Frames.Pump(records.Clear()), "timed out");
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void TheZoneDansBattleRemovalReachesTheZoneThroughItsInnerId()
        {
            StartGame("AllServer");
            try
            {
                var dan = Game.Scene.AddSingleton<ZoneDanComponent>();
                dan.Battles.Add(5L, new ZoneDanBattle { ID = 5L, Attacker = "a", Defender = "d" });
                dan.BusyList.UnionWith(new[] { "a", "d" });
                Assert.True(SingleComponent<InnerCommandComponent>.Instance.TryGetValue(IMSGID.MSG_G2CS_ZONEDAN_REMOVE_BATTLE, out AInnerCommand command));
                Assert.True(Frames.Pump(command.Handle(new DData("id", 5L))), "timed out");
                Assert.Empty(dan.Battles);
                Assert.Empty(dan.BusyList);
            }
            finally
            {
                Game.Close();
            }
        }
    

        [Fact]
        public void AGodRegionRobotSeatIsWonByAStrongTeam()
        {
            StartZone();
            try
            {
                var god = Game.Scene.AddSingleton<ZoneGodRegionComponent>();
                Assert.True(Until(() => god.Data != null), "the god region did not load");
                god.Data.Regions.Clear();
                god.Data.Courts.Clear();
                foreach (ACategory category in new ACategory[] { new ShippedAttrs(), new ShippedUnits(), new ShippedShapes(), new ShippedCommon() })
                {
                    category.BeginInit();
                    category.EndInit();
                }
                // A role of region 6 whose peak team (75) has its hero at the robots' unit level 255.
                Player player = NewRole();
                player.Role.CastlePeakInfo.Region = 6;
                player.UnitContainer.GetUnit(2L).Level = 255;
                player.Role.Teams.Create(75).Slots = new DData("10000", 1L, "101", 2L, "301", 3L);
                // An empty seat is a robot's: the battle is loaded against the robot's team (its castle
                // at the robots' level 80), not the role's own.
                DData seat = Run(player, 8009, new DData("rank", 3));
                Assert.True(seat.QueryBoolean("robot"), seat.ToString());
                DData castle = player.GetBattleEnemy(BattleType.GodRegion).QueryData("team").QueryDataList("SlotInfos").Find(slot => slot.QueryInt("Slot") == 10000);
                Assert.Equal((90001, 80), (castle.QueryInt("UnitId"), castle.QueryInt("Level")));
                // The hero's normal attack passes the robot's invincible parts by, breaks its armour,
                // then its guard: the castle falls, the fight is won and the seat is the role's.
                DData result = Run(player, 8010, new DData());
                Assert.True(result.QueryBoolean("win"), result.ToString());
                Assert.Equal(3, result.QueryInt("rank"));
                Assert.Equal(3, Run(player, 8008, new DData()).QueryInt("rank"));
            }
            finally
            {
                Game.Close();
            }
        }
    }
}

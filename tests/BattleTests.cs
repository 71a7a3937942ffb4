using System;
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
                client.Connect(IPAddress.Loopback, 27017);
                mongoPort = 27017;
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
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The systems' commands and inner messages reached through their routing classes, as the start registers them:
    /// the ladder, the rank board, and the area's and the game's figure messages, each with one mistake.
    /// </summary>
    public class RouteTests
    {
        /// <summary>
        /// A fresh scene of one server of the app type (its redis roles on the local redis, db 13) with the shipped config
        /// and the Hotfix's single-instance parts its start creates.
        /// </summary>
        private static void Start(string appType = "Game", string others = "")
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            string settings = Path.GetTempFileName();
            string redis = string.Join(", ", Array.ConvertAll(new[] { "Global", "Dist", "Account", "Login", "Cross", "Region", "Common", "User" }, type => $@"{{ ""AppId"": 1, ""Type"": ""{type}"", ""Host"": ""127.0.0.1"", ""Port"": 6380, ""DbNo"": 13 }}"));
            File.WriteAllText(settings, $@"{{ ""Servers"": [ {{ ""AppId"": 1, ""AppType"": ""{appType}"", ""DistId"": 1 }}{others} ], ""Redis"": [ {redis} ] }}");
            _ = Game.Scene;
            Game.Close();
            DllHelper.RegisterModelAssembly();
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

        private static DData Inner(ushort id, DData args)
        {
            Assert.True(SingleComponent<InnerCommandComponent>.Instance.TryGetValue(id, out AInnerCommand command));
            ETTask<DData> task = command.Handle(args);
            Assert.True(Frames.Pump(task), "timed out");
            return task.GetResult();
        }

        private static Player NewPlayer()
        {
            long actorId = IdGenerater.GenerateId();
            Player player = new Player { Id = actorId, Guid = RadixHelper.UID(actorId) };
            player.Role = new Role(player, new DData());
            player.Role.Items.Awake();
            player.Role.UnitContainer.Awake();
            return player;
        }

        private const string ShippedConfig = "../../../../../002_ETHotfix/Config/";

        private class ShippedCommon : CommonConfigCategory
        {
            public override string ConfigFile => ShippedConfig + base.ConfigFile;
        }

        private class ShippedUnits : UnitConfigCategory
        {
            public override string ConfigFile => ShippedConfig + base.ConfigFile;
        }

        [Fact]
        public void ALadderMatchGivesFiveRobotsAndItsBalanceScoresTheWinButNotAnotherOpponentAndANewSeasonResetsTheRolesScore()
        {
            // The zone whose figures the balance's records resolve the robots' names from.
            Start("Game", @", { ""AppId"": 2, ""AppType"": ""Cross"", ""InnerAddress"": ""127.0.0.1:2"" }");
            try
            {
                Game.Scene.AddSingleton<LogRecordComponent>();
                Game.Scene.AddSingleton<BattleRecordComponent>();
                Game.Scene.AddSingleton<RankComponent>();
                Game.Scene.AddSingleton<FigureComponent>();
                Game.Scene.AddSingleton<PlayerComponent>();
                LadderComponent ladder = Game.Scene.AddSingleton<LadderComponent>();
                // Its season and teams come from redis at its start.
                for (int i = 0; i < 5000 && ladder.Teams == null; i++)
                {
                    System.Threading.Thread.Sleep(1);
                    Game.Update();
                }
                Assert.NotNull(ladder.Teams);

                // The robots' castle parts and units, as shipped (the tests' own rows of these tables are other tests' cases).
                foreach (ACategory category in new ACategory[] { new ShippedCommon(), new ShippedUnits() })
                {
                    category.BeginInit();
                    category.EndInit();
                }
                Player player = NewPlayer();
                Assert.Equal("Unlock_Function", Run(player, MSGID.LADDER_MATCHBATTLE, new DData()).QueryString(ResponseUtil.ErrorKey));
                player.Role.SetUnlock(16);
                DData match = Run(player, MSGID.LADDER_MATCHBATTLE, new DData());
                List<DData> players = match.QueryDataList("players");
                Assert.Equal(5, players.Count);
                Assert.All(players, robot => Assert.True(robot.QueryBoolean("isRobot")));
                Assert.Equal(1000, ladder.GetTeam(player.ActorId).Score);

                long robot = players[0].QueryLong("actorId");
                long seed = Run(player, MSGID.LADDER_LOAD_OPPONENT, new DData("actorId", robot)).QueryLong("seed");
                // Another opponent than the one loaded: refused, nothing scored.
                Assert.Equal("Data_Error", Run(player, MSGID.LADDER_BALANCEBATTLE, new DData("seed", seed, "actorId", players[1].QueryLong("actorId"), "isWin", true)).QueryString(ResponseUtil.ErrorKey));
                Assert.Equal(1000, ladder.GetTeam(player.ActorId).Score);

                DData balance = Run(player, MSGID.LADDER_BALANCEBATTLE, new DData("seed", seed, "actorId", robot, "isWin", true));
                Assert.True(ErrType.IsSuccess(balance), balance.ToString());
                BattleResult result = balance.Query<BattleResult>("result");
                Assert.True(result.IsWin);
                Assert.Equal(robot, result.Defer.ActorId);
                Assert.True(result.WinScore > 0);
                Assert.Equal(1000 + result.WinScore, ladder.GetTeam(player.ActorId).Score);
                Assert.Equal(1, player.Role.LadderInfo.BattleCount);

                // A new season (the debug reset's, as the weekly turn's) for a role that joined in last week's: its team's score and the role's are 1000.
                player.Role.LadderInfo.Version -= 604800;
                ladder.Reset();
                Assert.True(Frames.Pump(SingleComponent<TimerComponent>.Instance.WaitAsync(100))); // the push is kept
                Assert.True(Frames.Pump(SingleComponent<PlayerComponent>.Instance.ProcessPush(player.Role))); // as the role's next login runs it
                Assert.Equal(1000, player.Role.LadderInfo.Score);
                Assert.True(Frames.Pump(Redis.COMMON.SafeRemoveKeyAsync(ladder.TEAM_HASH_KEY))); // the reset saved the team, whom a later run's match would meet
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void TheRankBoardShowsARankedRoleAndABoardOfNoRankingAnswersAnError()
        {
            Start();
            try
            {
                RankComponent ranks = Game.Scene.AddSingleton<RankComponent>();
                Game.Scene.AddSingleton<FigureComponent>();
                Player player = NewPlayer();
                Assert.True(Frames.Pump(ranks.TryInsertAsync(9, player.Guid, 1234L)));

                DData board = Run(player, MSGID.CMD_RANK_QUERY_BOARD, new DData("type", 9, "from", 1, "count", 100, "me", player.Guid));
                // The reply as the client gets it, in the binary form.
                board = DData.FromBytes(board.ToBytes());
                Assert.Contains((RankMember[]) board.Query("list"), member => member.Guid == player.Guid && member.Score == 1234);
                Assert.Equal(player.Guid, board.Query<RankMember>("mine").Guid);
                Assert.False(ErrType.IsSuccess(Run(player, MSGID.CMD_RANK_QUERY_BOARD, new DData("type", 99, "from", 1, "count", 10))));
                Assert.True(Frames.Pump(ranks.DeleteAsync(9, player.Guid)));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// A role's raised max power goes, at its command's end (EndProcess), onto the commander power board (7,
        /// whose first 7 the rally match takes), not onto a hero board.
        /// </summary>
        [Fact]
        public void ARolesRaisedMaxPowerStandsOnThePowerBoardAtItsCommandsEnd()
        {
            Start();
            try
            {
                Game.Scene.AddSingleton<RankComponent>();
                Game.Scene.AddSingleton<FigureComponent>();
                Player player = NewPlayer();
                player.Role.SetUnlock((int)OptionUnlockType.Rank);
                player.Role.Team.Awake(player.GetTeam(TeamType.STARTEAM)); // as the player's awake binds it
                player.Role.SetMaxPower(4321);
                player.Role.EndProcess(new DData());

                DData board = Run(player, MSGID.CMD_RANK_QUERY_BOARD, new DData("type", RankType.Power, "from", 1, "count", 100, "me", player.Guid));
                Assert.Equal(4321L, board.Query<RankMember>("mine")?.Score);
                DData hero = Run(player, MSGID.CMD_RANK_QUERY_BOARD, new DData("type", 1, "from", 1, "count", 100, "me", player.Guid));
                Assert.DoesNotContain((RankMember[]) hero.Query("list") ?? new RankMember[0], member => member.Guid == player.Guid);
                Assert.True(Frames.Pump(SingleComponent<RankComponent>.Instance.DeleteAsync(RankType.Power, player.Guid)));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void TheAreaTakesADirtyFigureByItsIdOnlyForAGuidItHolds()
        {
            Start("Region");
            try
            {
                AreaFigureComponent area = Game.Scene.AddSingleton<AreaFigureComponent>();
                area.Datas["held"] = new DData("n", "Old");

                Inner(IMSGID.MSG_AS2AS_FIGURES_DIRTY, new DData("held", new DData("n", "New"), "unknown", new DData("n", "X")));
                Assert.Equal("New", area.Datas["held"].QueryString("n"));
                Assert.False(area.Datas.ContainsKey("unknown"));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void AGameServerListensToTheAreasGuidsByTheMessagesIdButNotWithoutAList()
        {
            Start();
            try
            {
                FigureComponent figures = Game.Scene.AddSingleton<FigureComponent>();
                Inner(IMSGID.MSG_AS2G_LISTEN_FIGURES, new DData("guid", "g1"));
                Assert.Empty(figures.Sync2Area);
                Inner(IMSGID.MSG_AS2G_LISTEN_FIGURES, new DData("list", new List<string> { "g1", "g2" }));
                Assert.Equal(new HashSet<string> { "g1", "g2" }, new HashSet<string>(figures.Sync2Area));
            }
            finally
            {
                Game.Close();
            }
        }
    }
}

/*
 * Tests of the theme gameplay: boss challenge checks, per-period zone modules and their save
 * files, bonus merging, unlock conditions, Redis-backed zone plays and draw records, and the
 * player and inner commands of each theme kind. Most tests build a role around a single theme with
 * OpenTheme and drive commands through Play, which fills in the theme id and pumps the returned
 * task to its end. Tests that need a started game server go through EnterStartedThemes, which
 * resets the scene, runs the theme component's Load and Init, and enters a new role into the
 * world. Singletons outlive each test in the process, so LoadConfigs creates each one only when it
 * is missing.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class ThemeTests
    {
        [Fact]
        public void AThemeBossChallengeNeedsATimeLeftOfTheFreeAndBoughtOnesAndASweepAStep()
        {
            // The player's numeric Id is derived from its guid string through UID.
            Player player = new Player { Id = "boss1".UID(), Guid = "boss1" };
            player.Role = new Role(player, new DData());
            var boss = new ThemeBoss(player.Role.Themes, "1", new DData());
            boss.BattleUse = 3;
            // With 3 battles used and none bought the challenge is refused. Buying one more allows
            // it, so bought battles add to the free ones.
            Assert.Equal("Daily_Boss_Challenged", ThemeComponentSystem.CheckThemeBossStart(null, boss, false));
            boss.BattleBuy = 1;
            Assert.Null(ThemeComponentSystem.CheckThemeBossStart(null, boss, false));
            // The same counts still refuse a sweep.
            Assert.Equal("Daily_Boss_CantSweep", ThemeComponentSystem.CheckThemeBossStart(null, boss, true));
        }

        [Fact]
        public void AZoneThemeModuleKeepsOneEntryPerPeriodAndTheRunningOneAsWorking()
        {
            DllHelper.RegisterModelAssembly();
            // GetTypes scans the registered Model assembly, which is why it is registered first.
            // The second check shows that no abstract type is listed.
            Assert.Contains(typeof (ThemeBossModule), ThemeModule.GetTypes(typeof (IZoneThemeModule)));
            Assert.DoesNotContain(ThemeModule.GetTypes(typeof (IZoneThemeModule)), t => t.IsAbstract);

            var module = new ThemeBossModule();
            Assert.Null(module.GetWorking(7));
            // Entries are keyed by theme id and period. Starting period 2000 for id 7 gives a new
            // working entry with Damage 0, while period 1000 keeps its 50.
            module.Start(7, 1000);
            module.GetWorking(7).Damage = 50;
            module.Start(7, 2000);
            Assert.Equal(0, module.GetWorking(7).Damage);
            Assert.Equal(50, module.GetValue(7, 1000).Damage);
            // Get returns the existing entry and null for an unknown id. GetValue creates a
            // missing entry, which is why after Clear it gives a new one with Damage 0.
            Assert.Same(module.GetValue(7, 1000), module.Get(7, 1000));
            Assert.Null(module.Get(8, 1000));

            // Stop drops only the working entry of id 7; the period data stays until Clear.
            module.Stop(7);
            Assert.Null(module.GetWorking(7));
            module.Clear();
            Assert.Equal(0, module.GetValue(7, 1000).Damage);
        }

        [Fact]
        public void AThemeModuleSavesOnlyChangesUnlessAllAndReadsItsFileBack()
        {
            // A unique temporary DataPath keeps this run's file apart from other runs. The file is
            // named after the module type.
            ThemeModule.DataPath = Path.Combine(Path.GetTempPath(), "theme-tests-" + System.Guid.NewGuid().ToString("N"));
            string file = Path.Combine(ThemeModule.DataPath, nameof (ThemeBossModule));
            var module = new ThemeBossModule();
            module.Start(3, 500);
            module.GetWorking(3).Stage = 2;
            module.GetWorking(3).Damage = 1234567890123;
            module.Save();
            Assert.True(File.Exists(file));

            // With the file deleted and nothing changed since the last save, Save writes nothing,
            // so the file stays absent.
            File.Delete(file);
            module.Save();
            Assert.False(File.Exists(file));
            // SaveAsync(true) writes every entry, changed or not. The test waits up to 5 seconds
            // by spinning on IsCompleted, without pumping.
            ETTask saving = module.SaveAsync(true);
            Assert.True(System.Threading.SpinWait.SpinUntil(() => saving.IsCompleted, 5000));
            saving.GetResult();
            Assert.True(File.Exists(file));

            var restored = new ThemeBossModule();
            // Reading the saved JSON back restores the stage and a damage value beyond the int
            // range, but no working entry.
            restored.Read(DData.RestoreJson(File.ReadAllText(file)));
            Assert.Equal(2, restored.GetValue(3, 500).Stage);
            Assert.Equal(1234567890123, restored.GetValue(3, 500).Damage);
            Assert.Null(restored.GetWorking(3));
            Directory.Delete(ThemeModule.DataPath, true);
        }
            [Fact]
        public void BonusInfosMergeByKindAndItemButKeepSeededUnitsApart()
        {
            var infos = BonusInfos.Create();
            Assert.True(infos.IsEmpty);
            // Worked case: Diamond 10 + 5 merge into 15, and item 1001's 2 + 3 merge into 5. The
            // two heroes 3001 with seeds 77 and 78 stay separate entries, so Count is 4.
            infos.AddToType(ItemType.Diamond, 10).AddToClass(ItemType.Items, 1001, 2).AddToType(ItemType.Diamond, 5);
            infos.AddToClass(ItemType.Items, 1001, 3).AddToClass(ItemType.Heroes, 3001, 1, 77).AddToClass(ItemType.Heroes, 3001, 1, 78);

            var list = infos.Export();
            Assert.Equal(4, infos.Count);
            Assert.Equal((ItemType.Diamond, 15), (list[0].Type, list[0].Amount));
            Assert.Equal((1001, 5), (list[1].ClassId, list[1].Amount));
            Assert.Equal(new long[] { 77, 78 }, new[] { list[2].Seed, list[3].Seed });
            // ToArray's second bag carries the merged amount of item 1001 under "num".
            Assert.Equal(5, infos.ToArray()[1].QueryInt("num"));
        }

        [Fact]
        public void AThemeUnlocksOnRoleLevelAndTotalChargeOnlyAfterItsServerDay()
        {
            var config = new ThemesConfig();
            // A row with two conditions, level 10 and total charge 100, that opens only from
            // server day 3.
            config.Import(new DData("Id", 1, "CondType", (int) ThemesConfig.ThemeCond.Lv, "CondValue", 10,
                "CondType2", (int) ThemesConfig.ThemeCond.Charge, "CondValue2", 100, "ServerLimit", 3));
            var player = new Player { Id = 1, Guid = "theme-unlock" };
            player.Role = new Role(player, new DData());
            player.Role.Figure.Level = 10;
            player.Role.Charge.TotalCharged = 100;

            player.Role.Daily.ServerDay = 2;
            // Day 2 is locked and day 3 is open. Then a charge of 99, or level 9 with the charge
            // back at 100, locks it again, so all three conditions must hold.
            Assert.False(config.IsUnlock(player.Role));
            player.Role.Daily.ServerDay = 3;
            Assert.True(config.IsUnlock(player.Role));
            player.Role.Charge.TotalCharged = 99;
            Assert.False(config.IsUnlock(player.Role));
            player.Role.Charge.TotalCharged = 100;
            player.Role.Figure.Level = 9;
            Assert.False(config.IsUnlock(player.Role));
        }

        [Fact]
        public void ABossPeriodExportsUnderItsKeyAndImportsOnlyChangedValues()
        {
            var data = new ThemeBossData("12_3456", new DData());
            data.Stage = 2;
            data.Damage = 500;
            DData exported = data.ExportData();
            // The key "12_3456" is split into id 12 and version 3456 in the exported data.
            Assert.Equal(12, exported.QueryInt("id"));
            Assert.Equal(3456, exported.QueryLong("version"));

            var copy = new ThemeBossData("12_3456", new DData());
            // ImportData reports true only when a value changed: the first import copies stage 2
            // and damage 500, while repeating it or importing an empty bag reports false.
            Assert.True(copy.ImportData(exported));
            Assert.Equal((2, 500L), (copy.Stage, copy.Damage));
            Assert.False(copy.ImportData(exported));
            Assert.False(copy.ImportData(new DData()));
        }

        private static void Run(ETTask task)
        {
            // Pumps the task and then rethrows any failure through GetResult.
            Frames.Pump(task);
            task.GetResult();
        }

        [Fact]
        public void AZoneThemePlayLoadsOnceFromItsRedisHashAndDrawnCodesLeaveTheTable()
        {
            string settings = Path.GetTempFileName();
            // Unlike StorageTests, this uses the fixed port 6380 with no fallback, on the Cross
            // entry's database 1.
            File.WriteAllText(settings, @"{ ""Servers"": [ { ""AppId"": 1, ""AppType"": ""DB"" } ], ""Redis"": [ { ""AppId"": 1, ""Type"": ""Cross"", ""Host"": ""127.0.0.1"", ""Port"": 6380, ""DbNo"": 1 } ] }");
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "DB" });
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            Game.Scene.AddSingleton<RedisComponent>();
            try
            {
                // The id is kept below 10^9 so it fits an int.
                int id = (int) (IdGenerater.GenerateId() % 1000000000);
                ETTask<ZoneLuckyCode> creating = GameplayDomain.Create<ZoneLuckyCode>(id);
                Run(creating);
                ZoneLuckyCode play = creating.GetResult();
                // IdGenerator advances to 1 and 2 for roles a and b, and c is placed at RowSize +
                // 1, past the first row.
                play.Table.AddRole(++play.Profile.IdGenerator, "a");
                play.Table.AddRole(++play.Profile.IdGenerator, "b");
                play.Table.AddRole(ZoneLuckyCodeTable.RowSize + 1, "c");
                // Take(2) returns b and removes it from the table, so after reloading, the first
                // row reads a, null.
                Assert.Equal("b", play.Table.Take(2));
                play.Prize.Codes = new[] { 2 };
                Run(play.SaveAsync());

                var zone = Game.Scene.AddSingleton<ZoneThemeComponent>();
                // The zone component loads the saved play from its Redis hash. The reload must
                // show the generator at 2, the drawn code gone, c in place and no row 2.
                Run(zone.LoadDataAsync<ZoneLuckyCode>(id));
                ZoneLuckyCode loaded = zone.GetData<ZoneLuckyCode>(id);
                Assert.Equal(2, loaded.Profile.IdGenerator);
                Assert.Equal(new[] { "a", null }, loaded.Table.GetRow(0));
                Assert.Equal("c", loaded.Table.GetRole(ZoneLuckyCodeTable.RowSize + 1));
                Assert.Null(loaded.Table.GetRow(2));
                Assert.Equal(new[] { 2 }, loaded.Prize.Codes);
                Assert.Null(zone.GetData<ZoneLuckyCode>(id + 1));
                // A second load of an id that is already loaded throws; ThrowsAny also accepts
                // subclasses of ArgumentException.
                Assert.ThrowsAny<System.ArgumentException>(() => Run(zone.LoadDataAsync<ZoneLuckyCode>(id)));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void ADrawRecordGoesToTheDrawHandlerAndReadsBackByItsRoleWithItsArgumentsInPlace()
        {
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, @"{ ""Servers"": [ { ""AppId"": 1, ""AppType"": ""DB"" } ], ""Redis"": [ { ""AppId"": 1, ""Type"": ""User"", ""Host"": ""127.0.0.1"", ""Port"": 6380 } ] }");
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            // The Hotfix assembly is added so LogRecordComponent can find its record handlers.
            Game.EventSystem.Add("ETHotfix", typeof (LogRecordComponentSystem).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "DB" });
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            Game.Scene.AddSingleton<RedisComponent>();
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<PlayerComponent>();
            try
            {
                LogRecordComponent records = Game.Scene.AddSingleton<LogRecordComponent>();
                // Handlers are looked up by record type, and an unknown type gives null.
                Assert.IsType<DrawRecordHandler>(records.Get("draw_hero"));
                Assert.IsType<WishDrawRecordHandler>(records.Get("p7"));
                Assert.Null(records.Get("nope"));

                string guid = IdGenerater.GenerateId().UID();
                // Polls the guid's records of one type for up to 10 seconds until their version
                // reads 1, then returns entry "1" of their data.
                DData FirstRecord(string type)
                {
                    DData read = null;
                    Assert.True(SpinWait.SpinUntil(() =>
                    {
                        ETTask<DData> load = records.LoadRecordsByGuid(guid, type);
                        Run(load);
                        read = load.GetResult();
                        return read.QueryLong("version") == 1;
                    }, 10000));
                    return read.QueryData("data").QueryData("1");
                }

                // Arguments are stored under positional ParamKey keys: 1001 at the first, nothing
                // for the null second one, and 3 at the third, plus a time stamp.
                records.Record("draw_hero", guid, 1001, null, 3);
                DData entry = FirstRecord("draw_hero");
                Assert.Equal(1001, entry.QueryInt(ParamKey.GetParam(0)));
                Assert.False(entry.ContainsKey(ParamKey.GetParam(1)));
                Assert.Equal(3, entry.QueryInt(ParamKey.GetParam(2)));
                Assert.True(entry.ContainsKey("time"));

                // A battle log's packed result (the fourth argument) reads back unpacked.
                records.Record("p4", guid, 3, 12, true, new DData("hp", 7).ToRedisX());
                Assert.Equal(7, FirstRecord("p4").QueryData(ParamKey.GetParam(3)).QueryInt("hp"));
            }
            finally
            {
                Game.Close();
            }
        }

        // A role holding the theme of the shipped ThemesConfig row id, open from an hour ago for a week.
        private static T OpenTheme<T>(string guid, int id) where T : Theme
        {
            // Each generated theme class needs the configs loaded and the item and unlock helpers
            // present.
            LoadConfigs();
            var player = new Player { Id = guid.UID(), Guid = guid };
            player.Role = new Role(player, new DData());
            player.Role.Items.Awake();
            // Creator makes the role's container build a T for the theme it is asked for.
            ThemeContainer.Creator = (container, index, db) =>
                (Theme) System.Activator.CreateInstance(typeof (T), container, index, db);
            var theme = (T) player.Role.Themes.New(id.ToString(), null);
            // Open from an hour ago until a week ahead, so the theme counts as running and is in
            // its first day.
            theme.StartTime = DateMgr.Game.Now - 3600;
            theme.EndTime = DateMgr.Game.Now + 7 * 86400;
            return theme;
        }

        private static void LoadConfigs()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (ConfigComponentHelper).Assembly);
            // A table set an earlier test loaded from another Hotfix generation is not this one's.
            if (Game.Scene.GetComponent<ConfigComponent>()?.AllConfig.ContainsKey(typeof (UnlockConfig)) != true)
            {
                // RemoveComponent comes first because AddSingleton adds a new ConfigComponent that
                // reads the tables from this Hotfix assembly.
                Game.Scene.RemoveComponent<ConfigComponent>();
                Game.Scene.AddSingleton<ConfigComponent>();
            }
            // Each singleton below is created only when missing, because instances from an earlier
            // test stay alive in the same process.
            if (SingleComponent<ItemHelper>.Instance == null)
            {
                Game.Scene.AddSingleton<ItemHelper>();
            }
            if (SingleComponent<TimerComponent>.Instance == null)
            {
                Game.Scene.AddSingleton<TimerComponent>();
            }
            if (SingleComponent<RoleComponent>.Instance == null)
            {
                ComponentFactory.Create<RoleComponent>(); // the bag's index, as the started server binds it
            }
            if (SingleComponent<UnlockHelper>.Instance == null)
            {
                ComponentFactory.Create<UnlockHelper>();
            }
        }

        private static DData Play(System.Func<ThemeComponent, Role, DData, ETTask<DData>> command, Theme theme, DData args)
        {
            // The command reads the theme's id from the arguments. The started ThemeComponent is
            // used when one exists; otherwise a bare one is built.
            args.Set("id", theme.ID);
            ETTask<DData> task = command(SingleComponent<ThemeComponent>.Instance ?? new ThemeComponent(), theme.Domain as Role, args);
            Frames.Pump(task);
            return task.GetResult();
        }

        // The reward an answer reports (the shipped rows pay item 2147).
        private static int Paid(DData answer)
        {
            // The amount of the first reward entry, "0", in the answer.
            return answer.QueryData("0").QueryInt("Num");
        }

        [Fact]
        public void AJumpMapRunScoresItsModeOnceItsSeedComesBackAndItsStarRewardIsTakenOnce()
        {
            var theme = OpenTheme<ThemeJumpMapGame>("jump1", 9001);
            // Starting a run hands out the seed that the balance must echo, and it uses one play.
            long seed = Play(ThemeComponentSystem.CMD_JUMPMAPGAME_START, theme, new DData("level", 1)).QueryLong("seed");
            Assert.Equal(1, theme.JoinTimes);
            // No score has been recorded yet, so the star reward is not finished.
            Assert.Equal("Activity_NotFinish", Play(ThemeComponentSystem.CMD_JUMPMAPGAME_STAR_REWARD, theme, new DData("level", 1)).QueryString("_err"));
            // A balance with the wrong seed is refused. The right seed records 120 as both the
            // best and the daily score and clears the seed, so repeating the balance is refused.
            Assert.Equal("Data_Error", Play(ThemeComponentSystem.CMD_JUMPMAPGAME_BALANCE, theme, new DData("seed", seed + 1, "level", 1, "Score", 120)).QueryString("_err"));
            Play(ThemeComponentSystem.CMD_JUMPMAPGAME_BALANCE, theme, new DData("seed", seed, "level", 1, "Score", 120));
            Assert.Equal((120, 120, 0L), (theme.MaxScore1, theme.DailyScore1, theme.Seed));
            Assert.Equal("Data_Error", Play(ThemeComponentSystem.CMD_JUMPMAPGAME_BALANCE, theme, new DData("seed", seed, "level", 1, "Score", 120)).QueryString("_err"));

            // Level 1's star reward pays 10 once and is then reported as taken. Level 2, never
            // played, is not finished.
            Assert.Equal(10, Paid(Play(ThemeComponentSystem.CMD_JUMPMAPGAME_STAR_REWARD, theme, new DData("level", 1))));
            Assert.Equal("Activity_Bonused", Play(ThemeComponentSystem.CMD_JUMPMAPGAME_STAR_REWARD, theme, new DData("level", 1)).QueryString("_err"));
            Assert.Equal("Activity_NotFinish", Play(ThemeComponentSystem.CMD_JUMPMAPGAME_STAR_REWARD, theme, new DData("level", 2)).QueryString("_err"));
        }

        [Fact]
        public void AMiniGameHasThreeFreePlaysADayAndAnAutoPlayRepeatsTheBestScore()
        {
            var theme = OpenTheme<ThemeJumpMapGame>("jump2", 9001);
            // Auto-play needs a best score to repeat: with none it is refused, and with 80 it
            // returns 80.
            Assert.Equal("Data_Error", Play(ThemeComponentSystem.CMD_JUMPMAPGAME_AUTO, theme, new DData("level", 1)).QueryString("_err"));
            theme.MaxScore1 = 80;
            Assert.Equal(80, Play(ThemeComponentSystem.CMD_JUMPMAPGAME_AUTO, theme, new DData("level", 1)).QueryInt("Score"));
            Play(ThemeComponentSystem.CMD_JUMPMAPGAME_START, theme, new DData("level", 1));
            Play(ThemeComponentSystem.CMD_JUMPMAPGAME_START, theme, new DData("level", 1));
            // The auto-play and two starts use the three free plays, so a fourth is refused.
            Assert.Equal("Activity_NoTimes", Play(ThemeComponentSystem.CMD_JUMPMAPGAME_START, theme, new DData("level", 1)).QueryString("_err"));
            // The second and third modes open on the theme's second and fourth day.
            theme.BuyTimes = 1;
            // With a bought play available, time is what refuses level 2 on the theme's first day.
            Assert.Equal("Activity_OutTime", Play(ThemeComponentSystem.CMD_JUMPMAPGAME_START, theme, new DData("level", 2)).QueryString("_err"));
        }

        [Fact]
        public void AMiniGamesPlaysComeBackOnTheRolesNextDay()
        {
            var theme = OpenTheme<ThemeJumpMapGame>("jump3", 9001);
            for (int i = 0; i < 3; i++)
                Play(ThemeComponentSystem.CMD_JUMPMAPGAME_START, theme, new DData("level", 1));
            Assert.Equal("Activity_NoTimes", Play(ThemeComponentSystem.CMD_JUMPMAPGAME_START, theme, new DData("level", 1)).QueryString("_err"));
            ((Role) theme.Domain).Themes.UpdateDaily(); // the next day (the role's daily reset)
            Assert.Null(Play(ThemeComponentSystem.CMD_JUMPMAPGAME_START, theme, new DData("level", 1)).QueryString("_err"));
            Assert.Equal((1, 4), (theme.JoinTimes, theme.JoinTimesAll));
        }

        [Fact]
        public void AMergeRunBuysAndUsesItsPropsOnlyWhileItRunsAndScoresItsOwnLevel()
        {
            var theme = OpenTheme<ThemeMergeBigWatermelon>("merge1", 9002);
            var role = theme.Domain as Role;
            role.Profile.Diamond = 100;
            // A prop buy outside a run is refused until RunLevel and Seed mark level 1 as running
            // under seed 5.
            Assert.Equal("Data_Error", Play(ThemeComponentSystem.CMD_MERGEBIGWATERMELON_PROP_BUY, theme, new DData("type", 1, "seed", 5)).QueryString("_err"));
            theme.RunLevel = 1;
            theme.Seed = 5;
            Assert.Equal("Activity_NoTimes", Play(ThemeComponentSystem.CMD_MERGEBIGWATERMELON_PROP_USE, theme, new DData("type", 1, "seed", 5)).QueryString("_err"));
            // Worked case: the buy costs 50 of the 100 diamonds and gives one prop. A second buy
            // is refused by the buy limit.
            Play(ThemeComponentSystem.CMD_MERGEBIGWATERMELON_PROP_BUY, theme, new DData("type", 1, "seed", 5));
            Assert.Equal((50, 1, 1), (role.Profile.Diamond, theme.RunShakePropTimes, theme.RunShakePropBuyTimes));
            Assert.Equal("Activity_NoBuyTimes", Play(ThemeComponentSystem.CMD_MERGEBIGWATERMELON_PROP_BUY, theme, new DData("type", 1, "seed", 5)).QueryString("_err"));
            Play(ThemeComponentSystem.CMD_MERGEBIGWATERMELON_PROP_USE, theme, new DData("type", 1, "seed", 5));
            Assert.Equal(0, theme.RunShakePropTimes);
            Play(ThemeComponentSystem.CMD_MERGEBIGWATERMELON_BALANCE, theme, new DData("seed", 5, "Score", 300));
            // The balance scores 300 on level 1's best only, leaving MaxScore2 at 0, and it clears
            // the run level and seed.
            Assert.Equal((300, 0, 0, 0L), (theme.MaxScore1, theme.MaxScore2, theme.RunLevel, theme.Seed));
        }

        [Fact]
        public void ASpringSignInPaysASignedDayOnceAndAPastDayOnlyWithARetroactiveSign()
        {
            var theme = OpenTheme<ThemeNewSpringSign>("sign1", 9003);
            // Starting at yesterday's day start makes today day 2 and yesterday day 1.
            theme.StartTime = DateMgr.Game.GetDayStartTime() - 86400;
            Assert.Equal("Activity_NotFinish", Play(ThemeComponentSystem.CMD_NEWSPRINGSIGN_DAILY, theme, new DData("no", 2)).QueryString("_err"));
            // Day 2 pays only once OnSign has marked it, and it pays 10 only once.
            theme.OnSign();
            Assert.Equal(10, Paid(Play(ThemeComponentSystem.CMD_NEWSPRINGSIGN_DAILY, theme, new DData("no", 2))));
            Assert.Equal("Activity_Bonused", Play(ThemeComponentSystem.CMD_NEWSPRINGSIGN_DAILY, theme, new DData("no", 2)).QueryString("_err"));
            // Past day 1 was never signed, so it is refused until one retroactive sign pays its 10
            // and uses it up.
            Assert.Equal("Activity_NotFinish", Play(ThemeComponentSystem.CMD_NEWSPRINGSIGN_DAILY, theme, new DData("no", 1)).QueryString("_err"));
            theme.Retroactive = 1;
            Assert.Equal((10, 0), (Paid(Play(ThemeComponentSystem.CMD_NEWSPRINGSIGN_DAILY, theme, new DData("no", 1))), theme.Retroactive));

            // Step reward 1 pays 30 once.
            Assert.Equal(30, Paid(Play(ThemeComponentSystem.CMD_NEWSPRINGSIGN_STEP, theme, new DData("no", 1))));
            Assert.Equal("Activity_Bonused", Play(ThemeComponentSystem.CMD_NEWSPRINGSIGN_STEP, theme, new DData("no", 1)).QueryString("_err"));
        }

        // What the component's awake does on the started server: its constructors, then Init (handlers by config);
        // then a new role enters the world.
        private static Role EnterStartedThemes(string guid)
        {
            // A game server of dist 1 with no zone (the theme boss's zone sync finds none and says so).
            string settings = Path.GetTempFileName();
            // No Redis entries are given, and dist 1 has no zone server.
            File.WriteAllText(settings, @"{ ""Servers"": [ { ""AppId"": 1, ""AppType"": ""Game"", ""DistId"": 1 } ] }");
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "Game" });
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            LoadConfigs();
            // An existing ThemeComponent is reused; Load and then Init run on it, with Init's task
            // pumped to its end.
            ThemeComponent themes = SingleComponent<ThemeComponent>.Instance ?? Game.Scene.AddSingleton<ThemeComponent>();
            themes.Load();
            ETTask init = themes.Init();
            Frames.Pump(init);
            init.GetResult();
            var player = new Player { Id = guid.UID(), Guid = guid };
            player.Role = new Role(player, new DData());
            player.Role.Items.Awake();
            // Entering the world is what opens the day's themes for the new role.
            themes.OnEnterWorld(player.Role);
            return player.Role;
        }

        [Fact]
        public void TheStartedThemeComponentOpensItsTodayThemesForARoleEnteringTheWorld()
        {
            Role role = EnterStartedThemes("open1");
            // The started component lists 9001 as opening, and the role's copy starts at today's
            // day start.
            Assert.True(SingleComponent<ThemeComponent>.Instance.Opening.ContainsKey(9001));
            ThemeJumpMapGame theme = role.GetTheme<ThemeJumpMapGame>(9001);
            Assert.Equal(DateMgr.Game.GetDayStartTime(), theme.StartTime);
            Assert.True(theme.IsOpening());
        }

        [Fact]
        public void AMarketExchangeCostsItsDiamondsAndStopsAtItsRowsLimit()
        {
            var theme = OpenTheme<MarketDraw>("market1", 9004);
            var role = theme.Domain as Role;
            role.Profile.Diamond = 100;
            // Worked case: two exchanges of row 1 cost 40 of 100 diamonds, leaving 60. A third is
            // refused, so the row's limit is 2.
            Play(ThemeComponentSystem.CMD_MARKET_EXCHANGE, theme, new DData("no", 1, "num", 2));
            Assert.Equal((60, 2), (role.Profile.Diamond, theme.GetExchangeTimes(1)));
            Assert.Equal("Theme_MarketDraw_CountLimit", Play(ThemeComponentSystem.CMD_MARKET_EXCHANGE, theme, new DData("no", 1, "num", 1)).QueryString("_err"));
        }

        [Fact]
        public void AMarketDrawSpendsItsChosenTokenPaysItsPoolAndScoreAndTakesTheNextTokenHeld()
        {
            var theme = OpenTheme<MarketDraw>("market2", 9004);
            var role = theme.Domain as Role;
            // A draw with no token held is refused.
            Assert.Equal("Theme_MarketDraw_Empty", Play(ThemeComponentSystem.CMD_MARKET_DRAW, theme, new DData("num", 1)).QueryString("_err"));
            role.AddItem(2147, 1, "t");
            role.AddItem(2148, 1, "t");
            // Choosing token 2147 makes it the draw token.
            Play(ThemeComponentSystem.CMD_MARKET_CHANGETOKEN, theme, new DData("item", 2147));
            Assert.Equal(2147, theme.DrawToken);
            // The draw spends the one 2147 and adds 10 to ProgValue2, and 2148, the next token
            // held, becomes the draw token.
            Play(ThemeComponentSystem.CMD_MARKET_DRAW, theme, new DData("num", 1));
            // The shipped pool pays 100 gold or one item 2149, and the first token scores 10.
            Assert.Equal((0, 10, 2148), (role.GetItemNum(2147), theme.ProgValue2, theme.DrawToken));
            Assert.True(role.Profile.Gold == 100 || role.GetItemNum(2149) == 1);
        }

        [Fact]
        public void AWheelDrawNeedsAChosenBigPrizeCountsItsLuckTowardsItAndStopsOnceItIsWon()
        {
            var theme = OpenTheme<ThemeWheel>("wheel1", 9006);
            var role = theme.Domain as Role;
            role.AddItem(2148, 11, "t");
            // A draw is refused until a big prize is chosen, and drawId 2 is not a valid choice.
            Assert.Equal("Theme_Bonus_NoSelected", Play(ThemeComponentSystem.CMD_THEME_WHEEL_DRAW, theme, new DData("num", 1)).QueryString("_err"));
            Assert.Equal("Data_Error", Play(ThemeComponentSystem.CMD_THEME_WHEEL_SELECT, theme, new DData("drawId", 2)).QueryString("_err"));
            Play(ThemeComponentSystem.CMD_THEME_WHEEL_SELECT, theme, new DData("drawId", 1));
            // After a guaranteed win only the guarantee (the shipped wheel's 10th draw) gives the big prize.
            theme.LastNotTriggeredGuarantee = true;
            // Nine draws spend 9 of the 11 tokens, leaving 2. They give 9 cards and add 9 luck
            // toward prize 1 without winning it.
            Assert.Equal(9, Play(ThemeComponentSystem.CMD_THEME_WHEEL_DRAW, theme, new DData("num", 9)).QueryIntArray("cards").Length);
            Assert.Equal((9, 0, 2L), (theme.GetWheelLuck(1), theme.TotalBigRewardTimes, role.GetItemNum(2148)));
            // Once prize 1 has been won, every further draw is refused.
            theme.AddBigRewardTimes(1, 1);
            Assert.Equal("Activity_AllBonused", Play(ThemeComponentSystem.CMD_THEME_WHEEL_DRAW, theme, new DData("num", 1)).QueryString("_err"));
        }

        [Fact]
        public void ASpringExchangeCostsItsItemsAndStopsAtItsRowsLimit()
        {
            Role role = EnterStartedThemes("spring1");
            Theme theme = role.GetTheme<SpringExchange>(9005);
            // Worked case: two exchanges of row 2 spend 10 of 12 items, leaving 2, and pay 200
            // gold. A third is refused by the row's limit.
            role.AddItem(2147, 12, "t");
            Play(ThemeComponentSystem.CMD_SPRING_EXCHANGE, theme, new DData("no", 2, "num", 2));
            Assert.Equal((2L, 200L), (role.GetItemNum(2147), role.Profile.Gold));
            Assert.Equal("Activity_Shopout", Play(ThemeComponentSystem.CMD_SPRING_EXCHANGE, theme, new DData("no", 2, "num", 1)).QueryString("_err"));
        }

        [Fact]
        public void AVoidClashBattleStartsOnOneOfItsThreeRoutesOutsideItsNoonBreak()
        {
            Role role = EnterStartedThemes("void1");
            Theme theme = role.GetTheme<VoidClashBattle>(9008);
            // Whether the break applies depends on the current clock, so each case checks its own
            // branch.
            if (ThemeExtension.IsVoidClashBattleForbiddenTime(0))
            {
                Assert.Equal("VoidClash_Time", Play(ThemeComponentSystem.CMD_VOIDCLASH_START_BATTLE, theme, new DData("index", 1)).QueryString("_err"));
                return;
            }
            // Route 4 is refused, and route 2's seed is stored as the player's VoidClash battle
            // seed.
            Assert.Equal("Data_Error", Play(ThemeComponentSystem.CMD_VOIDCLASH_START_BATTLE, theme, new DData("index", 4)).QueryString("_err"));
            long seed = Play(ThemeComponentSystem.CMD_VOIDCLASH_START_BATTLE, theme, new DData("index", 2)).QueryLong("seed");
            Assert.Equal(seed, role.Player.GetBattleSeed(BattleType.VoidClash));
        }

        [Fact]
        public void AVoidClashThemeOpensWithItsNineBossSlotsAndALossBeforeAnyWaveScoresNothingAndAWinScoresItsLevelAndOpensTheNext()
        {
            Role role = EnterStartedThemes("void2");
            var theme = role.GetTheme<VoidClashBattle>(9008);
            // The theme opens with nine recommend slots, all zero.
            Assert.Equal(new int[9], theme.Recommend);
            ETTask<(int, int, int, bool)> over = SingleComponent<ThemeComponent>.Instance.VoidClashBattleOver(false, role, theme, 1, 0, 9008, new DData(), 1);
            Frames.Pump(over);
            // A loss after no wave returns (0, 1, 1, true).
            Assert.Equal((0, 1, 1, true), over.GetResult());

            // A won battle (its five waves) scores its level and the route's next battle is the next level
            // (the route's best already as high: no rank to write).
            theme.NewScore1 = 15000;
            over = SingleComponent<ThemeComponent>.Instance.VoidClashBattleOver(true, role, theme, 1, 0, 9008, new DData(), 1);
            Frames.Pump(over);
            // With NewScore1 at 15000, the win returns (15000, 1, 5, false), and route 1's next
            // battle level becomes 2.
            Assert.Equal((15000, 1, 5, false), over.GetResult());
            Assert.Equal((2, 0), theme.GetVoidClashNewBattleLevel(1, 1));
        }

        [Fact]
        public void AVoidClashBattleOfANewRolesTeamIsWonWhenEachWavesCastleLosesItsGuardsAndRunsItsFiveWaves()
        {
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, @"{ ""Servers"": [ { ""AppId"": 1, ""AppType"": ""Battle"", ""DistId"": 1 } ] }");
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "Battle" });
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            try
            {
                LoadConfigs();
                // The shipped attribute, unit and shape tables are loaded in place of the tests'
                // own rows.
                foreach (ACategory category in new ACategory[] { new ShippedAttrs(), new ShippedUnits(), new ShippedShapes() })
                {
                    category.BeginInit();
                    category.EndInit();
                }
                // Running this event creates the battle singletons, among them BattleMgr.
                Game.EventSystem.Run(HotfixLoad_AddSingletons.Name);
                BattleMgr battles = SingleEntity<BattleMgr>.Instance;
                // A new role's castle, channel part and first hero in the route's team (98).
                DData units = new DData(RadixHelper.UID(1L), new DData("UnitId", 90001, "Level", 2), RadixHelper.UID(2L), new DData("UnitId", 12002), RadixHelper.UID(3L), new DData("UnitId", 91011));
                DData team = new DData("l", new DData("10000", 1L, "101", 2L, "301", 3L), "s", 100, "sa", new DData());
                var player = new Player { Id = "void3".UID(), Guid = "void3" };
                // The role is built from these units and team 98, and unit 1 becomes its castle.
                player.Role = new Role(player, new DData("units", units, "teams", new DData("98", team)));
                player.Role.Castle = player.UnitContainer.GetUnit(1L);
                player.AddBattle(BattleType.VoidClash, 7L, TeamType.VoidClashA);
                DData args = new DData("chapter", 380000, "lv", 1, "bossIndex", 1, "Theme", 9008, "baseIndex", 1, "seed", 7L);
                // The record of a VoidClash battle with seed 7 on chapter 380000, boss 1, base 1.
                DData record = BaseBattleArgs.Create(BattleType.VoidClash, player, args).GetBattleRecordDb(true);
                (bool, int, int) last = default;
                // The callback keeps the last field's win flag, wave and enemy death count, and
                // the battle gets up to 30 seconds.
                ETTask<bool> run = BattleHelper.RunBattle(battles.BattleProcess.AnalyzeFullData(record, isLogic: true), 1,
                    field => last = (field.IsWin, field.BattleInfo.Wave, field.BattleInfo.EnemyDieNum));
                Assert.True(Frames.Pump(run, 30000), "timed out");
                Assert.True(run.GetResult());
                // Each wave's castle 90001 stands on its two guards 14001: the hero kills them, the castle falls, the next wave comes.
                Assert.Equal((true, 5, 2), last);
            }
            finally
            {
                Game.Close();
            }
        }

        // The tests' own rows of these tables take the place of the shipped ones; the battle reads the shipped rows.
        private const string ShippedConfig = "../../../../../002_ETHotfix/Config/";
        /// <summary>
        /// Each category reads its file from the shipped Config directory, a path relative to the
        /// working directory.
        /// </summary>
        private class ShippedAttrs : AttrConfigCategory { public override string ConfigFile => ShippedConfig + base.ConfigFile; }
        private class ShippedUnits : UnitConfigCategory { public override string ConfigFile => ShippedConfig + base.ConfigFile; }
        private class ShippedShapes : ShapesConfigCategory { public override string ConfigFile => ShippedConfig + base.ConfigFile; }
        private class ShippedQuestions : ThemeQuestionPoolConfigCategory { public override string ConfigFile => ShippedConfig + base.ConfigFile; }

        [Fact]
        public void ARiftBalanceTakesOnlyTheLevelItsPlayStartedAndALossKeepsTheBest()
        {
            var rift = OpenTheme<ThemeCommon>("rift1", 9007);
            var role = rift.Domain as Role;
            rift.ProgValue = 3;
            rift.ProgValue2 = 5;
            DData Balance(int level)
            {
                // Each balance is a loss at the given rift level.
                ETTask<DData> task = new CMD_RIFT_BALANCE_GAME().ProcessCommand(role, new DData("riftlv", level, "isWin", false));
                Frames.Pump(task);
                return task.GetResult();
            }
            // With the play started at level 5, a balance for level 4 is refused and level 5 is
            // accepted.
            Assert.Equal("Data_Error", Balance(4).QueryString("_err"));
            Assert.Null(Balance(5).QueryString("_err"));
            // The loss keeps the best at 3 and stamps ProgValue3 with today's day start.
            Assert.Equal((3, DateMgr.Game.GetDayStartTime()), (rift.ProgValue, (long) rift.ProgValue3));
        }
        [Fact]
        public void ARegionSurveySendsFourFreeHeroesOnAReadyTaskAndPaysItsFinishedTaskOnce()
        {
            var theme = OpenTheme<ThemeRegionSurvey>("survey1", 9009);
            var role = theme.Domain as Role;
            role.UnitContainer.Awake();
            if (SingleComponent<CollectionUtil>.Instance == null)
            {
                ComponentFactory.Create<CollectionUtil>(); // the quality rules a new unit is made by
            }
            // Four heroes of unit 14001 are added, and their iids are collected for the send.
            role.AddUnit(14001, 4, "t");
            long[] heroes = role.UnitContainer.Values.Cast<UnitEns>().Select(u => u.IID).ToArray();
            DData Survey(RoleCommand command, int region, DData args = null)
            {
                args ??= new DData();
                args.Set("id", 9009);
                args.Set("region", region);
                // Each call names the theme, the region and the region's current task instance, or
                // 0 if there is none.
                args.Set("instance", theme.GetSurveyTask(region)?.InstanceId ?? 0);
                ETTask<DData> task = command.ProcessCommand(role, args);
                Frames.Pump(task);
                return task.GetResult();
            }
            Survey(new CMD_THEME_REGION_SURVEY_SYNC(), 0);
            // The first sync fills six ready tasks.
            Assert.Equal(6, theme.GetSurveyTasks().Count(t => t.StoredState == RegionSurveyTaskState.Ready));

            Assert.Null(Survey(new CMD_THEME_REGION_SURVEY_START(), 1, new DData("heroes", heroes, "shape", 0)).QueryString("_err"));
            Assert.Equal(RegionSurveyTaskState.Running, theme.GetSurveyTask(1).StoredState);
            // With the four heroes busy on region 1, sending them to region 2 is refused. A claim
            // on the running task is refused too.
            Assert.Equal("Data_Error", Survey(new CMD_THEME_REGION_SURVEY_START(), 2, new DData("heroes", heroes, "shape", 0)).QueryString("_err"));
            Assert.Equal("Data_Error", Survey(new CMD_THEME_REGION_SURVEY_CLAIM(), 1).QueryString("_err"));

            // The task as it stands an hour after it started.
            DData finished = theme.GetSurveyTask(1).ToData();
            // Moving start back by the full duration and finish to now makes the task finished.
            finished.Set("start", DateMgr.Game.Now - RegionSurveyTaskData.DurationSeconds);
            finished.Set("finish", DateMgr.Game.Now);
            theme.SaveSurveyTask(RegionSurveyTaskData.FromData(finished), theme.GetSurveyTask(1).InstanceId);
            long gold = theme.GetSurveyTask(1).Reward.FinalAmounts[0];
            // The claim pays the task's first final amount as gold, and a second claim is refused.
            Assert.Null(Survey(new CMD_THEME_REGION_SURVEY_CLAIM(), 1).QueryString("_err"));
            Assert.Equal(gold, role.Profile.Gold);
            Assert.Equal("Data_Error", Survey(new CMD_THEME_REGION_SURVEY_CLAIM(), 1).QueryString("_err"));
        }

        // A player command by its id, as the started server's CommandComponent routes it.
        private static DData Command(Role role, ushort id, DData args)
        {
            // The id is looked up in the command table and executed for the role's player. The
            // call fails the test if the task does not end within Pump's limit.
            CommandComponent commands = SingleComponent<CommandComponent>.Instance ?? ComponentFactory.Create<CommandComponent>();
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(id, ref command));
            ETTask<DData> task = command.Execute(role.Player, id, args);
            Assert.True(Frames.Pump(task), "timed out");
            return task.GetResult();
        }

        // An inner command or message by its id, as InnerCommandComponent routes it.
        private static DData Inner(ushort id, DData args)
        {
            // Inner handlers are found by id in the inner command table, which is added to the
            // scene if missing.
            InnerCommandComponent inner = SingleComponent<InnerCommandComponent>.Instance ?? Game.Scene.AddSingleton<InnerCommandComponent>();
            Assert.True(inner.TryGetValue(id, out AInnerCommand command));
            ETTask<DData> task = command.Handle(args);
            Assert.True(Frames.Pump(task), "timed out");
            return task.GetResult();
        }

        [Fact]
        public void EachOfTheFiveThemeKindsTakesAStepThroughTheRolesCommandsAndRefusesItsMistake()
        {
            Role role = EnterStartedThemes("kinds1");
            ComponentFactory.Create<TutorialMgr>(); // the runs' tutorial check, as the started server has it

            // Ice and snow: a dodgeball run needs one of the shipped heroes (no 0 only).
            Assert.Equal("Theme_IceSnow_Game_Select", Command(role, MSGID.CMD_ICESNOW_DODGEBALL_START, new DData("id", 9011, "no", 1)).QueryString("_err"));
            // Choice 1 is refused and choice 0 is accepted, which sets the run's seed.
            Assert.Null(Command(role, MSGID.CMD_ICESNOW_DODGEBALL_START, new DData("id", 9011, "no", 0)).QueryString("_err"));
            Assert.NotEqual(0L, role.GetTheme<DodgeBall>(9011).Seed);

            // Spring outing: a paper kite run is scored only under its own seed (the first, a tutorial run, scores nothing).
            Command(role, MSGID.CMD_SPRINGOUTING_PAPERKITE_START, new DData("id", 9012));
            long seed = role.GetTheme<PaperKite>(9012).Seed;
            // A balance under the wrong seed is refused. The right one succeeds and clears the
            // seed.
            Assert.Equal("Data_Error", Command(role, MSGID.CMD_SPRINGOUTING_PAPERKITE_BALANCE, new DData("id", 9012, "seed", seed + 1)).QueryString("_err"));
            Assert.True(ErrType.IsSuccess(Command(role, MSGID.CMD_SPRINGOUTING_PAPERKITE_BALANCE, new DData("id", 9012, "seed", seed))));
            Assert.Equal(0L, role.GetTheme<PaperKite>(9012).Seed);

            // Valentine questions (the shipped pool of 9014): a wrong first answer scores 5 and goes on, the right last one 15 less its seconds and ends the round.
            var questions = new ShippedQuestions();
            questions.BeginInit();
            questions.EndInit();
            Command(role, MSGID.CMD_VALENTINE_QUESTION_START, new DData("id", 9014));
            var valentine = role.GetTheme<ValentineQuestion>(9014);
            // A wrong choice is the first of places 1 to 4 whose GetRandomList value is not 1, and
            // a right choice is the first whose value is 1.
            int wrong = System.Linq.Enumerable.First(System.Linq.Enumerable.Range(1, 4), place => valentine.GetRandomList(place) != 1);
            Assert.True(Command(role, MSGID.CMD_VALENTINE_QUESTION_VERIFY, new DData("id", 9014, "p1", wrong)).QueryBoolean("continue"));
            int right = System.Linq.Enumerable.First(System.Linq.Enumerable.Range(1, 4), place => valentine.GetRandomList(place) == 1);
            DData last = Command(role, MSGID.CMD_VALENTINE_QUESTION_VERIFY, new DData("id", 9014, "p1", right));
            Assert.True(last.QueryBoolean("finish") && last.QueryBoolean("p1"));
            // The wrong answer adds 5, and the right last one adds 15 less its seconds, so the
            // best ends between 10 and 20.
            Assert.True(valentine.MaxScore >= 10 && valentine.MaxScore <= 20);
            // With no diamonds, buying a play is refused.
            Assert.Equal("NotEnough_Diamond", Command(role, MSGID.CMD_VALENTINE_QUESTION_BUY_TIMES, new DData("id", 9014, "num", 1)).QueryString("_err"));

            // Rally match: a role off the board has no rank; another kind's theme id is no rally match.
            Assert.Equal(0, Command(role, MSGID.CMD_RALLY_MATCH_SELFRANK, new DData("id", 9015)).QueryInt("rank", -1));
            Assert.Equal("Activity_Over", Command(role, MSGID.CMD_RALLY_MATCH_SELFRANK, new DData("id", 9011)).QueryString("_err"));
        }

        [Fact]
        public void TheZonesBossSyncReachesTheGameByItsIdAndTheRolesBossSyncTakesItButAFillBeforeAnyClaimIsRefused()
        {
            Role role = EnterStartedThemes("kinds2");
            var boss = role.GetTheme<ThemeBoss>(9013);
            // The zone's sync message is handed to the game for theme 9013 with target 100000000
            // and time set to the boss's start.
            Inner(IMSGID.MSG_CS2G_THEME_BOSS_SYNC, new DData("id", 9013, "version", boss.StartTime, "step", 1, "time", boss.StartTime, "damage", 0L, "target", 100000000L));
            Assert.True(ErrType.IsSuccess(Command(role, MSGID.CMD_THEME_BOSS_SYNC, new DData("id", 9013))));
            // The role's sync copies the target damage and the server time.
            Assert.Equal((100000000L, boss.StartTime), (boss.TargetDamage, boss.ServerTime));
            // A fill before any claim is refused, and a claim with no damage dealt has no bonus.
            Assert.Equal("Data_Error", Command(role, MSGID.CMD_THEME_BOSS_RECEIVE, new DData("id", 9013, "isFill", true)).QueryString("_err"));
            Assert.Equal("Activity_NoBonus", Command(role, MSGID.CMD_THEME_BOSS_RECEIVE, new DData("id", 9013)).QueryString("_err"));
        }

        [Fact]
        public void TheZonesRallyMatchGivesADefeatedPlaceByItsIdOnlyWhileTheOpponentStillHoldsIt()
        {
            EnterStartedThemes("kinds3");
            ZoneThemeComponent zone = Game.Scene.AddSingleton<ZoneThemeComponent>();
            // The zone's rally match of theme 9015 (the shipped row keeps the match on the dist).
            var rally = new ZTheme_RallyMatch();
            // The rally handler is registered on the zone for theme 9015, initialised from its
            // shipped row, and started.
            zone.Handlers.Add(9015, rally);
            rally.Initialize(ThemesConfigCategory.Instance.Get(9015));
            rally.Start(false);
            long first = IdGenerater.GenerateId();
            // Rank 1 is given to the UID of a fresh id, the opponent named in the request.
            rally.Module.GetWorking(9015).SetRank(1, first.UID());

            DData replace = new DData("id", 9015, "guid", "me", "rank", 1, "opponent", first);
            // The replace succeeds while that opponent holds rank 1 and puts "me" there. The same
            // request again is refused because the opponent no longer holds it.
            Assert.True(ErrType.IsSuccess(Inner(IMSGID.CMD_G2CS_THEME_RALLYMATCH_REPLACE, replace)));
            Assert.Equal("me", rally.Module.GetWorking(9015).GetRank(1));
            Assert.Equal("Rally_Match_Defeated", Inner(IMSGID.CMD_G2CS_THEME_RALLYMATCH_REPLACE, replace).QueryString("_err"));
        }
    }
}

/*
 * Exercises the game server's player-side logic as xUnit facts: role commands found by message id,
 * the objects a Role builds from its data, sessions, logins, and mail, role and account flows
 * against a local Redis, plus several game rules. Most facts build a Player through NewPlayer or
 * ConfiguredPlayer, which wrap the given DData in a Role. They then drive a RoleCommand, directly
 * or through Exec, and read the player's state or the reply's error key back. Facts that rebuild
 * the scene read Game.Scene, call Game.Close, then add the singletons they need. Asynchronous work
 * is finished on the test thread by Run, which pumps frames before reading the result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Builds a player from a guid and role data. The Id is the guid read back as a base-36
        /// number, so "k9" gives the same id as "k9".UID(). The Role gets the player and the data;
        /// the player's objects, such as MazeInfo, belong to this Role, as the maze fact checks.
        /// </summary>
        private static Player NewPlayer(string guid, DData data)
        {
            Player player = new Player { Id = guid.UID(), Guid = guid };
            player.Role = new Role(player, data);
            return player;
        }

        /// <summary>
        /// Looks commands up in a CommandComponent and runs them against a role built from empty
        /// data. The success of 6074 and the failure of 4102 on that same role show that Execute
        /// reports a broken rule in its reply, not by throwing.
        /// </summary>
        [Fact]
        public void APlayerCommandIsFoundByItsMessageIdAndRunsOnThePlayer()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            CommandComponent commands = ComponentFactory.Create<CommandComponent>();
            Player player = NewPlayer("abc", new DData());

            RoleCommand command = null;
            // TryGetValue fills the ref argument and returns whether the id is known; the null
            // start value is there only because a ref argument must be assigned before the call.
            Assert.True(commands.TryGetValue(6074, ref command));
            Assert.IsType<CMD_TASK_WEEKLY_REWARD>(command);
            // Names maps each id to "id/ClassName", the form checked for 6074.
            Assert.Equal("6074/CMD_TASK_WEEKLY_REWARD", commands.Names[6074]);
            // The result is read at once with GetResult, with no frames pumped in between.
            Assert.True(ErrType.IsSuccess(command.Execute(player, 6074, new DData()).GetResult()));
            Assert.True(commands.TryGetValue(4102, ref command));
            Assert.False(ErrType.IsSuccess(command.Execute(player, 4102, new DData()).GetResult()));

            // A disabled command is unknown until the commands load again.
            commands.Disable(6074);
            Assert.False(commands.TryGetValue(6074, ref command));
            // Load runs the event system's loading again, and 6074 comes back in the same
            // component instance that disabled it.
            Game.EventSystem.Load();
            Assert.True(commands.TryGetValue(6074, ref command));
            commands.Dispose();
        }

        /// <summary>
        /// Message 1778 takes a "show" flag and stores its inverse: show false sets
        /// HideRelicDisplay true, and show true clears it again.
        /// </summary>
        [Fact]
        public void TheRelicShowCommandStoresWhetherTheRoleHidesItsRelics()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            CommandComponent commands = ComponentFactory.Create<CommandComponent>();
            Player player = NewPlayer("r1", new DData());
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(1778, ref command));

            Assert.True(ErrType.IsSuccess(command.Execute(player, 1778, new DData("show", false)).GetResult()));
            Assert.True(player.Profile.HideRelicDisplay);
            command.Execute(player, 1778, new DData("show", true)).GetResult();
            Assert.False(player.Profile.HideRelicDisplay);
            commands.Dispose();
        }

        /// <summary>
        /// Message 4239 flips the Lock of the emblem whose iid is sent as "id". The first call
        /// locks emblem 5 and the second unlocks it. An iid the role does not hold, 6, is refused.
        /// </summary>
        [Fact]
        public void TheEmblemLockCommandSwitchesTheLockOfAnEmblemTheRoleHolds()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            CommandComponent commands = ComponentFactory.Create<CommandComponent>();
            DData emblems = new DData();
            // Emblems are keyed by their iid in base-36 text, here 5L.UID(). Each entry carries
            // its ClassId and count, and the whole set sits under RedisConst.KEY_USER_EMBLEM in
            // the role data.
            emblems[5L.UID()] = new DData("ClassId", 1450, "num", 1);
            DData data = new DData();
            data[RedisConst.KEY_USER_EMBLEM] = emblems;
            Player player = NewPlayer("e1", data);
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(4239, ref command));

            Assert.True(ErrType.IsSuccess(command.Execute(player, 4239, new DData("id", 5L)).GetResult()));
            Assert.True(player.Emblems.Get(5).Lock);
            command.Execute(player, 4239, new DData("id", 5L)).GetResult();
            Assert.False(player.Emblems.Get(5).Lock);
            Assert.False(ErrType.IsSuccess(command.Execute(player, 4239, new DData("id", 6L)).GetResult()));
            commands.Dispose();
        }

        /// <summary>
        /// Message 7561 stores the wished shape "s". The config component and CollectionUtil are
        /// created before the command component, and the command is run with both present.
        /// </summary>
        [Fact]
        public void TheWishShapeCommandTakesOnlyARedOrHigherShapeNotWishedYet()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            ComponentFactory.Create<ConfigComponent>();
            ComponentFactory.Create<CollectionUtil>();
            CommandComponent commands = ComponentFactory.Create<CommandComponent>();
            Player player = NewPlayer("ws", new DData());
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(7561, ref command));

            // Shape 101 fails the quality check, and its error text key is read from
            // ResponseUtil.ErrorKey in the reply.
            DData result = command.Execute(player, 7561, new DData("s", 101)).GetResult();
            Assert.Equal("ArkLab_Shape_QualityLimit", result.QueryString(ResponseUtil.ErrorKey));
            Assert.True(ErrType.IsSuccess(command.Execute(player, 7561, new DData("s", 104)).GetResult()));
            Assert.Equal(104, player.Profile.WishShape);
            // Sending the shape that is already stored gives its own error key, so a repeat is not
            // counted as a success.
            result = command.Execute(player, 7561, new DData("s", 104)).GetResult();
            Assert.Equal("ArkLab_Shape_Wished", result.QueryString(ResponseUtil.ErrorKey));
            commands.Dispose();
        }

        /// <summary>
        /// Message 6053 sets the draw wish list for a race. An accepted list is returned unchanged
        /// by DrawInfo.GetRaceWishs for that race.
        /// </summary>
        [Fact]
        public void TheDrawWishCommandTakesForTheAllRaceWishOnlyHeroesOfTheirSlotsRace()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            ComponentFactory.Create<ConfigComponent>();
            ComponentFactory.Create<CollectionUtil>();
            CommandComponent commands = ComponentFactory.Create<CommandComponent>();
            Player player = NewPlayer("dw", new DData());
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(6053, ref command));

            // Slot 1 of the all-race wish (race 0) holds a Human: an Elf there is refused.
            DData result = command.Execute(player, 6053, new DData("race", 0, "list", new List<int> { 1102 })).GetResult();
            // The wrong-race hero is refused with the generic Data_Error key, not a race-specific
            // one.
            Assert.Equal("Data_Error", result.QueryString(ResponseUtil.ErrorKey));
            Assert.True(ErrType.IsSuccess(command.Execute(player, 6053, new DData("race", 0, "list", new List<int> { 1101 })).GetResult()));
            Assert.Equal(new[] { 1101 }, player.DrawInfo.GetRaceWishs(0));
            commands.Dispose();
        }

        /// <summary>
        /// Message 5007 clears the hook battle of the sent "battleType". The role's hook data is
        /// keyed by the type as text, and "bt" is read back as BeginTime, 100 for both entries.
        /// </summary>
        [Fact]
        public void TheHookClearCommandWipesAnIdleBattleButKeepsARunningMainOne()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            CommandComponent commands = ComponentFactory.Create<CommandComponent>();
            DData hooks = new DData();
            hooks["1"] = new DData("fg", 2, "bt", 100, "lv", 3);
            hooks["7"] = new DData("fg", 2, "bt", 100, "lv", 30012);
            DData data = new DData();
            data[RedisConst.KEY_USER_HOOKBATTLE] = hooks;
            Player player = NewPlayer("hk", data);
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(5007, ref command));

            // A hanging Normal battle stays for the client to come back to; another type is wiped.
            Assert.True(ErrType.IsSuccess(command.Execute(player, 5007, new DData("battleType", 1)).GetResult()));
            Assert.Equal(100, player.HookBattles.Get(1).BeginTime);
            Assert.True(ErrType.IsSuccess(command.Execute(player, 5007, new DData("battleType", 7)).GetResult()));
            // Clearing zeroes begin time, flag and level together, which is why they are checked
            // as one tuple.
            Assert.Equal((0, 0, 0), (player.HookBattles.Get(7).BeginTime, player.HookBattles.Get(7).Flag, player.HookBattles.Get(7).Level));
            // The role data holds no entry for type 4, and the command reports failure for it.
            Assert.False(ErrType.IsSuccess(command.Execute(player, 5007, new DData("battleType", 4)).GetResult()));
            commands.Dispose();
        }

        /// <summary>
        /// Message 2107 stores the "l" preference bag. A later empty bag still answers success but
        /// leaves the earlier {"a": 1} in place, so an empty send does not wipe the preferences.
        /// </summary>
        [Fact]
        public void TheQuickUpLikeCommandReplacesThePreferencesOnlyWithANonEmptyOne()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            CommandComponent commands = ComponentFactory.Create<CommandComponent>();
            Player player = NewPlayer("qu", new DData());
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(2107, ref command));

            Assert.True(ErrType.IsSuccess(command.Execute(player, 2107, new DData("l", new DData("a", 1))).GetResult()));
            Assert.True(ErrType.IsSuccess(command.Execute(player, 2107, new DData("l", new DData())).GetResult()));
            Assert.Equal(1, player.Profile.QuickUpLike.QueryInt("a"));
            commands.Dispose();
        }

        /// <summary>
        /// TeamPresetRuleService.Validate checks a list of team snapshots against a context and
        /// returns items with codes. A DuplicateShape item sets HasBlock, while MissingShape items
        /// leave HasBlock false and set HasWarning.
        /// </summary>
        [Fact]
        public void APresetRuleBlocksAShapeUsedInTwoTeamsAndOnlyWarnsOfAMissingOne()
        {
            DllHelper.RegisterModelAssembly();
            // Only the hotfix assembly holding ConfigComponentHelper and the config tables are set
            // up; a pure rule check needs no command component.
            Game.EventSystem.Add("ETHotfix", typeof (ConfigComponentHelper).Assembly);
            ComponentFactory.Create<ConfigComponent>();
            // Team turns a snapshot holding only a shape into its DData, so the cases below differ
            // only in their shapes and team count.
            DData Team(int shape) => new TeamPresetSnapshot { Shape = shape }.Data;

            TeamPresetConflictResult result = TeamPresetRuleService.Validate(new List<DData> { Team(7), Team(7) },
                new TeamPresetRuleContext { ExpectedTeamCount = 2 });
            Assert.True(result.HasBlock);
            Assert.Equal(TeamPresetConflictCode.DuplicateShape, Assert.Single(result.Items).Code);
            // With two teams sharing shape 7 there is a single item, at TeamIndex 1, not one item
            // per team.
            Assert.Equal(1, result.Items[0].TeamIndex);

            // Shape 100 may stand in every team; an unavailable shape only asks for confirmation.
            result = TeamPresetRuleService.Validate(new List<DData> { Team(100), Team(100) },
                new TeamPresetRuleContext { ExpectedTeamCount = 2, IsShapeAvailable = id => false });
            Assert.False(result.HasBlock);
            Assert.True(result.HasWarning);
            Assert.All(result.Items, item => Assert.Equal(TeamPresetConflictCode.MissingShape, item.Code));

            // No IsShapeAvailable is given here. One team against an expected two puts
            // TeamCountMismatch first in the items.
            result = TeamPresetRuleService.Validate(new List<DData> { Team(0) }, new TeamPresetRuleContext { ExpectedTeamCount = 2 });
            Assert.Equal(TeamPresetConflictCode.TeamCountMismatch, result.Items[0].Code);
        }

        /// <summary>
        /// Runs the red guard of a diamond box with a RandomX seeded at 7, so the draws repeat from
        /// run to run. MissCount 49 makes this the 50th draw without a red. That draw is forced to
        /// quality 4, the miss count goes back to 0, LastRedDraw records 50, and a shorter
        /// NextGuard between 43 and 46 is picked.
        /// </summary>
        [Fact]
        public void AHeroSpiritBoxForcesARedAtItsGuardAndThenShortensTheNextGuard()
        {
            RandomX random = new RandomX(7);
            int[] props = { 60000, 30000, 9000, 1000 };
            HeroSpiritBoxState state = new HeroSpiritBoxState { MissCount = 49 };

            // The state is passed by ref and updated in place. The out log names the rule that
            // chose the quality, here Guard.
            int quality = HeroSpiritBoxGuard.ResolveQuality(HeroSpiritBoxGuard.DiamondBox, props, new int[4], random, ref state, false, out HeroSpiritBoxDrawLog log);
            Assert.Equal(4, quality);
            Assert.Equal(HeroSpiritBoxRedSource.Guard, log.Source);
            Assert.Equal((0, 50), (state.MissCount, state.LastRedDraw));
            Assert.InRange(state.NextGuard, 43, 46);

            // A forced first red is no guard red: the next round goes back to the default guard.
            HeroSpiritBoxGuard.ResolveQuality(HeroSpiritBoxGuard.DiamondBox, props, new int[4], random, ref state, true, out log);
            Assert.Equal(HeroSpiritBoxRedSource.FirstRed, log.Source);
            // NextGuard 0 means no shortened guard, and GetGuardCount turns it into the box's
            // default of 50 draws.
            Assert.Equal(0, state.NextGuard);
            Assert.Equal(50, HeroSpiritBoxGuard.GetGuardCount(HeroSpiritBoxGuard.DiamondBox, state.NextGuard));
        }

        /// <summary>
        /// Message 6017 ends the lode boss only once LodeBossTime is not after the game clock. With
        /// 600 seconds, ten minutes, still to go, the type stays 2. With the time set to Now it
        /// moves to 3.
        /// </summary>
        [Fact]
        public void TheLodeBossOverCommandEndsTheBossOnlyOnceItsTimeIsUp()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            CommandComponent commands = ComponentFactory.Create<CommandComponent>();
            Player player = NewPlayer("lb1", new DData());
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(6017, ref command));

            player.Profile.LodeBossType = 2;
            player.Profile.LodeBossTime = DateMgr.Game.Now + 600;
            Assert.True(ErrType.IsSuccess(command.Execute(player, 6017, new DData()).GetResult()));
            Assert.Equal(2, player.Profile.LodeBossType);
            // An end time equal to Now is the boundary case: a time that has just been reached
            // already counts as up.
            player.Profile.LodeBossTime = DateMgr.Game.Now;
            command.Execute(player, 6017, new DData()).GetResult();
            Assert.Equal(3, player.Profile.LodeBossType);
            commands.Dispose();
        }

        /// <summary>
        /// A role reads each object from its own data key, here "maze", whose "p3" is read as
        /// BeatCount. A change made through the object is written back under that same key, in both
        /// the update export and the full database export.
        /// </summary>
        [Fact]
        public void ARoleBuildsItsObjectsFromItsDataAndSavesThemUnderTheirKeys()
        {
            DData data = new DData();
            data["maze"] = new DData("p3", 4);
            Player player = NewPlayer("k9", data);
            Assert.Equal("k9", player.Role.Guid);
            Assert.Same(player.Role, player.MazeInfo.Domain);
            Assert.Equal(4, player.MazeInfo.BeatCount);

            player.MazeInfo.BeatCount = 5;
            // The change goes through the object's setter and still reaches the Role, so no
            // separate call is needed to mark it dirty.
            Assert.True(player.Role.IsDirty);
            Assert.Equal(5, player.Role.ExportToUpdate().QueryData("maze").QueryInt("p3"));
            Assert.Equal(5, player.Role.ExportToDbase().QueryData("maze").QueryInt("p3"));
        }

        /// <summary>
        /// Unit 6 holds "p3" = 5, the iid of unit 5, and so reads its Quality 3 and Awaken 1 from
        /// unit 5's "Q" and "a" rather than from fields of its own.
        /// </summary>
        [Fact]
        public void ALinkedUnitReadsItsTargetsQualityAndAwakenButWritesOnlyItsOwn()
        {
            DData units = new DData();
            units[5L.UID()] = new DData("UnitId", 1001, "Q", 3, "a", 1);
            units[6L.UID()] = new DData("UnitId", 1002, "Q", 1, "p3", 5L);
            Player player = NewPlayer("u1", new DData("units", units));
            UnitEns target = player.UnitContainer.GetUnit(5);
            UnitEns linked = player.UnitContainer.GetUnit(6);
            Assert.Equal(1001, target.UnitId);
            Assert.Equal(5L, target.IID);
            Assert.Equal(3, linked.Quality);
            Assert.Equal(1, linked.Awaken);

            // A write to the linked unit's Quality goes to its own entry: the target keeps 3,
            // while unit 6 exports Q = 2.
            linked.Quality = 2;
            Assert.Equal(3, target.Quality);
            Assert.Equal(2, player.Role.ExportToUpdate().QueryData("units").QueryData(6L.UID()).QueryInt("Q"));
            // The stored quality never reads below the config's.
            target.ConfigQuality = 4;
            // With the target's ConfigQuality at 4 and unit 6's stored 2 below it, the linked unit
            // reports 4.
            Assert.Equal(4, linked.Quality);
            // An iid the role does not hold gives null rather than an exception.
            Assert.Null(player.UnitContainer.GetUnit(7));
        }

        /// <summary>
        /// CommonError packs a text key and its arguments into a reply. After a round trip through
        /// proto bytes, the key still comes out of GetErrorDesc, and the int 5 comes back as the
        /// string "5" under ArgsKey.
        /// </summary>
        [Fact]
        public void AnErrorReplyKeepsItsTextKeyAndArgumentsInTheClientBytes()
        {
            DData reply = DData.FromProtoBytes(ResponseUtil.CommonError("NotEnough_Item2", 5).ToProtoBytes());
            Assert.False(ErrType.IsSuccess(reply));
            Assert.Equal("NotEnough_Item2", ErrType.GetErrorDesc(reply));
            Assert.Equal(new[] { "5" }, reply.QueryStringArray(ResponseUtil.ArgsKey));
            // ResponseUtil.Maintain is already in byte form and reads back to the Server_Maintain
            // key.
            Assert.Equal("Server_Maintain", ErrType.GetErrorDesc(DData.FromProtoBytes(ResponseUtil.Maintain)));
            // A null reply counts as a failure, so IsSuccess needs no separate null check before
            // it.
            Assert.False(ErrType.IsSuccess(null));

            // Success is a new bag each time, as callers fill it.
            ResponseUtil.Success.Set("x", 1);
            Assert.Empty(ResponseUtil.Success);
        }

        /// <summary>
        /// Bind ties a PlayerSession to a player and a client Session and gives that Session a
        /// PlayerProxy pointing back at the player. PlayerSessionComponent.Get then returns the one
        /// session held for a player's ActorId.
        /// </summary>
        [Fact]
        public void ASessionBindsThePlayerAndTellsWhenItsConnectionGoes()
        {
            DllHelper.RegisterModelAssembly();
            PlayerSessionComponent sessions = ComponentFactory.Create<PlayerSessionComponent>();
            Player player = NewPlayer("s1", new DData());
            Session client = ComponentFactory.Create<Session>();
            PlayerSession first = ComponentFactory.Create<PlayerSession>();
            first.Bind(player, client);
            sessions.Add(first);
            Assert.Same(player, client.GetComponent<PlayerProxy>().Player);
            Assert.True(player.IsConnected);

            // A second login replaces the first; removing the first then leaves the second.
            PlayerSession second = ComponentFactory.Create<PlayerSession>();
            second.Bind(player, ComponentFactory.Create<Session>());
            sessions.Add(second);
            // Removing the replaced session does not drop the newer one, so Remove goes by the
            // session itself, not only by its ActorId.
            sessions.Remove(first);
            Assert.Same(second, sessions.Get(player.ActorId));

            PlayerSession lost = null;
            // DisconnectProxy is a static hook. Here it becomes a lambda that records which
            // PlayerSession lost its connection when its Session was disposed.
            PlayerSession.DisconnectProxy = s => lost = s;
            second.Session.Dispose();
            Assert.Same(second, lost);
            sessions.Dispose();
        }

        /// <summary>
        /// LoginComponent holds each LoginParameter under its "cookie" for the lifetime it is added
        /// with. Cookie 8, added with 0, reads as null just like cookie 9, which was never added.
        /// </summary>
        [Fact]
        public void ALoginParameterIsFoundByItsCookieUntilItExpires()
        {
            StartWithUserRedis();
            LoginComponent logins = ComponentFactory.Create<LoginComponent>();
            logins.Add(new LoginParameter(new DData("cookie", 7L, "account", "a1", "guid", "k9", "reconnect", true)), 60000);
            logins.Add(new LoginParameter(new DData("cookie", 8L, "account", "a2", "guid", "k8")), 0);

            LoginParameter parameter = logins.Get(7);
            Assert.Equal("a1", parameter.Account);
            // ActorId is the base-36 reading of the guid, the same rule NewPlayer uses for Id.
            Assert.Equal("k9".UID(), parameter.ActorId);
            Assert.True(parameter.IsReconnect);
            Assert.Null(logins.Get(8));
            Assert.Null(logins.Get(9));
            logins.Dispose();
        }

        /// <summary>
        /// A unit can be hidden by the channel option. With the channel set here, unit 1001 is
        /// disabled for a player and unit 1002 is not. The overload without a player does not
        /// disable 1001, and clearing the channel lifts the hiding.
        /// </summary>
        [Fact]
        public void OnAReviewServerAUnitNotOpenedIsHiddenFromThePlayer()
        {
            // The discarded read of Game.Scene makes sure a scene exists, so Game.Close has one to
            // close before this fact adds its own singletons.
            _ = Game.Scene;
            Game.Close();
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (ConfigComponentHelper).Assembly);
            ComponentFactory.Create<ConfigComponent>();
            // The channel is given as a command-line style option here and is later cleared
            // through ETModel.App.Options.Channel.
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "Game", "--channel", "Review" });
            Player player = NewPlayer("review", new DData());

            Assert.True(UnitConfigCategory.Instance.IsUnitDisable(1001, player));
            Assert.False(UnitConfigCategory.Instance.IsUnitDisable(1002, player));
            Assert.False(UnitConfigCategory.Instance.IsUnitDisable(1001));
            ETModel.App.Options.Channel = "";
            Assert.False(UnitConfigCategory.Instance.IsUnitDisable(1001, player));
        }

        /// <summary>
        /// UID turns a long into lowercase base 36 and a string back into a long. For example, 100
        /// is 2 × 36 + 28, and digit 28 is "s", so the text is "2s". Parsing ignores case, so "2S"
        /// reads as 100 again.
        /// </summary>
        [Fact]
        public void GuidsAreIdsInBase36()
        {
            Assert.Equal("2s", 100L.UID());
            Assert.Equal(100L, "2S".UID());
            Assert.Equal(long.MaxValue, long.MaxValue.UID().UID());
            // Both ends of the long range survive the round trip, so negative values have a text
            // form too.
            Assert.Equal(long.MinValue, long.MinValue.UID().UID());
            // An underscore is not a base-36 digit, so "a_b" is no UID, while the empty string
            // reads as 0.
            Assert.False("a_b".IsUID());
            Assert.Equal(0, "".UID());
            Assert.True(RadixHelper.IsRobot(80000L.UID()));
            Assert.False(RadixHelper.IsRobot(80001L.UID()));
        }
        /// <summary>
        /// Chat has two text forms: ToRedisText and FromRedisText for one record, and ToString and
        /// ToList for a list of records. The record uses an id beyond int range, a negative payload
        /// and a nested LegionFigure, and all three survive the round trip.
        /// </summary>
        [Fact]
        public void AChatKeepsItsFieldsThroughRedisTextAndItsListForm()
        {
            Chat chat = new Chat
            {
                Id = 5_000_000_000L, Channel = 3, Message = "hi", Payloads = new[] { 1, -2, 300 }, ActorId = 42, Name = "k9",
                Legion = new LegionFigure { Guid = "l1", Level = 7, NeedAuth = true }, Relics = new[] { 9 },
            };
            Chat copy = new Chat();
            copy.FromRedisText(chat.ToRedisText());
            Assert.Equal(5_000_000_000L, copy.Id);
            Assert.Equal(3, copy.Channel);
            Assert.Equal("hi", copy.Message);
            Assert.Equal(new[] { 1, -2, 300 }, copy.Payloads);
            Assert.Equal("k9", copy.Name);
            Assert.Equal("l1", copy.Legion.Guid);
            Assert.Equal(7, copy.Legion.Level);
            Assert.True(copy.Legion.NeedAuth);
            Assert.Equal(new[] { 9 }, copy.Relics);
            // Type was never set, so it reads back as its default of 0.
            Assert.Equal(0, copy.Type);

            // The list form carries no length prefix; each record reads back in order.
            List<Chat> list = Chat.ToList(Chat.ToString(new List<Chat> { chat, new Chat { Id = 6, Message = "" } }));
            Assert.Equal(new long[] { 5_000_000_000L, 6 }, list.Select(c => c.Id));
            Assert.Equal("", list[1].Message);
            // A chat without a legion reads back with a null Legion, not an empty one, and its
            // empty message stays empty.
            Assert.Null(list[1].Legion);
        }
        /// <summary>
        /// Runs a generic task through the non-generic Run so both forms share one pumping loop,
        /// then reads the task's value.
        /// </summary>
        private static T Run<T>(ETTask<T> task)
        {
            Run((ETTask) task);
            return task.GetResult();
        }

        /// <summary>
        /// A fresh scene of a DB server whose User redis is the local one.
        /// </summary>
        private static void StartWithUserRedis()
        {
            // Installs OneThreadSynchronizationContext as this thread's context, so work posted
            // through the current context goes to it and not elsewhere.
            System.Threading.SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            // ServerConfigComponent loads from a path, so the settings are written to a temp file,
            // which is deleted once loaded. They name a single DB server, app 1, and a "User"
            // Redis on the local host.
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, @"{ ""Servers"": [ { ""AppId"": 1, ""AppType"": ""DB"" } ], ""Redis"": [ { ""AppId"": 1, ""Type"": ""User"", ""Host"": ""127.0.0.1"", ""Port"": 6380 } ] }");
            // Touching Game.Scene before Game.Close gives Close a scene to close, so the
            // singletons below are this fact's own.
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            // The app id and type here match the single server entry in the settings file.
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "DB" });
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            // RedisComponent is added last, once the options and the server config are on the
            // scene.
            Game.Scene.AddSingleton<RedisComponent>();
        }

        /// <summary>
        /// Frames.Pump drives the task on this thread, and GetResult then hands back its outcome.
        /// </summary>
        private static void Run(ETTask task)
        {
            Frames.Pump(task);
            task.GetResult();
        }

        /// <summary>
        /// RedisHashMailComponent keeps a box's mails as numbered fields with a running version. An
        /// empty box is version 0, each write raises the version, and a range read from a version
        /// returns only the mails after it.
        /// </summary>
        [Fact]
        public void AMailPostedToARoleMailboxIsReadWithItsAttachmentAndDeletedAside()
        {
            StartWithUserRedis();
            try
            {
                RedisHashMailComponent mailbox = ComponentFactory.Create<RedisHashMailComponent, string, string>("User", "m");
                // A random box name keeps repeated runs from seeing each other's mail in the
                // shared local Redis.
                string box = "test:" + System.Guid.NewGuid().ToString("N");
                Assert.Equal(0, Run(mailbox.ReadRangeAsync(box, 0)).Version);

                // The mail has a title, content and an attachment of item 1002 × 5, and is
                // exported to the text form the box stores.
                string mail = Mail.Personal.Create("t", "c").SetAttach(BonusInfo.Build(1002, 5), "GM", true).Export().ToRedis();
                // WriteAsync returns the new version, 1. WriteMultiAsync then stores "b" and "c"
                // as mails 2 and 3 and returns 3.
                Assert.Equal(1, Run(mailbox.WriteAsync(box, mail)));
                Assert.Equal(3, Run(mailbox.WriteMultiAsync(box, new[] { "b", "c" })));
                RedisMailData all = Run(mailbox.ReadRangeAsync(box, 0));
                Assert.Equal(3, all.Version);
                Assert.Equal(new[] { "1", "2", "3" }, all.Datas.Keys.OrderBy(k => k));
                // Reading from version 3 when 3 is the latest gives no mails: Datas is null rather
                // than an empty map.
                Assert.Null(Run(mailbox.ReadRangeAsync(box, 3)).Datas);

                // Restore takes the mail's number along with its stored text. The attachment still
                // reads as not taken right after the write.
                MailData read = MailData.Restore(1, all.Datas["1"]);
                Assert.Equal("t", read.Title);
                Assert.True(read.IsImportant);
                Assert.False(read.IsAttachRead);
                BonusInfo bonus = BonusInfo.Restore(read.Attach).Single();
                Assert.Equal((1002, 5), (bonus.ClassId, bonus.Amount));

                // UpdateAsync replaces mail 3's text in place, under the same number.
                Run(mailbox.UpdateAsync(box, 3, "c2"));
                Run(mailbox.DeleteMultiAsync(box, new List<int> { 1 }));
                // ReadMultiAsync answers in the order asked and gives null for mail 1, which was
                // just deleted.
                Assert.Equal(new[] { null, "b", "c2" }, Run(mailbox.ReadMultiAsync(box, new List<int> { 1, 2, 3 })));
                // A deleted mail is copied to a ":bak" hash next to the box's hash id, keyed by
                // its number and holding the text it had.
                Assert.Equal(mail, Run(mailbox.Redis.GetHashAsync(RedisMailBox.GetHashId(box, "m") + ":bak", "1")));
                // Neither the update nor the delete moved the version away from 3.
                Assert.Equal(3, Run(mailbox.GetVersionAsync(box)));
            }
            finally
            {
                // Closing the scene in finally drops the Redis singletons even when an assert
                // fails, so the next fact can build its own.
                Game.Close();
            }
        }
        /// <summary>
        /// Flushes a role to Redis and loads it back by guid. A fresh id from IdGenerater keeps the
        /// role key unique to this run, and the stored data is removed at the end under
        /// RoleAutoLoadKeys.
        /// </summary>
        [Fact]
        public void ARoleFlushedToRedisLoadsBackWithItsObjects()
        {
            StartWithUserRedis();
            try
            {
                string guid = IdGenerater.GenerateId().UID();
                // The starting data has an "sp" entry and one unit with iid 7. The maze beat count
                // is set afterwards, so the flush carries a change made through a live object and
                // not only the starting data.
                Player player = NewPlayer(guid, new DData("sp", new DData("t_mf", 5), "units", new DData(7L.UID(), new DData("UnitId", 1001))));
                player.MazeInfo.BeatCount = 3;
                Run(player.Role.FlushAsync());

                DData data = Run(Database.Instance.LoadRoleDataAsync(guid));
                // A second player built from the loaded data shows that the objects rebuild from
                // it, not just the raw keys.
                Player loaded = NewPlayer(guid, data);
                Assert.Equal(3, loaded.MazeInfo.BeatCount);
                Assert.Equal(1001, loaded.UnitContainer.GetUnit(7).UnitId);
                Run(Database.Instance.RemoveRoleDataAsync(guid, RedisConst.RoleAutoLoadKeys));
            }
            finally
            {
                Game.Close();
            }
        }
        /// <summary>
        /// Counts online time for three users, named as a minor, an adult and an unverified one
        /// without an id card. The game clock is shifted with SetShiftTimeValue so the fact runs at
        /// a chosen hour, and the shift is cleared in finally.
        /// </summary>
        [Fact]
        public void AMinorsOnlineTimeIsCountedByDayAndStopsPlayAtTheLimitAndAtNight()
        {
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "Account" });
            // Anti-addiction is switched on in the settings before the component that checks it is
            // added.
            ETModel.App.Options.Settings = new Settings { EnableAntiAddiction = true };
            Game.Scene.AddSingleton<TimerComponent>();
            AntiAddictionComponent anti = Game.Scene.AddSingleton<AntiAddictionComponent>();
            AccountUserComponent accounts = Game.Scene.AddSingleton<AccountUserComponent>();
            // At moves the game clock to a given hour of the local day. The shift is the gap from
            // now to day start plus hour × 3600 seconds, times 1000. For example, at 08:30 local
            // time, At(10) shifts by 1.5 × 3600 × 1000 = 5,400,000.
            void At(int hour) => DateMgr.Game.SetShiftTimeValue(0L + (DateMgr.Local.GetDayStartTime() + hour * 3600 - DateMgr.Local.Now) * 1000L);
            try
            {
                At(10);
                User minor = new User("none:m", new DData("account", "m", "idCard", "110101201501010011"));
                User adult = new User("none:a", new DData("account", "a", "idCard", "110101199001010011"));
                User unverified = new User("none:u", new DData("account", "u"));
                long t0 = DateMgr.Game.Now;
                long day = DateMgr.Game.GetDayStartTime();
                // monday is the start of this week's Monday. DayOfWeek counts Sunday as 0, so (d +
                // 6) % 7 is the number of days since Monday: 6 for a Sunday, 0 for a Monday. That
                // many days of 86400 seconds are taken off the day start.
                long monday = day - ((int) DateMgr.Game.GetDate(day).DayOfWeek + 6) % 7 * 86400L;

                // Logged in at t0 (the first update is offline), then online for an hour and a half.
                accounts.UpdateOnline(minor, t0);
                minor.LoginPlayer = 7;
                accounts.UpdateOnline(minor, t0 + 3600);
                // After one counted hour, the check against today passes.
                Assert.Null(anti.CheckAntiAddiction(minor, day));
                accounts.UpdateOnline(minor, t0 + 5400);
                // The 5400 seconds come from the updates: the first, made offline, adds nothing,
                // and the next two add 3600 and 1800.
                Assert.Equal(5400, minor.DailyOnline);
                // Checked against a Monday, 5400 seconds is over the weekday allowance.
                Assert.Equal("Anti_GameTime_Overload_W", anti.CheckAntiAddiction(minor, monday));
                Assert.Null(anti.CheckAntiAddiction(minor, monday + 5 * 86400L)); // a Saturday allows 3 h
                // The adult and the unverified user pass, with no online time counted for either.
                Assert.Null(anti.CheckAntiAddiction(adult, day));
                Assert.Null(anti.CheckAntiAddiction(unverified, day));

                // Logged out, the next day starts from nothing.
                minor.LoginPlayer = 0;
                accounts.UpdateOnline(minor, t0 + 86400);
                Assert.Equal(0, minor.DailyOnline);
                // The next day's check passes with nothing counted for that day.
                Assert.Null(anti.CheckAntiAddiction(minor, day + 86400));

                // At 23:00 the minor is refused with the forbidden-time key, while the adult still
                // passes.
                At(23);
                Assert.Equal("Anti_ForbidTime_CheckFailed", anti.CheckAntiAddiction(minor, day));
                Assert.Null(anti.CheckAntiAddiction(adult, day));
            }
            finally
            {
                // Clearing the shift in finally keeps later facts on the real clock even when an
                // assert fails.
                DateMgr.Game.SetShiftTimeValue(0);
                Game.Close();
            }
        }
        /// <summary>
        /// A logout sent from an older session of the player does not close anything, while one
        /// from the current session closes that session. Closes go through the static CloseProxy
        /// hook, which is swapped for a recorder and restored in finally.
        /// </summary>
        [Fact]
        public void ALogoutClosesThePlayersSessionInItsTurnButNotFromAnOlderSession()
        {
            _ = Game.Scene;
            Game.Close();
            DllHelper.RegisterModelAssembly();
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<CoroutineLockComponent>();
            Game.Scene.AddSingleton<PlayerComponent>();
            Func<PlayerSession, ETTask> closeProxy = PlayerSession.CloseProxy;
            List<PlayerSession> closed = new List<PlayerSession>();
            PlayerSession.CloseProxy = s => { closed.Add(s); return ETTask.CompletedTask; };
            try
            {
                Player player = NewPlayer("lo", new DData());
                Session old = ComponentFactory.Create<Session>();
                ComponentFactory.Create<PlayerSession>().Bind(player, old);
                Session client = ComponentFactory.Create<Session>();
                PlayerSession current = ComponentFactory.Create<PlayerSession>();
                current.Bind(player, client);

                new C2G_LogoutHandler().Handle(old, new C2G_Logout());
                // Dispatching an empty action on the player's actor and pumping it to the end
                // waits for the work the logout handler queued on that actor before closed is
                // checked.
                Run(PlayerComponent.Instance.Dispatch(player.ActorId, () => ETTask.CompletedTask, "after"));
                Assert.Empty(closed);

                new C2G_LogoutHandler().Handle(client, new C2G_Logout());
                Run(PlayerComponent.Instance.Dispatch(player.ActorId, () => ETTask.CompletedTask, "after"));
                Assert.Equal(new[] { current }, closed);
                // The closed client Session carries ERR_LoginOutRemoveSession as its Error.
                Assert.Equal(ErrorCode.ERR_LoginOutRemoveSession, client.Error);
            }
            finally
            {
                PlayerSession.CloseProxy = closeProxy;
                Game.Close();
            }
        }
        /// <summary>
        /// Runs the account server against a local "Account" Redis: register, login with a token,
        /// the real-name check, and the login a game server verifies.
        /// </summary>
        [Fact]
        public void AnAccountIsRegisteredOnceLogsInWithATokenAndGivesItsRealNameWithThatToken()
        {
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, @"{ ""Servers"": [ { ""AppId"": 1, ""AppType"": ""Account"" } ], ""Redis"": [ { ""AppId"": 1, ""Type"": ""Account"", ""Host"": ""127.0.0.1"", ""Port"": 6380 } ] }");
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "Account" });
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<CoroutineLockComponent>();
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            Game.Scene.AddSingleton<RedisComponent>();
            Game.Scene.AddSingleton<AntiAddictionComponent>();
            Game.Scene.AddSingleton<AccountUserComponent>();
            AccountServerComponent server = Game.Scene.AddSingleton<AccountServerComponent>();
            try
            {
                // A random account name keeps repeated runs from hitting User_Account_Registed on
                // the shared Redis.
                string account = "t" + System.Guid.NewGuid().ToString("N");
                Assert.True(ErrType.IsSuccess(Run(server.Register(account, "pw"))));
                Assert.Equal("User_Account_Registed", ErrType.GetErrorDesc(Run(server.Register(account, "other"))));
                Assert.Equal("User_Password_Wrong", ErrType.GetErrorDesc(Run(server.Login(account, "other"))));
                Assert.Equal("User_Account_Null", ErrType.GetErrorDesc(Run(server.Login("missing" + account, "pw"))));

                DData user = Run(server.Login(account, "pw")).QueryData("user");
                string userId = user.QueryString("userId"), token = user.QueryString("token");
                Assert.False(string.IsNullOrEmpty(token));
                // A wrong token is refused even with the card that later passes. The right token
                // with a card that differs only in its last character fails the id card check.
                Assert.Equal("User_Wrong_Token", ErrType.GetErrorDesc(Run(server.AuthRealName(account, userId, "x", "110101200001010010", "张三"))));
                Assert.Equal("Anti_IDCard_CheckFailed", ErrType.GetErrorDesc(Run(server.AuthRealName(account, userId, token, "11010120000101001X", "张三"))));
                Assert.True(ErrType.IsSuccess(Run(server.AuthRealName(account, userId, token, "110101200001010010", "张三"))));

                // What a game server gets for the login: the account, not its password.
                DData verified = Run(server.VerifyLogin(ChannelHelper.FormatAccount(account, GameChannel.None), userId, token)).QueryData("user");
                Assert.Equal("110101200001010010", verified.QueryString("idCard"));
                Assert.Null(verified.QueryString("password"));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// BuildKey packs a main emblem id and a sub key into one int. GetConfig on the packed key
        /// still finds row 1460, and GetSubKey gives back the 7.
        /// </summary>
        [Fact]
        public void AStigmaKeyFindsTheEmblemRowOfItsMainKey()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (ConfigComponentHelper).Assembly);
            EmblemConfigCategory category = ComponentFactory.Create<ConfigComponent>().GetCategory<EmblemConfigCategory>("EmblemConfig");
            int key = EmblemEnsExtension.BuildKey(1460, 7);
            Assert.Equal(1460, category.GetConfig(key).Id);
            Assert.Equal(7, EmblemEnsExtension.GetSubKey(key));
        }

        /// <summary>
        /// A hero poetry level can be fought once the level before it is cleared, and a cleared
        /// level cannot be fought again.
        /// </summary>
        [Fact]
        public void AHeroPoetryLevelOpensOnlyOnceTheLevelBeforeItIsCleared()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (ConfigComponentHelper).Assembly);
            ComponentFactory.Create<ConfigComponent>();
            Player player = NewPlayer("hp", new DData());
            HeroPoetryLevelConfigCategory category = HeroPoetryLevelConfigCategory.Instance;

            Assert.True(category.Get(1).IsCanBattle(player));
            Assert.False(category.Get(2).IsCanBattle(player));
            // SetClearanceBit(1, 1, 1) marks level 1 as cleared, as level 1 closing and level 2
            // opening right after show.
            player.HeroPoetryInfo.SetClearanceBit(1, 1, 1);
            Assert.False(category.Get(1).IsCanBattle(player));
            Assert.True(category.Get(2).IsCanBattle(player));
            // A day's first level waits for the last level of the day before.
            Assert.False(category.Get(3).IsCanBattle(player));
            player.HeroPoetryInfo.SetClearanceBit(1, 1, 2);
            Assert.True(category.Get(3).IsCanBattle(player));
            // A bit set under one middle argument does not show under another: (1, 2, 1) is still
            // unset.
            Assert.False(player.HeroPoetryInfo.CheckClearanceBit(1, 2, 1));
        }
            /// <summary>
            /// Builds a player on a scene with fresh config tables, UnlockHelper and Game server
            /// options, for facts that run command classes directly. Settings is filled only when
            /// empty, so a Settings object left by an earlier fact is kept.
            /// </summary>
            private static Player ConfiguredPlayer(string guid, DData data)
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (ConfigComponentHelper).Assembly);
            // The unlock checks read the scene's tables (UnlockHelper).
            Game.Scene.RemoveComponent<ConfigComponent>();
            // Because the old component was removed just before, AddSingleton here always adds the
            // tables of this call.
            Game.Scene.AddSingleton<ConfigComponent>();
            ComponentFactory.Create<UnlockHelper>();
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "Game" });
            ETModel.App.Options.Settings ??= new Settings();
            return NewPlayer(guid, data);
        }

        /// <summary>
        /// The game server's config (its dist), which the data platform's calls name.
        /// </summary>
        private static void LoadGameServerConfig()
        {
            // The single server entry is a Game server of dist 1. The previous
            // ServerConfigComponent is removed first so this one takes its place.
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, @"{ ""Servers"": [ { ""AppId"": 1, ""AppType"": ""Game"", ""DistId"": 1 } ] }");
            Game.Scene.RemoveComponent<ServerConfigComponent>();
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
        }

        /// <summary>
        /// Runs a command under its own message id and pumps it, so a fact can create a command
        /// class directly without a CommandComponent.
        /// </summary>
        private static DData Exec(RoleCommand command, Player player, DData args)
        {
            return Run(command.Execute(player, command.GetMsgID(), args));
        }

        [Fact]
        public void ANewRolesLocksOpenWithItsFirstPassedLevelAndCastleLevelTwo()
        {
            Player player = ConfiguredPlayer("lk", new DData());
            ComponentFactory.Create<LevelHelper>();
            ComponentFactory.Create<SlotHelper>();
            // As PlayerComponent's load binds it.
            Role.TotalLevelCounter = (chapter, level, isCurrent) => SingleComponent<LevelHelper>.Instance.GetTotalLevelCount(chapter, level, isCurrent);
            PlayerProfileSystem.SetBattleChapter(player.Profile, 1, 1);

            // A win re-checks unlock type 4 (CMD_BALANCE_GAME): nothing opens before a level is passed.
            Assert.Null(SingleComponent<UnlockHelper>.Instance.GetUnlockList(player, 4));
            PlayerProfileSystem.SetBattleLevel(player.Profile, 2);
            Assert.Equal(new[] { 1, 13, 120, 166 }, SingleComponent<UnlockHelper>.Instance.GetUnlockList(player, 4).OrderBy(id => id));

            // Castle level 1 to 2 opens the team's first slots, not the third.
            player.RefreshSlotUnlock(1, 2);
            Assert.True(player.IsSlotUnlock(101) && player.IsSlotUnlock(102) && player.IsSlotUnlock(10000));
            Assert.False(player.IsSlotUnlock(103));
        }

        /// <summary>
        /// Puts heroes into the main team's slots 101 and 102 and takes them out again. Only those
        /// two slots are opened on the profile, so 103 stays locked for the refusal case.
        /// </summary>
        [Fact]
        public void AHeroGoesIntoATeamSlotAndOutAgainButTheLastGuardStays()
        {
            DData units = new DData();
            units[5L.UID()] = new DData("UnitId", 1201);
            units[6L.UID()] = new DData("UnitId", 1202);
            Player player = ConfiguredPlayer("t1", new DData("units", units));
            PlayerProfile.SlotFlagValue.Set(player.Profile, 101);
            PlayerProfile.SlotFlagValue.Set(player.Profile, 102);
            int main = TeamConfig.GetTeam(TeamType.Main);

            Assert.True(ErrType.IsSuccess(Exec(new CMD_TEAM_UNIT_UP(), player, new DData("id", main, "iid", 5L, "slot", 101))));
            Assert.True(ErrType.IsSuccess(Exec(new CMD_TEAM_UNIT_UP(), player, new DData("id", main, "iid", 6L, "slot", 102))));
            TeamEns team = player.GetTeam(main);
            Assert.Equal(101, team.GetSlot(5L));
            Assert.Equal(6L, team.GetUnit(102).IID);
            // A hero already in the slot can't go in again; a locked slot takes no one.
            Assert.Equal("Unit_Up_Same", ErrType.GetErrorDesc(Exec(new CMD_TEAM_UNIT_UP(), player, new DData("id", main, "iid", 5L, "slot", 101))));
            Assert.Equal("Unit_Slot_Lock", ErrType.GetErrorDesc(Exec(new CMD_TEAM_UNIT_UP(), player, new DData("id", main, "iid", 5L, "slot", 103))));

            Assert.True(ErrType.IsSuccess(Exec(new CMD_TEAM_UNIT_DOWN(), player, new DData("id", main, "iid", 6L))));
            Assert.False(team.HasUnit(6L));
            // After hero 6 leaves, hero 5 is the team's only one. Taking it down is refused with
            // Unit_GuardRequire, so the team keeps that hero.
            Assert.Equal("Unit_GuardRequire", ErrType.GetErrorDesc(Exec(new CMD_TEAM_UNIT_DOWN(), player, new DData("id", main, "iid", 5L))));
            Assert.True(team.HasUnit(5L));
        }

        /// <summary>
        /// With the PowerComponent the start adds on a game server, a hero put up in the role's team (the team the
        /// player's awake binds) raises the role's max power; taken down, it lowers the team's power, and the max stays.
        /// </summary>
        [Fact]
        public void AHeroPutUpInTheTeamRaisesTheRolesMaxPowerAndTakenDownLowersTheTeamsPower()
        {
            // Heroes 14005 and 14001 get iids 5 and 6. Their attributes come from the table
            // ShippedAttrs loads.
            DData units = new DData();
            units[5L.UID()] = new DData("UnitId", 14005);
            units[6L.UID()] = new DData("UnitId", 14001);
            Player player = ConfiguredPlayer("pw", new DData("units", units));
            PlayerProfile.SlotFlagValue.Set(player.Profile, 101);
            PlayerProfile.SlotFlagValue.Set(player.Profile, 102);
            ShippedAttrs attrs = new ShippedAttrs();
            // The attribute category is loaded through BeginInit and EndInit before the helpers
            // that read attributes are created.
            attrs.BeginInit();
            attrs.EndInit();
            ComponentFactory.Create<UnitHelper>();
            ComponentFactory.Create<PowerComponent>();
            try
            {
                // As the start's load binds the heroes' attributes and the player's awake the role's team.
                CharacterAttrLogic.Bind();
                player.Role.CultivateData.InitGroups(player.Role.CacheUnits.OnGroupChange, false);
                player.Role.Team.Awake(player.GetTeam(TeamType.STARTEAM));

                Assert.True(ErrType.IsSuccess(Exec(new CMD_TEAM_UNIT_UP(), player, new DData("id", 1, "iid", 5L, "slot", 101))));
                long first = player.Role.MaxPower;
                Assert.True(first > 0);
                Assert.True(ErrType.IsSuccess(Exec(new CMD_TEAM_UNIT_UP(), player, new DData("id", 1, "iid", 6L, "slot", 102))));
                long raised = player.Role.MaxPower;
                Assert.True(raised > first);

                Assert.True(ErrType.IsSuccess(Exec(new CMD_TEAM_UNIT_DOWN(), player, new DData("id", 1, "iid", 6L))));
                // Taking hero 6 down brings the team's total power back to the value it had with
                // hero 5 alone, while MaxPower keeps the higher mark reached with both.
                Assert.Equal((first, raised), (player.Role.Team.TotalPower.Power, player.Role.MaxPower));
            }
            finally
            {
                // These static actions are cleared so later facts do not call into this fact's
                // power objects.
                PowerModifiableValue.s_ChangeAction = null;
                PowerModifiableValue.s_ChangeUnitAction = null;
            }
        }

        // The heroes' attributes as the server ships them (the tests' own AttrConfig rows are another test's case).
        private class ShippedAttrs : AttrConfigCategory { public override string ConfigFile => "../../../../../002_ETHotfix/Config/" + base.ConfigFile; }

        [Fact]
        public void ABountyTaskTakesItsUnitsRunsItsTimeAndPaysOnceWhenSpedUpOrDone()
        {
            Player player = ConfiguredPlayer("b1", new DData("units", new DData(5L.UID(), new DData("UnitId", 1201))));
            // Task 7 uses config row 2 and task 8 uses row 1. The role starts with 25 diamonds,
            // short of the speed-up cost.
            RewardBoardEns task = (RewardBoardEns)player.RewardBoard.New(7L.UID(), new DData("cfg", 2));
            RewardBoardEns other = (RewardBoardEns)player.RewardBoard.New(8L.UID(), new DData("cfg", 1));
            player.Profile.Diamond = 25;

            Assert.Equal("RewardBoard_NoUnit", ErrType.GetErrorDesc(Exec(new CMD_RewardBoard_ACCEPT(), player, new DData("IID", 7L))));
            Assert.True(ErrType.IsSuccess(Exec(new CMD_RewardBoard_ACCEPT(), player, new DData("IID", 7L, "List", new[] { 5L }))));
            // Accepting with unit 5 starts the task's clock: row 2 runs for 7200 seconds from now.
            Assert.Equal(DateMgr.Game.Now + 7200, task.FinishTime);
            // A unit on a running task can't go on another.
            Assert.Equal("RewardBoard_Unit_Busy", ErrType.GetErrorDesc(Exec(new CMD_RewardBoard_ACCEPT(), player, new DData("IID", 8L, "List", new[] { 5L }))));
            // Nothing is complete yet.
            Assert.Equal("RewardBoard_Not_Exist", ErrType.GetErrorDesc(Exec(new CMD_REWARDBOARD_FINISH(), player, new DData())));

            // The speed-up costs the quality's diamonds (quality 3: 30), which the role lacks, then pays once.
            Assert.Equal("NotEnough_Diamond", ErrType.GetErrorDesc(Exec(new CMD_REWARDBOARD_SPEEDUP(), player, new DData("IID", 7L))));
            player.Profile.Diamond = 30;
            Assert.True(ErrType.IsSuccess(Exec(new CMD_REWARDBOARD_SPEEDUP(), player, new DData("IID", 7L))));
            // Spending 30 diamonds leaves 0, so the 100 the role then holds is what the task paid
            // out. The task is also gone, so a second speed-up finds nothing.
            Assert.Equal(100, player.Profile.Diamond);
            Assert.Null(player.RewardBoard.Get(7L));
            Assert.Equal("RewardBoard_Not_Exist", ErrType.GetErrorDesc(Exec(new CMD_REWARDBOARD_SPEEDUP(), player, new DData("IID", 7L))));

            // A task whose time has come completes free and its reward is taken by the finish.
            Assert.True(ErrType.IsSuccess(Exec(new CMD_RewardBoard_ACCEPT(), player, new DData("IID", 8L, "List", new[] { 5L }))));
            // Setting FinishTime to now makes task 8 complete. FINISH pays it, raising the
            // diamonds from 100 to 150, and a second FINISH finds nothing left.
            other.FinishTime = DateMgr.Game.Now;
            Assert.True(ErrType.IsSuccess(Exec(new CMD_REWARDBOARD_FINISH(), player, new DData())));
            Assert.Equal(150, player.Profile.Diamond);
            Assert.Equal("RewardBoard_Not_Exist", ErrType.GetErrorDesc(Exec(new CMD_REWARDBOARD_FINISH(), player, new DData())));
        }

        [Fact]
        public void ATrialStoreysRewardIsTakenOnce()
        {
            // Trial data with "st" = 2 lets the storey reward be taken: 40 diamonds the first time
            // and nothing on the second try.
            Player player = ConfiguredPlayer("tr", new DData("trial", new DData("st", 2)));

            Assert.True(ErrType.IsSuccess(Exec(new CMD_TRIAL_STOREY_REWARD(), player, new DData())));
            Assert.Equal(40, player.Profile.Diamond);
            Assert.Equal("Reward_Received", ErrType.GetErrorDesc(Exec(new CMD_TRIAL_STOREY_REWARD(), player, new DData())));
            Assert.Equal(40, player.Profile.Diamond);
        }
            [Fact]
        public void ALodesReceiptsAreFreeThenPaidUpToTheDaysCount()
        {
            // Lode 1 starts with an empty entry, so none of the day's receipts have been used.
            Player player = ConfiguredPlayer("l1", new DData("lode", new DData("1", new DData())));
            player.Profile.Diamond = 30;

            // One free receipt, then two paid ones at 20 diamonds; each gives the level's 100 gold.
            Assert.True(ErrType.IsSuccess(Exec(new CMD_LODE_RECEIVE(), player, new DData("id", 1))));
            Assert.Equal(30, player.Profile.Diamond);
            Assert.True(ErrType.IsSuccess(Exec(new CMD_LODE_RECEIVE(), player, new DData("id", 1))));
            // The paid receipt takes 20, leaving 30 − 20 = 10, which is too little for the next
            // one.
            Assert.Equal(10, player.Profile.Diamond);
            Assert.Equal("NotEnough_Diamond", ErrType.GetErrorDesc(Exec(new CMD_LODE_RECEIVE(), player, new DData("id", 1))));
            player.Profile.Diamond = 20;
            Assert.True(ErrType.IsSuccess(Exec(new CMD_LODE_RECEIVE(), player, new DData("id", 1))));
            // Three receipts, one free and two paid, give 3 × 100 = 300 gold. A fourth is refused
            // because the day's count is spent.
            Assert.Equal(300, player.Profile.Gold);
            Assert.Equal("Lode_Challage_AmountEmpty", ErrType.GetErrorDesc(Exec(new CMD_LODE_RECEIVE(), player, new DData("id", 1))));

            // A new day gives the receipts again.
            player.Lodes.UpdateDaily();
            Assert.True(ErrType.IsSuccess(Exec(new CMD_LODE_RECEIVE(), player, new DData("id", 1))));
            // The diamonds are at 0, so this new day's receipt is the free one, and it adds the
            // same 100 gold, for 400.
            Assert.Equal(400, player.Profile.Gold);
        }
            /// <summary>
            /// Refines emblem 5, of ClassId 1460, with item 2147, of which the role holds two.
            /// </summary>
            [Fact]
        public void AnEmblemIsRefinedALevelAtATimeForItsRowsItemUpToTheLastRow()
        {
            DData emblems = new DData();
            emblems[5L.UID()] = new DData("ClassId", 1460, "num", 1);
            DData items = new DData();
            items[9L.UID()] = new DData("ClassId", 2147, "num", 2);
            DData data = new DData();
            data[RedisConst.KEY_USER_EMBLEM] = emblems;
            data[RedisConst.KEY_USER_ITEM] = items;
            Player player = ConfiguredPlayer("em", data);
            ItemContainer.BindProxy = ItemContainerExtension.Bind;
            player.Role.Items.Awake();

            Assert.True(ErrType.IsSuccess(Exec(new CMD_EMBLEM_REFINE(), player, new DData("id", 5L))));
            Assert.Equal(1, player.Emblems.Get(5).Level);
            // Level 1 used one of the two items, leaving 1.
            Assert.Equal(1, player.GetItemNum(2147));
            // The second level takes two of the item.
            Assert.Equal("NotEnough_Item", ErrType.GetErrorDesc(Exec(new CMD_EMBLEM_REFINE(), player, new DData("id", 5L))));
            // Setting Amount to 2 gives exactly what the second level costs.
            player.Role.Items.GetItem(9L).Amount = 2;
            Assert.True(ErrType.IsSuccess(Exec(new CMD_EMBLEM_REFINE(), player, new DData("id", 5L))));
            Assert.Equal(2, player.Emblems.Get(5).Level);
            // Level 2 is the last row, so a third refine is refused with Emblem_MaxLevel.
            Assert.Equal("Emblem_MaxLevel", ErrType.GetErrorDesc(Exec(new CMD_EMBLEM_REFINE(), player, new DData("id", 5L))));
        }
            [Fact]
        public void AHeroCommentIsWrittenOnceLikedAndReadBackFromTheRolesOwnEntry()
        {
            // The role's only hero is unit 1201 at quality 14. The unit container is bound through
            // its static proxy before the comment commands run.
            Player player = ConfiguredPlayer("hc", new DData("units", new DData(5L.UID(), new DData("UnitId", 1201, "Q", 14))));
            ComponentFactory.Create<PlayerHelper>();
            ComponentFactory.Create<CollectionUtil>();
            UnitContainer.BindProxy = UnitContainerExtension.Bind;
            player.UnitContainer.Bind();
            // The server config supplies the dist id that the data platform calls carry.
            LoadGameServerConfig();

            // The data platform is off (no URL): the comment is kept on the role all the same.
            Assert.False(ErrType.IsSuccess(Exec(new CMD_HEROCOMMENT_COMMENT(), player, new DData("id", 1201, "p1", "nice"))));
            Assert.Equal("nice", player.Role.HeroComments.GetHeroComment(1201).Comment);
            Assert.Equal("Hero_Comment_Only_One", ErrType.GetErrorDesc(Exec(new CMD_HEROCOMMENT_COMMENT(), player, new DData("id", 1201, "p1", "again"))));

            // The first like sent with guid "hc" adds that guid to the comment's GoodGuids.
            Exec(new CMD_HEROCOMMENT_GOOD(), player, new DData("id", 1201, "guid", "hc"));
            Assert.Equal(new[] { "hc" }, player.Role.HeroComments.GetHeroComment(1201).GoodGuids);
            // Page 1 with "p1" true brings back the role's own entry under "p1", keyed by guid,
            // with the text at "p2" and the like count at "p3".
            DData page = Exec(new CMD_HEROCOMMENT_GET(), player, new DData("id", 1201, "page", 1, "p1", true));
            Assert.Equal("nice", page.QueryData("p1").QueryData("hc").QueryString("p2"));
            Assert.Equal(1, page.QueryData("p1").QueryData("hc").QueryInt("p3"));
            // A second like takes the first back.
            Exec(new CMD_HEROCOMMENT_GOOD(), player, new DData("id", 1201, "guid", "hc"));
            Assert.Empty(player.Role.HeroComments.GetHeroComment(1201).GoodGuids);
        }
            [Fact]
        public void AHookBattleStartedLostIsFinishedAtOnceWithoutWaitingOrRunning()
        {
            Player player = ConfiguredPlayer("hk", new DData());
            HookBattleEns hook = player.HookBattles.TryGet((int)BattleType.Normal);

            // Starting in the LoseOver state at level 3 finishes the hook at once. Null team data
            // and seed 7 are passed in, and no run is needed for the battle to end.
            hook.StartHookBattle(BattleState.LoseOver, 3, TeamType.Normal, null, new DData("seed", 7L)).GetResult();
            Assert.True(hook.IsFinish);
            Assert.Equal(3, hook.Level);
            Assert.Equal((int)BattleState.LoseOver, hook.State);
            // A lost battle is not settled again.
            Assert.True(ErrType.IsSuccess(hook.ContinueHookBattle(1f).GetResult()));
            Assert.Equal((int)BattleState.LoseOver, hook.State);
        }
            [Fact]
        public void HeroCommentsGoToTheDataPlatformAndComeBackRankedByTheirLikesWithTheScore()
        {
            Player writer = ConfiguredPlayer("hw", new DData("units", new DData(5L.UID(), new DData("UnitId", 1202, "Q", 14))));
            Player reader = NewPlayer("hr", new DData());
            ComponentFactory.Create<PlayerHelper>();
            ComponentFactory.Create<CollectionUtil>();
            UnitContainer.BindProxy = UnitContainerExtension.Bind;
            writer.UnitContainer.Bind();
            LoadGameServerConfig();
            // DataPlatform.Program.Start(0) starts a local data platform and returns its URL. The
            // URL goes into the settings so the comment commands reach it, and it is cleared in
            // finally.
            ETModel.App.Options.Settings.DataAcquisitionUrl = DataPlatform.Program.Start(0);
            try
            {
                Assert.True(ErrType.IsSuccess(Exec(new CMD_HEROCOMMENT_SCORE(), writer, new DData("id", 1202, "score", 80))));
                Assert.True(ErrType.IsSuccess(Exec(new CMD_HEROCOMMENT_COMMENT(), writer, new DData("id", 1202, "p1", "strong"))));
                // GOOD answers with the change in likes in "p1": 1 for the first like, and -1 when
                // a second one takes it back.
                Assert.Equal(1, Exec(new CMD_HEROCOMMENT_GOOD(), reader, new DData("id", 1202, "guid", "hw")).QueryInt("p1"));

                DData page = Exec(new CMD_HEROCOMMENT_GET(), reader, new DData("id", 1202, "page", 1));
                // A page read by another role carries the hero's score, 80, and the comments under
                // "p2", keyed by the writer's guid.
                Assert.Equal(80, page.QueryInt("score"));
                Assert.Equal("strong", page.QueryData("p2").QueryData("hw").QueryString("p2"));
                Assert.Equal(1, page.QueryData("p2").QueryData("hw").QueryInt("p3"));
                // The like taken back leaves the comment with none.
                Assert.Equal(-1, Exec(new CMD_HEROCOMMENT_GOOD(), reader, new DData("id", 1202, "guid", "hw")).QueryInt("p1"));
                page = Exec(new CMD_HEROCOMMENT_GET(), reader, new DData("id", 1202, "page", 1));
                Assert.Equal(0, page.QueryData("p2").QueryData("hw").QueryInt("p3"));
                // The writer's own entry, read first, is on the page too.
                page = Exec(new CMD_HEROCOMMENT_GET(), writer, new DData("id", 1202, "page", 1, "p1", true));
                Assert.Equal("strong", page.QueryData("p1").QueryData("hw").QueryString("p2"));
            }
            finally
            {
                ETModel.App.Options.Settings.DataAcquisitionUrl = null;
            }
        }
    }
}

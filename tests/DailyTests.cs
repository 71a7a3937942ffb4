/*
 * Drives role commands end to end against a freshly built Game scene and checks both the reply and
 * the role's state afterwards. Each test calls Start or StartOn to close the scene and rebuild it
 * from a temporary settings file. It then builds in-memory players with NewPlayer and dispatches
 * commands by message id through Run. Run pumps each command's ETTask to the end on the test's
 * thread, so every assertion sees finished work. Tests that pass redis roles share a local redis,
 * so they build guids and legion names from IdGenerater or a new Guid to keep their keys apart
 * between runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A new role's first day: each group of player commands through the role's own command classes,
    /// on the config that ships in 002_ETHotfix/Config, with one mistake of the group.
    /// </summary>
    public class DailyTests
    {
        /// <summary>
        /// A fresh scene of a Game server (its redis roles, when given, on the local redis, db 7) with
        /// the shipped config and the helpers the commands read.
        /// </summary>
        private static CommandComponent Start(params string[] redisTypes)
        {
            // An empty entry leaves the server's settings with only the fields StartOn always
            // writes.
            return StartOn("", redisTypes);
        }

        /// <summary>
        /// As Start, with more of the server's settings entry (its inner address).
        /// </summary>
        private static CommandComponent StartOn(string entry, params string[] redisTypes)
        {
            // The parts' awake loads go on on this thread, as the frame loop runs them (not on redis's threads beside the test).
            System.Threading.SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            // ServerConfigComponent.Load takes a path, so the settings go through a temporary
            // file. The file is deleted as soon as Load returns, so everything needed from it has
            // to be read by then.
            string settings = Path.GetTempFileName();
            string redis = string.Join(", ", redisTypes.Select(type => $@"{{ ""AppId"": 1, ""Type"": ""{type}"", ""Host"": ""127.0.0.1"", ""Port"": 6380, ""DbNo"": 7 }}"));
            // Doubled braces are literal braces in this interpolated verbatim string. The entry is
            // spliced straight after OpenTime, so a non-empty entry must begin with a comma, as
            // the friend test's `, "InnerAddress": "..."` does. OpenTime is the game clock's
            // current value.
            File.WriteAllText(settings, $@"{{ ""Servers"": [ {{ ""AppId"": 1, ""AppType"": ""Game"", ""DistId"": 1, ""OpenTime"": {DateMgr.Game.Now}{entry} }} ], ""Redis"": [ {redis} ] }}");
            // The scene is read and then closed, so the singletons below are added only after
            // whatever an earlier test left has been closed.
            _ = Game.Scene;
            Game.Close();
            // The model assembly is registered before the hotfix assembly, which holds
            // CommandComponent and the command classes, is added to the event system under
            // "ETHotfix".
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            // The arguments name appId 1 and type Game, which matches the only server entry
            // written to the settings above.
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "Game" });
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            // Tests without redis roles run with no RedisComponent at all.
            if (redisTypes.Length > 0)
            {
                Game.Scene.AddSingleton<RedisComponent>();
            }
            Game.Scene.AddSingleton<ConfigComponent>();
            // These helpers come from ComponentFactory rather than being added to the scene.
            // CommandComponent is created last and returned, and each test disposes it at its end.
            ComponentFactory.Create<PlayerHelper>();
            ComponentFactory.Create<UnlockHelper>();
            ComponentFactory.Create<ItemHelper>();
            ComponentFactory.Create<RoleComponent>();
            return ComponentFactory.Create<CommandComponent>();
        }

        /// <summary>
        /// The role is built from an empty DData, so each test starts with no items, currencies or
        /// units. The player is not added to any PlayerComponent; the tests that need that do it
        /// themselves.
        /// </summary>
        private static Player NewPlayer(string guid)
        {
            Player player = new Player { Id = guid.UID(), Guid = guid };
            player.Role = new Role(player, new DData());
            player.Role.Items.Awake(); // the bag's and the units' indexes, as the login's Role.Awake binds them
            player.Role.UnitContainer.Awake();
            return player;
        }

        /// <summary>
        /// The master's new legion of that name, which the member joins, each by its command (the master holds its price).
        /// </summary>
        private static string NewLegion(CommandComponent commands, Player master, Player member, string name)
        {
            // Both roles get the two legion unlocks before either command runs. The caller must
            // already have given the master its diamonds: the callers give 100, or 600 where a
            // rename follows.
            foreach (Player player in new[] { master, member })
            {
                player.Role.SetUnlock(FunctionType.Legion);
                player.Role.SetUnlock(FunctionType.LegionCreate);
            }
            Assert.True(ErrType.IsSuccess(Run(commands, master, MSGID.CMD_LEGION_CREATE, new DData("name", name, "icon", 1))));
            // The member applies with join set to true, naming this server's DistId and the
            // master's legion guid. A legion without authorization takes the joiner at once, so
            // the member is in the legion when this returns.
            Assert.True(ErrType.IsSuccess(Run(commands, member, MSGID.CMD_LEGION_APPLY_JOIN, new DData("dist", ETModel.App.DistId, "id", master.Role.Legion.Guid, "join", true))));
            // The guid is returned so that callers can look the legion up through
            // LegionComponent.GetLegion.
            return master.Role.Legion.Guid;
        }

        /// <summary>
        /// The message id has to be registered in CommandComponent, or the assertion fails. A
        /// command that refuses does not throw: it returns a DData that carries an error code,
        /// which Error reads.
        /// </summary>
        private static DData Run(CommandComponent commands, Player player, ushort msgId, DData args)
        {
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(msgId, ref command));
            ETTask<DData> task = command.Execute(player, msgId, args);
            // The assertion requires the pump to report that the task has finished, so GetResult
            // never reads an unfinished task.
            Assert.True(Frames.Pump(task));
            return task.GetResult();
        }

        /// <summary>
        /// Reads the error code that a refused command puts under ResponseUtil.ErrorKey, such as
        /// "Name_NotNull" or "NotEnough_Gold".
        /// </summary>
        private static string Error(DData result)
        {
            return result.QueryString(ResponseUtil.ErrorKey);
        }

        [Fact]
        public void ATeamIsCreatedNamedAndSetToFightAutoButAnEmptyNameIsRefused()
        {
            CommandComponent commands = Start();
            Player player = NewPlayer("dteam");

            // Command 3004 creates the team of TeamType.Team1. TeamConfig then gives the team
            // number that the later commands address it by.
            Assert.True(ErrType.IsSuccess(Run(commands, player, 3004, new DData("teamType", (int) TeamType.Team1))));
            int no = TeamConfig.GetTeam(TeamType.Team1);
            Assert.NotNull(player.Role.Teams.Get(no));
            Assert.True(ErrType.IsSuccess(Run(commands, player, 3007, new DData("id", no, "name", "Alpha"))));
            Assert.Equal("Alpha", player.Role.Teams.Get(no).Name);
            // The refused rename must leave the earlier name in place; the next assertion checks
            // that nothing changed.
            Assert.Equal("Name_NotNull", Error(Run(commands, player, 3007, new DData("id", no, "name", ""))));
            Assert.Equal("Alpha", player.Role.Teams.Get(no).Name);

            DData auto = new DData();
            // The command takes two parallel lists, where index i of types pairs with index i of
            // values. Here tactic 1 is switched on.
            auto.Set("types", new List<int> { 1 });
            auto.Set("values", new List<bool> { true });
            Assert.True(ErrType.IsSuccess(Run(commands, player, OperatorCode.CMD_SETFIGHTAUTO, auto)));
            Assert.True(player.Role.Profile.GetTactics(1));
            commands.Dispose();
        }

        [Fact]
        public void GoldBuysFromTheDailyShopRefreshesItAndABoxOpensButNotWithoutGoldOrTheItem()
        {
            CommandComponent commands = Start();
            // The shop has to be entered with OnEnterWorld before buying, so that the role has its
            // shop state when command 4301 reads it.
            ShopComponent shops = ComponentFactory.Create<ShopComponent>();
            Player player = NewPlayer("dshop");
            shops.OnEnterWorld(player.Role);

            DData buy = new DData("id", 1, "goodsId", 1, "itemId", 3102, "num", 1);
            // The role starts with no gold, so the first buy is refused and no item is granted.
            Assert.Equal("NotEnough_Gold", Error(Run(commands, player, 4301, buy)));
            Assert.Equal(0, player.Role.GetItemNum(3102));
            Assert.True(ErrType.IsSuccess(Run(commands, player, 1002, new DData("num", 100))));
            Assert.True(ErrType.IsSuccess(Run(commands, player, 4301, buy)));
            Assert.Equal(1, player.Role.GetItemNum(3102));
            // The figures fit 100 gold from command 1002 and goods costing 10: 100 - 10 = 90. The
            // refresh by 4302 then takes another 10, leaving 80.
            Assert.Equal(90, player.Role.Profile.Gold);
            Assert.True(ErrType.IsSuccess(Run(commands, player, 4302, new DData("id", 1))));
            Assert.Equal(80, player.Role.Profile.Gold);

            DData use = new DData();
            // Command 4104 takes parallel lists of item ids and counts. It is tried once without
            // the item and then again after AddItem.
            use.Set("items", new List<int> { 3101 });
            use.Set("nums", new List<int> { 1 });
            Assert.Equal("NotEnough_Item", Error(Run(commands, player, 4104, use)));
            player.Role.AddItem(3101, 1, "test");
            Assert.True(ErrType.IsSuccess(Run(commands, player, 4104, use)));
            Assert.Equal(0, player.Role.GetItemNum(3101));
            // The bag holds 3: the 1 bought earlier plus 2 from the opened item, which is itself
            // used up.
            Assert.Equal(3, player.Role.GetItemNum(3102));
            Assert.Equal(1, player.Role.GetItemNum(1071));
            shops.Dispose();
            commands.Dispose();
        }

        [Fact]
        public void ATutorialIsDoneTheDailyTaskAndItsActivityRewardAndTheOnlineRewardAreClaimedOnce()
        {
            CommandComponent commands = Start();
            // TutorialMgr must exist before the tutorial command runs, because the later check
            // reads its key through TutorialMgr.Instance.
            ComponentFactory.Create<TutorialMgr>();
            Player player = NewPlayer("dtask");
            player.Role.SetUnlock(2);
            player.Role.SetUnlock((int) UnlockID.Online);

            // An unknown tutorial key is refused with Data_Error before the known key is marked
            // done.
            Assert.Equal("Data_Error", Error(Run(commands, player, OperatorCode.CMD_TUTORIAL_DONE, new DData("key", "NoSuchTutorial"))));
            Assert.True(ErrType.IsSuccess(Run(commands, player, OperatorCode.CMD_TUTORIAL_DONE, new DData("key", "FirstBattle"))));
            Assert.True(player.Profile.GetTutorialFinish(TutorialMgr.Instance.GetTypeKey("FirstBattle")));

            player.Role.AddDailyTaskProg(3); // a shop purchase
            // Once the progress is added, command 6071 with id 1 succeeds and raises the daily
            // activity to 20.
            Assert.True(ErrType.IsSuccess(Run(commands, player, 6071, new DData("id", 1))));
            Assert.Equal(20, player.Role.Daily.Active);
            Assert.True(ErrType.IsSuccess(Run(commands, player, 6072, new DData())));
            Assert.Equal(1, player.Role.GetItemNum(1071));
            // A second claim by 6072 is refused, and the count of 1071 stays at 1, so the reward
            // is paid only once.
            Assert.Equal("Data_Error", Error(Run(commands, player, 6072, new DData())));
            Assert.Equal(1, player.Role.GetItemNum(1071));

            // Setting the start 60 back on DateMgr's game clock lets the online reward be claimed
            // at once. Both calls succeed, but the bag gains a single 3102.
            player.Profile.OnlineRewardStartTime = DateMgr.Game.Now - 60;
            Assert.True(ErrType.IsSuccess(Run(commands, player, 8450, new DData())));
            Assert.True(ErrType.IsSuccess(Run(commands, player, 8450, new DData())));
            Assert.Equal(1, player.Role.GetItemNum(3102));
            commands.Dispose();
        }

        [Fact]
        public void ALadderTicketBoughtForDiamondsIsAnItemTheRoleHolds()
        {
            CommandComponent commands = Start();
            Player player = NewPlayer("dladder");
            // Exactly 50 diamonds are given. The purchase by LADDER_CHALLENGE_BUY leaves 0 and one
            // item 1217, so one ticket costs all 50.
            player.Role.GiveBonus(ItemType.Diamond, 2, 50, "test");

            Assert.True(ErrType.IsSuccess(Run(commands, player, MSGID.LADDER_CHALLENGE_BUY, new DData("Amount", 1))));
            Assert.Equal(1, player.Role.GetItemNum(1217));
            Assert.Equal(0, player.Role.Profile.Diamond);
            commands.Dispose();
        }

        [Fact]
        public void AnOperatorsMailIsListedReadAndItsAttachmentLandsInTheBagOnce()
        {
            // The "User" redis role backs the mailbox. The random suffix on the guid gives each
            // run an empty mailbox, so the later Single finds just this mail.
            CommandComponent commands = Start("User");
            MailComponent mails = Game.Scene.AddSingleton<MailComponent>();
            Player player = NewPlayer("dmail" + System.Guid.NewGuid().ToString("N"));
            // gm.SendPersonal(guid, "Welcome", "A ration", new[] { 3102, 2 }), to a list of one
            mails.WriteMail(new[] { player.Guid }, Mail.Personal.Create("Welcome", "A ration").SetType(9).SetAttach(BonusInfos.ToBonus(new[] { 3102, 2 }), "GM").Export(), false);
            DData list = null;
            // The mail is written in the background, so the test polls with WaitMail and pumps
            // until it returns. The single key of "data" is the mail's iid.
            Assert.True(Frames.Pump(WaitMail(commands, player, result => list = result)));
            long iid = long.Parse(list.QueryData("data").Keys.Single());

            // Commands 2204 and 2205 both address the mail by its iid. After them the bag holds
            // the attached 2 of 3102, and the stored mail reads as read.
            Assert.True(ErrType.IsSuccess(Run(commands, player, 2204, new DData("iid", iid))));
            Assert.True(ErrType.IsSuccess(Run(commands, player, 2205, new DData("iid", iid))));
            Assert.Equal(2, player.Role.GetItemNum(3102));
            // A repeated 2205 reports "Mail_Attach_Readed" under "msg" rather than under the error
            // key, and the item count stays at 2.
            Assert.Equal("Mail_Attach_Readed", Run(commands, player, 2205, new DData("iid", iid)).QueryString("msg"));
            Assert.Equal(2, player.Role.GetItemNum(3102));
            ETTask<MailData> read = mails.GetMailAsync(player.Guid, iid);
            Assert.True(Frames.Pump(read));
            Assert.True(read.GetResult().IsRead);
            commands.Dispose();
        }

        /// <summary>
        /// Refreshes the mailbox until the mail written in the background is there.
        /// </summary>
        private static async ETTask WaitMail(CommandComponent commands, Player player, System.Action<DData> found)
        {
            RoleCommand command = null;
            // The lookup's result is not checked here. Each round asks command 2202 for the whole
            // mailbox with version 0.
            commands.TryGetValue(2202, ref command);
            // The loop has no exit other than the mail arriving. Between tries it waits 10 on
            // TimerComponent, so the write running beside it gets time to land.
            while (true)
            {
                DData result = await command.Execute(player, 2202, new DData("version", 0));
                if (result.QueryData("data") != null)
                {
                    found(result);
                    return;
                }
                await SingleComponent<TimerComponent>.Instance.WaitAsync(10);
            }
        }

        [Fact]
        public void ATutorialHeroIsGotLockedLeveledWithGoldAndExpAndRaisedByASecondCopy()
        {
            CommandComponent commands = Start();
            // CollectionUtil and UnitHelper must exist before the unit commands run.
            ComponentFactory.Create<CollectionUtil>();
            ComponentFactory.Create<UnitHelper>();
            Player player = NewPlayer("dhero");

            DData get = new DData("type", "Tutorial", "id", 14005, "tutorialType", "DollyAfter");
            Assert.True(ErrType.IsSuccess(Run(commands, player, OperatorCode.CMD_UNIT_GET, get)));
            // Repeating the same tutorial grant is refused with Data_Error, so Single below finds
            // exactly one unit 14005.
            Assert.Equal("Data_Error", Error(Run(commands, player, OperatorCode.CMD_UNIT_GET, get)));
            long iid = player.GetUnitList(14005).Single();
            Assert.True(ErrType.IsSuccess(Run(commands, player, RoleMsg.ID_UNIT_LOCK, new DData("iid", iid))));
            Assert.True(player.GetUnit(iid).Lock);

            DData levelUp = new DData("iid", iid, "lv", 1);
            // With no gold the level-up by one is refused, and the unit stays at level 1.
            Assert.Equal("NotEnough_Gold", Error(Run(commands, player, RoleMsg.ID_UNIT_LEVELUP, levelUp)));
            Assert.Equal(1, player.GetUnit(iid).Level);
            player.Role.GiveBonus(ItemType.Gold, 1, 100, "test");
            player.Role.GiveBonus(ItemType.UnitExp, 4, 100, "test");
            Assert.True(ErrType.IsSuccess(Run(commands, player, RoleMsg.ID_UNIT_LEVELUP, levelUp)));
            Assert.Equal(2, player.GetUnit(iid).Level);
            // After 100 gold and 100 unit exp the unit reaches level 2 with 90 gold left, so one
            // level costs 10 gold here.
            Assert.Equal(90, player.Role.Profile.Gold);

            player.Role.AddUnit(14005, 1, "test");
            // AddUnit gives a second 14005. It is picked out as the id that is not the original
            // unit.
            long copy = player.GetUnitList(14005).Single(id => id != iid);
            DData mat = new DData();
            // The material DData lists unit iids under "0list". Raising the quality consumes the
            // copy, and the unit reaches quality 6.
            mat.Set("0list", new List<long> { copy });
            Assert.True(ErrType.IsSuccess(Run(commands, player, RoleMsg.ID_UNIT_QUALITY, new DData("iid", iid, "mat", mat))));
            Assert.Equal(6, player.GetUnit(iid).Quality);
            Assert.False(player.ContainsUnit(copy));
            commands.Dispose();
        }

        [Fact]
        public void ANormalDrawGivesAGreenHeroAndARelicDrawARelicForItsTicketButNotWithoutTokens()
        {
            CommandComponent commands = Start("User"); // the relic's reminder
            ComponentFactory.Create<CollectionUtil>();
            ComponentFactory.Create<UnitHelper>();
            // DrawHelper must exist before command 6058 runs, together with CollectionUtil and
            // UnitHelper.
            ComponentFactory.Create<DrawHelper>();
            Game.Scene.AddSingleton<PlayerComponent>(); // the server horn of a relic
            Player player = NewPlayer("ddraw");
            player.Role.AddItem(1071, 1, "test");

            // A draw of 10 is refused with Draw_NotEnough_Token while the role holds a single
            // 1071. The count is unchanged afterwards, so the refused draw took nothing.
            Assert.Equal("Draw_NotEnough_Token", Error(Run(commands, player, 6058, new DData("num", 10))));
            Assert.Equal(1, player.Role.GetItemNum(1071));
            DData result = Run(commands, player, 6058, new DData("num", 1));
            // The reply's text is passed as the assertion's message, so a failed draw shows what
            // the command returned.
            Assert.True(ErrType.IsSuccess(result), result.ToString());
            Assert.Equal(14001, ((UnitEns) player.Role.UnitContainer.Values.Single()).UnitId); // a first draw is green

            // Command 1771 is refused with NotEnough_Item until item 1033 is added. After the draw
            // the 1033 is used up.
            Assert.Equal("NotEnough_Item", Error(Run(commands, player, 1771, new DData("times", 1))));
            player.Role.AddItem(1033, 1, "test");
            DData relic = Run(commands, player, 1771, new DData("times", 1));
            Assert.Equal(new[] { 6634 }, relic.QueryIntArray("list")); // a first relic draw's relic
            Assert.True(player.Role.HasRelic(6634));
            player.UpdateRelic(); // the next login's reminders (Player.Awake) read the relic's level
            Assert.Equal(0, player.Role.GetItemNum(1033));
            commands.Dispose();
        }

        [Fact]
        public void ALegionIsCreatedFoundAppliedToJoinedAndQuitByASecondRoleButNotCreatedWithoutDiamonds()
        {
            // "Common" and "User" give the redis roles that the legion and the role saves use. The
            // tag makes the guids and the legion name unique in the shared redis; the name takes
            // the tag's last 6 characters.
            CommandComponent commands = Start("Common", "User");
            Game.Scene.AddSingleton<PlayerComponent>();
            LegionComponent legions = Game.Scene.AddSingleton<LegionComponent>();
            string tag = IdGenerater.GenerateId().ToString();
            Player first = NewPlayer("dleg1" + tag), second = NewPlayer("dleg2" + tag);
            foreach (Player player in new[] { first, second })
            {
                player.Role.SetUnlock(FunctionType.Legion);
                player.Role.SetUnlock(FunctionType.LegionCreate);
            }

            DData create = new DData("name", "Legion" + tag.Substring(tag.Length - 6), "icon", 1);
            // The refused creation leaves the role outside any legion. After 100 diamonds the
            // creation succeeds and leaves 0, so a legion costs 100.
            Assert.Equal("NotEnough_Diamond", Error(Run(commands, first, MSGID.CMD_LEGION_CREATE, create)));
            Assert.False(first.Role.Legion.IsJoin);
            first.Role.GiveBonus(ItemType.Diamond, 2, 100, "test");
            Assert.True(ErrType.IsSuccess(Run(commands, first, MSGID.CMD_LEGION_CREATE, create)));
            Assert.True(first.Role.Legion.IsJoin);
            Assert.Equal(0, first.Role.Profile.Diamond);

            DData found = Run(commands, second, MSGID.CMD_LEGION_SEARCH, new DData());
            // The search run by the second role must list the first role's new legion, matched by
            // its guid.
            Assert.Contains(found.QueryArray<LegionFigure>("list", false), figure => figure.Guid == first.Role.Legion.Guid);
            DData apply = new DData("dist", ETModel.App.DistId, "id", first.Role.Legion.Guid, "join", false);
            // With join false the second role only applies, so the legion records it as an
            // applicant and not yet as a member.
            Assert.True(ErrType.IsSuccess(Run(commands, second, MSGID.CMD_LEGION_APPLY_JOIN, apply)));
            Legion legion = legions.GetLegion(first.Role.Legion.Guid);
            Assert.True(legion.IsApplicant(second.Guid));
            // The master's agreement reaches the applicant's server over the zone (by hand); a legion without authorization takes a joiner at once.
            apply.Set("join", true);
            Assert.True(ErrType.IsSuccess(Run(commands, second, MSGID.CMD_LEGION_APPLY_JOIN, apply)));
            Assert.True(legion.IsMember(second.Guid));
            Assert.True(second.Role.Legion.IsJoin);
            // The role is saved first and the legion after it, before the quit changes both.
            Assert.True(Frames.Pump(second.Role.FlushAsync())); // saved as a member
            Game.LateUpdate(); // the legion too
            Game.Scene.AddSingleton<InnerCommandComponent>();
            Game.Scene.AddSingleton<WildRoarComponent>(); // a quitter leaves the legion's wild roar
            Assert.True(ErrType.IsSuccess(Run(commands, second, MSGID.CMD_LEGION_QUIT, new DData())));
            Assert.False(legion.IsMember(second.Guid));
            // Quitting a second time is refused with Legion_NotJoin.
            Assert.Equal("Legion_NotJoin", Error(Run(commands, second, MSGID.CMD_LEGION_QUIT, new DData())));
            // Saved again, the stored role has left too (what the next login reads).
            Assert.True(Frames.Pump(second.Role.FlushAsync()));
            // The role's legion part is stored under its guid with "leg". After the quit and the
            // save it holds no "id".
            ETTask<DData> stored = Redis.USER.LoadDDataAsync(RedisConst.GenerateKey(second.Guid, "leg"));
            Assert.True(Frames.Pump(stored));
            Assert.Null(stored.GetResult().QueryString("id"));
            // The frame's end saves the legion (what the next start reads back), its member gone.
            Game.LateUpdate();
            Assert.True(Frames.Pump(SingleComponent<TimerComponent>.Instance.WaitAsync(100))); // the save's deletes, then its writes
            ETTask<DData> saved = Database.Instance.LoadLegionDataAsync(legion.Guid);
            Assert.True(Frames.Pump(saved));
            // Only the master's guid remains among the saved members.
            Assert.Equal(new[] { first.Guid }, saved.GetResult().QueryData(RedisConst.KEY_LEGION_MEMBERS).Keys);
            commands.Dispose();
        }

        [Fact]
        public void ActivityPointsGivenToAMemberCountOnItsLegion()
        {
            CommandComponent commands = Start("Common", "User");
            Game.Scene.AddSingleton<PlayerComponent>();
            LegionComponent legions = Game.Scene.AddSingleton<LegionComponent>();
            string tag = IdGenerater.GenerateId().ToString();
            Player player = NewPlayer("dlga" + tag);
            player.Role.SetUnlock(FunctionType.Legion);
            player.Role.SetUnlock(FunctionType.LegionCreate);
            player.Role.GiveBonus(ItemType.Diamond, 2, 100, "test");
            // The role needs a legion before its activity can count there, so it creates one with
            // the 100 diamonds given just above.
            Assert.True(ErrType.IsSuccess(Run(commands, player, MSGID.CMD_LEGION_CREATE, new DData("name", "La" + tag.Substring(tag.Length - 6), "icon", 1))));

            player.Role.GiveBonus(ItemConstId.Activity, 101, "GM"); // as gm.GiveBonus("<guid>", 6, 101)
            Legion legion = legions.GetLegion(player.Role.Legion.Guid);
            // The 101 points reach the legion's TodayActive without any command being run.
            Assert.Equal(101, legion.Profile.TodayActive);

            legion.Daily.Day -= 1; // the game day's turn moves them to yesterday's
            Game.EventSystem.Run("Daily");
            // The "Daily" event runs only after the day is set back. The 101 then shows as
            // YesterdayActive.
            Assert.Equal(101, legion.Profile.YesterdayActive);
            commands.Dispose();
        }

        [Fact]
        public void ALegionIsRenamedAndAMemberKickedOutByItsMasterButNotRenamedByTheMemberAndItsFiguresReachTheZoneByInnerId()
        {
            CommandComponent commands = Start("Common", "User");
            PlayerComponent players = Game.Scene.AddSingleton<PlayerComponent>();
            Game.Scene.AddSingleton<InnerCommandComponent>();
            Game.Scene.AddSingleton<WildRoarComponent>(); // a kicked member leaves the legion's wild roar
            LegionComponent legions = Game.Scene.AddSingleton<LegionComponent>();
            string tag = IdGenerater.GenerateId().ToString();
            // The member's guid names this server, where the kick's push to it is kept.
            Player master = NewPlayer("dlgm1" + tag), member = NewPlayer(RadixHelper.UID(IdGenerater.GenerateId()));
            master.Role.GiveBonus(ItemType.Diamond, 2, 600, "test");
            Legion legion = legions.GetLegion(NewLegion(commands, master, member, "Lm" + tag.Substring(tag.Length - 6)));

            string name = "Ln" + tag.Substring(tag.Length - 6);
            // A member's rename is refused with Legion_Privilege_Limit; the master's rename of the
            // same name succeeds.
            Assert.Equal("Legion_Privilege_Limit", Error(Run(commands, member, MSGID.CMD_LEGION_RENAME, new DData("name", name))));
            Assert.True(ErrType.IsSuccess(Run(commands, master, MSGID.CMD_LEGION_RENAME, new DData("name", name))));
            Assert.Equal(name, legion.Name);
            Assert.Equal(0, master.Role.Profile.Diamond); // 100 for the legion, 500 for its new name

            Assert.True(ErrType.IsSuccess(Run(commands, master, MSGID.CMD_LEGION_KICKOUT, new DData("target", member.Guid))));
            // The legion drops the member at once. The member's own role leaves only once the kept
            // push is processed below.
            Assert.False(legion.IsMember(member.Guid));
            Assert.True(Frames.Pump(SingleComponent<TimerComponent>.Instance.WaitAsync(100))); // the push is kept
            Assert.True(Frames.Pump(players.ProcessPush(member.Role))); // as the member's next login runs it
            Assert.False(member.Role.Legion.IsJoin);
            // Kicking a role that is no longer in the legion is refused with Legion_OtherNotJoin.
            Assert.Equal("Legion_OtherNotJoin", Error(Run(commands, master, MSGID.CMD_LEGION_KICKOUT, new DData("target", member.Guid))));

            // The zone loads this server's legion figures through inner command 7018.
            Assert.True(InnerCommandComponent.Instance.TryGetValue(IMSGID.CMD_CS2G_LOAD_LEGION_FIGURES, out AInnerCommand load));
            // The inner command is handed an empty DData. Its reply is keyed by legion guid, and
            // this legion shows the new name and a count of 1, which is the master alone.
            ETTask<DData> figures = load.Handle(new DData());
            Assert.True(Frames.Pump(figures));
            DData figure = figures.GetResult().QueryData(legion.Guid);
            Assert.Equal(name, figure.QueryString("name"));
            Assert.Equal(1, figure.QueryInt("count"));
            commands.Dispose();
        }

        [Fact]
        public void TheMembersOfADissolvedLegionAreOutOfItAtTheirNextLoad()
        {
            CommandComponent commands = Start("Common", "User");
            PlayerComponent players = Game.Scene.AddSingleton<PlayerComponent>();
            LegionComponent legions = Game.Scene.AddSingleton<LegionComponent>();
            string tag = IdGenerater.GenerateId().ToString();
            // Their guids name this server, where the dissolve's pushes to them are kept.
            Player master = NewPlayer(RadixHelper.UID(IdGenerater.GenerateId())), member = NewPlayer(RadixHelper.UID(IdGenerater.GenerateId()));
            // Only the master is given diamonds, the 100 that NewLegion's creation costs.
            master.Role.GiveBonus(ItemType.Diamond, 2, 100, "test");
            Legion legion = legions.GetLegion(NewLegion(commands, master, member, "Ld" + tag.Substring(tag.Length - 6)));

            // The dissolve, as LegionSystem.Scan's of an abandoned legion runs it.
            object dismiss = typeof (LegionSystem).GetMethod("Dismiss", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { legions, legion });
            Assert.True(Frames.Pump((ETTask) dismiss));
            Assert.True(Frames.Pump(SingleComponent<TimerComponent>.Instance.WaitAsync(100))); // the push is kept
            Assert.True(Frames.Pump(players.ProcessPush(member.Role))); // as the member's next login runs it
            // Only after its push is processed does the member's role stop showing the legion.
            Assert.False(member.Role.Legion.IsJoin);
            commands.Dispose();
        }

        [Fact]
        public void AMemberCannotImpeachAMasterWhoIsOnline()
        {
            CommandComponent commands = Start("Common", "User");
            // These singletons are added before the session's login, which runs on this scene.
            Game.Scene.AddSingleton<PlayerComponent>();
            Game.Scene.AddSingleton<FigureComponent>();
            Game.Scene.AddSingleton<ChannelComponent>();
            Game.Scene.AddSingleton<PlayerSessionComponent>();
            Game.Scene.AddSingleton<DailyBossComponent>();
            LegionComponent legions = Game.Scene.AddSingleton<LegionComponent>();
            string tag = IdGenerater.GenerateId().ToString();
            Player master = NewPlayer("dlim1" + tag), member = NewPlayer("dlim2" + tag);
            master.Role.GiveBonus(ItemType.Diamond, 2, 100, "test");
            NewLegion(commands, master, member, "Li" + tag.Substring(tag.Length - 6));

            // The master logs in (its session's login, as the gate's runs it).
            ComponentFactory.Create<PlayerSession, Player, Session, LoginParameter>(master, ComponentFactory.Create<Session>(), new LoginParameter(new DData())).Login(false);
            // The member's impeachment is refused with Legion_Impeach_Limit while the master is
            // logged in, and the master stays leader.
            Assert.Equal("Legion_Impeach_Limit", Error(Run(commands, member, MSGID.CMD_LEGION_IMPEACH, new DData())));
            Assert.True(legions.GetLegion(master.Role.Legion.Guid).IsLeader(master.Guid));
            commands.Dispose();
        }

        [Fact]
        public void ARoleFindsAnotherOfflineAppliesToBeItsFriendWhoAgreesAndSendsItAPointOnceAndAWorldChatLineOnceItMaySpeak()
        {
            // Port 0 lets the system pick a free loopback port. The listener is stopped, and its
            // address becomes the server's InnerAddress, where NetInnerComponent then binds.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string inner = probe.LocalEndpoint.ToString();
            probe.Stop();
            CommandComponent commands = StartOn($@", ""InnerAddress"": ""{inner}""", "Common", "User");
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(ETModel.App.Config.InnerIPPort);
            Game.Scene.AddSingleton<InnerCommandComponent>();
            PlayerComponent players = Game.Scene.AddSingleton<PlayerComponent>();
            Game.Scene.AddSingleton<FigureComponent>();
            Game.Scene.AddSingleton<FriendComponent>();
            Player first = NewPlayer(IdGenerater.GenerateId().UID()), second = NewPlayer(IdGenerater.GenerateId().UID());
            // Only the first role is registered at this point; the second counts as not loaded.
            players.Players[first.Id] = first;
            // The search finds a role that is not online by its figure as the role's save keeps it.
            Assert.True(Frames.Pump(Redis.USER.SaveDDataAsync(RedisConst.GenerateKey(second.Guid, "fi"), new DData("n", "Bert"))));
            // Command 3201 answers from the figure saved under the second role's guid with "fi",
            // returning its "n" of "Bert".
            Assert.Equal("Bert", Run(commands, first, 3201, new DData("target", second.Guid)).QueryData("data").QueryString("n"));
            players.Players[second.Id] = second;
            Assert.Empty(Run(commands, second, 3214, new DData())); // no applicant yet

            // Command 3203 applies to the second role, whose 3214 then lists the first role's
            // guid. The second role's 3205 agrees, which puts the first role among its friends.
            Assert.True(ErrType.IsSuccess(Run(commands, first, 3203, new DData("guid", second.Guid))));
            DData applicants = Run(commands, second, 3214, new DData());
            Assert.True(applicants.ContainsKey(first.Guid));
            Assert.True(ErrType.IsSuccess(Run(commands, second, 3205, new DData("guid", first.Guid))));
            Assert.True(second.Role.Friends.Contains(first.Guid));
            FriendExtension.AddFriend(first.Role, second.Guid, new DData()); // as the bind's action does in the role's turn
            players.Players.Remove(first.Id); // the point goes to a role that is not loaded: it gets it at its next load
            Assert.True(ErrType.IsSuccess(Run(commands, second, 3217, new DData("guid", first.Guid))));
            Assert.True(Frames.Pump(SingleComponent<TimerComponent>.Instance.WaitAsync(100))); // the push is kept
            Assert.True(Frames.Pump(players.ProcessPush(first.Role)));
            Assert.True(FriendExtension.HasPoint(FriendExtension.GetFriend(first.Role, second.Guid)));
            players.Players[first.Id] = first;
            // Once the first role is registered again, a second point to it is refused with
            // Friend_Point_Sended.
            Assert.Equal("Friend_Point_Sended", Error(Run(commands, second, 3217, new DData("guid", first.Guid))));

            // The world chat: a new role may not speak there (6 charged or level 55 passed); a line of one that may goes into
            // the world's box, which the next update pushes to every role.
            ComponentFactory.Create<LevelHelper>();
            // LevelHelper must exist before ChatComponent is added and the chat command runs.
            ChatComponent chats = Game.Scene.AddSingleton<ChatComponent>();
            DData chat = new DData("c", new Chat { Channel = ChatChannel.World, Type = ChatType.Normal, Message = "hello" });
            Assert.Equal("Chat_WorldLimit", Error(Run(commands, first, 1205, chat)));
            first.Role.Charge.TotalCharged = 6;
            // A TotalCharged of 6 alone is not used by the test; the login that follows it is what
            // lets the world-chat command succeed.
            first.Login(new User("none:" + first.Guid, new DData()));
            Assert.True(ErrType.IsSuccess(Run(commands, first, 1205, chat)));
            List<Chat> history = new List<Chat>();
            chats.Box["ChatWorld"].GetHistory(history);
            // The world box's history holds exactly the one line that was sent.
            Assert.Equal(new[] { "hello" }, history.Select(chat => chat.Message));
            commands.Dispose();
        }
        [Fact]
        public void ANewRoleSignsInOnceADayAndTheNextDayTheDayAfter()
        {
            CommandComponent commands = Start();
            Game.Scene.AddSingleton<ActivityComponent>();
            Player player = NewPlayer("dsign");
            // The sign-in command needs the role's activity state, so the role enters the activity
            // component first.
            ActivityComponent.Instance.OnEnterWorld(player.Role); // the login's EnterWorld_Activity

            // Signing number 1 puts 2 of item 3102 in the bag; the refused second sign leaves it
            // at 2.
            Assert.True(ErrType.IsSuccess(Run(commands, player, 1505, new DData("no", 1))));
            Assert.Equal(2, player.Role.GetItemNum(3102));
            // A second sign of the day needs a charge that day.
            Assert.Equal("Activity_NotFinish", Error(Run(commands, player, 1505, new DData("no", 1))));
            Assert.Equal(2, player.Role.GetItemNum(3102));

            player.Role.Activities.UpdateDaily(); // the next day (the role's daily reset)
            // After UpdateDaily, number 2 pays one 1071. Signing number 1 again is then refused
            // with Activity_Bonused.
            Assert.True(ErrType.IsSuccess(Run(commands, player, 1505, new DData("no", 2))));
            Assert.Equal(1, player.Role.GetItemNum(1071));
            Assert.Equal("Activity_Bonused", Error(Run(commands, player, 1505, new DData("no", 1))));
            commands.Dispose();
        }

        [Fact]
        public void ARoleThatChargedTodaySignsItsNumberASecondTimeAndIsPaidAgain()
        {
            CommandComponent commands = Start();
            Game.Scene.AddSingleton<ActivityComponent>();
            Player player = NewPlayer("dsign2");
            ActivityComponent.Instance.OnEnterWorld(player.Role);

            // Number 3 is refused with Activity_NotFinish before any sign of the day.
            Assert.Equal("Activity_NotFinish", Error(Run(commands, player, 1505, new DData("no", 3))));
            Assert.True(ErrType.IsSuccess(Run(commands, player, 1505, new DData("no", 1))));
            player.Role.Daily.Charge = 6; // charged today
            Assert.True(ErrType.IsSuccess(Run(commands, player, 1505, new DData("no", 1))));
            // Two signs of number 1 pay 2 each: 2 + 2 = 4. A third sign is refused with
            // Activity_Bonused.
            Assert.Equal(4, player.Role.GetItemNum(3102));
            Assert.Equal("Activity_Bonused", Error(Run(commands, player, 1505, new DData("no", 1))));

            player.Role.Activities.UpdateDaily(); // the next day's number is the next one
            // After UpdateDaily the next sign is number 2, and it pays one 1071.
            Assert.True(ErrType.IsSuccess(Run(commands, player, 1505, new DData("no", 2))));
            Assert.Equal(1, player.Role.GetItemNum(1071));
            commands.Dispose();
        }
    }
}

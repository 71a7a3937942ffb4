using System.Collections.Generic;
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
        private static CommandComponent Start()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new string[0]);
            ETModel.App.Options.Settings ??= new Settings();
            Game.Scene.AddSingleton<ConfigComponent>(); // UnlockHelper reads the scene's
            ComponentFactory.Create<ConfigComponent>();
            ComponentFactory.Create<PlayerHelper>();
            ComponentFactory.Create<UnlockHelper>();
            ComponentFactory.Create<ItemHelper>();
            ComponentFactory.Create<RoleComponent>();
            return ComponentFactory.Create<CommandComponent>();
        }

        private static Player NewPlayer(string guid)
        {
            Player player = new Player { Id = guid.UID(), Guid = guid };
            player.Role = new Role(player, new DData());
            player.Role.Items.Awake(); // the bag's class-id index, as the login's Role.Awake binds it
            return player;
        }

        private static DData Run(CommandComponent commands, Player player, ushort msgId, DData args)
        {
            RoleCommand command = null;
            Assert.True(commands.TryGetValue(msgId, ref command));
            ETTask<DData> task = command.Execute(player, msgId, args);
            Assert.True(Frames.Pump(task));
            return task.GetResult();
        }

        private static string Error(DData result)
        {
            return result.QueryString(ResponseUtil.ErrorKey);
        }

        [Fact]
        public void ATeamIsCreatedNamedAndSetToFightAutoButAnEmptyNameIsRefused()
        {
            CommandComponent commands = Start();
            Player player = NewPlayer("dteam");

            Assert.True(ErrType.IsSuccess(Run(commands, player, 3004, new DData("teamType", (int) TeamType.Team1))));
            int no = TeamConfig.GetTeam(TeamType.Team1);
            Assert.NotNull(player.Role.Teams.Get(no));
            Assert.True(ErrType.IsSuccess(Run(commands, player, 3007, new DData("id", no, "name", "Alpha"))));
            Assert.Equal("Alpha", player.Role.Teams.Get(no).Name);
            Assert.Equal("Name_NotNull", Error(Run(commands, player, 3007, new DData("id", no, "name", ""))));
            Assert.Equal("Alpha", player.Role.Teams.Get(no).Name);

            DData auto = new DData();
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
            ShopComponent shops = ComponentFactory.Create<ShopComponent>();
            Player player = NewPlayer("dshop");
            shops.OnEnterWorld(player.Role);

            DData buy = new DData("id", 1, "goodsId", 1, "itemId", 3102, "num", 1);
            Assert.Equal("NotEnough_Gold", Error(Run(commands, player, 4301, buy)));
            Assert.Equal(0, player.Role.GetItemNum(3102));
            Assert.True(ErrType.IsSuccess(Run(commands, player, 1002, new DData("num", 100))));
            Assert.True(ErrType.IsSuccess(Run(commands, player, 4301, buy)));
            Assert.Equal(1, player.Role.GetItemNum(3102));
            Assert.Equal(90, player.Role.Profile.Gold);
            Assert.True(ErrType.IsSuccess(Run(commands, player, 4302, new DData("id", 1))));
            Assert.Equal(80, player.Role.Profile.Gold);

            DData use = new DData();
            use.Set("items", new List<int> { 3101 });
            use.Set("nums", new List<int> { 1 });
            Assert.Equal("NotEnough_Item", Error(Run(commands, player, 4104, use)));
            player.Role.AddItem(3101, 1, "test");
            Assert.True(ErrType.IsSuccess(Run(commands, player, 4104, use)));
            Assert.Equal(0, player.Role.GetItemNum(3101));
            Assert.Equal(3, player.Role.GetItemNum(3102));
            Assert.Equal(180, player.Role.Profile.Gold);
            shops.Dispose();
            commands.Dispose();
        }

        [Fact]
        public void ATutorialIsDoneTheDailyTaskAndItsActivityRewardAndTheOnlineRewardAreClaimedOnce()
        {
            CommandComponent commands = Start();
            ComponentFactory.Create<TutorialMgr>();
            Player player = NewPlayer("dtask");
            player.Role.SetUnlock(2);
            player.Role.SetUnlock((int) UnlockID.Online);

            Assert.Equal("Data_Error", Error(Run(commands, player, OperatorCode.CMD_TUTORIAL_DONE, new DData("key", "NoSuchTutorial"))));
            Assert.True(ErrType.IsSuccess(Run(commands, player, OperatorCode.CMD_TUTORIAL_DONE, new DData("key", "FirstBattle"))));
            Assert.True(player.Profile.GetTutorialFinish(TutorialMgr.Instance.GetTypeKey("FirstBattle")));

            player.Role.AddDailyTaskProg(3); // a shop purchase
            Assert.True(ErrType.IsSuccess(Run(commands, player, 6071, new DData("id", 1))));
            Assert.Equal(20, player.Role.Daily.Active);
            Assert.True(ErrType.IsSuccess(Run(commands, player, 6072, new DData())));
            Assert.Equal(10, player.Role.Profile.Diamond);
            Assert.Equal("Data_Error", Error(Run(commands, player, 6072, new DData())));
            Assert.Equal(10, player.Role.Profile.Diamond);

            player.Profile.OnlineRewardStartTime = DateMgr.Game.Now - 60;
            Assert.True(ErrType.IsSuccess(Run(commands, player, 8450, new DData())));
            Assert.True(ErrType.IsSuccess(Run(commands, player, 8450, new DData())));
            Assert.Equal(20, player.Role.Profile.Gold);
            commands.Dispose();
        }
    }
}

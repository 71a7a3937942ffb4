using System.Collections.Generic;
using System.Linq;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class PlayerTests
    {
        private static Player NewPlayer(string guid, DData data)
        {
            Player player = new Player { Id = guid.UID(), Guid = guid };
            player.Role = new Role(player, data);
            return player;
        }

        [Fact]
        public void APlayerCommandIsFoundByItsMessageIdAndRunsOnThePlayer()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (CommandComponent).Assembly);
            CommandComponent commands = ComponentFactory.Create<CommandComponent>();
            Player player = NewPlayer("abc", new DData());

            RoleCommand command = null;
            Assert.True(commands.TryGetValue(6074, ref command));
            Assert.IsType<CMD_TASK_WEEKLY_REWARD>(command);
            Assert.Equal("6074/CMD_TASK_WEEKLY_REWARD", commands.Names[6074]);
            Assert.True(ErrType.IsSuccess(command.Execute(player, 6074, new DData()).GetResult()));
            Assert.True(commands.TryGetValue(4102, ref command));
            Assert.False(ErrType.IsSuccess(command.Execute(player, 4102, new DData()).GetResult()));

            // A disabled command is unknown until the commands load again.
            commands.Disable(6074);
            Assert.False(commands.TryGetValue(6074, ref command));
            Game.EventSystem.Load();
            Assert.True(commands.TryGetValue(6074, ref command));
            commands.Dispose();
        }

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
            Assert.True(player.Role.IsDirty);
            Assert.Equal(5, player.Role.ExportToUpdate().QueryData("maze").QueryInt("p3"));
            Assert.Equal(5, player.Role.ExportToDbase().QueryData("maze").QueryInt("p3"));
        }

        [Fact]
        public void AnErrorReplyKeepsItsTextKeyAndArgumentsInTheClientBytes()
        {
            DData reply = DData.FromProtoBytes(ResponseUtil.CommonError("NotEnough_Item2", 5).ToProtoBytes());
            Assert.False(ErrType.IsSuccess(reply));
            Assert.Equal("NotEnough_Item2", ErrType.GetErrorDesc(reply));
            Assert.Equal(new[] { "5" }, reply.QueryStringArray(ResponseUtil.ArgsKey));
            Assert.Equal("Server_Maintain", ErrType.GetErrorDesc(DData.FromProtoBytes(ResponseUtil.Maintain)));
            Assert.False(ErrType.IsSuccess(null));

            // Success is a new bag each time, as callers fill it.
            ResponseUtil.Success.Set("x", 1);
            Assert.Empty(ResponseUtil.Success);
        }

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
            sessions.Remove(first);
            Assert.Same(second, sessions.Get(player.ActorId));

            PlayerSession lost = null;
            PlayerSession.DisconnectProxy = s => lost = s;
            second.Session.Dispose();
            Assert.Same(second, lost);
            sessions.Dispose();
        }

        [Fact]
        public void ALoginParameterIsFoundByItsCookieUntilItExpires()
        {
            LoginComponent logins = ComponentFactory.Create<LoginComponent>();
            logins.Add(new LoginParameter(new DData("cookie", 7L, "account", "a1", "guid", "k9", "reconnect", true)), 60000);
            logins.Add(new LoginParameter(new DData("cookie", 8L, "account", "a2", "guid", "k8")), 0);

            LoginParameter parameter = logins.Get(7);
            Assert.Equal("a1", parameter.Account);
            Assert.Equal("k9".UID(), parameter.ActorId);
            Assert.True(parameter.IsReconnect);
            Assert.Null(logins.Get(8));
            Assert.Null(logins.Get(9));
            logins.Dispose();
        }

        [Fact]
        public void GuidsAreIdsInBase36()
        {
            Assert.Equal("2s", 100L.UID());
            Assert.Equal(100L, "2S".UID());
            Assert.Equal(long.MaxValue, long.MaxValue.UID().UID());
            Assert.Equal(long.MinValue, long.MinValue.UID().UID());
            Assert.False("a_b".IsUID());
            Assert.Equal(0, "".UID());
            Assert.True(RadixHelper.IsRobot(80000L.UID()));
            Assert.False(RadixHelper.IsRobot(80001L.UID()));
        }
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
            Assert.Equal(0, copy.Type);

            // The list form carries no length prefix; each record reads back in order.
            List<Chat> list = Chat.ToList(Chat.ToString(new List<Chat> { chat, new Chat { Id = 6, Message = "" } }));
            Assert.Equal(new long[] { 5_000_000_000L, 6 }, list.Select(c => c.Id));
            Assert.Equal("", list[1].Message);
            Assert.Null(list[1].Legion);
        }
    }
}

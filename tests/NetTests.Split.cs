using System.IO;
using System.Net;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The server split into processes (App/Settings.Split.json): each process started with --appId alone.
    /// </summary>
    public partial class NetTests
    {
        /// <summary>
        /// Two processes' entries name one redis db each: both keep it, and the process takes its type from its entry.
        /// </summary>
        [Fact]
        public void ProcessesSharingOneRedisEachKeepItAndTakeTheirTypeFromTheirEntry()
        {
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, @"{ ""Servers"": [ { ""AppId"": 1, ""AppType"": ""Game"", ""DistId"": 1 }, { ""AppId"": 2, ""AppType"": ""Login"" } ],
                ""Redis"": [ { ""AppId"": 1, ""Type"": ""Dist"", ""Host"": ""127.0.0.1"", ""Port"": 6380, ""DbNo"": 1 },
                           { ""AppId"": 2, ""Type"": ""Dist"", ""Host"": ""127.0.0.1"", ""Port"": 6380, ""DbNo"": 1 } ] }");
            Start("--appId", "2");
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);

            Assert.Equal(AppType.Login, ETModel.App.AppType);
            Assert.Equal(1, ServerConfigComponent.Instance.Get(1).Redis["Dist"].DbNo);
            Assert.Equal(1, ETModel.App.Redis["Dist"].DbNo);
            Game.Close();
        }

        /// <summary>
        /// The split's pushes read the players (the hourly and daily reminders, gm.SendPushNotification): its Serv role is
        /// held by the process that holds them, the Game.
        /// </summary>
        [Fact]
        public void TheSplitsServRoleIsHeldByTheProcessOfThePlayers()
        {
            Start("--appId", "1");
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(Path.Combine(System.AppContext.BaseDirectory, "..", "..", "..", "..", "App", "Settings.Split.json"));

            Assert.NotEmpty(ServerConfigComponent.Instance.GetServers(AppType.Serv));
            Assert.All(ServerConfigComponent.Instance.GetServers(AppType.Serv), server => Assert.True(server.AppType.Is(AppType.Game)));
            Game.Close();
        }

        /// <summary>
        /// The Manager's dist aliases and the Center's lists reach the server that asks for them (here the same
        /// process, through its inner session) as copies read from the binary form.
        /// </summary>
        [Fact]
        public void ADistAliasAndAWhiteListReplyCrossASessionInBinaryForm()
        {
            IPEndPoint endPoint = FreeEndPoint();
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, $@"{{ ""Servers"": [ {{ ""AppId"": 1, ""AppType"": ""Manager, Center"", ""InnerAddress"": ""{endPoint}"" }} ] }}");
            Start("--appId", "1");
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            Game.Scene.AddSingleton<InnerCommandComponent>();
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(endPoint);
            ETModel.App.IsReady = true;
            DistAliasComponent aliases = new DistAliasComponent();
            DistAlias alias = aliases.DistAlias[3] = new DistAlias { Id = 3, Name = "S3" };
            WhiteListComponent lists = new WhiteListComponent();
            BlackIp black = lists.BlackIps[IPAddress.Parse("10.0.0.1")] = new BlackIp { Address = IPAddress.Parse("10.0.0.1"), Time = -1, Reason = "spam" };
            lists.WhiteUsers["none:u1"] = new WhiteUser { Account = "none:u1", Memo = "ops" };
            try
            {
                ETTask aliasSync = aliases.SyncRemote(), listSync = lists.SyncRemote();
                UpdateUntil(() => aliasSync.IsCompleted && listSync.IsCompleted);

                Assert.NotSame(alias, aliases.DistAlias[3]);
                Assert.Equal("S3", aliases.DistAlias[3].Name);
                BlackIp copy = lists.BlackIps[IPAddress.Parse("10.0.0.1")];
                Assert.NotSame(black, copy);
                Assert.Equal((-1, "spam"), (copy.Time, copy.Reason));
                Assert.Equal("ops", lists.WhiteUsers["none:u1"].Memo);
            }
            finally
            {
                aliases.Dispose();
                lists.Dispose();
                Game.Close();
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public partial class LoginTests
    {
        private class Pushes : IMessageDispatcher
        {
            public void Dispatch(Session session, ushort opcode, object message)
            {
            }
        }

        private static IPEndPoint FreeEndPoint()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            IPEndPoint endPoint = (IPEndPoint) listener.LocalEndpoint;
            listener.Stop();
            return endPoint;
        }

        /// <summary>
        /// The program as the README starts it (App's own output, with the config rows it ships), every role in one
        /// process on free ports, the local redis; then a client scene in this process to talk to its outer port.
        /// </summary>
        private static Process StartServer(IPEndPoint outer, out NetOuterComponent client, string http = null, string fields = "")
        {
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, $@"{{ ""DisableGooglePush"": true, ""Servers"": [ {{ ""AppId"": 1, ""AppType"": ""AllServer"", ""DistId"": 1, ""InnerAddress"": ""{FreeEndPoint()}"", ""OuterAddress"": ""{outer}"", ""HttpAddress"": {(http == null ? "null" : $@"""{http}""")}{fields} }} ],
                ""Redis"": [ {string.Join(", ", new[] { "Global", "Dist", "Account", "Login", "Cross", "Region", "Common", "User" }.Select(type => $@"{{ ""AppId"": 1, ""Type"": ""{type}"", ""Host"": ""127.0.0.1"", ""Port"": 6380 }}"))} ] }}");
            string app = AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("App", "bin"));
            ProcessStartInfo info = new ProcessStartInfo("dotnet", $"App.dll --config {settings}") { WorkingDirectory = app, RedirectStandardOutput = true };
            Process server = Process.Start(info);
            server.OutputDataReceived += (sender, e) => { };
            server.BeginOutputReadLine();

            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (InnerMessageDispatcher).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appType", "Client" });
            client = ComponentFactory.Create<NetOuterComponent>();
            client.MessagePacker = new ProtobufPacker();
            client.MessageDispatcher = new Pushes();
            client.Awake(NetworkProtocol.TCP, 2);
            Stopwatch watch = Stopwatch.StartNew();
            while (!(Call(client, Connect(client, outer), new C2G_Ping()) is G2C_Ping))
            {
                Assert.True(watch.ElapsedMilliseconds < 60000, "the server never answered");
                Thread.Sleep(200);
            }
            File.Delete(settings);
            return server;
        }

        /// <summary>
        /// A session to the address that first sends its OuterAuth, as the player's client does.
        /// </summary>
        private static Session Connect(NetOuterComponent client, IPEndPoint address)
        {
            Session session = client.Create(address);
            session.Send(new OuterAuth { Id = 0, Time = 1, Checksum = NetworkComponent.Checksum(0, 1) });
            return session;
        }

        /// <summary>
        /// The answer, or null when the connection failed.
        /// </summary>
        private static IResponse Call(NetOuterComponent client, Session session, IRequest request)
        {
            ETTask<IResponse> call = session.Call(request);
            Stopwatch watch = Stopwatch.StartNew();
            while (!call.IsCompleted)
            {
                Assert.True(watch.ElapsedMilliseconds < 30000, "timed out");
                Game.Update();
                client.Update();
                Thread.Sleep(1);
            }
            try
            {
                return call.GetResult();
            }
            catch (RpcException)
            {
                return null;
            }
        }

        private static L2C_Login Login(NetOuterComponent client, Session session, string account)
        {
            DData data = new DData("_device", "device-" + account);
            return (L2C_Login) Call(client, session, new C2L_Login { Account = account, DistId = 1, Version = "", Data = data.ToProtoBytes() });
        }

        /// <summary>
        /// The login, then the gate login with the cookie it answers; the gate's data.
        /// </summary>
        private static DData LoginToGate(NetOuterComponent client, Session session, string account, out Session gate)
        {
            L2C_Login login = Login(client, session, account);
            Assert.Equal("", login.Message ?? "");
            gate = Connect(client, IPEndPoint.Parse(login.Address));
            long cookie = DData.FromProtoBytes(login.Data).QueryLong("cookie");
            G2C_Login reply = (G2C_Login) Call(client, gate, new C2G_Login { Account = account, Key = cookie, Version = "" });
            Assert.Equal("", reply.Message ?? "");
            return DData.FromProtoBytes(reply.Data);
        }

        private static G2C_Common Command(NetOuterComponent client, Session gate, long actorId, DData args)
        {
            return (G2C_Common) Call(client, gate, new C2G_Common { ActorId = actorId, MsgId = new CMD_NAME_CHANGE().GetMsgID(), Data = args.ToProtoBytes(), Cookie = 1 });
        }

        /// <summary>
        /// A new account gets a new role, renames it, finds it again (renamed) on its next login, and its logout ends
        /// the gate session: the role's commands are no longer taken there. The dists' HTTP server (/Dist/) answers the
        /// account's login history and the open dist.
        /// </summary>
        [Fact]
        public void ANewAccountLogsInToItsNewRoleRenamesItAndLogsOut()
        {
            IPEndPoint outer = FreeEndPoint();
            string http = $"http://{FreeEndPoint()}";
            // the dist's state as the login server saves it, not as an earlier run left it
            using (StackExchange.Redis.ConnectionMultiplexer redis = StackExchange.Redis.ConnectionMultiplexer.Connect("127.0.0.1:6380"))
            {
                redis.GetDatabase().HashDelete(ETModel.App.LOGIN_DIST(), "1");
            }
            using Process server = StartServer(outer, out NetOuterComponent client, http);
            try
            {
                string account = "none:" + Guid.NewGuid().ToString("N");
                string name = "Al" + Guid.NewGuid().ToString("N").Substring(0, 8);
                Session session = Connect(client, outer);
                DData role = LoginToGate(client, session, account, out Session gate);
                long actorId = role.QueryLong("uid");
                Assert.NotEqual(0, actorId);

                G2C_Common renamed = Command(client, gate, actorId, new DData("name", name));
                Assert.Null(DData.FromProtoBytes(renamed.Data).QueryString(ResponseUtil.ErrorKey));
                G2C_Common again = Command(client, gate, actorId, new DData("name", name));
                Assert.Equal("Name_Same", DData.FromProtoBytes(again.Data).QueryString(ResponseUtil.ErrorKey));

                DData relogin = LoginToGate(client, Connect(client, outer), account, out gate);
                Assert.Equal(actorId, relogin.QueryLong("uid"));
                Assert.Equal(name, relogin.QueryData("role").QueryData("fi").QueryString("n"));

                using (HttpClient web = new HttpClient())
                {
                    DData dists = DData.RestoreJson(web.GetStringAsync($"{http}/Dist/LoadHistory?account={account}").Result);
                    Assert.True(dists.QueryData("history").ContainsKey("1"));
                    Assert.Equal(ServerState.Normal, dists.QueryData("dists").QueryData("1").QueryInt("s"));
                }

                gate.Send(new C2G_Logout());
                Thread.Sleep(500);
                G2C_Common after = Command(client, gate, actorId, new DData("name", name + "x"));
                Assert.True(after == null || after.Error != 0);
                client.Dispose();
            }
            finally
            {
                server.Kill(true);
            }
        }

        /// <summary>
        /// The audit platform's login ban of a role (a signed POST to /audit/punish: the web admin's AddBlackUserByRole) puts
        /// the role's stored account, its channel first, on the login's blacklist: the account's next login is blocked.
        /// </summary>
        [Fact]
        public void ABanByRoleBlocksTheNextLoginOfTheRolesAccount()
        {
            IPEndPoint outer = FreeEndPoint();
            string http = $"http://{FreeEndPoint()}";
            using Process server = StartServer(outer, out NetOuterComponent client, http, @", ""Connection"": ""mongodb://127.0.0.1:27018""");
            try
            {
                string account = "none:" + Guid.NewGuid().ToString("N");
                string guid = LoginToGate(client, Connect(client, outer), account, out _).QueryString("guid");
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                string sign = Security.MD5($"{HttpAuditServer.AppSecret}playerId={guid}remarks=spamtime=10timestamp={now}");
                using (HttpClient web = new HttpClient())
                {
                    string form = $"serverId=1&playerId={guid}&leixing=1&time=10&remarks=spam&timestamp={now}&sign={sign}";
                    string reply = web.PostAsync($"{http}/audit/punish", new StringContent(form)).Result.Content.ReadAsStringAsync().Result;
                    Assert.True(DData.RestoreJson(reply).QueryBoolean("success"), reply);
                }

                Assert.Equal("User_Login_Blocked", Login(client, Connect(client, outer), account).Message);
                client.Dispose();
            }
            finally
            {
                server.Kill(true);
            }
        }

        /// <summary>
        /// An empty account, an account with no channel and a gate login with a key the login server never gave
        /// are each answered with their own message.
        /// </summary>
        [Fact]
        public void LoginMistakesAreAnsweredWithTheirOwnMessages()
        {
            IPEndPoint outer = FreeEndPoint();
            using Process server = StartServer(outer, out NetOuterComponent client);
            try
            {
                Session session = Connect(client, outer);
                Assert.Equal("Data_Error", Login(client, session, "").Message);
                Assert.Equal("Server_Login_Bad_Channel", Login(client, session, "u1").Message);
                G2C_Login gate = (G2C_Login) Call(client, session, new C2G_Login { Account = "none:u1", Key = 12345, Version = "" });
                Assert.Equal("Server_Dist_CheckFailed", gate.Message);
                client.Dispose();
            }
            finally
            {
                server.Kill(true);
            }
        }
    }
}

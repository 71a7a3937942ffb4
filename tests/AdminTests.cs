using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class AdminTests
    {
        /// <summary>Runs console lines in a fresh REPL session, as ConsoleComponent does, capturing what they print.</summary>
        private static string RunLines(Action<Func<string, ReplExecutionResult>, ReplOptions> lines)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            ReplContext context = ReplContext.Create("AdminTests");
            ReplOptions options = new ReplOptions(new ReplConsoleWriter());
            Console.SetOut(output);
            try
            {
                lines(line =>
                {
                    ETTask<ReplExecutionResult> task = context.Execute(options, line);
                    Assert.True(task.IsCompleted);
                    return task.GetResult();
                }, options);
            }
            finally
            {
                Console.SetOut(console);
                context.Dispose();
            }
            return output.ToString();
        }

        [Fact]
        public void AConsoleLineRunsABuiltinCommandAndPrintsItsResult()
        {
            string output = RunLines((run, options) =>
            {
                Assert.True(run("#replmode(1)").IsSuccess);
                Assert.Equal(ReplWorkMode.Reflection, options.WorkMode);
                // A line no command takes now runs as a reflection expression.
                Assert.True(run("ReplContext.Shared.Name").IsSuccess);
            });
            Assert.Contains("]:\tReflection" + Environment.NewLine, output);
            Assert.Contains("]:\t\"Shared\"" + Environment.NewLine, output);
        }

        [Fact]
        public void BadLinesFailWithTheirMessageAndChangeNothing()
        {
            string output = RunLines((run, options) =>
            {
                Assert.IsType<ReplDiagnosticException>(run("#nosuch").Exception);
                Assert.IsType<ReplDiagnosticException>(run("#replmode(1, 2)").Exception);
                Assert.IsType<ArgumentOutOfRangeException>(run("#replmode(7)").Exception);
                Assert.Equal(ReplWorkMode.Default, options.WorkMode);
                // An immediate command fails the same way, outside the queue.
                Assert.IsType<ArgumentException>(run("#hotfixalc(bogus)").Exception);
                Assert.Equal(ReplExecutionStatus.Failed, run("!Nothing.Here").Status);
            });
            Assert.Contains("]:\t未知的REPL指令：#nosuch" + Environment.NewLine, output);
            Assert.Contains("没有接受参数(1, 2)的重载", output);
            Assert.Contains("REPL工作模式仅支持0、1、2", output);
            Assert.Contains("不支持的Hotfix ALC操作：bogus", output);
            Assert.Contains("当前REPL上下文中不存在名称：Nothing", output);
        }

        [HttpHandler(AppType.Manager, "/echo/")]
        public class EchoHandler : AHttpHandler
        {
            [Get("hello")]
            [Post("hello")]
            public DData Hello(HttpListenerRequest request, CpuProfiler profiler) => new DData("name", this.GetRequestData(request).QueryString("name"));

            [Post("api/")]
            public async ETTask<string> Api(string api, HttpListenerRequest request)
            {
                await ETTask.CompletedTask;
                return api == "boom" ? throw new InvalidOperationException(api) : "api " + api;
            }
        }

        [HttpHandler(AppType.Gate, "/gate/")]
        public class GateHandler : AHttpHandler
        {
            [Get("hello")]
            public string Hello() => "gate";
        }

        /// <summary>An http address on a free 127.0.0.1 port.</summary>
        private static string FreeHttpAddress()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = $"http://127.0.0.1:{((IPEndPoint) probe.LocalEndpoint).Port}";
            probe.Stop();
            return address;
        }

        /// <summary>Sends requests to an HttpComponent started for a Manager on a free 127.0.0.1 port, pumping the frame loop meanwhile.</summary>
        private static void WithHttp(Action<Func<HttpRequestMessage, (HttpStatusCode, string)>, string> requests)
        {
            string address = FreeHttpAddress();
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("Tests", typeof (AdminTests).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appType", "Manager" });
            Game.Scene.AddSingleton<HttpComponent, string>(address);
            using HttpClient client = new HttpClient();
            try
            {
                requests(message =>
                {
                    Task<HttpResponseMessage> task = Task.Run(() => client.SendAsync(message));
                    Stopwatch watch = Stopwatch.StartNew();
                    while (!task.IsCompleted && watch.ElapsedMilliseconds < 10000)
                    {
                        Game.Update();
                        Thread.Sleep(1);
                    }
                    return (task.Result.StatusCode, task.Result.Content.ReadAsStringAsync().Result);
                }, address);
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void AnHttpRequestIsAnsweredByTheGetOrPostMethodOfItsPath()
        {
            WithHttp((send, address) =>
            {
                Assert.Equal((HttpStatusCode.OK, "{\"name\":\"a b\"}"), send(new HttpRequestMessage(HttpMethod.Get, address + "/echo/hello?name=a%20b")));
                Assert.Equal((HttpStatusCode.OK, "{\"name\":\"c\"}"), send(new HttpRequestMessage(HttpMethod.Post, address + "/echo/hello") { Content = new StringContent("name=c") }));
                Assert.Equal((HttpStatusCode.OK, "{\"name\":\"d\"}"), send(new HttpRequestMessage(HttpMethod.Post, address + "/echo/hello") { Content = new StringContent("{\"name\":\"d\"}") }));
                Assert.Equal((HttpStatusCode.OK, "api x/y"), send(new HttpRequestMessage(HttpMethod.Post, address + "/echo/api/x/y")));
            });
        }

        [Fact]
        public void HttpRequestsNoMethodTakesAre404AndAFailingMethodIs500()
        {
            WithHttp((send, address) =>
            {
                Assert.Equal(HttpStatusCode.NotFound, send(new HttpRequestMessage(HttpMethod.Get, address + "/echo/api/x")).Item1);
                Assert.Equal(HttpStatusCode.NotFound, send(new HttpRequestMessage(HttpMethod.Get, address + "/echo/nothing")).Item1);
                // a handler of another app type is not served
                Assert.Equal(HttpStatusCode.NotFound, send(new HttpRequestMessage(HttpMethod.Get, address + "/gate/hello")).Item1);
                Assert.Equal(HttpStatusCode.InternalServerError, send(new HttpRequestMessage(HttpMethod.Post, address + "/echo/api/boom")).Item1);
            });
        }

        /// <summary>
        /// A fresh scene with the Model and Hotfix, as server 1 of the role given (settings: its 127.0.0.1
        /// HTTP address when given, the global redis) with its redis connections.
        /// </summary>
        private static void StartWithRedis(string appType, string httpAddress = null, string fields = "")
        {
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, $@"{{ ""Servers"": [ {{ ""AppId"": 1, ""AppType"": ""{appType}"", ""HttpAddress"": {(httpAddress == null ? "null" : $@"""{httpAddress}""")}{fields} }} ],
                ""Redis"": [ {{ ""AppId"": 1, ""Type"": ""Global"", ""Host"": ""127.0.0.1"", ""Port"": 6380 }}, {{ ""AppId"": 1, ""Type"": ""Dist"", ""Host"": ""127.0.0.1"", ""Port"": 6380 }} ] }}");
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (ETHotfix.WebAdminSystem).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", appType });
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            Game.Scene.AddSingleton<RedisComponent>();
        }

        /// <summary>
        /// A Manager that is also the DB server (the MongoDB stand-in), as AllServer has them: web admin calls keep their
        /// audit log in the Admin database.
        /// </summary>
        private static void StartManagerWithDB(string httpAddress = null)
        {
            StartWithRedis("Manager, DB", httpAddress, $@", ""InnerAddress"": ""{FreeHttpAddress().Substring(7)}"", ""Connection"": ""mongodb://127.0.0.1:{MongoPort()}""");
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(ETModel.App.Config.InnerIPPort);
            Game.Scene.AddSingleton<DBComponent, string>(ETModel.App.Config.MongoServer.Connection);
            Game.Scene.AddSingleton<DBProxyComponent>();
        }

        /// <summary>The MongoDB stand-in that .ci/run starts, or one of our own.</summary>
        private static int MongoPort()
        {
            try
            {
                using TcpClient probe = new TcpClient();
                probe.Connect(IPAddress.Loopback, 27018);
                return 27018;
            }
            catch (SocketException)
            {
                return ((IPEndPoint) MongoServer.Program.Start(0).LocalEndpoint).Port;
            }
        }

        private static ETTask Run(ETTask task)
        {
            Assert.True(SpinWait.SpinUntil(() => { Game.Update(); return task.IsCompleted; }, 10000));
            return task;
        }

        private static T Run<T>(ETTask<T> task) => ((ETTask<T>) Run((ETTask) task)).GetResult();

        /// <summary>
        /// A Manager with its HttpComponent, WebAdminComponent and ManagerServerComponent, as the start adds them: an API
        /// call without a token is refused, the first account is made at the console (as root), then it logs in for a token, runs
        /// an API call with it, a wrong password or account answers its code, and logout ends the token.
        /// </summary>
        [Fact]
        public void AdminLoginAnswersATokenForTheStoredPasswordAndLogoutEndsIt()
        {
            string address = FreeHttpAddress();
            StartManagerWithDB(address);
            Game.Scene.AddSingleton<HttpComponent, string>(address);
            WebAdminComponent admin = Game.Scene.AddSingleton<WebAdminComponent>();
            Game.Scene.AddSingleton<ManagerServerComponent>();
            using HttpClient client = new HttpClient();
            DData Send(string path, string form, string token = null)
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, address + path) { Content = new StringContent(form) };
                if (token != null)
                    message.Headers.Add("Authorization", "Bearer " + token);
                Task<HttpResponseMessage> task = Task.Run(() => client.SendAsync(message));
                Assert.True(SpinWait.SpinUntil(() => { Game.Update(); return task.IsCompleted; }, 10000));
                return new DData(task.Result.Content.ReadAsStringAsync().Result);
            }
            try
            {
                string account = "t" + IdGenerater.GenerateId() % 10000000;
                Assert.Equal(2002, Send("/admin/api/UserAdd", $"account={account}&password=cHcxMjM0NTY3&privilege=5").QueryInt("code", -1));
                Assert.Equal(0, Run(admin.Api.Execute("UserAdd", new DData("account", account, "password", "cHcxMjM0NTY3", "privilege", 5, "name", "tester"))).QueryInt("code", -1));
                DData reply = Send("/admin/login", $"account={account}&password=cHcxMjM0NTY3");
                Assert.Equal(0, reply.QueryInt("code", -1));
                string token = reply.QueryData("data").QueryString("token");
                Assert.Same(admin.Users[account], ETHotfix.WebAdminSystem.GetUserByToken(admin, token));

                DData servers = Send("/admin/api/GetServers", "", token);
                Assert.True(servers.QueryInt("code", -1) == 0, servers.ToString());
                Assert.Equal(1, Assert.Single(servers.QueryData("data").QueryDataList("list")).QueryInt("appId"));

                Assert.Equal(2003, Send("/admin/login", $"account={account}&password=bad").QueryInt("code"));
                Assert.Equal(2002, Send("/admin/login", "account=nobody&password=x").QueryInt("code"));

                Assert.Equal(0, Send("/admin/logout", "", token).QueryInt("code", -1));
                Assert.Null(ETHotfix.WebAdminSystem.GetUserByToken(admin, token));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// A token lasts until its account logs in again, logs out, or has its password set by a higher admin: each
        /// ends the token it had.
        /// </summary>
        [Fact]
        public void ANewLoginOrAPasswordSetByAHigherAdminEndsTheOldToken()
        {
            StartManagerWithDB();
            WebAdminComponent admin = Game.Scene.AddSingleton<WebAdminComponent>();
            try
            {
                string account = "u" + IdGenerater.GenerateId() % 10000000;
                DData added = Run(admin.Api.Execute(admin.Agent, "UserAdd", new DData("account", account, "password", "cHcxMjM0NTY3", "privilege", 5)));
                Assert.True(AdminResult.IsSuccess(added), added.ToString());
                string first = Run(ETHotfix.WebAdminSystem.Login(admin, account, "cHcxMjM0NTY3", "test")).QueryData("data").QueryString("token");
                string second = Run(ETHotfix.WebAdminSystem.Login(admin, account, "cHcxMjM0NTY3", "test")).QueryData("data").QueryString("token");
                Assert.Null(ETHotfix.WebAdminSystem.GetUserByToken(admin, first));
                Assert.NotNull(ETHotfix.WebAdminSystem.GetUserByToken(admin, second));

                Assert.True(AdminResult.IsSuccess(Run(admin.Api.Execute(admin.Agent, "UserSetPassword", new DData("account", account, "password", "bmV3cGFzczEyMw==")))));
                Assert.Null(ETHotfix.WebAdminSystem.GetUserByToken(admin, second));
                Assert.Equal(2003, Run(ETHotfix.WebAdminSystem.Login(admin, account, "cHcxMjM0NTY3", "test")).QueryInt("code"));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// Runs a due task as WebAdminApi.Execute(AdminTask) does: counts the run, then has it saved or dropped.
        /// </summary>
        private class TaskApi : IWebAdminApi
        {
            public readonly List<(long, long)> Runs = new List<(long, long)>();

            public ETTask<DData> Execute(string cmd, DData args) => throw new NotSupportedException();

            public ETTask<DData> Execute(AdminUser user, string cmd, DData args) => throw new NotSupportedException();

            public void Execute(AdminTask task)
            {
                task.Times++;
                this.Runs.Add((task.Id, task.NextTime));
                ETHotfix.WebAdminSystem.UpdateTaskAsync(WebAdminComponent.Instance, task).Coroutine();
            }
        }

        [Fact]
        public void TimedAdminTasksRunWhenDueAreKeptInRedisAndEndAfterTheirLimit()
        {
            StartWithRedis("Manager");
            WebAdminComponent admin = Game.Scene.AddSingleton<WebAdminComponent>();
            TaskApi api = new TaskApi();
            admin.Api = api;
            try
            {
                int now = DateMgr.Game.Now;
                Assert.Equal(AdminResult.Code.BadTaskLimit, AdminResult.GetCode(Run(admin.AddTaskAsync(AdminTask.Create<AdminHornTask>("t", 0, 60, 0)))));
                Assert.Equal(AdminResult.Code.BadTaskInterval, AdminResult.GetCode(Run(admin.AddTaskAsync(AdminTask.Create<AdminHornTask>("t", 0, 0, 2)))));
                AdminHornTask task = AdminTask.Create<AdminHornTask>("t", now - 10, 60, 2);
                Assert.True(AdminResult.IsSuccess(Run(admin.AddTaskAsync(task))));
                Assert.Same(task, Assert.Single(admin.ExportTasks<AdminHornTask>(), t => t.Id == task.Id));

                Game.Update();
                Game.Update();
                Assert.Equal(new[] { (task.Id, (long) now + 50) }, api.Runs.Where(r => r.Item1 == task.Id));

                // a new component loads the saved task, run once
                admin = ComponentFactory.Create<WebAdminComponent>();
                admin.Api = api;
                Assert.True(SpinWait.SpinUntil(() => { Game.Update(); return admin.Tasks.ContainsKey(task.Id); }, 10000));
                Assert.Equal((1, now + 50), (admin.Tasks[task.Id].Times, admin.Tasks[task.Id].NextTime));
                Assert.Equal(AdminResult.Code.Argument, AdminResult.GetCode(Run(admin.DelTaskAsync<AdminDistMailTask>(task.Id))));

                // the second and last run drops it
                admin.Tasks[task.Id].NextTime = now;
                Assert.True(SpinWait.SpinUntil(() => { Game.Update(); return !admin.Tasks.ContainsKey(task.Id); }, 10000));
                Assert.Equal(2, api.Runs.Count(r => r.Item1 == task.Id));
                Assert.Null(Run(Redis.GLOBAL.GetHashAsync("admin_task:AdminHornTask", task.Id.ToString())));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// The audit platform's requests to a Manager's /audit/ handler are refused before any admin
        /// command runs: a missing argument, a bad sign, an expired timestamp.
        /// </summary>
        [Fact]
        public void AuditRequestsNeedTheirArgumentsAFreshTimestampAndTheirSign()
        {
            string address = FreeHttpAddress();
            StartWithRedis("Manager", address);
            Game.Scene.AddSingleton<HttpComponent, string>(address);
            using HttpClient client = new HttpClient();
            string Msg(string form)
            {
                Task<HttpResponseMessage> task = Task.Run(() => client.PostAsync(address + "/audit/name", new StringContent(form)));
                SpinWait.SpinUntil(() => { Game.Update(); return task.IsCompleted; }, 10000);
                return new DData(task.Result.Content.ReadAsStringAsync().Result).QueryString("msg");
            }
            try
            {
                string sign = Security.MD5(ETHotfix.HttpAuditServer.AppSecret + "playerId=pplayerName=xtimestamp=1");
                Assert.Equal("参数不匹配", Msg("serverId=1&playerId=p&playerName=x&timestamp=1"));
                Assert.Equal("签名不匹配", Msg("serverId=1&playerId=p&playerName=y&timestamp=1&sign=" + sign));
                Assert.Equal("请求已过期", Msg("serverId=1&playerId=p&playerName=x&timestamp=1&sign=" + sign));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// The Login role's name registry, through inner commands 6001 and 6002 as InnerCommandComponent
        /// dispatches them.
        /// </summary>
        [Fact]
        public void NameRegistryCommandsSetAUniqueNameAndLookItUpBothWays()
        {
            StartWithRedis("Login");
            Game.Scene.AddSingleton<InnerCommandComponent>();
            Game.Scene.AddSingleton<DataCenterServerComponent>();
            try
            {
                Assert.True(InnerCommandComponent.Instance.TryGetValue(6001, out AInnerCommand set));
                Assert.True(InnerCommandComponent.Instance.TryGetValue(6002, out AInnerCommand query));
                string id = IdGenerater.GenerateId().ToString();
                Assert.True(ETHotfix.ErrType.IsSuccess(Run(set.Handle(new DData("guid", "g" + id, "name", "n" + id)))));
                Assert.Equal("Name_Repeat", ETHotfix.ErrType.GetErrorDesc(Run(set.Handle(new DData("guid", "h" + id, "name", "n" + id)))));
                Assert.Equal("g" + id, Run(query.Handle(new DData("name", "n" + id))).QueryString("result"));
                Assert.Equal("n" + id, Run(query.Handle(new DData("guid", "g" + id))).QueryString("result"));
                Assert.Null(Run(query.Handle(new DData("guid", "h" + id))).QueryString("result"));
                Assert.Equal("Data_Error", ETHotfix.ErrType.GetErrorDesc(Run(query.Handle(new DData()))));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>A fresh scene with the Model and Hotfix and the GM registry, started with the options given.</summary>
        private static DebugComponent StartGM(params string[] options)
        {
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (ETHotfix.gma_oper).Assembly);
            if (options.Length > 0)
                Game.Scene.AddSingleton<OptionComponent, string[]>(options);
            return Game.Scene.AddSingleton<DebugComponent>();
        }

        [Fact]
        public void GMCommandsAreRegisteredByClassNameAndRunThroughTheRegistry()
        {
            DebugComponent debug = StartGM();
            try
            {
                Assert.True(debug.TryGetValue("gmb_oper", out IGMCommand command));
                Assert.Equal(2, command.Level);
                ETTask<DData> task = command.Handle(null, new DData("type", "x"));
                Assert.Contains("未支持的操作类型(x)", task.GetResult().ToString());
                Assert.False(debug.TryGetValue("nosuch_oper", out _));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// On a test server (--test) the client's GM command runs repair_data through the registry: the lode module puts a lode back at level 1,
        /// the trial module starts the trial again.
        /// </summary>
        [Fact]
        public void RepairDataResetsTheModuleItNames()
        {
            DebugComponent debug = StartGM("--test");
            try
            {
                Player player = new Player { Id = "rd".UID(), Guid = "rd" };
                player.Role = new Role(player, new DData("lode", new DData("1", new DData("lv", 3)), "trial", new DData("st", 2)));
                DData Repair(string module) => DebugComponentSystem.CMD_GM_COMMAND(debug, player, new DData("cmd", "repair_data", "args", new DData("module", module))).GetResult();
                Assert.True(ETHotfix.ErrType.IsSuccess(Repair("lode")));
                Assert.Equal(1, player.Lodes.Get(1).Level);
                Assert.True(ETHotfix.ErrType.IsSuccess(Repair("trial")));
                Assert.Equal(0, player.Trial.InStorey);
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// A game server's gift code exchange (inner command 6003, which DataCenterSystem sends to the Login role) reaches
        /// the GiftCodeComponent there: a code no gift holds is refused by the gift code script.
        /// </summary>
        [Fact]
        public void AGiftCodeExchangeIsRoutedToTheGiftCodesOfTheLoginServer()
        {
            StartWithRedis("Login, Center");
            ComponentFactory.Create<ConfigComponent>();
            Game.Scene.AddSingleton<InnerCommandComponent>();
            Game.Scene.AddSingleton<GiftCodeComponent>();
            try
            {
                Assert.True(InnerCommandComponent.Instance.TryGetValue(IMSGID.CMD_G2D_EXCHANGE_CODE, out AInnerCommand exchange));
                DData reply = Run(exchange.Handle(new DData("guid", "g" + IdGenerater.GenerateId(), "code", "nosuchcode", "group", 1, "channel", "none", "time", (long) DateMgr.Game.Now)));
                Assert.Equal("Code_Invalid", ETHotfix.ErrType.GetErrorDesc(reply));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// A player's GM command (message 100) runs the named operation through the registry when the server's debug level
        /// allows its level: at the start's level 0 item_oper (no level of its own: the players') and stress_oper (level 4)
        /// are refused; a test server (--test) allows every level: item_oper gives the role its vouchers, gmb_oper (level 2) answers for itself.
        /// </summary>
        [Fact]
        public void TheClientsGMCommandRunsAnOperationItsLevelAllows()
        {
            DebugComponent debug = StartGM();
            try
            {
                Player player = new Player { Id = "gm".UID(), Guid = "gm" };
                player.Role = new Role(player, new DData());
                DData Gm(string cmd, string type) => DebugComponentSystem.CMD_GM_COMMAND(debug, player, new DData("cmd", cmd, "args", new DData("type", type, "num", 5))).GetResult();
                Assert.Equal("App_Permission_Denied", ETHotfix.ErrType.GetErrorDesc(Gm("item_oper", "voucher")));
                Assert.Equal("App_Permission_Denied", ETHotfix.ErrType.GetErrorDesc(Gm("stress_oper", "init")));
                Assert.Equal("Data_Error", ETHotfix.ErrType.GetErrorDesc(Gm("nosuch_oper", "x")));
                Assert.Equal(0, player.Role.Charge.Voucher);

                debug = StartGM("--test");
                Assert.True(ETHotfix.ErrType.IsSuccess(Gm("item_oper", "voucher")));
                Assert.Equal(5, player.Role.Charge.Voucher);
                Assert.Equal("未支持的操作类型(x)", ETHotfix.ErrType.GetErrorDesc(Gm("gmb_oper", "x")));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// The Manager's admin operations go to servers of the settings: an AppId or dist that isn't there is
        /// answered by name, a role no server has sends nothing.
        /// </summary>
        [Fact]
        public void AdminOperationsToUnknownServersAreAnsweredWithoutSending()
        {
            StartWithRedis("Manager");
            AdminServerComponent admin = Game.Scene.AddSingleton<AdminServerComponent>();
            try
            {
                Assert.Equal("无效的AppId(999)", Run(ETHotfix.AdminServerSystem.Reload(admin, 999)));
                Assert.Equal("无效的AppId(998)", Run(ETHotfix.AdminServerSystem.SetState(admin, 998, ServerState.Maintain)));
                Assert.Equal("无效的区组(7)", Run(ETHotfix.AdminServerSystem.ShutdownDist(admin, 7)));
                Assert.Null(Run(ETHotfix.AdminServerSystem.SetState(admin, AppType.Gate, ServerState.Maintain)));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// Shutting the whole cluster down from a Manager with no other server answers at once: there is no
        /// server to put into maintenance or to close.
        /// </summary>
        [Fact]
        public void ShutdownFromALoneManagerAnswersAtOnce()
        {
            StartWithRedis("Manager");
            AdminServerComponent admin = Game.Scene.AddSingleton<AdminServerComponent>();
            try
            {
                Assert.Null(Run(ETHotfix.AdminServerSystem.Shutdown(admin, 0)));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// An "Hourly" event on a Serv serves the hourly push subscriptions: offline players whose stamp is
        /// due are taken off (pushing nothing, as push is disabled), later ones stay.
        /// </summary>
        [Fact]
        public void TheHourlyEventTakesDuePushSubscriptionsOff()
        {
            StartServ();
            string key = RedisConst.PUSH_KEY("push_noti", 1);
            Run(Redis.USER.SetHashAsync(key, "due", (DateMgr.Game.Now - 10).ToString()));
            Run(Redis.USER.SetHashAsync(key, "later", (DateMgr.Game.Now + 3600).ToString()));

            Game.EventSystem.Run("Hourly", (long) DateMgr.Game.Now, 5);

            Assert.True(SpinWait.SpinUntil(() => { Game.Update(); return Run(Redis.USER.GetHashAsync(key, "due")) == null; }, 10000));
            Assert.NotNull(Run(Redis.USER.GetHashAsync(key, "later")));
            Run(Redis.USER.RemoveHashAsync(key, "later"));
        }

        private class SentPushes : IPushNotification
        {
            public readonly List<string> Tokens = new List<string>();

            public void Push(List<string> targets, string title, string content) => this.Tokens.AddRange(targets);

            public void Push(string target, string title, string content) => this.Tokens.Add(target);
        }

        /// <summary>
        /// CMD_UPLOAD_FIREBASETOKEN keeps the client's token on the role and for the push timer: a due
        /// hourly subscription of the offline role, and a push to the role, go to that token.
        /// </summary>
        [Fact]
        public void ARolesUploadedPushTokenIsTheOneItsPushesTake()
        {
            StartServ();
            SentPushes sent = new SentPushes();
            SingleComponent<PushNotificationComponent>.Instance.PN = sent;
            string guid = RadixHelper.UID(IdGenerater.GenerateId());
            Player player = new Player { Id = guid.UID(), Guid = guid };
            player.Role = new Role(player, new DData());
            RoleCommand command = null;
            Assert.True(ComponentFactory.Create<CommandComponent>().TryGetValue(MSGID.CMD_UPLOAD_FIREBASETOKEN, ref command));
            Assert.True(ErrType.IsSuccess(Run(command.Execute(player, MSGID.CMD_UPLOAD_FIREBASETOKEN, new DData("token", "t1")))));
            string key = RedisConst.PUSH_KEY("push_noti", 1);
            Run(Redis.USER.SetHashAsync(key, guid, (DateMgr.Game.Now - 10).ToString()));

            Game.EventSystem.Run("Hourly", (long) DateMgr.Game.Now, 5);

            Assert.True(SpinWait.SpinUntil(() => { Game.Update(); return sent.Tokens.Count > 0; }, 10000));
            SingleComponent<PushNotificationComponent>.Instance.PushToRole(player.Role, "t", "c");
            Assert.Equal(new[] { "t1", "t1" }, sent.Tokens);
            Run(Redis.USER.RemoveHashAsync(PushNotificationSystem.RolePushToken, guid));
        }

        /// <summary>
        /// A Serv scene with pushes off and its User redis the local one (db 0), as the start adds its parts.
        /// </summary>
        private static void StartServ()
        {
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, @"{ ""DisableGooglePush"": true, ""Servers"": [ { ""AppId"": 1, ""AppType"": ""Serv"" } ],
                ""Redis"": [ { ""AppId"": 1, ""Type"": ""User"", ""Host"": ""127.0.0.1"", ""Port"": 6380 } ] }");
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            _ = Game.Scene;
            Game.Close();
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (PushNotificationSystem).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "Serv" });
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            Game.Scene.AddSingleton<RedisComponent>();
            ComponentFactory.Create<ConfigComponent>();
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<PlayerComponent>();
            Game.Scene.AddSingleton<PushNotificationComponent>();
        }

        /// <summary>
        /// The login version check (the login handlers answer Server_Version_Update when it fails): a
        /// client older than its type's version in the version file is refused, the same or a newer one
        /// passes, another type is held to the plain client version, and with no file any client passes.
        /// </summary>
        /// <summary>
        /// A client asks an HttpVersion server, as the start joins it, for its version over HTTP: it gets
        /// its client type's version and package, and whether its app is older than the package.
        /// </summary>
        [Fact]
        public void TheVersionServerAnswersAClientsVersionAndPackage()
        {
            string file = Path.Combine(ConfigHelper.ConfigPath, "Version.json");
            Directory.CreateDirectory(ConfigHelper.ConfigPath);
            File.WriteAllText(file, @"{ ""ClientVersion"": ""1.2.0"", ""Clients"": { ""2"": ""1.3.0"" }, ""Packages"": { ""2"": ""1.1"" } }");
            string address = FreeHttpAddress();
            StartWithRedis("HttpVersion", address);
            Game.Scene.AddSingleton<HttpComponent, string>(address);
            Game.Scene.AddSingleton<VersionComponent>();
            using HttpClient client = new HttpClient();
            try
            {
                Task<HttpResponseMessage> task = Task.Run(() => client.PostAsync(address + "/Version/", new StringContent(@"{ ""client"": 2, ""appVersion"": ""1.0"" }")));
                Assert.True(SpinWait.SpinUntil(() => { Game.Update(); return task.IsCompleted; }, 10000));
                DData reply = new DData(task.Result.Content.ReadAsStringAsync().Result);
                Assert.Equal("1.3.0", reply.QueryString("version"));
                Assert.Equal("1.1", reply.QueryString("package"));
                Assert.True(reply.QueryBoolean("isPackage"));
            }
            finally
            {
                File.Delete(file);
                Game.Close();
            }
        }

        [Fact]
        public void ALoginOlderThanItsClientTypesVersionIsRefused()
        {
            string file = Path.Combine(ConfigHelper.ConfigPath, "Version.json");
            Directory.CreateDirectory(ConfigHelper.ConfigPath);
            File.WriteAllText(file, @"{ ""ClientVersion"": ""1.2.0"", ""Clients"": { ""2"": ""1.3.0"" } }");
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            _ = Game.Scene;
            Game.Close();
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (VersionComponentSystem).Assembly);
            try
            {
                VersionComponent version = Game.Scene.AddSingleton<VersionComponent>();
                Assert.False(version.CheckLogin("1.2.9", 2));
                Assert.True(version.CheckLogin("1.3.0", 2));
                Assert.True(version.CheckLogin("1.10.0", 2));
                Assert.True(version.CheckLogin("1.2.0", 1));
                Assert.False(version.CheckLogin("", 1));

                File.Delete(file);
                VersionComponentSystem.Load(version);
                Assert.True(version.CheckLogin("0.1", 2));
            }
            finally
            {
                File.Delete(file);
                Game.Close();
            }
        }

        /// <summary>
        /// The JP mall's requests to an Http server's /jpmall/ handler are signed: the MD5 of the other
        /// non-empty arguments in key order and the secret; a signed request is then checked for its user.
        /// </summary>
        [Fact]
        public void MallRequestsAreRefusedWithoutTheirSignBeforeTheirArguments()
        {
            string address = FreeHttpAddress();
            StartWithRedis("Http", address);
            Game.Scene.AddSingleton<HttpComponent, string>(address);
            using HttpClient client = new HttpClient();
            int Code(string form)
            {
                Task<HttpResponseMessage> task = Task.Run(() => client.PostAsync(address + "/jpmall/roles", new StringContent(form)));
                SpinWait.SpinUntil(() => { Game.Update(); return task.IsCompleted; }, 10000);
                return new DData(task.Result.Content.ReadAsStringAsync().Result).QueryInt("ret", -1);
            }
            try
            {
                string sign = Security.MD5("a=1&b=2<JP_MALL_SECRET>");
                Assert.Equal(1001, Code("b=2&a=1"));
                Assert.Equal(1001, Code("b=3&a=1&sign=" + sign));
                Assert.Equal(2002, Code("b=2&c=&a=1&sign=" + sign));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>
        /// A Charge server (with the DB role, the MongoDB stand-in, and the billing stand-in as the settings' BillingUrl) as
        /// the start adds it: its inner commands register a bill (5001) and verify a payment notice with the bill's store (5003).
        /// </summary>
        private static void WithChargeServer(Action<Func<ushort, DData, DData>, string> run)
        {
            string billing = BillingServer.Program.Start(0);
            int mongo = MongoPort();
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, $@"{{ ""BillingUrl"": ""{billing}"", ""Servers"": [ {{ ""AppId"": 1, ""AppType"": ""DB, Charge, Proxy"",
                ""InnerAddress"": ""{FreeHttpAddress().Substring(7)}"", ""HttpAddress"": ""{FreeHttpAddress()}"", ""Connection"": ""mongodb://127.0.0.1:{mongo}"" }} ], ""Redis"": [ ] }}");
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            _ = Game.Scene;
            Game.Close();
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (ChargeServerComponentSystem).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "DB, Charge, Proxy" });
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            Game.Scene.AddSingleton<InnerCommandComponent>();
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(ETModel.App.Config.InnerIPPort);
            Game.Scene.AddSingleton<DBComponent, string>(ETModel.App.Config.MongoServer.Connection);
            Game.Scene.AddSingleton<DBProxyComponent>();
            Game.Scene.AddSingleton<ChargeServerComponent>();
            Game.Scene.AddSingleton<StoreComponent>();
            try
            {
                run((id, args) =>
                {
                    Assert.True(InnerCommandComponent.Instance.TryGetValue(id, out AInnerCommand command));
                    return Run(command.Handle(args));
                }, billing);
            }
            finally
            {
                Game.Close();
            }
        }

        private static string RegisterBill(Func<ushort, DData, DData> send, int price)
        {
            return send(IMSGID.CMD_G2C_REGISTER_BILL, new DData("guid", "r" + IdGenerater.GenerateId(), "currency", "USD", "product", "p1", "price", price)).QueryString("billNo");
        }

        [Fact]
        public void AnUnpaidReceiptFailsItsOrderWithTheVerifysReason()
        {
            WithChargeServer((send, billing) =>
            {
                string billNo = RegisterBill(send, 499);
                DData reply = send(IMSGID.CMD_P2C_NOTIFY_CHARGED, new DData("store", "emall", "data", new DData("billNo", billNo, "receipt", "unpaid-" + billNo)));
                Assert.Equal("{\"code\": 8}", reply.QueryString("result"));
                OrderLog order = Run(ChargeServerComponent.Instance.QueryAsync(billNo));
                Assert.Equal((OrderState.Failed, "unpaid", 0), (order.State, order.Memo, order.DealPrice));

                // the Hive store asks the same verify service of a client's receipt: unpaid, the client gets its code
                Player player = new Player { Id = "hv".UID(), Guid = "hv" };
                player.Role = new Role(player, new DData());
                IStore hive = StoreComponent.Instance.Get("hive");
                Assert.Equal("RECHARGE_HIVE_1", ETHotfix.ErrType.GetErrorDesc(Run(hive.ClientNotify(player.Role, new DData("bypassInfo", "r1")))));
            });
        }

        [Fact]
        public void AnOrderIsPaidOnceAtItsPriceAndAHandledOrderIsNotVerifiedAgain()
        {
            WithChargeServer((send, billing) =>
            {
                string billNo = RegisterBill(send, 499);
                using HttpClient client = new HttpClient();
                // the test's own call: the billing stand-in takes this receipt as paid, at another price first
                client.PostAsync(billing + "/paid", new StringContent("{\"purchase_bypass_info\": \"cheap\", \"hiveiap_price\": 99}")).Wait();
                client.PostAsync(billing + "/paid", new StringContent("{\"purchase_bypass_info\": \"paid\", \"hiveiap_price\": 499}")).Wait();
                DData Notify(string receipt) => send(IMSGID.CMD_P2C_NOTIFY_CHARGED, new DData("store", "emall", "data", new DData("billNo", billNo, "receipt", receipt)));

                Assert.Equal("{\"code\": 7}", Notify("cheap").QueryString("result"));
                Assert.Equal(OrderState.Build, Run(ChargeServerComponent.Instance.QueryAsync(billNo)).State);
                Assert.Equal("{\"code\": 0}", Notify("paid").QueryString("result"));
                Assert.Equal("{\"code\": 0}", Notify("unpaid").QueryString("result"));
                OrderLog order = Run(ChargeServerComponent.Instance.QueryAsync(billNo));
                Assert.Equal((OrderState.Paid, "paid", 499), (order.State, order.OrderId, order.DealPrice));
                Assert.Equal("{\"code\": 4}", send(IMSGID.CMD_P2C_NOTIFY_CHARGED, new DData("store", "emall", "data", new DData("billNo", "nosuch", "receipt", "paid"))).QueryString("result"));
            });
        }

        /// <summary>
        /// A game server's refund notice (5007) reaches the Charge server's handler: it refunds a paid order once; an
        /// unpaid order or a second notice is refused by the order's state.
        /// </summary>
        [Fact]
        public void ARefundNoticeRefundsAPaidOrderOnce()
        {
            WithChargeServer((send, billing) =>
            {
                string billNo = RegisterBill(send, 499);
                string Refund() => ETHotfix.ErrType.GetErrorDesc(send(IMSGID.CMD_G2C_NOTIFY_REFUND, new DData("role", "r", "billNo", billNo)));
                Assert.Equal("Charge_OrderBadState", Refund());
                using HttpClient client = new HttpClient();
                client.PostAsync(billing + "/paid", new StringContent($"{{\"purchase_bypass_info\": \"paid-{billNo}\", \"hiveiap_price\": 499}}")).Wait();
                send(IMSGID.CMD_P2C_NOTIFY_CHARGED, new DData("store", "emall", "data", new DData("billNo", billNo, "receipt", "paid-" + billNo)));
                Assert.True(string.IsNullOrEmpty(Refund()));
                Assert.Equal(OrderState.Refund, Run(ChargeServerComponent.Instance.QueryAsync(billNo)).State);
                Assert.Equal("Charge_OrderBadState", Refund());
            });
        }

        /// <summary>
        /// The clients' WebSocket network as the start adds it (the outer port + 2): a client's ping, packed as on TCP in
        /// a binary message, is answered with its pong; a message cut inside a packet closes the session.
        /// </summary>
        [Fact]
        public void AClientPingsTheWebSocketPortAsOverTcp()
        {
            int port = new Uri(FreeHttpAddress()).Port;
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (ETHotfix.OuterMessageDispatcher).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appType", "Gate" });
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            WebOuterComponent network = Game.Scene.AddSingleton<WebOuterComponent, IPEndPoint>(new IPEndPoint(IPAddress.Loopback, port - 2));
            using System.Net.WebSockets.ClientWebSocket client = new System.Net.WebSockets.ClientWebSocket();
            T Wait<T>(Task<T> task)
            {
                Assert.True(SpinWait.SpinUntil(() => { Game.Update(); return task.IsCompleted; }, 10000));
                return task.Result;
            }
            try
            {
                Wait(client.ConnectAsync(new Uri($"ws://127.0.0.1:{port}/"), CancellationToken.None).ContinueWith(t => t.IsCompletedSuccessfully));
                ProtobufPacker packer = new ProtobufPacker();
                byte[] auth = AChannel.Pack(2, OpcodeTypes.GetOpcode(typeof (OuterAuth)), packer.SerializeTo(new OuterAuth { Id = 0, Time = 1, Checksum = NetworkComponent.Checksum(0, 1) }));
                client.SendAsync(auth, System.Net.WebSockets.WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
                byte[] ping = AChannel.Pack(2, OpcodeTypes.GetOpcode(typeof (C2G_Ping)), packer.SerializeTo(new C2G_Ping { RpcId = 7 }));
                client.SendAsync(ping, System.Net.WebSockets.WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
                byte[] buffer = new byte[1024];
                int count = Wait(client.ReceiveAsync(buffer, CancellationToken.None)).Count;

                byte[] pong = Assert.Single(new ProtobufMultiPacket().Split(buffer.AsSpan(0, count).ToArray(), 2));
                Assert.Equal(OpcodeTypes.GetOpcode(typeof (G2C_Ping)), BitConverter.ToUInt16(pong, 0));
                G2C_Ping reply = (G2C_Ping) packer.DeserializeFrom(typeof (G2C_Ping), pong, 2, pong.Length - 2);
                Assert.Equal((7, ErrorCode.ERR_Success), (reply.RpcId, reply.Error));
                Assert.Equal(1, network.Count);

                client.SendAsync(ping.AsMemory(0, ping.Length - 1), System.Net.WebSockets.WebSocketMessageType.Binary, true, CancellationToken.None).AsTask().Wait();
                Assert.True(SpinWait.SpinUntil(() => { Game.Update(); return network.Count == 0; }, 10000));
            }
            finally
            {
                Game.Close();
            }
        }

        /// <summary>A name holding one of the web admin's banned name words (RegexNames) is refused; the rest pass.</summary>
        [Fact]
        public void VerifyNameRefusesBannedNameWord()
        {
            PlayerHelper helper = new PlayerHelper();
            WordFilter.I.NameWords.Add("badword");
            try
            {
                Assert.Null(helper.VerifyName("Alice01"));
                Assert.Equal("Name_Ban", helper.VerifyName("xbadword1"));
                Assert.Equal("Name_Ban", helper.VerifyTeamName("badword"));
            }
            finally
            {
                WordFilter.I.NameWords.Remove("badword");
            }
        }
    }
}

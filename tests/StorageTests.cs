/*
 * Integration tests for the Redis and MongoDB storage layers: a Redis list mailbox, dist bags and
 * a Lua script, documents written through the DB proxy, the DB component's choice of collection,
 * and an unload that waits for its executor. The two server ports resolve lazily, so each server
 * is probed or started at most once per test process and then shared by every test. The Redis and
 * proxy tests call Start to rebuild the scene from a temporary settings file. They drive their
 * tasks through Run, which pumps the main-thread continuations, and they close the game in a
 * finally block so the next test starts clean.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ETHotfix;
using ETModel;
using MongoDB.Driver;
using Xunit;

namespace Tests
{
    public class StorageTests
    {
        /// <summary>
        /// The servers .ci/run starts (redis-server on 6380, the MongoDB stand-in on 27018); when one
        /// does not answer, the tests start their own on a free port.
        /// </summary>
        private static readonly Lazy<int> redisPort = new Lazy<int>(() => Answers(6380) ? 6380 : StartRedis());
        /// <summary>
        /// If nothing answers on 27018, Start(0) binds port 0 so the OS picks a free one, and the
        /// port is read back from the listener's local endpoint.
        /// </summary>
        private static readonly Lazy<int> mongoPort = new Lazy<int>(() => Answers(27018) ? 27018 : ((IPEndPoint) MongoServer.Program.Start(0).LocalEndpoint).Port);

        /// <summary>
        /// A port counts as served when a loopback TCP connect succeeds. A refused connect raises
        /// SocketException and gives false; any other exception propagates.
        /// </summary>
        private static bool Answers(int port)
        {
            try
            {
                using TcpClient client = new TcpClient();
                client.Connect(IPAddress.Loopback, port);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static int StartRedis()
        {
            // Binding to port 0 lets the OS choose a free port, and stopping the probe releases it
            // so redis-server can bind it next.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            // An empty save rule and no append-only file turn persistence off, so the server
            // writes no data files.
            Process redis = Process.Start("redis-server", $"--port {port} --bind 127.0.0.1 --save \"\" --appendonly no");
            // The child redis-server is killed when the test process exits.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => redis.Kill();
            // Waits at most 10 seconds for the new server to accept connections; the port is
            // returned whether or not it answered within that time.
            SpinWait.SpinUntil(() => Answers(port), 10000);
            return port;
        }

        /// <summary>
        /// A fresh scene with the Model and Hotfix registered, as server 1 (DB) of a settings
        /// file holding the servers and redis entries given.
        /// </summary>
        private static void Start(string servers, string redis = "")
        {
            // Awaited continuations are posted to this one-thread context, and they run only when
            // Run pumps them.
            System.Threading.SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            string settings = Path.GetTempFileName();
            // The doubled braces are literal braces in the interpolated string. Left at its
            // default, redis gives an empty Redis array.
            File.WriteAllText(settings, $"{{ \"Servers\": [ {servers} ], \"Redis\": [ {redis} ] }}");
            // Game.Scene is read and then Game.Close is called, so every test re-adds both
            // assemblies and its singletons to a freshly closed game.
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (DBComponentSystem).Assembly);
            // These options make this process app 1 of type DB, which matches the AppId 1 DB
            // server entry each caller writes into the settings.
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "DB" });
            Game.Scene.AddSingleton<TimerComponent>();
            // Load reads the file right away, which is why it can be deleted on the next line.
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
        }

        /// <summary>
        /// Runs the task to its end, pumping the main-thread continuations as the frame loop does.
        /// </summary>
        private static T Run<T>(ETTask<T> task)
        {
            // Runs the typed task through the untyped overload with a 10-second limit. The
            // assertion then fails with "timed out" before GetResult is called on a task that has
            // not finished.
            Run((ETTask) task, 10000);
            Assert.True(task.IsCompleted, "timed out");
            return task.GetResult();
        }

        private static void Run(ETTask task, long ms = 10000)
        {
            // Pump reports whether the task ended within ms milliseconds, and only then is
            // GetResult called to rethrow any failure. A timeout returns quietly, which lets the
            // unload test check that a task is still pending.
            if (Frames.Pump(task, ms))
            {
                task.GetResult();
            }
        }

        /// <summary>
        /// The document type used by the Mongo tests; the filters below match on its Id and Tag.
        /// </summary>
        public class StorageDoc
        {
            public long Id { get; set; }
            public string Tag { get; set; }
        }

        [Fact]
        public void ListMailKeepsTheNewestCapacityVersionsInRedis()
        {
            Start(@"{ ""AppId"": 1, ""AppType"": ""DB"" }", $@"{{ ""AppId"": 1, ""Type"": ""User"", ""Host"": ""127.0.0.1"", ""Port"": {redisPort.Value} }}");
            Game.Scene.AddSingleton<RedisComponent>();
            try
            {
                // The mailbox is built on the User Redis entry with a capacity of 3. The box key
                // gets a fresh GUID so repeated runs never share a list.
                RedisListMailComponent mail = ComponentFactory.Create<RedisListMailComponent, string, string, int>("User", "m", 3);
                string box = "test:" + Guid.NewGuid().ToString("N");
                for (int i = 1; i <= 5; ++i)
                {
                    // Each write returns the box's new version, so five writes return 1 through 5
                    // in order.
                    Assert.Equal(i, Run(mail.WriteAsync(box, "mail" + i)));
                }

                // Worked case: after versions 1 to 5 only the newest three remain, 3 to 5. Version
                // 5 reads "mail5", version 3 reads "mail3", and version 2 has been trimmed, so it
                // reads the empty string.
                Assert.Equal("mail5", Run(mail.ReadAsync(box, 5)));
                Assert.Equal("mail3", Run(mail.ReadAsync(box, 3)));
                Assert.Equal("", Run(mail.ReadAsync(box, 2)));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void DistsSavedAsBagsAreReadBackAndByAHotfixScript()
        {
            // This Dist entry selects Redis database 1 on the same server.
            Start(@"{ ""AppId"": 1, ""AppType"": ""DB"" }", $@"{{ ""AppId"": 1, ""Type"": ""Dist"", ""Host"": ""127.0.0.1"", ""Port"": {redisPort.Value}, ""DbNo"": 1 }}");
            Game.Scene.AddSingleton<RedisComponent>();
            try
            {
                string id = IdGenerater.GenerateId().ToString();
                // Saves one bag under the new id, holding fields s = 1 and r = 3.
                Run(Redis.SaveDists(new DData(id, new DData("s", 1, "r", 3))));

                Dictionary<string, DData> dists = Run(Redis.GetDists(new[] { id, "missing" + id }));
                Assert.Equal(3, dists[id].QueryInt("r"));
                // A key that was never saved still appears in the result, mapped to null.
                Assert.Null(dists["missing" + id]);
                string[] keys = { ETModel.App.LOGIN_DIST() };
                // The same login-dist key is evaluated twice with the same history entry and id.
                // With "10" as the last argument the script returns its success code, and with "3"
                // it returns its full code.
                Assert.Equal(RedisLua_DistCheckLogin.CODE_SUCC, Run(Redis.DIST.EvalAsIntAsync(nameof(RedisLua_DistCheckLogin), keys, new[] { ETModel.App.LOGIN_HISTORY("a"), id, "10" })));
                Assert.Equal(RedisLua_DistCheckLogin.CODE_FULL, Run(Redis.DIST.EvalAsIntAsync(nameof(RedisLua_DistCheckLogin), keys, new[] { ETModel.App.LOGIN_HISTORY("a"), id, "3" })));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void DocumentWrittenThroughTheProxyComesBackFromTheDBServer()
        {
            // Picks a free port for the inner address and releases it so NetInnerComponent can
            // bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string inner = probe.LocalEndpoint.ToString();
            probe.Stop();
            // The server entry carries both the inner address and the Mongo connection string, and
            // App.Config exposes them on the next line.
            Start($@"{{ ""AppId"": 1, ""AppType"": ""DB"", ""InnerAddress"": ""{inner}"", ""Connection"": ""mongodb://127.0.0.1:{mongoPort.Value}"" }}");
            AServerConfig config = ETModel.App.Config;
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(config.InnerIPPort);
            // The DB component and its proxy both live in this one process, so Mongo.Common calls
            // reach the database through the proxy and the inner network.
            Game.Scene.AddSingleton<DBComponent, string>(config.MongoServer.Connection);
            Game.Scene.AddSingleton<DBProxyComponent>();
            try
            {
                long id = IdGenerater.GenerateId();
                string tag = Guid.NewGuid().ToString("N");
                Run(Mongo.Common.InsertAsync(new StorageDoc { Id = id, Tag = tag }));
                Assert.Equal(tag, Run(Mongo.Common.FindAsync<StorageDoc>(x => x.Id == id)).Tag);

                // Update, count and delete each report exactly one document, since the id is
                // unique. After the delete, Find returns null.
                Assert.Equal(1, Run(Mongo.Common.UpdateAsync<StorageDoc>(x => x.Id == id, Builders<StorageDoc>.Update.Set(x => x.Tag, tag + "!"))));
                Assert.Equal(1, Run(Mongo.Common.CountAsync<StorageDoc>(x => x.Tag == tag + "!")));

                Assert.Equal(1, Run(Mongo.Common.DeleteAsync<StorageDoc>(x => x.Id == id)));
                Assert.Null(Run(Mongo.Common.FindAsync<StorageDoc>(x => x.Id == id)));
            }
            finally
            {
                Game.Close();
            }
        }

        [Fact]
        public void DBComponentWritesToTheTypeNamedCollectionWhenNoneIsGiven()
        {
            // No scene reset is done here: the component is created directly and disposed in the
            // finally block.
            DllHelper.RegisterModelAssembly();
            DBComponent db = ComponentFactory.Create<DBComponent, string>($"mongodb://127.0.0.1:{mongoPort.Value}");
            try
            {
                string tag = Guid.NewGuid().ToString("N");
                Run(db.InsertAsync("Test", new StorageDoc { Id = IdGenerater.GenerateId(), Tag = tag }));
                // The first insert passes no collection name and the second passes an empty one.
                // Both are counted in the collection named after the type (2) and none in "Other"
                // (0).
                Run(db.InsertAsync("Test", new StorageDoc { Id = IdGenerater.GenerateId(), Tag = tag }, ""));
                Assert.Equal(2, Run(db.CountAsync<StorageDoc>("Test", x => x.Tag == tag, nameof(StorageDoc))));
                Assert.Equal(0, Run(db.CountAsync<StorageDoc>("Test", x => x.Tag == tag, "Other")));
            }
            finally
            {
                db.Dispose();
            }
        }

        [Fact]
        public void DBUnloadReturnsOnlyAfterTheExecutorHasDrained()
        {
            DllHelper.RegisterModelAssembly();
            Game.Scene.AddSingleton<TimerComponent>();
            DBComponent db = ComponentFactory.Create<DBComponent, string>($"mongodb://127.0.0.1:{mongoPort.Value}");
            try
            {
                // held takes the executor's slot for "MongoInsertAsync", and queued waits behind
                // it.
                CorWorker held = Run(db.Executor.Wait("MongoInsertAsync"));
                ETTask<CorWorker> queued = db.Executor.Wait("MongoInsertAsync");
                ETTask unload = db.Unload();
                // Unload must wait for every worker. It is still pending after 300 ms while held
                // is out, and still pending once held is released because queued then holds the
                // slot.
                Run(unload, 300);
                Assert.False(unload.IsCompleted);

                held.Dispose();
                Run(unload, 300);
                Assert.False(unload.IsCompleted);

                // The queued worker is released only after it has been granted, and only then can
                // unload finish.
                Run(queued).Dispose();
                Run(unload);
                Assert.True(unload.IsCompleted);
            }
            finally
            {
                db.Dispose();
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class StorageTests
    {
        /// <summary>
        /// The servers .ci/run starts (redis-server on 6379, the MongoDB stand-in on 27017); when one
        /// does not answer, the tests start their own on a free port.
        /// </summary>
        private static readonly Lazy<int> redisPort = new Lazy<int>(() => Answers(6379) ? 6379 : StartRedis());
        private static readonly Lazy<int> mongoPort = new Lazy<int>(() => Answers(27017) ? 27017 : ((IPEndPoint) MongoServer.Program.Start(0).LocalEndpoint).Port);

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
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            Process redis = Process.Start("redis-server", $"--port {port} --bind 127.0.0.1 --save \"\" --appendonly no");
            AppDomain.CurrentDomain.ProcessExit += (s, e) => redis.Kill();
            SpinWait.SpinUntil(() => Answers(port), 10000);
            return port;
        }

        /// <summary>
        /// Runs the task to its end, pumping the main-thread continuations as the frame loop does.
        /// </summary>
        private static T Run<T>(ETTask<T> task)
        {
            Run((ETTask) task, 10000);
            return task.GetResult();
        }

        private static void Run(ETTask task, long ms = 10000)
        {
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            Stopwatch watch = Stopwatch.StartNew();
            while (!task.IsCompleted && watch.ElapsedMilliseconds < ms)
            {
                Thread.Sleep(1);
                Game.Update();
            }
            if (task.IsCompleted)
            {
                task.GetResult();
            }
        }

        public class StorageDoc
        {
            public long Id { get; set; }
            public string Tag { get; set; }
        }

        [Fact]
        public void DBComponentWritesToTheTypeNamedCollectionWhenNoneIsGiven()
        {
            DllHelper.RegisterModelAssembly();
            DBComponent db = ComponentFactory.Create<DBComponent, string>($"mongodb://127.0.0.1:{mongoPort.Value}");
            try
            {
                string tag = Guid.NewGuid().ToString("N");
                Run(db.InsertAsync("Test", new StorageDoc { Id = IdGenerater.GenerateId(), Tag = tag }));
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
                CorWorker held = Run(db.Executor.Wait("MongoInsertAsync"));
                ETTask<CorWorker> queued = db.Executor.Wait("MongoInsertAsync");
                ETTask unload = db.Unload();
                Run(unload, 300);
                Assert.False(unload.IsCompleted);

                held.Dispose();
                Run(unload, 300);
                Assert.False(unload.IsCompleted);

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

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public partial class NetTests
    {
        /// <summary>
        /// Handler for M2A_Ping that throws instead of calling reply. The RPC failure test installs
        /// it as the only handler for that opcode to see how a thrown exception is turned into the
        /// response.
        /// </summary>
        private class ThrowingPingHandler : AMRpcHandler<M2A_Ping, A2M_Ping>
        {
            protected override async ETTask Run(Session session, M2A_Ping request, A2M_Ping response, Action reply)
            {
                await ETTask.CompletedTask;
                throw new Exception("handler failed");
            }
        }

        /// <summary>
        /// Inner command registered through this test assembly. The inner-command test sends 65000
        /// and expects "y" to be twice "x", so x = 21 gives y = 42. No command here uses 65001,
        /// which makes that id the missing case.
        /// </summary>
        private class DoubleCommand : AInnerCommand
        {
            public override ushort MsgID => 65000;

            public override ETTask<DData> Handle(DData args) => ETTask.FromResult(new DData("y", args.QueryInt("x") * 2));
        }

        /// <summary>
        /// Dispatcher wrapper that records each message and its session at the same index in two
        /// lists, so Sessions[Messages.FindIndex(...)] is the session that carried a given message.
        /// If Next is null, messages are recorded and go no further.
        /// </summary>
        private class Recorder : IMessageDispatcher
        {
            public readonly List<object> Messages = new List<object>();
            public readonly List<Session> Sessions = new List<Session>();
            public IMessageDispatcher Next;

            public void Dispatch(Session session, ushort opcode, object message)
            {
                // Recording comes before forwarding, so a message is captured even if the next
                // dispatcher throws.
                this.Messages.Add(message);
                this.Sessions.Add(session);
                this.Next?.Dispatch(session, opcode, message);
            }
        }

        /// <summary>
        /// A fresh scene with the Model and Hotfix registered and the command line given.
        /// </summary>
        private static void Start(params string[] args)
        {
            // Installs the one-thread context on the test thread, so continuations posted from the
            // scene land in its queue rather than on xunit's own context.
            System.Threading.SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            // Reading Game.Scene first makes sure a scene exists, so Close can dispose whatever
            // the previous test left in the static state.
            _ = Game.Scene;
            Game.Close();
            // Both assemblies are registered before any AddSingleton, because the components added
            // next depend on the systems and handlers these assemblies supply.
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (InnerMessageDispatcher).Assembly);
            // The arguments are parsed as a command line; the tests pass --appId, --appType or
            // nothing.
            Game.Scene.AddSingleton<OptionComponent, string[]>(args);
        }

        /// <summary>
        /// Binding to port 0 makes the OS pick an unused loopback port. The port is read back and
        /// the listener stopped, so the caller can bind that address itself.
        /// </summary>
        private static IPEndPoint FreeEndPoint()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            IPEndPoint endPoint = (IPEndPoint) listener.LocalEndpoint;
            listener.Stop();
            return endPoint;
        }

        /// <summary>
        /// Checks the predicate before each Game.Update, so a condition that is already true
        /// returns without pumping. After 10 seconds the test fails with "timed out". Components
        /// outside the scene must be updated inside the predicate.
        /// </summary>
        private static void UpdateUntil(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
                Game.Update();
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// The program as the README starts it, on free ports; a client pings its outer port in
        /// protobuf with 2-byte packet sizes.
        /// </summary>
        [Fact]
        public void PingRoundTripAgainstTheStartedServer()
        {
            // The outer address is chosen up front so the client knows where to connect. The inner
            // address gets its own free port inline.
            IPEndPoint outer = FreeEndPoint();
            string settings = Path.GetTempFileName();
            // One AllServer process with all eight Redis roles pointed at the local instance on
            // 6380 and no DbNo given.
            File.WriteAllText(settings, $@"{{ ""DisableGooglePush"": true, ""Servers"": [ {{ ""AppId"": 1, ""AppType"": ""AllServer"", ""InnerAddress"": ""{FreeEndPoint()}"", ""OuterAddress"": ""{outer}"" }} ],
                ""Redis"": [ {string.Join(", ", new[] { "Global", "Dist", "Account", "Login", "Cross", "Region", "Common", "User" }.Select(type => $@"{{ ""AppId"": 1, ""Type"": ""{type}"", ""Host"": ""127.0.0.1"", ""Port"": 6380 }}"))} ] }}");
            // Runs App.dll from the test output directory with --config pointing at the temporary
            // settings file. Standard output is redirected.
            ProcessStartInfo info = new ProcessStartInfo("dotnet", $"App.dll --config {settings}") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true };
            using Process server = Process.Start(info);
            // Redirected output is read and thrown away, so the child never blocks on a full
            // output pipe.
            server.OutputDataReceived += (sender, e) => { };
            server.BeginOutputReadLine();
            try
            {
                // The test process takes the Client role; only its outer component is used.
                Start("--appType", "Client");
                NetOuterComponent client = ComponentFactory.Create<NetOuterComponent>();
                client.MessagePacker = new ProtobufPacker();
                // TCP with a 2-byte size prefix per packet, matching what the server's outer port
                // expects in this test.
                client.Awake(NetworkProtocol.TCP, 2);
                IResponse response = null;
                Stopwatch watch = Stopwatch.StartNew();
                // The child may not be listening yet. Each attempt opens a fresh session,
                // authenticates and pings. An RpcException means the attempt failed, so the loop
                // sleeps 200 ms and retries, for up to 60 seconds.
                while (response == null)
                {
                    Assert.True(watch.ElapsedMilliseconds < 60000, "the server never answered");
                    Session session = client.Create(outer);
                    // Auth goes first on the same session, because the auth test shows that an
                    // outer session without valid auth is closed. The checksum is computed for id
                    // 0 and time 1.
                    session.Send(new OuterAuth { Id = 0, Time = 1, Checksum = NetworkComponent.Checksum(0, 1) });
                    ETTask<IResponse> call = session.Call(new C2G_Ping());
                    // The client component is not part of the scene, so it is updated here
                    // alongside Game.Update.
                    UpdateUntil(() =>
                    {
                        client.Update();
                        return call.IsCompleted;
                    });
                    try
                    {
                        response = call.GetResult();
                    }
                    catch (RpcException)
                    {
                        Thread.Sleep(200);
                    }
                }

                G2C_Ping ping = Assert.IsType<G2C_Ping>(response);
                Assert.Equal(ErrorCode.ERR_Success, ping.Error);
                Assert.True(ping.Time > 0);
                client.Dispose();
            }
            finally
            {
                // Kills the child and its process tree, even when an assertion above failed.
                server.Kill(true);
                File.Delete(settings);
            }
        }

        /// <summary>
        /// An accepted session that sends no auth is closed at the timeout with 102014, one with a wrong checksum at
        /// once with 102013, one with the MD5 of id, time and AuthKey stays; a server's own inner session sends its
        /// InnerAuth and is answered InnerAuthed, and both ends stay open.
        /// </summary>
        [Fact]
        public void SessionsThatDoNotAuthenticateAreClosedAndTheInnerHandshakeKeepsBothEnds()
        {
            Start("--appType", "AllServer");
            // AuthKey "k" is the key that the valid checksum below is built from.
            ETModel.App.Options.Settings = new Settings { AuthKey = "k" };
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            IPEndPoint outer = FreeEndPoint(), other = FreeEndPoint();
            NetOuterComponent server = Game.Scene.AddSingleton<NetOuterComponent, IPEndPoint>(outer);
            // The recorder goes in front of the server's own dispatcher, so each message is still
            // handled and its session can be looked up afterwards.
            Recorder recorder = new Recorder { Next = server.MessageDispatcher };
            server.MessageDispatcher = recorder;
            NetOuterComponent client = ComponentFactory.Create<NetOuterComponent>();
            client.MessagePacker = new ProtobufPacker();
            client.Awake(NetworkProtocol.TCP, 2);
            // The scene's inner component listens on one port and the peer listens on another.
            // GetSession(other) below makes the scene the connecting end of the inner handshake.
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(FreeEndPoint());
            NetInnerComponent peer = ComponentFactory.Create<NetInnerComponent, IPEndPoint>(other);
            try
            {
                // Sends no auth at all; this session is expected to survive until the auth
                // timeout.
                client.Create(outer).Send(new C2G_Ping());
                // Wrong checksum; this session is expected to be closed at once with 102013.
                client.Create(outer).Send(new OuterAuth { Id = 0, Time = 5, Checksum = "0" });
                // Id, time and key are concatenated as "0" + "5" + "k" = "05k", hashed with MD5
                // and written as lowercase hex.
                string checksum = Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes("05k")));
                client.Create(outer).Send(new OuterAuth { Id = 0, Time = 5, Checksum = checksum });
                // The scene's outbound inner session to the peer; its AuthComponent stays on it
                // until the handshake completes.
                Session connecting = ETModel.App.GetSession(other);
                UpdateUntil(() =>
                {
                    client.Update();
                    peer.Update();
                    // Waits until all three outer sessions have delivered a message and the inner
                    // handshake has removed AuthComponent from the connecting session.
                    return recorder.Sessions.Count == 3 && connecting.GetComponent<AuthComponent>() == null;
                });
                // Arrival order across three connections is not fixed, so each session is found
                // through the message it sent.
                Session silent = recorder.Sessions[recorder.Messages.FindIndex(m => m is C2G_Ping)];
                Session wrong = recorder.Sessions[recorder.Messages.FindIndex(m => m is OuterAuth auth && auth.Checksum == "0")];
                Session right = recorder.Sessions[recorder.Messages.FindIndex(m => m is OuterAuth auth && auth.Checksum == checksum)];
                Assert.Equal((true, 102013), (wrong.IsDisposed, wrong.Error));
                Assert.False(silent.IsDisposed);

                // Moves the game clock past the auth timeout instead of waiting in real time.
                DateMgr.Game.AddShiftTimeValue(AuthComponentSystem.Timeout + 1000);
                UpdateUntil(() =>
                {
                    client.Update();
                    peer.Update();
                    return silent.IsDisposed;
                });
                Assert.Equal(102014, silent.Error);
                Assert.False(right.IsDisposed);
                // Of the three accepted outer sessions, only the authenticated one is left.
                Assert.Equal(1, server.Count);
                Assert.False(connecting.IsDisposed);
                Assert.Equal(1, peer.Count);
            }
            finally
            {
                // The clock shift is static, so it is reset even on failure to keep later tests on
                // real time.
                DateMgr.Game.SetShiftTimeValue(0);
                client.Dispose();
                peer.Dispose();
                Game.Close();
            }
        }

        [Fact]
        public void RpcWhoseHandlerThrowsComesBackAsAnErrorReply()
        {
            Start("--appType", "Gate");
            MessageDispatcherComponent dispatcher = Game.Scene.AddSingleton<MessageDispatcherComponent>();
            Game.Scene.AddSingleton<TimerComponent>();
            // Replaces every handler registered for M2A_Ping with the throwing one.
            dispatcher.Handlers[OpcodeTypes.GetOpcode(typeof (M2A_Ping))] = new List<IMHandler> { new ThrowingPingHandler() };
            IPEndPoint endPoint = FreeEndPoint();
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(endPoint);

            // The process calls its own inner endpoint, so request and reply both travel through
            // this scene's loop.
            ETTask<IResponse> call = ETModel.App.GetSession(endPoint).Call(new M2A_Ping());
            UpdateUntil(() => call.IsCompleted);

            IResponse response = call.GetResult();
            Assert.IsType<A2M_Ping>(response);
            // The reply keeps the response type A2M_Ping, but carries ERR_RpcFail and the
            // exception text instead of a result.
            Assert.Equal(ErrorCode.ERR_RpcFail, response.Error);
            Assert.Contains("handler failed", response.Message);
        }

        [Fact]
        public void PingOfAnInnerSessionIsAnsweredWithItsPong()
        {
            Start("--appType", "AllServer");
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            IPEndPoint endPoint = FreeEndPoint();
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(endPoint);
            Session session = ETModel.App.GetSession(endPoint);
            PingInnerComponent ping = session.AddComponent<PingInnerComponent>();
            // FailTimes starts non-zero so the wait below can see a reply bring it back to 0.
            ping.FailTimes = 2;

            ping.Ping();
            UpdateUntil(() => ping.FailTimes == 0);
            Assert.Equal(1, ping.Value);
        }

        [Fact]
        public void InnerCommandIsAnsweredByItsHandlerAndAnUnknownOneAsMissing()
        {
            Start("--appType", "AllServer");
            // Registers DoubleCommand for InnerCommandComponent to find.
            Game.EventSystem.Add("Tests", typeof (NetTests).Assembly);
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            Game.Scene.AddSingleton<InnerCommandComponent>();
            IPEndPoint endPoint = FreeEndPoint();
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(endPoint);
            ETModel.App.IsReady = true;

            ETTask<DData> known = InnerCommand.Send(endPoint, 65000, new DData("x", 21));
            // Command id 65001 has no handler. The result still completes normally, with the error
            // under ResponseUtil.ErrorKey rather than as an exception.
            ETTask<DData> missing = InnerCommand.Send(endPoint, 65001, new DData());
            UpdateUntil(() => known.IsCompleted && missing.IsCompleted);

            Assert.Equal(42, known.GetResult().QueryInt("y"));
            Assert.Equal("Server_Command_Missing", missing.GetResult().QueryString(ResponseUtil.ErrorKey));
        }

        [Fact]
        public void AGameServiceRequestForAServiceTheGateHasNotIsAnsweredWithTheServiceError()
        {
            Start("--appType", "Gate");
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, @"{ ""Servers"": [ { ""AppId"": 1, ""AppType"": ""Gate"" } ] }");
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            // The Gate handles GameServiceRequest through this component, and service 99 is not
            // one it provides.
            Game.Scene.AddSingleton<PlayServiceComponent>();
            IPEndPoint endPoint = FreeEndPoint();
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(endPoint);
            ETModel.App.IsReady = true;

            // An empty DData is serialized as the payload; only the service id matters for this
            // case.
            ETTask<IResponse> call = ETModel.App.GetSession(endPoint).Call(new GameServiceRequest { Service = 99, MsgId = 1, Data = new DData().ToBytes() });
            UpdateUntil(() => call.IsCompleted);

            InnerResponse response = Assert.IsType<InnerResponse>(call.GetResult());
            Assert.Equal("Server_Game_Service_Error", DData.FromBytes(response.Data).QueryString(ResponseUtil.ErrorKey));
        }

        [Fact]
        public void TheTrackerTakesBackItsUnsentMessagesAfterARestart()
        {
            Start("--appType", "AllServer");
            Game.Scene.AddSingleton<TimerComponent>();
            MessageTrackerComponent tracker = Game.Scene.AddSingleton<MessageTrackerComponent>();
            // Waits until no tracker file is left in the log folder, so the count after the
            // restart comes only from the record below.
            UpdateUntil(() => !File.Exists(ETModel.App.Options.GetLogFile(MessageTrackerSystem.FileName)));
            // Records a SendMail for player 5 as not yet sent; the unload below keeps unsent
            // records for the next start.
            tracker.Record(TrackerMessage.SendMail, 5, new DData("mail", 1), false);
            ETTask unload = tracker.Unload();
            UpdateUntil(() => unload.IsCompleted);

            // A second Start closes the static scene, standing for a process restart.
            Start("--appType", "AllServer");
            Game.Scene.AddSingleton<TimerComponent>();
            tracker = Game.Scene.AddSingleton<MessageTrackerComponent>();
            // The new tracker reads back what the unload wrote.
            UpdateUntil(() => tracker.Count == 1);

            // Datas is keyed by player id, then by message type.
            KeyValuePair<int, DData> item = Assert.Single(tracker.Datas[5]);
            Assert.Equal((int)TrackerMessage.SendMail, item.Key);
            Assert.Equal(1, item.Value.QueryInt("mail"));
            Assert.False(item.Value.ContainsKey("_id"));
            // After loading, the tracker has removed its file and has not added an "_id" field to
            // the data.
            Assert.False(File.Exists(ETModel.App.Options.GetLogFile(MessageTrackerSystem.FileName)));
        }

        [Fact]
        public void HandlersOfAnotherAppTypeAreNotRegistered()
        {
            // Zone handlers are registered, but RelayMessage, which the relay test handles on an
            // XLRelayer, is left out.
            Start("--appType", "Zone");
            MessageDispatcherComponent dispatcher = Game.Scene.AddSingleton<MessageDispatcherComponent>();

            Assert.True(dispatcher.Handlers.ContainsKey(OpcodeTypes.GetOpcode(typeof (ZoneRelayMessage))));
            Assert.True(dispatcher.Handlers.ContainsKey(OpcodeTypes.GetOpcode(typeof (InnerPing))));
            Assert.False(dispatcher.Handlers.ContainsKey(OpcodeTypes.GetOpcode(typeof (RelayMessage))));
        }

        /// <summary>
        /// SendDist/Push find the server of a player id by its top 16 bits.
        /// </summary>
        [Fact]
        public void GeneratedIdCarriesTheAppIdOfItsProcess()
        {
            // With appId 7, the top 16 bits of every generated id read back as 7, and ids increase
            // with each call.
            Start("--appId", "7", "--appType", "Game");
            long id = IdGenerater.GenerateId();

            Assert.Equal(7, id.AppId());
            Assert.True(IdGenerater.GenerateId() > id);
        }

        [Fact]
        public void RelayMessageIsForwardedToTheGameServerOfItsDist()
        {
            IPEndPoint relayer = FreeEndPoint();
            IPEndPoint game = FreeEndPoint();
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, $@"{{ ""DisableGooglePush"": true, ""Servers"": [
                {{ ""AppId"": 1, ""AppType"": ""XLRelayer"", ""InnerAddress"": ""{relayer}"" }},
                {{ ""AppId"": 2, ""AppType"": ""Game"", ""DistId"": 7, ""InnerAddress"": ""{game}"" }} ] }}");
            Start("--appId", "1", "--appType", "XLRelayer");
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            // The scene listens on the relayer's own inner address from the settings, so the send
            // below arrives at this process.
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(ETModel.App.Config.InnerIPPort);
            // Stands in for process 2. Its dispatcher is a Recorder with no Next, so forwarded
            // messages are captured but not handled.
            NetInnerComponent gameServer = ComponentFactory.Create<NetInnerComponent, IPEndPoint>(game);
            Recorder recorder = new Recorder();
            gameServer.MessageDispatcher = recorder;

            // The relayer looks up the server whose DistId is 7 and forwards MsgId and Data to it
            // as an InnerMessage.
            ETModel.App.GetSession(relayer).Send(new RelayMessage { DistId = 7, MsgId = 5, Data = new byte[] { 1, 2, 3 } });
            UpdateUntil(() =>
            {
                gameServer.Update();
                return recorder.Messages.OfType<InnerMessage>().Any();
            });

            InnerMessage forwarded = Assert.Single(recorder.Messages.OfType<InnerMessage>());
            Assert.Equal(5, forwarded.MsgId);
            Assert.Equal(new byte[] { 1, 2, 3 }, forwarded.Data);
            gameServer.Dispose();
            File.Delete(settings);
        }

        /// <summary>
        /// The manager started for its app type pings every server of the settings: one that
        /// answers is open, one that stops answering is reported crashed; a dist disabled in the
        /// Dist redis is reported disabled.
        /// </summary>
        [Fact]
        public void ManagerPingsItsServersAndReportsTheDeadOnesAndTheDisabledDists()
        {
            IPEndPoint manager = FreeEndPoint(), game = FreeEndPoint(), gate = FreeEndPoint();
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, $@"{{ ""DisableGooglePush"": true, ""Servers"": [
                {{ ""AppId"": 1, ""AppType"": ""Manager"", ""InnerAddress"": ""{manager}"" }},
                {{ ""AppId"": 2, ""AppType"": ""Game"", ""DistId"": 7, ""Name"": ""S7"", ""InnerAddress"": ""{game}"" }},
                {{ ""AppId"": 3, ""AppType"": ""Gate"", ""InnerAddress"": ""{gate}"" }} ],
                ""Redis"": [ {{ ""AppId"": 1, ""Type"": ""Dist"", ""Host"": ""127.0.0.1"", ""Port"": 6380, ""DbNo"": 12 }} ] }}");
            Start("--appId", "1", "--appType", "Manager");
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            Game.Scene.AddSingleton<ServerStateComponent>();
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(manager);
            // RedisComponent uses the Dist entry of the settings, which is db 12 here.
            Game.Scene.AddSingleton<RedisComponent>();
            // The game and gate servers answer M2A_Ping with this process's ServerStateComponent.
            NetInnerComponent gameServer = ComponentFactory.Create<NetInnerComponent, IPEndPoint>(game);
            NetInnerComponent gateServer = ComponentFactory.Create<NetInnerComponent, IPEndPoint>(gate);
            // Added after the network components so its pings have a session to go out on.
            ManagerServerComponent self = Game.Scene.AddSingleton<ManagerServerComponent>();
            try
            {
                // Server 2 has a DistId and comes back as a DistCfg. Gate 3 starts as CRASH until
                // a ping is answered.
                Assert.IsType<DistCfg>(self.Get("2"));
                Assert.Equal(ServerState.CRASH, self.Get("3").State);
                // Shifting the clock by one scan interval lets the manager run its next round of
                // pings.
                DateMgr.Game.AddShiftTimeValue(ManagerServerSystem.ScanInterval);
                UpdateUntil(() =>
                {
                    gameServer.Update();
                    gateServer.Update();
                    return self.Get("2").State == ServerState.OPENED && self.Get("3").State == ServerState.OPENED;
                });

                // With the gate's listener gone, the next scan gets no answer and marks it CRASH.
                // The game server stays OPENED.
                gateServer.Dispose();
                DateMgr.Game.AddShiftTimeValue(ManagerServerSystem.ScanInterval);
                UpdateUntil(() =>
                {
                    gameServer.Update();
                    return self.Get("3").State == ServerState.CRASH;
                });
                Assert.Equal(ServerState.OPENED, self.Get("2").State);

                // Saves dist 7 with "d" set to true, which GetDisableDists reports by server name:
                // "7" maps to "S7".
                ETTask save = Redis.SaveDists(new DData("7", new DData("s", 1, "d", true)));
                ETTask<DData> failed = self.GetFailServers();
                ETTask<DData> disabled = self.GetDisableDists();
                UpdateUntil(() => save.IsCompleted && failed.IsCompleted && disabled.IsCompleted);
                // The failed list has one entry, keyed by app type and id, "Gate:3", with the
                // value "crash".
                Assert.Equal(new KeyValuePair<string, object>("Gate:3", "crash"), Assert.Single(failed.GetResult()));
                Assert.Equal("S7", disabled.GetResult().QueryString("7"));
            }
            finally
            {
                // Removes the LOGIN_DIST key from the Dist db before the scene is closed.
                ETTask clean = Redis.DIST.RemoveKeysAsync(new[] { ETModel.App.LOGIN_DIST() });
                UpdateUntil(() => clean.IsCompleted);
                DateMgr.Game.SetShiftTimeValue(0);
                gameServer.Dispose();
                Game.Close();
            }
        }

        /// <summary>
        /// The admin's cluster reload reads the settings file again: a changed open time and a new
        /// login server (which then serves the game server's dist) are picked up.
        /// </summary>
        [Fact]
        public void ReloadPicksUpAChangedSettingsFile()
        {
            string settings = Path.GetTempFileName();
            // The OPEN placeholder lets the same server entry be written with open time 100 and
            // then 200.
            string game = @"{ ""AppId"": 1, ""AppType"": ""Game"", ""DistId"": 3, ""OpenTime"": OPEN, ""InnerAddress"": ""127.0.0.1:1"" }";
            File.WriteAllText(settings, $@"{{ ""Servers"": [ {game.Replace("OPEN", "100")} ] }}");
            Start("--appId", "1", "--appType", "Game");
            ServerConfigComponent config = Game.Scene.AddSingleton<ServerConfigComponent>();
            config.Load(settings);
            Assert.Equal(100, ETModel.App.OpenTime);
            // Before the reload, no Login server in the file names dist 3.
            Assert.Null(ETModel.App.Config.LoginServer);

            File.WriteAllText(settings, $@"{{ ""Servers"": [ {game.Replace("OPEN", "200")},
                {{ ""AppId"": 2, ""AppType"": ""Login"", ""Dists"": [ 3 ], ""InnerAddress"": ""127.0.0.1:2"" }} ] }}");
            // Reload reads the same path again; the file has been rewritten in place.
            config.Reload();
            Assert.Equal(200, ETModel.App.OpenTime);
            Assert.Equal(2, ETModel.App.Config.LoginServer.AppId);
            // The new Login server's dist 3 is the same Config object this process already holds,
            // not a second copy.
            Assert.Same(ETModel.App.Config, ETModel.App.Config.LoginServer.GetDist(3));
            Game.Close();
        }

        /// <summary>
        /// Removing by pattern (a legion's boss ranks, "legion:boss:*") takes every matching key and
        /// leaves the others.
        /// </summary>
        [Fact]
        public void KeysMatchingThePatternAreRemovedAndTheOthersKept()
        {
            Start();
            // Uses db 14, apart from the db 12 of the manager test.
            RedisProxyComponent redis = ComponentFactory.Create<RedisProxyComponent, RedisConfig>(new RedisConfig { Host = "127.0.0.1", Port = 6380, DbNo = 14 });
            try
            {
                // Two keys match the pattern and one does not.
                ETTask set = SetAll(redis, "L1:boss:1", "L1:boss:2", "L1:name");
                UpdateUntil(() => set.IsCompleted);
                // A glob-style pattern: every key starting with "L1:boss:" is removed.
                ETTask remove = redis.RemoveByRegexAsync("L1:boss:*");
                UpdateUntil(() => remove.IsCompleted);
                ETTask<string> boss = redis.GetValueAsync("L1:boss:2"), name = redis.GetValueAsync("L1:name");
                UpdateUntil(() => boss.IsCompleted && name.IsCompleted);
                Assert.Null(boss.GetResult());
                Assert.Equal("v", name.GetResult());
            }
            finally
            {
                // Only L1:name should be left after the test, so only it is removed here.
                ETTask clean = redis.RemoveKeysAsync(new[] { "L1:name" });
                UpdateUntil(() => clean.IsCompleted);
                redis.Dispose();
                Game.Close();
            }
        }

        /// <summary>
        /// Writes the keys one after another, each awaited before the next, all with the value "v".
        /// </summary>
        private static async ETTask SetAll(RedisProxyComponent redis, params string[] keys)
        {
            foreach (string key in keys)
            {
                await redis.SafeSetValueAsync(key, "v");
            }
        }
    }
}

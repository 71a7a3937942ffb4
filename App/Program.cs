/*
 * Starts one server process whose role comes from config.AppType. It sets a single-thread
 * synchronization context, registers the model and hotfix assemblies, parses the command-line
 * options and loads the server settings. It then adds singletons to Game.Scene: a core set on
 * every server, and the rest gated on AppType flags. After the HotfixLoad event it marks the app
 * ready, starts a console REPL, and pumps Game's update phases roughly every millisecond until
 * Ctrl+C, then closes the game. Order matters: the options name the settings file, and the loaded
 * settings give the endpoints and AppType that every later step reads.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using ETModel;

namespace App
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Set first, so continuations of anything awaited later are posted to this one-thread
            // context instead of the thread pool.
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);

            DllHelper.RegisterModelAssembly();
            // The hotfix assembly is loaded here, before any singleton is added, and HotfixFile
            // names the file it came from for the log.
            DllHelper.LoadAndRegisterHotfixAssembly();
            Log.Info($"loaded {DllHelper.HotfixFile}");

            // Options come from args; Options.Config below picks the settings file.
            Options options = Game.Scene.AddSingleton<OptionComponent, string[]>(args).Options;
            Log.Info($"server start: appId {options.AppId}, appType {options.AppType}");
            // From here to ServerStateComponent, the singletons are added on every server,
            // whatever its AppType.
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<CoroutineLockComponent>();
            Game.Scene.AddSingleton<ConfigComponent>();
            // An empty Config option falls back to Settings.json next to the executable, found
            // through AppContext.BaseDirectory.
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(options.Config != "" ? options.Config : Path.Combine(AppContext.BaseDirectory, "Settings.json"));
            Game.Scene.AddSingleton<MessageDispatcherComponent>();
            Game.Scene.AddSingleton<InnerCommandComponent>();
            Game.Scene.AddSingleton<ServerStateComponent>();
            // Read after Load above; every later branch tests its AppType or uses its addresses.
            AServerConfig config = ETModel.App.Config;
            // Every server listens on its inner endpoint.
            Game.Scene.AddSingleton<NetInnerComponent, IPEndPoint>(config.InnerIPPort);
            // Without an outer endpoint, the outer net, the web listener and the actor location
            // sender are all skipped; when one is present, the outer net and the web listener are
            // given the same endpoint.
            if (config.OuterIPPort != null)
            {
                Game.Scene.AddSingleton<NetOuterComponent, IPEndPoint>(config.OuterIPPort);
                Game.Scene.AddSingleton<WebOuterComponent, IPEndPoint>(config.OuterIPPort);
                Game.Scene.AddSingleton<ActorLocationSenderComponent>();
            }
            Game.Scene.AddSingleton<RedisComponent>();
            if (config.HttpAddress != null) Game.Scene.AddSingleton<HttpComponent, string>(config.HttpAddress);
            // DBComponent is added on a DB server with a Mongo connection string;
            // DBProxyComponent, on the next line, is added whenever Mongo settings exist.
            if (config.AppType.Is(AppType.DB) && config.MongoServer.Connection != null) Game.Scene.AddSingleton<DBComponent, string>(config.MongoServer.Connection);
            if (config.MongoServer != null) Game.Scene.AddSingleton<DBProxyComponent>();
            // Each AppType.Is check below takes one flag, or several flags joined with |, and adds
            // the components that role runs.
            if (config.AppType.Is(AppType.Dist)) Game.Scene.AddSingleton<DistServerComponent>();
            if (config.AppType.Is(AppType.Manager)) Game.Scene.AddSingleton<ManagerServerComponent>();
            Game.Scene.AddSingleton<TimeTaskComponent>();
            if (config.AppType.Is(AppType.Manager)) Game.Scene.AddSingleton<WebAdminComponent>();
            if (config.AppType.Is(AppType.Manager)) Game.Scene.AddSingleton<AdminServerComponent>();
            if (config.AppType.Is(AppType.Login)) Game.Scene.AddSingleton<DataCenterServerComponent>();
            // An account server gets anti-addiction, the account user component and the account
            // server component, in that order.
            if (config.AppType.Is(AppType.Account)) { Game.Scene.AddSingleton<AntiAddictionComponent>(); Game.Scene.AddSingleton<AccountUserComponent>(); Game.Scene.AddSingleton<AccountServerComponent>(); }
            if (config.AppType.Is(AppType.Game)) { Game.Scene.AddSingleton<MatchTeamComponent>(); Game.Scene.AddSingleton<LogRecordComponent>(); Game.Scene.AddSingleton<ServerAchieveComponent>(); }
            if (config.AppType.Is(AppType.Serv)) Game.Scene.AddSingleton<PushNotificationComponent>();
            Game.Scene.AddSingleton<MessageTrackerComponent>();
            if (config.AppType.Is(AppType.Game)) { Game.Scene.AddSingleton<PlayerComponent>(); Game.Scene.AddSingleton<LoginComponent>(); Game.Scene.AddSingleton<RoleComponent>(); Game.Scene.AddSingleton<MailComponent>(); Game.Scene.AddSingleton<ChatComponent>(); Game.Scene.AddSingleton<RankComponent>(); Game.Scene.AddSingleton<FigureComponent>(); Game.Scene.AddSingleton<ChargeComponent>(); Game.Scene.AddSingleton<ShopComponent>(); Game.Scene.AddSingleton<ThemeComponent>(); Game.Scene.AddSingleton<LadderComponent>(); Game.Scene.AddSingleton<DestinyArenaComponent>(); Game.Scene.AddSingleton<LegionComponent>(); Game.Scene.AddSingleton<PowerComponent>(); }
            if (config.AppType.Is(AppType.Login)) Game.Scene.AddSingleton<LoginServerComponent>();
            // This is the zone theme singleton that the rally match and theme rank handlers are
            // given.
            if (config.AppType.Is(AppType.Zone)) Game.Scene.AddSingleton<ZoneThemeComponent>();
            // The zone's plays (world, ranks, daily boss, destiny arena and its cup, dan, legion war and cup, zone cup, god region, red packets, wild roar, dice map match, figures, merge, cross messages), each loading its data and starting its timer.
            if (config.AppType.Is(AppType.Zone)) { Game.Scene.AddSingleton<ZoneWorldComponent>(); Game.Scene.AddSingleton<ZoneRankComponent>(); Game.Scene.AddSingleton<ZoneDailyBossComponent>(); Game.Scene.AddSingleton<ZoneDestinyArenaComponent>(); Game.Scene.AddSingleton<ZoneDestinyArenaCupComponent>(); Game.Scene.AddSingleton<ZoneDanComponent>(); Game.Scene.AddSingleton<ZoneLegionWarComponent>(); Game.Scene.AddSingleton<ZoneLegionCupComponent>(); Game.Scene.AddSingleton<ZoneCupComponent>(); Game.Scene.AddSingleton<ZoneGodRegionComponent>(); Game.Scene.AddSingleton<ZoneRedPacketComponent>(); Game.Scene.AddSingleton<ZoneWildRoarComponent>(); Game.Scene.AddSingleton<ZoneDiceMapMatchComponent>(); Game.Scene.AddSingleton<ZoneFigureComponent>(); Game.Scene.AddSingleton<ZoneMergeComponent>(); Game.Scene.AddSingleton<CrossServerComponent>(); Game.Scene.AddSingleton<ZoneLegionComponent>(); }
            // The game server's side of the zone plays (castle peak and god region, zone cup and dan, destiny arena cup, legion cup).
            if (config.AppType.Is(AppType.Game)) { Game.Scene.AddSingleton<CastlePeakComponent>(); Game.Scene.AddSingleton<CupMatchComponent>(); Game.Scene.AddSingleton<DestinyArenaCupMatchComponent>(); Game.Scene.AddSingleton<LegionCupMatchComponent>(); }
            // The area's themes and ranks, read by the area play services on the Proxy.
            if (config.AppType.Is(AppType.Proxy)) { Game.Scene.AddSingleton<AreaThemeComponent>(); Game.Scene.AddSingleton<AreaRankComponent>(); }
            // The play services: the game side's proxies where the GameService handlers run (Gate), the area side's on the Proxy.
            if (config.AppType.Is(AppType.Gate)) Game.Scene.AddSingleton<PlayServiceComponent>();
            if (config.AppType.Is(AppType.Proxy)) Game.Scene.AddSingleton<AreaPlayServiceComponent>();
            if (config.AppType.Is(AppType.Region)) Game.Scene.AddSingleton<AreaFigureComponent>();
            // VersionComponent is tied to the login, HTTP version, HTTP dist and game roles
            // through one mask.
            if (config.AppType.Is(AppType.Login | AppType.HttpVersion | AppType.HttpDist | AppType.Game)) Game.Scene.AddSingleton<VersionComponent>();
            // The login channels (stubs/LoginChannel): one for each GameChannel (none:..., zk:..., jp:..., ...).
            if (config.AppType.Is(AppType.Login | AppType.Game)) { var channels = Game.Scene.AddSingleton<ChannelComponent>().Channels; foreach (GameChannel c in Enum.GetValues<GameChannel>()) channels.Add(ChannelHelper.Foramt(c), new LoginChannel.StandInLoginChannel(c)); }
            if (config.AppType.Is(AppType.Manager | AppType.Center | AppType.Login | AppType.HttpDist | AppType.GateManager)) Game.Scene.AddSingleton<WhiteListComponent>();
            if (config.AppType.Is(AppType.Manager | AppType.Dist | AppType.Gate | AppType.HttpDist)) Game.Scene.AddSingleton<DistAliasComponent>();
            if (config.AppType.Is(AppType.Game)) { Game.Scene.AddSingleton<PlayerSessionComponent>(); Game.Scene.AddSingleton<NameComponent>(); }
            if (config.AppType.Is(AppType.Game | AppType.Manager)) Game.Scene.AddSingleton<WordFilterComponent>();
            if (config.AppType.Is(AppType.Game)) { Game.Scene.AddSingleton<DailyBossComponent>(); Game.Scene.AddSingleton<FriendComponent>(); Game.Scene.AddSingleton<GiftPackComponent>(); Game.Scene.AddSingleton<ActivityComponent>(); Game.Scene.AddSingleton<RelicComponent>(); Game.Scene.AddSingleton<BulletChatComponent>(); Game.Scene.AddSingleton<WildRoarComponent>(); Game.Scene.AddSingleton<LegionWarComponent>(); Game.Scene.AddSingleton<BattleRecordComponent>(); Game.Scene.AddSingleton<RedPacketComponent>(); }
            if (config.AppType.Is(AppType.Game | AppType.Zone)) Game.Scene.AddSingleton<GameplayComponent>();
            // The GM commands and the admin operations, on every server (each runs those of its own app type).
            Game.Scene.AddSingleton<DebugComponent>();
            // Like DebugComponent above, AdminComponent is added with no AppType check.
            Game.Scene.AddSingleton<AdminComponent>();
            if (config.AppType.Is(AppType.Charge)) Game.Scene.AddSingleton<ChargeServerComponent>();
            if (config.AppType.Is(AppType.Game)) Game.Scene.AddSingleton<OrderComponent>();
            if (config.AppType.Is(AppType.Game)) { Game.Scene.AddSingleton<DataPlatformComponent>(); Game.Scene.AddSingleton<HiveDataComponent>(); Game.Scene.AddSingleton<BattleLogDataComponent>(); Game.Scene.AddSingleton<DataCenterComponent>(); }
            if (config.AppType.Is(AppType.Login)) Game.Scene.AddSingleton<GiftCodeComponent>();
            // The Hotfix's single-instance parts (helpers, the command registry, ...), created by the loaded generation itself.
            Game.EventSystem.Run("HotfixLoad");
            // Flagged ready only after every singleton exists and HotfixLoad has run.
            ETModel.App.IsReady = true;
            Log.Info($"{config.Name}: inner {config.InnerAddress}, outer {config.OuterAddress}");

            bool running = true;
            // Ctrl+C is cancelled so the process does not end at once; the cleared flag lets the
            // loop finish and Game.Close run.
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                running = false;
            };

            // The console reads REPL input against the shared ReplContext and writes through
            // ReplConsoleWriter.
            Game.Scene.AddComponent<ReplComponent>();
            ConsoleComponent console = Game.Scene.AddComponent<ConsoleComponent>();
            console.Context = ReplContext.Shared;
            console.Options = new ReplOptions(new ReplConsoleWriter());
            // Coroutine() starts the console without awaiting it, so the update loop below begins
            // at once.
            console.Start().Coroutine();

            while (running)
            {
                // Each pass sleeps about 1 ms, runs Update, LateUpdate and FrameUpdate in that
                // order, then lets DllHelper handle hotfix unloading.
                Thread.Sleep(1);
                Game.Update();
                Game.LateUpdate();
                Game.FrameUpdate();
                DllHelper.UpdateHotfixUnload();
            }

            // Reached once Ctrl+C clears running; Game.Close runs before the final log line.
            Game.Close();
            Log.Info("server stopped");
        }
    }
}

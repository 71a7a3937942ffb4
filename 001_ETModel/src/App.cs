using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace ETModel
{
    /// <summary>
    /// This server process: its options from the command line, its config from the settings
    /// file, and the sessions it opens to the other servers.
    /// </summary>
    public static partial class App
    {
        public static Options Options => Game.Scene.GetComponent<OptionComponent>()?.Options;

        public static int AppId => Options.AppId;

        public static AppType AppType => Options.AppType;

        /// <summary>
        /// Set once the start has added every component of the app type.
        /// </summary>
        public static bool IsReady { get; set; }

        public static bool EnableAntiAddiction => Options.Settings.EnableAntiAddiction;

        public static bool EnableDataAcquisition => Options.Settings.EnableDataAcquisition;

        public static bool EnableWhiteDist => Options.Settings.EnableWhiteDist;

        public static bool SupportVoucher => Options.Settings.SupportVoucher;

        public static bool SupportSandbox => Options.Settings.SupportSandbox;

        public static bool SupportFakeStore => Options.Settings.SupportFakeStore;

        public static string TestIDCard => Options.Settings.TestIDCard;

        /// <summary>
        /// A payment verify service's address: its path on the settings' BillingUrl when set (the billing stand-in),
        /// else the service's own address.
        /// </summary>
        public static string BillingUrl(string url)
        {
            string billing = Options.Settings?.BillingUrl;
            return string.IsNullOrEmpty(billing) ? url : billing.TrimEnd('/') + new Uri(url).AbsolutePath;
        }

        /// <summary>
        /// Whether the server runs in test mode (--test), where nothing reaches real players.
        /// </summary>
        public static bool DebugTrue() => Options.IsTestMode;

        /// <summary>
        /// What players are told while the server is in maintenance; set by the admin.
        /// </summary>
        public static string MaintainTips { get; set; }

        /// <summary>
        /// This server's config: its game config when it runs a dist.
        /// </summary>
        public static AServerConfig Config => ServerConfigComponent.Instance.Get(AppId);

        public static GameServerConfig GameServerConfig => GetConfig<GameServerConfig>();

        public static string Name => Config.Name;

        /// <summary>
        /// The dist this server runs, 0 when it runs none.
        /// </summary>
        public static int DistId => GameServerConfig?.DistId ?? 0;

        public static string DistIdStr => DistId.ToString();

        /// <summary>
        /// The time this server's dist opened (its game config's OpenTime), 0 when it runs none.
        /// </summary>
        public static long OpenTime => GameServerConfig?.OpenTime ?? 0;

        /// <summary>
        /// The start of the day the dist opened.
        /// </summary>
        public static int OpenDayTime => DateMgr.Game.GetDayStartTime(OpenTime);

        /// <summary>
        /// The day of the dist counted from its open day, which is day 1 (callers treat ServerDay 1
        /// as the first day; the count from 1 is guessed from that).
        /// </summary>
        public static int GetOpenDays()
        {
            return DateMgr.Game.GetLocalDay() - DateMgr.Game.GetLocalDay(OpenTime) + 1;
        }

        /// <summary>
        /// How many accounts a dist registers when its own limit is unset, as the text the login
        /// check script takes (the settings' MaxRegister).
        /// </summary>
        public static string MaxRegisterText => Options.Settings.MaxRegister.ToString();

        /// <summary>
        /// A text the client shows in its language, as Mail.Localize builds it; also the string's
        /// extension ("key".ToLocalize(args)).
        /// </summary>
        public static string ToLocalize(this string key, params object[] args)
        {
            return Mail.Localize(key, args);
        }

        /// <summary>
        /// The redis this server uses, by role name.
        /// </summary>
        public static Dictionary<string, RedisConfig> Redis => Config.Redis;

        /// <summary>
        /// This server's config of the role T, or null.
        /// </summary>
        public static T GetConfig<T>() where T : AServerConfig
        {
            return ServerConfigComponent.Instance.Get<T>(AppId);
        }

        /// <summary>
        /// The inner session to a server's address.
        /// </summary>
        public static Session GetSession(IPEndPoint ipEndPoint)
        {
            return Game.Scene.GetComponent<NetInnerComponent>().Get(ipEndPoint);
        }

        /// <summary>
        /// The inner session to the first server that has the role.
        /// </summary>
        public static Session GetSession(AppType appType)
        {
            return GetSession(ServerConfigComponent.Instance.GetServers(appType).First().InnerIPPort);
        }
    }
}

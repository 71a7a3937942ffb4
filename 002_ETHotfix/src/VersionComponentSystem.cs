using System;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class VersionComponentAwakeSystem : AwakeSystem<VersionComponent>
    {
        public override void Awake(VersionComponent self)
        {
            VersionComponentSystem.Load(self);
        }
    }

    /// <summary>
    /// Reads the version file, Config/Version.json beside the program (an object; the file name and
    /// every key below are guessed), and answers the version checks from it:
    /// ServerVersion, ClientVersion, Clients (client type: version), Packages (client type or
    /// "type_channel": package version), Review (the same keys: the package version under review),
    /// ReviewServers (client type: address), ReviewAccount, Testing, TestIPs, TestVersion,
    /// TestServer, DomainProxy (handed out as stored) and PushVersion.
    /// </summary>
    public static class VersionComponentSystem
    {
        public static void Load(VersionComponent self)
        {
            string json = ConfigHelper.GetText("Version", ".json");
            self.Config = string.IsNullOrEmpty(json) ? new DData() : DData.RestoreJson(json);
            self.ServerVersion = new VersionInfo(self.Config.QueryString("ServerVersion"));
            self.ClientVersion = new VersionInfo(self.Config.QueryString("ClientVersion"));
            self.IsTesting = self.Config.QueryBoolean("Testing");
            self.EncryptDomainProxy = self.Config.QueryString("DomainProxy");
        }

        public static VersionInfo GetClientVersion(this VersionComponent self, int clientType)
        {
            string version = self.Config.QueryData("Clients")?.QueryString(clientType.ToString());
            return string.IsNullOrEmpty(version) ? self.ClientVersion : new VersionInfo(version);
        }

        /// <summary>
        /// A client older than its type's client version must update; with no version set every
        /// client may log in.
        /// </summary>
        public static bool CheckLogin(this VersionComponent self, string version, int client)
        {
            string required = GetClientVersion(self, client).Version;
            return string.IsNullOrEmpty(required) || Compare(version, required) >= 0;
        }

        public static bool IsInTesting(this VersionComponent self, string ip)
        {
            return self.Config.QueryStringList("TestIPs")?.Contains(ip) ?? false;
        }

        public static VersionInfo GetTestVersion(this VersionComponent self)
        {
            return new VersionInfo(self.Config.QueryString("TestVersion"));
        }

        public static string GetTestServer(this VersionComponent self)
        {
            return self.Config.QueryString("TestServer");
        }

        public static string GetPackageVerssion(this VersionComponent self, int clientType, int channelId)
        {
            return ByClient(self.Config.QueryData("Packages"), clientType, channelId);
        }

        public static bool IsInReview(this VersionComponent self, string packageVersion, int clientType, int channelId)
        {
            string review = ByClient(self.Config.QueryData("Review"), clientType, channelId);
            return !string.IsNullOrEmpty(review) && review == packageVersion;
        }

        public static string GetReviewServer(this VersionComponent self, int clientType)
        {
            return self.Config.QueryData("ReviewServers")?.QueryString(clientType.ToString());
        }

        public static string GetReviewAccountServer(this VersionComponent self)
        {
            return self.Config.QueryString("ReviewAccount");
        }

        /// <summary>
        /// Whether the app must download the newer package (guessed: its version is below the package's).
        /// </summary>
        public static bool GetIsPackage(this VersionComponent self, string appVersion, string package)
        {
            return !string.IsNullOrEmpty(package) && Compare(appVersion, package) < 0;
        }

        /// <summary>
        /// The value for "type_channel", else for the client type.
        /// </summary>
        private static string ByClient(DData data, int clientType, int channelId)
        {
            if (data == null)
            {
                return null;
            }
            string value = data.QueryString($"{clientType}_{channelId}");
            return string.IsNullOrEmpty(value) ? data.QueryString(clientType.ToString()) : value;
        }

        /// <summary>
        /// Dotted versions by their numbers; a version that isn't one counts as lower.
        /// </summary>
        private static int Compare(string a, string b)
        {
            bool okA = Version.TryParse(a, out Version va);
            bool okB = Version.TryParse(b, out Version vb);
            if (okA && okB)
            {
                return va.CompareTo(vb);
            }
            return okA.CompareTo(okB);
        }
    }
}

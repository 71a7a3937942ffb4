using System;
using System.IO;
using CommandLine;

namespace ETModel
{
    /// <summary>
    /// The server's command line.
    /// </summary>
    public class Options
    {
        [Option("appId", Required = false, Default = 1)]
        public int AppId { get; set; }

        /// <summary>
        /// None: the type of the process's entry in the settings file (ServerConfigComponent.Load sets it).
        /// </summary>
        [Option("appType", Required = false, Default = AppType.None)]
        public AppType AppType { get; set; }

        /// <summary>
        /// The settings file; empty for Settings.json beside the program.
        /// </summary>
        [Option("config", Required = false, Default = "")]
        public string Config { get; set; }

        /// <summary>
        /// The publishing channel the accounts and gift codes belong to.
        /// </summary>
        [Option("channel", Required = false, Default = "")]
        public string Channel { get; set; }

        [Option("test", Required = false, Default = false)]
        public bool IsTestMode { get; set; }

        [Option("stress", Required = false, Default = false)]
        public bool IsStressMode { get; set; }

        [Option("beta", Required = false, Default = false)]
        public bool IsBetaMode { get; set; }

        /// <summary>
        /// The redis pool size of every redis config that names none; 0 for the role's default.
        /// </summary>
        [Option("redisPoolSize", Required = false, Default = 0)]
        public int RedisPoolSize { get; set; }

        /// <summary>
        /// The settings file as read at the start.
        /// </summary>
        public Settings Settings { get; set; }

        public string GetLogFile(string name) => GetFile("Logs", name, null);

        public string GetRoleFile(string name, string extension = ".json") => GetFile("Roles", name, extension);

        public string GetAccountFile(string name, string extension = ".txt") => GetFile("Accounts", name, extension);

        /// <summary>
        /// A file of the folder beside the program (created on demand); the extension is added
        /// when the name has none.
        /// </summary>
        private static string GetFile(string folder, string name, string extension)
        {
            string file = Path.Combine(AppContext.BaseDirectory, folder, Path.HasExtension(name) || extension == null ? name : name + extension);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            return file;
        }
    }
}

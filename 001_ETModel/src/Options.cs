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

        [Option("appType", Required = false, Default = AppType.AllServer)]
        public AppType AppType { get; set; }

        [Option("config", Required = false, Default = "")]
        public string Config { get; set; }
    }
}

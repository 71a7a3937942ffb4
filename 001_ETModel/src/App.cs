using System.Net;

namespace ETModel
{
    /// <summary>
    /// This server process: its options from the command line and the components it runs on.
    /// </summary>
    public static partial class App
    {
        public static Options Options => Game.Scene.GetComponent<OptionComponent>().Options;

        public static int AppId => Options.AppId;

        public static AppType AppType => Options.AppType;

        /// <summary>
        /// Set once the start has added every component of the app type.
        /// </summary>
        public static bool IsReady { get; set; }

        /// <summary>
        /// The inner session to a server's address.
        /// </summary>
        public static Session GetSession(IPEndPoint ipEndPoint)
        {
            return Game.Scene.GetComponent<NetInnerComponent>().Get(ipEndPoint);
        }
    }
}

using ETModel;

namespace ETHotfix
{
    public static partial class ManagerServerSystem
    {
        /// <summary>
        /// Every server is pinged once per interval (ms).
        /// </summary>
        public const int ScanInterval = 10 * 1000;

        public static void Awake(this ManagerServerComponent self)
        {
            self.Load();
        }

        /// <summary>
        /// Takes the servers of the config again and restarts the ping scanner on the loaded code.
        /// </summary>
        public static void Load(this ManagerServerComponent self)
        {
            self.LoadServers();
            self.Scanner?.Dispose();
            self.Scanner = Scanner.Create(ScanInterval, self.Scan);
        }
    }
}

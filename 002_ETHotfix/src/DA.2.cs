using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The rest of DA: the platform component's awake and load.
    /// </summary>
    public static partial class DA
    {
        // How often LogOnline runs, in ms (guessed: every 5 minutes).
        private const long ScanInterval = 5 * 60 * 1000;

        public static void Awake(DataPlatformComponent self)
        {
            Load(self);
        }

        public static void Load(DataPlatformComponent self)
        {
            // The client exists only with data acquisition on and a platform URL set.
            string url = App.Options.Settings.DataAcquisitionUrl;
            if (self.DA == null && App.EnableDataAcquisition && !string.IsNullOrEmpty(url))
            {
                self.DA = new DataPlatformClient(url);
            }
            // The scanner is made again so that it runs the reloaded Scan.
            self.Scanner?.Dispose();
            self.Scanner = self.DA == null ? null : Scanner.Create(ScanInterval, self.Scan);
        }
    }
}

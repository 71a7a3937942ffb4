using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The start of the account cache: Awake and every reload (re)start its scan (unload the offline
    /// accounts, check the online ones for anti-addiction), run every ScanPeriod ms.
    /// </summary>
    public static partial class AccountUserComponentSystem
    {
        // How often nothing in the code says; a minute, a guess.
        private const int ScanPeriod = 60 * 1000;

        public static void Awake(this AccountUserComponent self)
        {
            self.Load();
        }

        public static void Load(this AccountUserComponent self)
        {
            TimerComponent.Instance.Remove(self.ScanTimer);
            self.ScanTimer = TimerComponent.Instance.Delay(ScanPeriod, () => OnScan(self));
        }

        private static void OnScan(AccountUserComponent self)
        {
            if (self.IsDisposed)
            {
                return;
            }

            self.ScanTimer = TimerComponent.Instance.Delay(ScanPeriod, () => OnScan(self));
            self.Scan();
        }
    }
}

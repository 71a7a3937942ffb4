using System;

namespace ETModel
{
    /// <summary>
    /// The roles a server process can take; AllServer is every server role in one process.
    /// </summary>
    [Flags]
    public enum AppType
    {
        None = 0,
        Manager = 1,
        Gate = 1 << 2,
        Http = 1 << 3,
        DB = 1 << 4,
        Login = 1 << 7,
        Game = 1 << 8,
        Account = 1 << 9,
        Zone = 1 << 10,
        Robot = 1 << 11,
        Benchmark = 1 << 12,
        Client = 1 << 13,
        ClientM = 1 << 14,
        ClientH = 1 << 15,

        AllServer = Manager | Gate | Http | DB | Login | Game | Account | Zone,
    }

    public static class AppTypeHelper
    {
        public static bool Is(this AppType a, AppType b)
        {
            return (a & b) != 0;
        }
    }
}

/*
 * Lists the server roles as bit flags in a long, so one process can hold several roles at once and
 * Is tests whether two role sets overlap. AllServer gathers every server role and leaves out None,
 * Robot, Benchmark and the three Client kinds. The names at the end are aliases that share their
 * values with the roles above.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// The roles a server process can take; AllServer is every server role in one process.
    /// </summary>
    [Flags]
    public enum AppType : long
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
        /// <summary>
        /// The 1L shifts matter from bit 31 on: 1 &lt;&lt; 31 on an int is negative and would
        /// sign-extend to set every high bit of the long.
        /// </summary>
        Proxy = 1L << 16,
        Region = 1L << 17,
        Cross = 1L << 18,
        Battle = 1L << 19,
        Charge = 1L << 20,
        Dist = 1L << 21,
        Center = 1L << 22,
        Ladder = 1L << 23,
        Match = 1L << 24,
        Theme = 1L << 25,
        Area = 1L << 26,
        AreaWeb = 1L << 27,
        AreaSB = 1L << 28,
        CampWarArea = 1L << 29,
        XLRelayer = 1L << 30,
        ZoneGate = 1L << 31,
        GateManager = 1L << 32,
        GameManager = 1L << 33,
        GameRank = 1L << 34,
        GameQuery = 1L << 35,
        Title = 1L << 36,
        Serv = 1L << 37,
        Role = 1L << 38,
        Player = 1L << 39,
        Cluster = 1L << 40,
        HttpVersion = 1L << 41,
        HttpDist = 1L << 42,
        WorldChargeServer = 1L << 43,

        /// <summary>
        /// Robot, Benchmark, Client, ClientM and ClientH are outside this mask, so
        /// AllServer.Is(Robot) is false.
        /// </summary>
        AllServer = Manager | Gate | Http | DB | Login | Game | Account | Zone
            | Proxy | Region | Cross | Battle | Charge | Dist
            | Center | Ladder | Match | Theme | Area | AreaWeb
            | AreaSB | CampWarArea | XLRelayer | ZoneGate | GateManager | GameManager
            | GameRank | GameQuery | Title | Serv | Role | Player
            | Cluster | HttpVersion | HttpDist | WorldChargeServer,
        All = AllServer,

        // the same roles under the names their server configs use
        GameServer = Game,
        ManagerServer = Manager,
        RegionServer = Region,
        ProxyServer = Proxy,
        ChargeServer = Charge,
        HTTPServer = Http,
        Mongo = DB,
    }

    public static class AppTypeHelper
    {
        public static bool Is(this AppType a, AppType b)
        {
            // True when any one bit is shared: (Gate | Login).Is(Login) is true, and None on
            // either side is always false.
            return (a & b) != 0;
        }
    }
}

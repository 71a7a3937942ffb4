using ETModel;

namespace ETHotfix
{
    public partial class Api
    {
        /// <summary>
        /// 喇叭: a horn to the players of this server (dist) or of every server of the zone.
        /// </summary>
        public static class Horn
        {
            public static void SendDist(HornType type, params object[] args)
            {
                HornHelper.ServerHorn(type, args);
            }

            /// <summary>
            /// A horn to one role, when it is on this server.
            /// </summary>
            public static void Send(HornType type, string role, params object[] args)
            {
                SingleComponent<PlayerComponent>.Instance.Get(role)?.Horn((int)type, args);
            }

            public static void SendZone(HornType type, params object[] args)
            {
                Zone.PostDists(IMSGID.MSG_G2G_HORN_SERVER, MsgArgs.BuildHornArgs(type, args));
            }

            /// <summary>
            /// A horn to every server of this game server's area, through the area relay (dist 0: all).
            /// </summary>
            public static void SendArea(HornType type, params object[] args)
            {
                Area.PostDistFromGame(0, IMSGID.MSG_G2G_HORN_SERVER, MsgArgs.BuildHornArgs(type, args));
            }
        }
    }
}

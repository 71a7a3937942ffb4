using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 喇叭: the announcements to the players.
    /// </summary>
    public static class HornHelper
    {
        /// <summary>
        /// The horn to every player of this server (MSG_G2G_HORN_SERVER, Api.Horn.SendDist).
        /// </summary>
        public static void ServerHorn(HornType type, object[] args)
        {
            SingleComponent<PlayerComponent>.Instance.ServerHorn(type, null, args);
        }
    }
}

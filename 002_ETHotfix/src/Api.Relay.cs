using ETModel;

namespace ETHotfix
{
    public partial class Api
    {
        // The game server of an app reached from a game server: through the zone relay (an app of
        // this server's cross server) or the area relay (any other), by the app's dist.

        public static ETTask<DData> SendZoneRelay(int appId, ushort msgId, DData args)
        {
            GameServerConfig gsc = GameServerConfigCategory.Instance.Get(appId);
            if (gsc == null)
            {
                return ETTask.FromResult(ResponseUtil.CommonError("Server_Dist_Null"));
            }

            return Zone.SendDistFromGame(gsc.DistId, msgId, args);
        }

        public static ETTask<DData> SendAreaRelay(int appId, ushort msgId, DData args)
        {
            GameServerConfig gsc = GameServerConfigCategory.Instance.Get(appId);
            if (gsc == null)
            {
                return ETTask.FromResult(ResponseUtil.CommonError("Server_Dist_Null"));
            }

            return Area.SendDistFromGame(gsc.DistId, msgId, args);
        }

        public static void PostZoneRelay(int appId, ushort msgId, DData args)
        {
            GameServerConfig gsc = GameServerConfigCategory.Instance.Get(appId);
            if (gsc == null)
            {
                Log.Error($"Bad {nameof(PostZoneRelay)} of {Tracer.Inner.GetName(msgId)} to app {appId}");
                return;
            }

            Zone.PostDistFromGame(gsc.DistId, msgId, args);
        }

        public static void PostAreaRelay(int appId, ushort msgId, DData args)
        {
            GameServerConfig gsc = GameServerConfigCategory.Instance.Get(appId);
            if (gsc == null)
            {
                Log.Error($"Bad {nameof(PostAreaRelay)} of {Tracer.Inner.GetName(msgId)} to app {appId}");
                return;
            }

            Area.PostDistFromGame(gsc.DistId, msgId, args);
        }
    }
}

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

        // The dist of an actor reached from a server that is not a game server (NonGamePlayerApi):
        // the zone's dist routes.

        public static ETTask<DData> SendDist(long actorId, ushort msgId, DData args)
        {
            return Zone.SendDist(actorId, msgId, args);
        }

        public static void PostDist(long actorId, ushort msgId, DData args)
        {
            Zone.PostDist(actorId, msgId, args);
        }
    }
}

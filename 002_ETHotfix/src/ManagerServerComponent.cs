/*
 * Keeps the Manager app's table of known servers and dists up to date and answers queries about
 * their state. The Awake and Load systems hand off to ManagerServerSystem. Init and every public
 * query first await UpdateDists, which pulls the dist map from Redis and refreshes matching
 * entries in self.Servers, so answers reflect Redis at call time. Ping sends M2A_Ping to every
 * configured server at once and stores each reported state, marking a server CRASH on an error
 * reply or RPC failure. MSG_REPORT_STATE lets a server push its own state into the same table.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    [ObjectSystem]
    public class ManagerServerAwakeSystem : AwakeSystem<ManagerServerComponent>
    {
        public override void Awake(ManagerServerComponent self)
        {
            ManagerServerSystem.Awake(self);
        }
    }

    [ObjectSystem]
    public class ManagerServerLoadSystem : LoadSystem<ManagerServerComponent>
    {
        public override void Load(ManagerServerComponent self)
        {
            ManagerServerSystem.Load(self);
        }
    }

    public static partial class ManagerServerSystem
    {
        public static async ETTask Init(this ManagerServerComponent self)
        {
            await self.UpdateDists();
        }

        public static async ETTask Unload(this ManagerServerComponent self)
        {
            await ETTask.CompletedTask;
        }

        /// <summary>
        /// Starts Ping without awaiting it; Coroutine runs it in the background so Scan returns at
        /// once.
        /// </summary>
        private static void Scan(this ManagerServerComponent self)
        {
            self.Ping().Coroutine();
        }

        private static async ETVoid Ping(this ManagerServerComponent self)
        {
            // Adds one ping per configured server to a MultiTask and awaits them together, so one
            // slow server does not hold back the others' updates.
            using (var task = MultiTask.Create())
            {
                foreach (var config in App.Config.ManagerServer.Servers.Values)
                {
                    task.Add(self.Ping(config));
                }
                await task.Run();
            }
        }

        private static async ETTask Ping(this ManagerServerComponent self, AServerConfig config)
        {
            try
            {
                // server is null when the config has no entry in Servers, hence the
                // null-conditional calls; the ping is still sent.
                var server = self.Get(config.AppIdStr);
                var session = App.GetSession(config.InnerIPPort);
                var response = await session.Call(new M2A_Ping());
                // A non-zero Error marks the server CRASH without reading a state from the reply.
                if (response.Error != 0)
                {
                    server?.SetState(ServerState.CRASH);
                    return;
                }
                var ret = response as A2M_Ping;
                server?.SetState(ret.State);
            }
            catch (RpcException)
            {
                // An RpcException also marks CRASH. Any other exception is only logged and leaves
                // the previous state in place.
                var server = self.Get(config.AppIdStr);
                server?.SetState(ServerState.CRASH);
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Creates a ServerCfg for each configured server not yet found by AppIdStr and refreshes
        /// from config the ones already there. Entries whose config has gone are kept.
        /// </summary>
        private static void LoadServers(this ManagerServerComponent self)
        {
            foreach (var config in App.Config.ManagerServer.Servers.Values)
            {
                if (!self.Servers.TryGetValue(config.AppIdStr, out var server))
                {
                    server = ServerCfg.Create(config);
                    self.Servers.Add(server.Index, server);
                }
                else
                {
                    server.Refresh(config);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static ServerCfg Get(this ManagerServerComponent self, string appId)
        {
            return self.Servers.GetValue(appId);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static DistCfg GetDist(this ManagerServerComponent self, string appId)
        {
            // Returns null both when the id is unknown and when the entry is not a DistCfg.
            return self.Servers.GetValue(appId) as DistCfg;
        }

        public static async ETTask<List<DData>> GetServers(this ManagerServerComponent self)
        {
            await self.UpdateDists();
            List<DData> ret = new List<DData>();
            foreach (var server in self.Servers.Values)
            {
                ret.Add(server.Export());
            }
            return ret;
        }

        public static async ETTask<List<DData>> GetDists(this ManagerServerComponent self)
        {
            await self.UpdateDists();
            List<DData> ret = new List<DData>();
            foreach (var server in self.Servers.Values)
            {
                // Only servers whose AppType equals Game, compared as ints, are exported as dists.
                if ((int)server.AppType != (int)AppType.Game) continue;
                ret.Add(server.Export());
            }
            return ret;
        }

        private static string InnerGetDistState(this ManagerServerComponent self, int dist)
        {
            // Maps a dist number to a state description through its configured AppIdStr. Returns a
            // fixed fallback text when the dist is not in config or has no entry in Servers.
            var dcfg = App.Config.ManagerServer.GetDist(dist);
            if (dcfg != null)
            {
                if (self.Servers.TryGetValue(dcfg.AppIdStr, out var server)) return ServerState.GetDesc(server.State);
            }
            return "未配置";
        }

        public static async ETTask<string> GetDistState(this ManagerServerComponent self, int dist)
        {
            await self.UpdateDists();
            return self.InnerGetDistState(dist);
        }

        public static async ETTask<DData> GetDistState(this ManagerServerComponent self, int[] dists)
        {
            await self.UpdateDists();
            DData ret = new DData();
            // Result keys are the dist numbers as strings, e.g. [1, 2] gives "1" and "2"; a
            // repeated number overwrites its own key.
            foreach (var dist in dists)
            {
                ret.Set(dist.ToString(), self.InnerGetDistState(dist));
            }
            return ret;
        }

        public static async ETTask<DData> GetDisableDists(this ManagerServerComponent self)
        {
            await self.UpdateDists();
            DData ret = new DData();
            foreach (var server in self.Servers.Values)
            {
                // Only DistCfg entries are considered; other server kinds are skipped.
                if (!(server is DistCfg dist)) continue;
                if (dist.Disable)
                {
                    ret.Set(dist.DistId.ToString(), dist.Name);
                }
            }
            return ret;
        }

        public static async ETTask<DData> GetDistsOfState(this ManagerServerComponent self, int state)
        {
            await self.UpdateDists();
            DData ret = new DData();
            foreach (var server in self.Servers.Values)
            {
                if (!(server is DistCfg dist)) continue;
                if (dist.State == state)
                {
                    ret.Set(dist.DistId.ToString(), dist.Name);
                }
            }
            return ret;
        }

        public static async ETTask<DData> GetDistsNonState(this ManagerServerComponent self, int state)
        {
            await self.UpdateDists();
            DData ret = new DData();
            foreach (var server in self.Servers.Values)
            {
                if (!(server is DistCfg dist)) continue;
                if (dist.State != state)
                {
                    ret.Set(dist.DistId.ToString(), ServerState.GetDesc(dist.State));
                }
            }
            return ret;
        }

        public static async ETTask<DData> GetFailDists(this ManagerServerComponent self)
        {
            await self.UpdateDists();
            DData ret = new DData();
            foreach (var server in self.Servers.Values)
            {
                if (!(server is DistCfg dist)) continue;
                // Any state other than OPENED or WARNING counts as failed.
                if (dist.State != ServerState.OPENED && dist.State != ServerState.WARNING)
                {
                    ret.Set(dist.DistId.ToString(), ServerState.GetDesc(dist.State));
                }
            }
            return ret;
        }

        public static async ETTask<DData> GetFailServers(this ManagerServerComponent self)
        {
            await self.UpdateDists();
            DData ret = new DData();
            foreach (var server in self.Servers.Values)
            {
                if (server.State != ServerState.OPENED && server.State != ServerState.WARNING)
                    ret.Set($"{server.AppType}:{server.AppId % 1000000}", ServerState.GetDesc(server.State));
            }
            return ret;
        }

        public static async ETTask ForEach(this ManagerServerComponent self, System.Action<DistCfg> selector)
        {
            await self.UpdateDists();
            foreach (var server in self.Servers.Values)
            {
                // selector runs once per DistCfg after the refresh; other servers are skipped.
                if (!(server is DistCfg dist)) continue;
                selector(dist);
            }
        }

        public static async ETTask UpdateDists(this ManagerServerComponent self)
        {
            var dists = await Redis.GetDists();
            // A null result from Redis leaves every entry unchanged.
            if (dists != null)
            {
                var cfg = App.Config.ManagerServer;
                foreach (var kv in dists)
                {
                    // Keys are dist numbers as strings and go through int.Parse, which throws on a
                    // non-numeric key. Dists missing from config or from Servers are skipped, so
                    // Redis can update entries but never add them.
                    var dcfg = cfg.GetDist(int.Parse(kv.Key));
                    if (dcfg != null)
                    {
                        var server = self.Get(dcfg.AppIdStr);
                        // The value is cast with as, so a value that is not a DData reaches
                        // Refresh as null.
                        if (server != null) server.Refresh(kv.Value as DData);
                    }
                }
            }
        }

        public static async ETTask<DData> MSG_REPORT_STATE(this ManagerServerComponent self, DData args)
        {
            // args carries id and state as ints. An unknown id is ignored, and the reply is still
            // success.
            var cfg = App.Config.ManagerServer.Get(args.QueryInt("id"));
            if (cfg != null)
            {
                var server = self.Get(cfg.AppIdStr);
                server?.SetState(args.QueryInt("state"));
            }
            return await ResponseUtil.SuccessTask();
        }
    }
}

/*
 * Routes inner-server requests between game servers and the cross-server zone layer, either
 * awaiting replies (Send*) or sending without a reply (Post*). Most entry points first check
 * whether the current process is a Game app. A game server reaches other dists through a zone
 * relay, or handles its own dist locally. Any other app type sends straight to the dist servers
 * listed in App.Config.CrossServer. Zone servers are picked from GameServerConfig by a version
 * value. Multi-dist sends collect one reply per dist into a dictionary keyed by dist id, and
 * game-side fan-outs return null when the relay reply is not a success.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ETHotfix
{
    public partial class Api
    {
        public partial class Zone
        {
            // 根据版本号获得是否处于合服状态（同区不同服）
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static bool IsWorking(long version = -1)
            {
                // Any negative version, including the default -1, means "now", so callers can omit
                // it; a version of 0 is kept as given.
                if (version < 0)
                {
                    version = ETModel.DateMgr.Game.Now;
                }
                // The check itself belongs to the cross-server config; this method only supplies
                // the time to test.
                return ETModel.App.Config.CrossServer.IsWorking(version);
            }

            /// <summary>
            /// True only when a merge time is configured (above 0) and the version is earlier than
            /// it: with MergedTime 1000, version 900 gives true and 1000 or 1100 give false, and
            /// MergedTime 0 always gives false.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static bool IsMerging(long version)
            {
                long time = ETModel.App.Config.CrossServer.MergedTime;
                return time > 0 && version < time;
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static long GetMergeTime()
            {
                // Returns the raw configured value, so 0 or below means no merge time is set,
                // matching the test in IsMerging.
                return ETModel.App.Config.CrossServer.MergedTime;
            }

            public static ETModel.ETTask<ETModel.DData> SendZone(long version, ushort msgId, ETModel.DData args)
            {
                // Resolves the zone server for this version, then reuses the config-based
                // overload, which turns a missing server into an error reply instead of throwing.
                var server = ETModel.App.GameServerConfig.GetZoneServer(version);
                return SendZone(server, msgId, args);
            }

            public static ETModel.ETTask<Dictionary<int, ETModel.DData>> SendDists(long version, ushort msgId,
                    ETModel.DData args, int skip = 0)
            {
                // A game server must go through a zone relay; any other app type already holds the
                // dist list and sends to each dist itself, and in that case version is not used.
                if (ETModel.App.AppType.Is(ETModel.AppType.Game))
                {
                    return SendDistsFromGame(version, msgId, args, skip);
                }
                else
                {
                    return SendDistsFromZone(msgId, args, skip);
                }
            }

            public static async ETModel.ETTask<Dictionary<int, ETModel.DData>> SendDistsFromGame(long version,
                    ushort msgId, ETModel.DData args, int skip = 0)
            {
                // Relays through the zone server chosen by version with distId 0 and the given
                // skip, and expects the per-dist replies in the reply's "result" field.
                ETModel.DData ret = await SendZoneRelay(version, 0, msgId,
                    args, skip);
                if (!ErrType.IsSuccess(ret))
                {
                    // A failed relay gives null, not an empty dictionary, so callers must
                    // null-check.
                    return null;
                }
                // The as cast also yields null when "result" is absent or holds another type.
                return ret.Query("result") as Dictionary<int, ETModel.DData>;
            }

            static ETModel.ETTask<ETModel.DData> SendZoneRelay(long version, int distId, ushort msgId, ETModel.DData args, int skip)
            {
                var server = ETModel.App.GameServerConfig.GetZoneServer(version);
                return SendZoneRelay(server, distId, msgId, args, skip);
            }

            #region PostZone
            /// <summary>
            /// Sends to every zone server in GameServerConfig without waiting; no reply or error
            /// reaches the caller.
            /// </summary>
            public static void PostZones(ushort msgId, ETModel.DData args)
            {
                var serverConfigs = ETModel.App.GameServerConfig.GetZoneServers();
                InnerCommand.Post(serverConfigs, msgId, args);
            }

            public static void PostZone(long version, ushort msgId, ETModel.DData args)
            {
                var server = ETModel.App.GameServerConfig.GetZoneServer(version);
                PostZone(server, msgId, args);
            }

            public static void PostDists(long version, ushort msgId, ETModel.DData args, int skip = 0)
            {
                // Same routing as SendDists, but nothing is awaited or returned.
                if (ETModel.App.AppType.Is(ETModel.AppType.Game))
                {
                    PostDistsFromGame(version, msgId, args, skip);
                }
                else
                {
                    PostDistsFromZone(msgId, args, skip);
                }
            }

            public static void PostDistsFromGame(long version, ushort msgId, ETModel.DData args, int skip = 0)
            {
                // Mirrors SendDistsFromGame without a reply: distId 0 and skip go to the relay on
                // the zone server chosen by version.
                PostZoneRelay(version, 0, msgId, args, skip);
            }

            static void PostZoneRelay(long version, int distId, ushort msgId, ETModel.DData args, int skip)
            {
                var server = ETModel.App.GameServerConfig.GetZoneServer(version);
                PostZoneRelay(server, distId, msgId, args, skip);
            }
            #endregion

            #region Default
            public static async ETModel.ETTask<long> GetMainDistOpenTimeAsync(bool readFromConfigIfQueryFail = false)
            {
                // Outside test mode the configured open time is returned without any network call.
                if (!ETModel.App.Options.IsTestMode)
                {
                    return ETModel.App.Config.CrossServer.MainDistConfig.OpenTime;
                }

                // In test mode the main dist is queried instead, and its reply's "time" field is
                // read, defaulting to 0 when absent.
                ETModel.DData ret = await SendDist(ETModel.App.Config.CrossServer.MainDist,
                    (ushort)7042, ETModel.DData.Empty);
                if (ErrType.IsSuccess(ret))
                {
                    return ret.QueryLong("time", 0L);
                }
                else if (readFromConfigIfQueryFail)
                {
                    // The config value is a fallback only when the caller asked for it, so
                    // otherwise callers see 0 both for a failed query and for a missing time
                    // field.
                    return ETModel.App.Config.CrossServer.MainDistConfig.OpenTime;
                }
                return 0;
            }

            /// <summary>
            /// Uses the local CrossServer config itself as the target server config.
            /// </summary>
            public static ETModel.ETTask<ETModel.DData> SendDefaultZone(ushort msgId, ETModel.DData args)
            {
                return SendZone(ETModel.App.Config.CrossServer, msgId, args);
            }

            public static async ETModel.ETTask<ETModel.DData> SendZone(ETModel.CrossServerConfig config, ushort msgId, ETModel.DData args)
            {
                // A null config is logged with the sender's app type and id, then turned into a
                // common error reply, so callers still receive a DData.
                if (config == null)
                {
                    ETModel.Log.Error($"Bad SendZone of {msgId} from {ETModel.App.AppType}/{ETModel.App.AppId}");
                    return ResponseUtil.CommonError("Server_Zone_Error");
                }
                return await InnerCommand.Send(config.InnerIPPort, msgId, args);
            }

            // 根据角色guid发送消息
            public static ETModel.ETTask<ETModel.DData> SendRole(string guid, ushort msgId, ETModel.DData args)
            {
                // The role guid and the original args are wrapped in a two-field DData ("_role",
                // "args"), so the receiving handler must unwrap args; the message goes to the dist
                // that owns the guid.
                var argRole = new ETModel.DData(2);
                argRole.Set("_role", guid);
                argRole.Set("args", args);
                return SendDist(guid, msgId, argRole);
            }

            // 根据actor guid发送消息
            public static ETModel.ETTask<ETModel.DData> SendDist(string guid, ushort msgId, ETModel.DData args)
            {
                // The app id carried in the guid selects the server config; an unknown app id
                // falls back to distId 0.
                var server = ETModel.GameServerConfigCategory.Instance.Get(guid.AppId());
                int distId = server?.DistId ?? 0;
                return SendDist(distId, msgId, args);
            }

            // 根据actor id发送消息
            public static ETModel.ETTask<ETModel.DData> SendDist(long actorId, ushort msgId, ETModel.DData args)
            {
                // As with the guid overload, the actor id's app id picks the server, and an
                // unknown one gives distId 0.
                var server = ETModel.GameServerConfigCategory.Instance.Get(actorId.AppId());
                int distId = server?.DistId ?? 0;
                return SendDist(distId, msgId, args);
            }

            public static ETModel.ETTask<ETModel.DData> SendDist(int distId, ushort msgId, ETModel.DData args)
            {
                if (ETModel.App.AppType.Is(ETModel.AppType.Game))
                {
                    // A game server targeting its own dist handles the message in-process through
                    // InnerCommand.HandleAsync; for example, App.DistId 3 with distId 3 never
                    // leaves the process.
                    if (distId == ETModel.App.DistId)
                    {
                        return InnerCommand.HandleAsync(msgId, args);
                    }
                    return SendDistFromGame(distId, msgId, args);

                }
                else
                {
                    return SendDistFromZone(distId, msgId, args);
                }
            }

            public static async ETModel.ETTask<ETModel.DData> SendDistFromZone(int distId, ushort msgId, ETModel.DData args)
            {
                // Only dists known to the local CrossServer config can be reached; an unknown id
                // returns the "Server_Zone_Error" common error reply.
                var server = ETModel.App.Config.CrossServer.GetDist(distId);
                if (server == null)
                {
                    return ResponseUtil.CommonError("Server_Zone_Error");
                }
                return await InnerCommand.Send(server.InnerIPPort, msgId, args);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static ETModel.ETTask<ETModel.DData> SendDistFromGame(int distId, ushort msgId, ETModel.DData args)
            {
                // Relays through the default CrossServer config with skip 0, so a single dist is
                // addressed directly.
                return SendZoneRelay(distId, msgId, args, 0);
            }
            #endregion

            public static ETModel.ETTask<Dictionary<int, ETModel.DData>> SendDists(ushort msgId,
                    ETModel.DData args, int skip = 0)
            {
                if (ETModel.App.AppType.Is(ETModel.AppType.Game))
                {
                    return SendDistsFromGame(msgId, args, skip);
                }
                else
                {
                    return SendDistsFromZone(msgId, args, skip);
                }
            }

            public static async ETModel.ETTask<Dictionary<int, ETModel.DData>> SendDistsFromZone(ushort msgId, ETModel.DData args, int skip = 0)
            {
                // The expected reply count only sizes the dictionary and allows an early return.
                // With Count 3 and skip 2 joined, count is 2. With Count 1 and that one dist
                // skipped, count is 0 and an empty dictionary comes back with no send.
                var config = ETModel.App.Config.CrossServer;
                int count = config.Count;
                if (config.IsDistJoin(skip))
                {
                    --count;
                }
                if (count <= 0)
                {
                    return new Dictionary<int, ETModel.DData>();
                }

                // All per-dist sends share this one dictionary, and the whole batch is awaited
                // before it is returned.
                Dictionary<int, ETModel.DData> result = new Dictionary<int, ETModel.DData>(count);
                if (config.IsDistJoin(skip))
                {
                    // 不应该请求已经合服了的serverid
                    using (ETModel.MultiTask multiTask = ETModel.MultiTask.Create())
                    {
                        foreach (var one in config.Servers.Values)
                        {
                            // Only the server whose DistId equals skip is left out; every other
                            // server is sent to in parallel.
                            if (one.DistId == skip)
                            {
                                continue;
                            }
                            multiTask.Add(SendDistOneAsync(one, result, msgId, args));
                        }
                        await multiTask.Run();
                    }
                }
                else
                {
                    // When skip is not a joined dist nothing is filtered, including a server whose
                    // DistId happens to equal skip.
                    using (ETModel.MultiTask multiTask = ETModel.MultiTask.Create())
                    {
                        foreach (var one in config.Servers.Values)
                        {
                            multiTask.Add(SendDistOneAsync(one, result, msgId, args));
                        }
                        await multiTask.Run();
                    }
                }
                return result;
            }

            public static async ETModel.ETTask<Dictionary<int, ETModel.DData>> SendDistsFromGame(ushort msgId, ETModel.DData args, int skip = 0)
            {
                // distId 0 routes through the default CrossServer config; as in the version
                // overload, a failed relay yields null.
                ETModel.DData ret = await SendZoneRelay(0, msgId, args, skip);
                if (!ErrType.IsSuccess(ret))
                {
                    return null;
                }
                return ret.Query("result") as Dictionary<int, ETModel.DData>;
            }

            public static ETModel.ETTask<Dictionary<int, ETModel.DData>> SendDists(IEnumerable<int> dists, ushort msgId,
                    ETModel.DData args)
            {
                if (ETModel.App.AppType.Is(ETModel.AppType.Game))
                {
                    return SendDistsFromGame(dists, msgId, args);
                }
                else
                {
                    return SendDistsFromZone(dists, msgId, args);
                }
            }

            public static async ETModel.ETTask<Dictionary<int, ETModel.DData>> SendDistsFromGame(IEnumerable<int> dists, ushort msgId, ETModel.DData args)
            {
                // The explicit dist list goes to the relay, and the reply's "result" dictionary is
                // returned, or null on failure.
                ETModel.DData ret = await SendZoneRelay2(dists, msgId, args);
                if (!ErrType.IsSuccess(ret))
                {
                    return null;
                }
                return ret.Query("result") as Dictionary<int, ETModel.DData>;
            }

            public static async ETModel.ETTask<Dictionary<int, ETModel.DData>> SendDistsFromZone(IEnumerable<int> dists, ushort msgId, ETModel.DData args)
            {
                var config = ETModel.App.Config.CrossServer;
                // dists is enumerated twice, once by Count() for the capacity and once by the
                // loop, so a lazy sequence runs twice; an empty list returns an empty dictionary.
                Dictionary<int, ETModel.DData> result = new Dictionary<int, ETModel.DData>(dists.Count());
                using (ETModel.MultiTask multiTask = ETModel.MultiTask.Create())
                {
                    foreach (var one in dists)
                    {
                        // Unlike the skip-based overload, the targets come from the given ids,
                        // each paired with the CrossServer config, rather than from
                        // config.Servers.
                        multiTask.Add(SendDistOneAsync(config, one, result, msgId, args));
                    }
                    await multiTask.Run();
                }
                return result;
            }

            static ETModel.ETTask<ETModel.DData> SendZoneRelay(int distId, ushort msgId, ETModel.DData args, int skip)
            {
                return SendZoneRelay(ETModel.App.Config.CrossServer, distId, msgId, args, skip);
            }
        }
    }
}

/*
 * Abstract legion API base class. Subclasses supply figure lookup, resolving and recording. The
 * base adds messaging helpers that forward to Api.Zone and Api.Player, so every implementation
 * shares the same routing. One helper also sends a serialized request to every cross server with
 * retries and reports each reply through a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ETHotfix
{
    public partial class Api
    {
        public abstract class ILegionApi
        {
            public abstract ETModel.DData GetFigure(string guid);

            public abstract void Resolve(ICollection<string> guids, Action<string, ETModel.DData> resolver);

            public abstract void Resolve<T>(IList<T> source, Func<T, string> selector, Action<T, ETModel.DData> resolver);

            public abstract void SendRecord(string type, string target, params object[] args);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETModel.ETTask<ETModel.DData> SendZone(ushort msgId, ETModel.DData args)
            {
                // Targets the default cross-server config held in App.Config.CrossServer.
                return Api.Zone.SendDefaultZone(msgId, args);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETModel.ETTask<ETModel.DData> SendZoneDist(string guid, ushort msgId, ETModel.DData args)
            {
                // Routed to the dist that owns the guid's app id; on a game server, its own dist
                // is handled locally.
                return Api.Zone.SendDist(guid, msgId, args);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETModel.ETTask<ETModel.DData> SendZoneDist(int distId, ushort msgId, ETModel.DData args)
            {
                return Api.Zone.SendDist(distId, msgId, args);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETModel.ETTask<Dictionary<int, ETModel.DData>> SendZoneDists(ushort msgId, ETModel.DData args, int skip = 0)
            {
                // Yields null on a failed relay from a game server, but an empty dictionary on the
                // zone side when no targets remain, so callers should handle both.
                return Api.Zone.SendDists(msgId, args, skip);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETModel.ETTask<Dictionary<int, ETModel.DData>> SendZoneDists(IEnumerable<int> dists, ushort msgId, ETModel.DData args)
            {
                return Api.Zone.SendDists(dists, msgId, args);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void PostZone(ushort msgId, ETModel.DData args)
            {
                Api.Zone.PostDefaultZone(msgId, args);
            }

            public void PostZoneDist(string guid, ushort msgId, ETModel.DData args)
            {
                Api.Zone.PostDist(guid, msgId, args);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void PostZoneDists(IEnumerable<int> dists, ushort msgId, ETModel.DData args)
            {
                Api.Zone.PostDists(dists, msgId, args);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void PostZoneDists(ushort msgId, ETModel.DData args, int skip = 0)
            {
                Api.Zone.PostDists(msgId, args, skip);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void PostZoneDist(int distId, ushort msgId, ETModel.DData args)
            {
                Api.Zone.PostDist(distId, msgId, args);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void PushZoneRole(string guid, string type, ETModel.DData args = null)
            {
                // Forwards to Api.Player.Push; args stays null when omitted.
                Api.Player.Push(guid, type, args);
            }

            public async ETModel.ETTask SendZoneDists(ushort msgId, ETModel.DData args, Action<ETModel.DData> callback, int tryTimes = 5)
            {
                var config = ETModel.App.Config.CrossServer;
                // With no cross servers configured the method returns at once and the callback is
                // never invoked.
                if (config.Count <= 0)
                {
                    return;
                }

                using (ETModel.MultiTask multiTask = ETModel.MultiTask.Create())
                {
                    // args is serialized once, and the same byte array is shared by every send.
                    byte[] bytesArgs = args.ToBytes();
                    foreach (var one in config.Servers.Values)
                    {
                        // Every entry in config.Servers gets a request, with no skip and no
                        // app-type routing, unlike SendZoneDists(msgId, args, skip).
                        multiTask.Add(SendZoneOne(one, msgId, bytesArgs, callback, tryTimes));
                    }
                    await multiTask.Run();
                }
            }

            internal static async ETModel.ETTask SendZoneOne(ETModel.GameServerConfig config, ushort msgId,
                byte[] args, Action<ETModel.DData> callback, int tryTimes)
            {
                // The callback receives whatever SendWithRetry returns, including a non-success
                // reply, so it must check the result itself; it runs once per server.
                ETModel.DData ret = await InnerCommand.SendWithRetry(config.InnerIPPort, msgId, args, tryTimes);
                callback(ret);
            }
        }
    }
}

/*
 * Sends admin operations (reload, set state, shutdown) from this process to other servers listed
 * in the manager server config, and returns a text summary of their replies. The public entry
 * points pick targets by app id, app type or dist id, and a non-positive id widens the call to
 * every server or every dist. Each request is built once by BuildOperArgs and sent through
 * InnerCommand.Send under OpCode.ADMIN_OPER. The reply's error code becomes null on success or an
 * error description on failure. Fan-out sends run concurrently and share one DData result and one
 * ETTask, which the reply that fills the last slot completes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using ETModel;

namespace ETHotfix
{
    public static class AdminServerSystem
    {
        /// <summary>
        /// Wraps the caller's arguments in a three-entry envelope: a freshly generated id under
        /// Version, the operation as an int, and the args, which may be null. In a fan-out the one
        /// envelope goes to every target, so all of them see the same Version id.
        /// </summary>
        private static DData BuildOperArgs(AdminOper oper, DData args)
        {
            DData merge = new DData(3);
            merge.Set(AdminParam.Version, IdGenerater.GenerateId());
            merge.Set(AdminParam.Oper, (int)oper);
            merge.Set(AdminParam.Args, args);
            return merge;
        }

        /// <summary>
        /// An unknown app id is logged and answered with a message string rather than a send, so
        /// the caller gets text instead of null.
        /// </summary>
        private static async ETTask<string> Send(this AdminServerComponent self,
            int appId, AdminOper oper, DData args = null)
        {
            ManagerServerConfig config = App.Config.ManagerServer;
            AServerConfig server = config.Get(appId);
            if (server == null)
            {
                Log.Warning($"Can't find config of AppId({appId})");
                return $"无效的AppId({appId})";
            }

            return await Send(self, server, oper, args);
        }

        private static async ETTask<string> Send(this AdminServerComponent self,
            AServerConfig config, AdminOper oper, DData args = null)
        {
            var request = BuildOperArgs(oper, args);
            string result = await SendOper(config.InnerIPPort, request);
            return result;
        }

        /// <summary>
        /// Unlike the app-id overload, finding no server of this type returns null, which is the
        /// same value a successful single send returns.
        /// </summary>
        private static async ETTask<string> Send(this AdminServerComponent self,
            AppType appType, AdminOper oper, DData args = null)
        {
            ManagerServerConfig config = App.Config.ManagerServer;
            var servers = config.GetServers(appType);
            if (servers == null || servers.Count == 0)
            {
                Log.Warning($"Can't find config of AppType({appType})");
                return null;
            }

            return await Send(self, servers, oper, args);
        }

        /// <summary>
        /// Each SendOper coroutine writes its reply under its AppIdStr, and the one that brings
        /// result.Count up to count sets the task. With three servers, the third reply to land
        /// completes the await, in whatever order they arrive. The returned string maps each app id
        /// to null or its error text.
        /// </summary>
        private static async ETTask<string> Send(this AdminServerComponent self,
            IList<AServerConfig> list, AdminOper oper, DData args = null)
        {
            int count = list.Count;
            var request = BuildOperArgs(oper, args);
            var task = ETTask.Create(true);
            var result = new DData(count);
            foreach (var config in list)
            {
                SendOper(config, request, task, result, count).Coroutine();
            }

            if (count > 0) await task; // no server to wait for: the task would never be set
            return result.ToString();
        }

        private static async ETTask<string> SendDist(this AdminServerComponent self,
            int distId, AdminOper oper, DData args = null)
        {
            ManagerServerConfig config = App.Config.ManagerServer;
            GameServerConfig server = config.GetDist(distId);
            if (server == null)
            {
                Log.Warning($"Can't find config of dist({distId})");
                return $"无效的区组({distId})";
            }

            return await Send(self, server, oper, args);
        }

        private static ETTask<string> SendDists(this AdminServerComponent self,
            AdminOper oper, DData args = null)
        {
            var dists = App.Config.ManagerServer.GetAllDists();
            return SendDists(self, dists, oper, args);
        }

        /// <summary>
        /// Same fan-out, keyed by DistIdStr. A caller-supplied result that already holds count or
        /// more entries skips sending and is only turned into a string. With an empty list count is
        /// 0, so nothing is sent or awaited.
        /// </summary>
        private static async ETTask<string> SendDists(this AdminServerComponent self, IList<GameServerConfig> list,
            AdminOper oper, DData args = null, DData result = null)
        {
            int count = list.Count;
            if (result == null)
            {
                result = new DData(count);
            }

            if (result.Count < count)
            {
                var request = BuildOperArgs(oper, args);
                var task = ETTask.Create(true);
                foreach (var config in list)
                {
                    SendOper(config, request, task, result, count).Coroutine();
                }

                await task;
            }
            
            return result.ToString();
        }

        /// <summary>
        /// Returns null when the remote error code counts as success, otherwise the description of
        /// that code; every Send path passes this value up as its answer.
        /// </summary>
        private static async ETTask<string> SendOper(IPEndPoint iPEndPoint, DData args)
        {
            var response = await InnerCommand.Send(iPEndPoint, OpCode.ADMIN_OPER, args);
            var errorCode = response;
            if (!ErrType.IsSuccess(errorCode))
            {
                return ErrType.GetErrorDesc(errorCode);
            }

            return null;
        }

        /// <summary>
        /// Completion is checked after each write, so the task is set once result reaches count
        /// entries; SetResult is what releases the waiting fan-out.
        /// </summary>
        private static async ETVoid SendOper(AServerConfig config, DData args, ETTask task, DData result, int count)
        {
            result.Set(config.AppIdStr, await SendOper(config.InnerIPPort, args));
            if (result.Count >= count)
            {
                task.SetResult();
            }
        }
        /// <summary>
        /// Dist counterpart of the overload above, keyed by DistIdStr instead of AppIdStr.
        /// </summary>
        private static async ETVoid SendOper(GameServerConfig config, DData args, ETTask task, DData result, int count)
        {
            result.Set(config.DistIdStr, await SendOper(config.InnerIPPort, args));
            if (result.Count >= count)
            {
                task.SetResult();
            }
        }

        /// <summary>
        /// An appId of 0 or below means every server and is routed to the parameterless Reload.
        /// </summary>
        public static ETTask<string> Reload(this AdminServerComponent self, int appId)
        {
            if (appId <= 0)
            {
                return Reload(self);
            }

            return Send(self, appId, AdminOper.Reload, null);
        }

        public static ETTask<string> Reload(this AdminServerComponent self, AppType appType)
        {
            return Send(self, appType, AdminOper.Reload, null);
        }

        /// <summary>
        /// Reloads every server returned by GetAll(false). Only after all of them have answered
        /// does it reload this process's own ServerStateComponent; the returned text is the fan-out
        /// summary.
        /// </summary>
        public static async ETTask<string> Reload(this AdminServerComponent self)
        {
            var servers = App.Config.ManagerServer.GetAll(false);
            var result = await Send(self, servers, AdminOper.Reload);
            await ServerStateComponentSystem.Reload(SingleComponent<ServerStateComponent>.Instance);
            return result;
        }

        /// <summary>
        /// A distId of 0 or below reloads every dist returned by GetAllDists.
        /// </summary>
        public static ETTask<string> ReloadDist(this AdminServerComponent self, int distId)
        {
            if (distId <= 0)
            {
                return ReloadDist(self);
            }

            return SendDist(self, distId, AdminOper.Reload);
        }

        public static ETTask<string> ReloadDist(this AdminServerComponent self)
        {
            return SendDists(self, AdminOper.Reload);
        }

        /// <summary>
        /// The target receives the state int as its only argument, under AdminParam.State.
        /// </summary>
        public static ETTask<string> SetState(this AdminServerComponent self, int appId, int state)
        {
            return Send(self, appId, AdminOper.SetState, new DData(AdminParam.State, state));
        }

        public static ETTask<string> SetState(this AdminServerComponent self, AppType appType, int state)
        {
            return Send(self, appType, AdminOper.SetState, new DData(AdminParam.State, state));
        }

        /// <summary>
        /// A distId of 0 or below applies the state to every dist.
        /// </summary>
        public static ETTask<string> SetDistState(this AdminServerComponent self, int distId, int state)
        {
            if (distId <= 0)
            {
                return SetDistState(self, state);
            }

            return SendDist(self, distId, AdminOper.SetState, new DData(AdminParam.State, state));
        }

        public static ETTask<string> SetDistState(this AdminServerComponent self, int state)
        {
            return SendDists(self, AdminOper.SetState, new DData(AdminParam.State, state));
        }

        public static ETTask<string> Shutdown(this AdminServerComponent self, int appId)
        {
            if (appId <= 0)
            {
                return Shutdown(self);
            }

            return Send(self, appId, AdminOper.Shutdown, null);
        }

        public static ETTask<string> Shutdown(this AdminServerComponent self, AppType appType)
        {
            return Send(self, appType, AdminOper.Shutdown, null);
        }

        /// <summary>
        /// Shuts down the whole cluster in stages. First every server is told to enter
        /// ServerState.Maintain, then each app type is shut down in turn. Each step waits until all
        /// servers of that type have replied before the next one starts. When this process's
        /// AppType is All, it returns null without sending anything; the per-type summaries are
        /// discarded.
        /// </summary>
        public static async ETTask<string> Shutdown(this AdminServerComponent self)
        {
            if (App.AppType == AppType.All)
            {
                return null;
            }

            var servers = App.Config.ManagerServer.GetAll(false);
            Log.Info("设置服务器状态。");
            await Send(self, servers, AdminOper.SetState, new DData("state", (int)ServerState.Maintain));
            
            Log.Info("开始关闭服务器。");
            await Shutdown(self, AppType.Gate); //关闭GAME
            Log.Info("GameServer全部关闭。");
            await Shutdown(self, AppType.Login); //关闭LOGIN
            Log.Info("LoginServer全部关闭。");
            await Shutdown(self, AppType.Cross); //关闭CROSS
            Log.Info("CrossServer全部关闭");
            await Shutdown(self, AppType.Region); //关闭Region
            Log.Info("RegionServer全部关闭");
            await Shutdown(self, AppType.Battle); //关闭Battle
            Log.Info("BattleServer全部关闭");
            await Shutdown(self, AppType.Charge);
            Log.Info("ChargeServer全部关闭。");
            await Shutdown(self, AppType.Proxy);
            Log.Info("ProxyServer全部关闭。");
            await Shutdown(self, AppType.Account);
            Log.Info("AccountServer全部关闭。");
            await Shutdown(self, AppType.Dist);
            Log.Info("DistServer全部关闭。");
            await Shutdown(self, AppType.Center);
            Log.Info("CenterServer全部关闭。");
            await Shutdown(self, AppType.Mongo);
            Log.Info("MongoServer全部关闭。");
            
            return null;
        }

        /// <summary>
        /// A distId of 0 or below shuts down every dist.
        /// </summary>
        public static ETTask<string> ShutdownDist(this AdminServerComponent self, int distId)
        {
            if (distId <= 0)
            {
                return ShutdownDist(self);
            }

            return SendDist(self, distId, AdminOper.Shutdown);
        }

        public static ETTask<string> ShutdownDist(this AdminServerComponent self)
        {
            return SendDists(self, AdminOper.Shutdown);
        }
    }
}

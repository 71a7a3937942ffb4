/*
 * Keeps a region server's cache of role figure records, DData keyed by guid, in self.Datas and
 * answers lookups from it. Cached reads go through AssureLoaded, which waits on self.Task when ids
 * are missing. The batch loaders fill Datas and then call self.Task.SetResult whether or not the
 * fetch worked. Latest reads skip the cache check and refresh first: a master region server groups
 * ids by RadixHelper.AppId and queries each owning game server in parallel, and any other region
 * server asks the master. Non-empty replies then overwrite Datas. The Resolve helpers copy chosen
 * figure entries onto role info objects or caller callbacks, and the CMD_ and MSG_ handlers expose
 * the same reads, pushed updates and fan-out to other region servers as inner commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;
namespace ETHotfix
{
    // 区域服外观组件系统扩展：封装玩家形象数据的拉取、缓存校正和对外查询能力
    public static partial class AreaFigureComponentSystem
    {
        // 确保成员外观都加载到缓存里
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask AssureLoaded(this AreaFigureComponent self, IEnumerable<string> guids)
        {
            // Hands the whole batch to self.Task.Wait and returns that task directly, without an
            // async state machine around it.
            return self.Task.Wait(guids);
        }

        /// <summary>
        /// Single-id form: a cache hit returns at once, and only a missing id waits on self.Task.
        /// </summary>
        private static async ETTask AssureLoaded(this AreaFigureComponent self, string guid)
        {
            if (!self.Datas.ContainsKey(guid))
                await self.Task.Wait(guid);
        }

        /// <summary>
        /// 刷新所有角色的最新数据
        /// </summary>
        public static async ETTask RefreshLatestAsync(this AreaFigureComponent self, IEnumerable<string> guids)
        {
            // A null sequence is a no-op; blank entries inside it are filtered further down on the
            // master branch only.
            if (guids == null)
                return;

            // A master region server fetches from the game servers that own the ids; any other
            // region server forwards the whole batch to the master.
            if (App.Config.RegionServer.IsMaster)
            {
                Dictionary<int, List<string>> list = null; // 按分区分类 不同分区的guid无法调用同一个rpc接口
                foreach (var guid in guids)
                {
                    if (string.IsNullOrEmpty(guid))
                        continue;
                    // Example: ids a and c with AppId 1 and b with AppId 2 give {1:[a,c], 2:[b]},
                    // so two requests are made below.
                    var appId = RadixHelper.AppId(guid);
                    // The dictionary is created lazily, so a batch made only of blank ids
                    // allocates nothing and returns at the null check below.
                    if (list == null)
                        list = new Dictionary<int, List<string>>();
                    if (!list.TryGetValue(appId, out var tmp))
                    {
                        tmp = new List<string>();
                        list.Add(appId, tmp);
                    }
                    tmp.Add(guid);
                }
                if (list == null)
                    return;

                // All per-server refreshes run concurrently and are awaited together; each one
                // writes its own reply into Datas.
                using (var task = MultiTask.Create())
                {
                    foreach (var kv in list)
                    {
                        task.Add(self.RefreshLatestFromDistAsync(kv.Key, kv.Value));
                    }
                    await task.Run();
                }
            }
            else
            {
                // No blank-id filtering happens on this path; BuildLatestGuidArgument drops only a
                // wholly empty batch.
                await self.RefreshLatestFromMasterAsync(guids);
            }
        }

        /// <summary>
        /// 刷新单个角色的最新数据
        /// </summary>
        public static async ETTask RefreshLatestAsync(this AreaFigureComponent self, string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return;

            if (App.Config.RegionServer.IsMaster)
            {
                // On the master the owning game server is derived from the id itself through
                // RadixHelper.AppId.
                await self.RefreshLatestFromDistAsync(RadixHelper.AppId(guid), guid);
            }
            else
            {
                // A non-master sends the single id to the master region server.
                await self.RefreshLatestFromMasterAsync(guid);
            }
        }

        /// <summary>
        /// 角色信息解析
        /// </summary>
        public static async ETTask ResolveAsync(this AreaFigureComponent self, IList<RoleModelInfo> members)
        {
            // An empty list returns before any cache wait is started.
            if (members == null || members.Count == 0)
                return;

            // The figure's ic and n entries become Model and Name; members whose id is still
            // uncached after loading are left unchanged.
            await self.ResolveAsync(members, v => v.Guid, (v, figure) =>
            {
                v.Model = figure.QueryInt("ic");
                v.Name = figure.QueryString("n");
            });
        }

        /// <summary>
        /// 角色信息解析
        /// </summary>
        public static async ETTask ResolveAsync(this AreaFigureComponent self, IList<RoleFigureInfo> members)
        {
            if (members == null || members.Count == 0)
                return;

            // Copies six figure entries onto the member; only mpw is read as a long, into Power.
            await self.ResolveAsync(members, v => v.Guid, (v, figure) =>
            {
                v.Icon = figure.QueryInt("ic");
                v.Dist = figure.QueryInt("dist");
                v.Frame = figure.QueryInt("hf");
                v.Title = figure.QueryInt("tl");
                v.Power = figure.QueryLong("mpw");
                v.Name = figure.QueryString("n");
            });
        }

        /// <summary>
        /// 角色信息解析
        /// </summary>
        public static async ETTask ResolveAsync(this AreaFigureComponent self, RoleModelInfo member)
        {
            // GetAsync loads on a miss and yields null if nothing was stored, in which case the
            // member's fields keep their previous values.
            if (string.IsNullOrEmpty(member.Guid))
                return;
            var figure = await self.GetAsync(member.Guid);
            if (figure != null)
            {
                member.Model = figure.QueryInt("ic");
                member.Name = figure.QueryString("n");
            }
        }

        /// <summary>
        /// 角色信息解析
        /// </summary>
        public static async ETTask ResolveAsync(this AreaFigureComponent self, RoleFigureInfo member)
        {
            if (string.IsNullOrEmpty(member.Guid))
                return;
            // Same flow as the RoleModelInfo form, with the six-field mapping used for the list
            // overload.
            var figure = await self.GetAsync(member.Guid);
            if (figure != null)
            {
                member.Icon = figure.QueryInt("ic");
                member.Dist = figure.QueryInt("dist");
                member.Frame = figure.QueryInt("hf");
                member.Title = figure.QueryInt("tl");
                member.Power = figure.QueryLong("mpw");
                member.Name = figure.QueryString("n");
            }
        }

        // 成员的创意形象数据解析
        public static async ETTask ResolveAsync<TSource>(this AreaFigureComponent self, IEnumerable<TSource> source, Func<TSource, string> selector, Action<TSource, DData> resolver)
        {
            // All ids are loaded first, then source is enumerated a second time to apply results,
            // so source must yield the same items on each pass.
            await self.AssureLoaded(source.Select(selector));

            foreach (var e in source)
            {
                var guid = selector(e);
                // Blank ids and ids still missing after the wait are skipped silently; resolver
                // runs only for cached entries.
                if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
                    resolver(e, figure);
            }
        }

        // 成员的创意形象数据解析
        public static async ETTask ResolveAsync<TSource, TArg>(this AreaFigureComponent self, IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TSource, DData> resolver, TArg arg)
        {
            // Same as the one-argument form; arg is passed through to resolver so it can receive
            // extra state as a parameter.
            await self.AssureLoaded(source.Select(selector));

            foreach (var e in source)
            {
                var guid = selector(e);
                if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
                    resolver(arg, e, figure);
            }
        }

        // 成员的创意形象数据解析
        public static async ETTask ResolveAsync<TSource, TArg, TArg2>(this AreaFigureComponent self, IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TArg2, TSource, DData> resolver, TArg arg, TArg2 arg2)
        {
            // Two-argument variant; arg and arg2 reach resolver unchanged and in that order.
            await self.AssureLoaded(source.Select(selector));

            foreach (var e in source)
            {
                var guid = selector(e);
                if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
                    resolver(arg, arg2, e, figure);
            }
        }

        /// <summary>
        /// Here the guids themselves are the keys and, unlike the selector forms, no blank-id check
        /// is made before the lookup.
        /// </summary>
        public static async ETTask ResolveAsync<TArg>(this AreaFigureComponent self, IEnumerable<string> guids, Action<TArg, string, DData> resolver, TArg arg)
        {
            await self.AssureLoaded(guids);

            foreach (var guid in guids)
            {
                if (self.Datas.TryGetValue(guid, out var figure))
                    resolver(arg, guid, figure);
            }
        }

        public static async ETTask ResolveAsync<TArg, TArg2>(this AreaFigureComponent self, IEnumerable<string> guids, Action<TArg, TArg2, string, DData> resolver, TArg arg, TArg2 arg2)
        {
            await self.AssureLoaded(guids);

            foreach (var guid in guids)
            {
                if (self.Datas.TryGetValue(guid, out var figure))
                    resolver(arg, arg2, guid, figure);
            }
        }

        /// <summary>
        /// resolver receives the n, ic and hf entries in that order, and is not called when the id
        /// is still uncached after loading.
        /// </summary>
        public static async ETTask ResolveAsync<T>(this AreaFigureComponent self, string guid, T receiver, Action<T, string, int, int> resolver)
        {
            await self.AssureLoaded(guid);

            if (self.Datas.TryGetValue(guid, out var figure))
            {
                if (figure != null)
                    resolver(receiver, figure.QueryString("n"), figure.QueryInt("ic"), figure.QueryInt("hf"));
            }
        }

        /// <summary>
        /// Same field mapping as ResolveAsync, but each id is refreshed from its source before
        /// Datas is read.
        /// </summary>
        public static async ETTask ResolveLatestAsync(this AreaFigureComponent self, IList<RoleModelInfo> members)
        {
            if (members == null || members.Count == 0)
                return;

            await self.ResolveLatestAsync(members, v => v.Guid, (v, figure) =>
            {
                v.Model = figure.QueryInt("ic");
                v.Name = figure.QueryString("n");
            });
        }

        public static async ETTask ResolveLatestAsync(this AreaFigureComponent self, IList<RoleFigureInfo> members)
        {
            if (members == null || members.Count == 0)
                return;

            await self.ResolveLatestAsync(members, v => v.Guid, (v, figure) =>
            {
                v.Icon = figure.QueryInt("ic");
                v.Dist = figure.QueryInt("dist");
                v.Frame = figure.QueryInt("hf");
                v.Title = figure.QueryInt("tl");
                v.Power = figure.QueryLong("mpw");
                v.Name = figure.QueryString("n");
            });
        }

        public static async ETTask ResolveLatestAsync(this AreaFigureComponent self, RoleModelInfo member)
        {
            if (string.IsNullOrEmpty(member.Guid))
                return;
            // GetLatestAsync reads Datas after the refresh, so a failed refresh still yields the
            // previously cached record if one exists.
            var figure = await self.GetLatestAsync(member.Guid);
            if (figure != null)
            {
                member.Model = figure.QueryInt("ic");
                member.Name = figure.QueryString("n");
            }
        }

        public static async ETTask ResolveLatestAsync(this AreaFigureComponent self, RoleFigureInfo member)
        {
            if (string.IsNullOrEmpty(member.Guid))
                return;
            var figure = await self.GetLatestAsync(member.Guid);
            if (figure != null)
            {
                member.Icon = figure.QueryInt("ic");
                member.Dist = figure.QueryInt("dist");
                member.Frame = figure.QueryInt("hf");
                member.Title = figure.QueryInt("tl");
                member.Power = figure.QueryLong("mpw");
                member.Name = figure.QueryString("n");
            }
        }

        public static async ETTask ResolveLatestAsync<TSource>(this AreaFigureComponent self, IEnumerable<TSource> source, Func<TSource, string> selector, Action<TSource, DData> resolver)
        {
            // The refresh replaces the cache wait here; ids that neither this refresh nor earlier
            // loads have stored are skipped by the lookup below.
            await self.RefreshLatestAsync(source.Select(selector));

            foreach (var e in source)
            {
                var guid = selector(e);
                if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
                    resolver(e, figure);
            }
        }

        public static async ETTask ResolveLatestAsync<TSource, TArg>(this AreaFigureComponent self, IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TSource, DData> resolver, TArg arg)
        {
            await self.RefreshLatestAsync(source.Select(selector));

            foreach (var e in source)
            {
                var guid = selector(e);
                if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
                    resolver(arg, e, figure);
            }
        }

        public static async ETTask ResolveLatestAsync<TSource, TArg, TArg2>(this AreaFigureComponent self, IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TArg2, TSource, DData> resolver, TArg arg, TArg2 arg2)
        {
            // Two-argument latest variant; arg and arg2 are forwarded to resolver unchanged.
            await self.RefreshLatestAsync(source.Select(selector));

            foreach (var e in source)
            {
                var guid = selector(e);
                if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
                    resolver(arg, arg2, e, figure);
            }
        }

        /// <summary>
        /// Latest counterpart of the guid-list resolver; guids is enumerated by the refresh and
        /// then again by the loop below.
        /// </summary>
        public static async ETTask ResolveLatestAsync<TArg>(this AreaFigureComponent self, IEnumerable<string> guids, Action<TArg, string, DData> resolver, TArg arg)
        {
            await self.RefreshLatestAsync(guids);

            foreach (var guid in guids)
            {
                if (self.Datas.TryGetValue(guid, out var figure))
                    resolver(arg, guid, figure);
            }
        }

        public static async ETTask ResolveLatestAsync<TArg, TArg2>(this AreaFigureComponent self, IEnumerable<string> guids, Action<TArg, TArg2, string, DData> resolver, TArg arg, TArg2 arg2)
        {
            await self.RefreshLatestAsync(guids);

            foreach (var guid in guids)
            {
                if (self.Datas.TryGetValue(guid, out var figure))
                    resolver(arg, arg2, guid, figure);
            }
        }

        public static async ETTask ResolveLatestAsync<T>(this AreaFigureComponent self, string guid, T receiver, Action<T, string, int, int> resolver)
        {
            // A blank guid makes GetLatestAsync return null before any request, so resolver is not
            // called.
            var figure = await self.GetLatestAsync(guid);
            if (figure != null)
                resolver(receiver, figure.QueryString("n"), figure.QueryInt("ic"), figure.QueryInt("hf"));
        }


        // 获取单个记录
        public static async ETTask<DData> GetAsync(this AreaFigureComponent self, string guid)
        {
            // Loads on a miss, then returns the cached record, or null if loading stored nothing
            // for this id.
            await self.AssureLoaded(guid);

            return self.Datas.TryGetValue(guid, out var result) ? result : null;
        }

        /// <summary>
        /// 获取最新数据
        /// </summary>
        public static async ETTask<DData> GetLatestAsync(this AreaFigureComponent self, string guid)
        {
            // Blank ids return null without contacting any server.
            if (string.IsNullOrEmpty(guid))
                return null;
            // 1 拉取最新数据并设置缓存
            await self.RefreshLatestAsync(guid);

            // 2 查找最新的缓存数据
            return self.Datas.TryGetValue(guid, out var result) ? result : null;
        }

        public static async ETTask<string> GetNameAsync(this AreaFigureComponent self, string guid)
        {
            // Null is returned when the id is still not cached after loading.
            await self.AssureLoaded(guid);

            return self.Datas.TryGetValue(guid, out var result) ? result.QueryString("n") : null;
        }

        public static async ETTask<int> GetIconAsync(this AreaFigureComponent self, string guid)
        {
            // Falls back to the fixed value 30001 when no record is cached for the id.
            await self.AssureLoaded(guid);

            // 完整的获取（图标、外框在创意形象中）
            return self.Datas.TryGetValue(guid, out var result) ? result.QueryInt("ic") : 30001;
        }

        public static async ETTask<int> GetFrameAsync(this AreaFigureComponent self, string guid)
        {
            await self.AssureLoaded(guid);

            // Falls back to the fixed value 36001 when no record is cached for the id.
            return self.Datas.TryGetValue(guid, out var result) ? result.QueryInt("hf") : 36001;
        }

        // 形象数据缓存命中
        private static bool IsLoaded(this AreaFigureComponent self, string guid)
        {
            // Blank ids count as loaded, so they never cause a wait or a fetch.
            return string.IsNullOrEmpty(guid) || self.Datas.ContainsKey(guid);
        }

        /// <summary>
        /// Fills result with one entry per id found in Datas after loading; ids still missing are
        /// left out of result rather than set to null.
        /// </summary>
        private static async ETTask GetAsync(this AreaFigureComponent self, DData result, IEnumerable<string> guids)
        {
            await self.AssureLoaded(guids);

            foreach (var v in guids)
            {
                if (self.Datas.TryGetValue(v, out var figure))
                    result.Set(v, figure);
            }
        }

        private static async ETTask GetLatestAsync(this AreaFigureComponent self, DData result, IEnumerable<string> guids)
        {
            // Same as the cached form but refreshes first; result ends up keyed by guid, the reply
            // shape the handlers below return.
            await self.RefreshLatestAsync(guids);

            foreach (var v in guids)
            {
                if (self.Datas.TryGetValue(v, out var figure))
                    result.Set(v, figure);
            }
        }

        /// <summary>
        /// Fetches one id into Datas from the owning game server on a master and from the master
        /// region server otherwise; unlike the batch loaders it does not call self.Task.SetResult.
        /// </summary>
        private static async ETTask LoadFigureAsync(this AreaFigureComponent self, string guid)
        {
            if (App.Config.RegionServer.IsMaster)
            {
                var config = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(guid));
                if (config != null)
                {
                    var response = await InnerCommand.Send(config.InnerIPPort, (ushort)10003, new DData("guid", guid));
                    if (ErrType.IsSuccess(response))
                    {
                        // The reply is keyed by guid; a missing or empty record leaves the cache
                        // untouched.
                        var data = response.QueryData(guid);
                        if (data != null && data.Count > 0)
                            self.Datas[guid] = data;
                    }
                }
            }
            else
            {
                var config = App.Config.RegionServer.GetMaster();
                if (config != null)
                {
                    var response = await InnerCommand.Send(config.InnerIPPort, (ushort)10001, new DData("guid", guid));
                    if (ErrType.IsSuccess(response))
                    {
                        var data = response.QueryData(guid);
                        if (data != null && data.Count > 0)
                            self.Datas[guid] = data;
                    }
                }
            }
        }

        private static void LoadFigures(this AreaFigureComponent self, List<string> guids)
        {
            // Starts the batch load without awaiting it; completion is signalled through
            // self.Task.SetResult inside the loaders, not back to this caller.
            LoadFiguresAsync(self, guids).Coroutine();
        }

        internal static async ETVoid LoadFiguresAsync(AreaFigureComponent self, List<string> guids)
        {
            if (App.Config.RegionServer.IsMaster)
            {
                using var task = MultiTask.Create();
                // Grouping by RadixHelper.AppId sends each game server only the ids it owns, and
                // each group's LoadFromDistAsync calls SetResult for its own ids, so this branch
                // does not call it itself.
                var mapping = guids.GroupBy(v => RadixHelper.AppId(v));
                foreach (var list in mapping)
                {
                    task.Add(self.LoadFromDistAsync(list.Key, list));
                }
                await task.Run();
            }
            else
            {
                // 非主服
                var config = App.Config.RegionServer.GetMaster();
                if (config != null)
                {
                    // One request to the master carries the whole list; the reply maps each guid
                    // to its record.
                    var response = await InnerCommand.Send(config.InnerIPPort, (ushort)10001, new DData("list", guids));
                    if (ErrType.IsSuccess(response))
                    {
                        // 缓存
                        foreach (var kv in response)
                        {
                            // Empty records are not cached, so those ids stay missing and later
                            // reads fall back to null or the fixed defaults.
                            if (kv.Value is DData value && value.Count > 0)
                                self.Datas[kv.Key] = value;
                        }
                    }
                }

                // 已尝试从主服获取，无论成功失败，赋值
                self.Task.SetResult(guids);
            }
        }

        // 获取数据
        private static async ETTask LoadFromDistAsync(this AreaFigureComponent self, int appId, IEnumerable<string> guids)
        {
            // A missing config still reaches SetResult below, so waiters on these ids are released
            // with nothing cached.
            var config = GameServerConfigCategory.Instance.Get(appId);
            if (config != null)
            {
                var response = await InnerCommand.Send(config.InnerIPPort, (ushort)10003, new DData("list", guids));
                if (ErrType.IsSuccess(response))
                {
                    // 缓存
                    foreach (var kv in response)
                    {
                        if (kv.Value is DData value && value.Count > 0)
                            self.Datas[kv.Key] = value;
                    }
                }
            }

            // 已尝试从游戏服获取，无论成功失败，赋值
            self.Task.SetResult(guids);
        }

        private static async ETTask RefreshLatestFromMasterAsync(this AreaFigureComponent self, IEnumerable<string> guids)
        {
            // Without a master configuration nothing is refreshed and the existing cache stays as
            // it was.
            var config = App.Config.RegionServer.GetMaster();
            if (config == null)
            {
                Log.Error($"刷新区域最新外观数据失败，找不到主区域服配置");
                return;
            }

            // A batch that turns out empty sends no request.
            var guidList = BuildLatestGuidArgument(guids);
            if (guidList == null)
                return;

            var response = await InnerCommand.Send(config.InnerIPPort, (ushort)10027, new DData("list", guidList));
            if (!ErrType.IsSuccess(response))
            {
                Log.Error($"刷新区域最新外观数据失败，master:{config.Id}");
                return;
            }

            // Only non-empty records from the reply are written into Datas.
            ApplyLatestResult(self, response);
        }

        private static object BuildLatestGuidArgument(IEnumerable<string> guids)
        {
            // Non-empty collections are sent as they are; other sequences, such as the lazy Select
            // from ResolveLatestAsync, are materialized once into a list. Example: an empty array
            // gives null, while a three-item array is returned itself.
            if (guids is ICollection<string> collection)
                return collection.Count > 0 ? guids : null;

            var list = guids.ToList();
            return list.Count > 0 ? list : null;
        }

        private static async ETTask RefreshLatestFromMasterAsync(this AreaFigureComponent self, string guid)
        {
            var config = App.Config.RegionServer.GetMaster();
            if (config == null)
            {
                Log.Error($"刷新区域最新外观数据失败，找不到主区域服配置，guid:{guid}");
                return;
            }

            // The single-id request carries a guid key instead of list, with the same command as
            // the batch form.
            var response = await InnerCommand.Send(config.InnerIPPort, (ushort)10027, new DData("guid", guid));
            if (!ErrType.IsSuccess(response))
            {
                Log.Error($"刷新区域最新外观数据失败，master:{config.Id}，guid:{guid}");
                return;
            }

            ApplyLatestResult(self, response);
        }

        private static async ETTask RefreshLatestFromDistAsync(this AreaFigureComponent self, int appId, IList<string> guids)
        {
            var config = GameServerConfigCategory.Instance.Get(appId);
            if (config == null)
            {
                // Logs at most the first ten ids so that large batches keep the message bounded.
                Log.Error($"刷新区域最新外观数据失败，找不到游戏服配置，appId:{appId}，count:{guids.Count}，sample:{string.Join(",", guids.Take(10))}");
                return;
            }

            // The group's ids go to the owning game server with a different command from the one
            // used for the master.
            var response = await InnerCommand.Send(config.InnerIPPort, (ushort)10028, new DData("list", guids));
            if (!ErrType.IsSuccess(response))
            {
                Log.Error($"刷新区域最新外观数据失败，appId:{appId}，count:{guids.Count}，sample:{string.Join(",", guids.Take(10))}");
                return;
            }

            ApplyLatestResult(self, response);
        }

        private static async ETTask RefreshLatestFromDistAsync(this AreaFigureComponent self, int appId, string guid)
        {
            var config = GameServerConfigCategory.Instance.Get(appId);
            if (config == null)
            {
                Log.Error($"刷新区域最新外观数据失败，找不到游戏服配置，appId:{appId}，guid:{guid}");
                return;
            }

            var response = await InnerCommand.Send(config.InnerIPPort, (ushort)10028, new DData("guid", guid));
            if (!ErrType.IsSuccess(response))
            {
                Log.Error($"刷新区域最新外观数据失败，appId:{appId}，guid:{guid}");
                return;
            }

            ApplyLatestResult(self, response);
        }

        private static void ApplyLatestResult(this AreaFigureComponent self, DData result)
        {
            // Entries whose value is not a non-empty DData are ignored, so empty or absent replies
            // never erase a cached record, while ids new to the cache are added.
            foreach (var kv in result)
            {
                if (kv.Value is DData value && value.Count > 0)
                    self.Datas[kv.Key] = value;
            }
        }

        /// <summary>
        /// Serves cached reads for another region server: a non-empty guid wins over list, and a
        /// request with neither returns ResponseUtil.Success.
        /// </summary>
        public static async ETTask<DData> CMD_AS2AS_LOAD_FIGURES(this AreaFigureComponent self, DData args)
        {
            // 单个请求
            var guid = args.QueryString("guid");
            if (!string.IsNullOrEmpty(guid))
            {
                var result = new DData(1);
                // A miss after loading yields an empty result rather than an entry holding null.
                var figure = await self.GetAsync(guid);
                if (figure != null)
                    result.Set(guid, figure);
                return result;
            }

            // 批量
            var list = args.QueryStringList("list", false);
            if (list != null)
            {
                var result = new DData(list.Count);
                await self.GetAsync(result, list);
                return result;
            }

            return ResponseUtil.Success;
        }

        /// <summary>
        /// 强制刷新最新数据并同步缓存
        /// </summary>
        public static async ETTask<DData> CMD_AS2AS_REFRESH_LATEST_FIGURES(this AreaFigureComponent self, DData args)
        {
            // 单个请求
            var guid = args.QueryString("guid");
            // Same dispatch as CMD_AS2AS_LOAD_FIGURES, but each id is refreshed from its source
            // before the reply is built.
            if (!string.IsNullOrEmpty(guid))
            {
                var result = new DData(1);
                var figure = await self.GetLatestAsync(guid);
                if (figure != null)
                    result.Set(guid, figure);
                return result;
            }

            // 批量
            var list = args.QueryStringList("list", false);
            if (list != null)
            {
                var result = new DData(list.Count);
                await self.GetLatestAsync(result, list);
                return result;
            }

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Applies pushed records only to ids already cached, so pushes never add entries; unlike
        /// ApplyLatestResult, an empty record is accepted here.
        /// </summary>
        public static async ETTask MSG_AS2AS_FIGURES_DIRTY(this AreaFigureComponent self, DData args)
        {
            foreach (var kv in args)
            {
                if (kv.Value is DData value && self.Datas.ContainsKey(kv.Key))
                    self.Datas[kv.Key] = value;
            }
        }

        /// <summary>
        /// Cached query for a game server, using the same guid-then-list precedence as the
        /// region-server handlers.
        /// </summary>
        public static async ETTask<DData> CMD_G2AS_QUERY_FIGURES(this AreaFigureComponent self, DData args)
        {
            // 单个
            var guid = args.QueryString("guid");
            if (!string.IsNullOrEmpty(guid))
            {
                var result = new DData(1);
                var figure = await self.GetAsync(guid);
                result.Set(guid, figure);
                return result;
            }

            // 批量
            var list = args.QueryStringList("list", false);
            if (list != null)
            {
                var result = new DData(list.Count);
                await self.GetAsync(result, list);
                return result;
            }

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Latest query for a game server, built the same way as CMD_AS2AS_REFRESH_LATEST_FIGURES.
        /// </summary>
        public static async ETTask<DData> CMD_G2AS_REFRESH_LATEST_FIGURES(this AreaFigureComponent self, DData args)
        {
            // 单个
            var guid = args.QueryString("guid");
            if (!string.IsNullOrEmpty(guid))
            {
                var result = new DData(1);
                var figure = await self.GetLatestAsync(guid);
                if (figure != null)
                    result.Set(guid, figure);
                return result;
            }

            // 批量
            var list = args.QueryStringList("list", false);
            if (list != null)
            {
                var result = new DData(list.Count);
                await self.GetLatestAsync(result, list);
                return result;
            }

            return ResponseUtil.Success;
        }

        // 游戏的数据是同步到区域服缓存，区域服为分区的主机，需要将数据分发给其他的区域服
        public static async ETTask MSG_G2AS_SYNC_FIGURES(this AreaFigureComponent self, DData args)
        {
            // 缓存
            foreach (var kv in args)
            {
                // Every DData value is stored, empty ones included, replacing any record already
                // cached for that key.
                if (kv.Value is DData value)
                    self.Datas[kv.Key] = value;
            }

            // 通知其他副本
            var list = App.Config.RegionServer.GetMembers();
            // Example: members [first, B, C] forward args to B and C, while a single-member list
            // forwards nothing; Post is not awaited, so this handler does not wait for the other
            // servers.
            if (list.Count > 1)
            {
                // 取掉第1个才是其他副本
                InnerCommand.Post(list.Skip(1), (ushort)10002, args);
            }
        }
    }
}

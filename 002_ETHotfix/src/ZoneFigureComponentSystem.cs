/*
 * Keeps a cache of role figure data (name, icon, frame, title, power, dist) in Datas, keyed by
 * guid, and fills it from the game server each guid belongs to, found through RadixHelper.AppId.
 * Cached reads go through AssureLoaded, which waits on the shared Task; its LoadFigures callback
 * groups the guids per dist, sends command 7013, stores the replies and calls Task.SetResult so
 * the waiters resume. The Latest variants skip the cache check and send command 7044 to each dist
 * involved before reading Datas. DistDatas records which guids came from which dist so ListenDist
 * and ClearDist can address them, and the CMD_/MSG_ methods handle requests sent in by the game
 * servers.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static class ZoneFigureComponentSystem
    {
        /// <summary>
        /// The figures not cached yet are loaded in batches from their dists: every wait for them shares one load
        /// (LoadFigures); on a hotfix reload later ones load with the reloaded code.
        /// </summary>
        public static void Awake(this ZoneFigureComponent self)
        {
            self.Task = ShareTask.Create(self.LoadFigures);
        }

        public static void Load(this ZoneFigureComponent self)
        {
            // Reuses the existing Task and swaps only its callback, so loads started after a
            // reload run the reloaded LoadFigures.
            self.Task.Rebind(self.LoadFigures);
        }

        /// <summary>
        /// Unlike the single-guid overload further down, this always goes through Task.Wait without
        /// checking Datas first, and the sequence is passed unfiltered, so null or empty guids
        /// reach the Task too.
        /// </summary>
        private static ETTask AssureLoaded(this ZoneFigureComponent self, IEnumerable<string> guids)
        {
            return self.Task.Wait(guids);
        }

        /// <summary>
        /// 重新拉取最新的外观信息
        /// </summary>
        public static async ETTask RefreshLatestAsync(this ZoneFigureComponent self, IEnumerable<string> guids)
        {
            if (guids == null) return;

            // Created only when the first non-empty guid appears, so the null check after the loop
            // tells whether there is anything to send.
            Dictionary<int, List<string>> lists = null;
            foreach (var guid in guids)
            {
                if (string.IsNullOrEmpty(guid)) continue;

                // Groups guids by the id derived from each guid; e.g. two guids with AppId 3 and
                // one with AppId 5 give two lists and so two requests.
                int appId = RadixHelper.AppId(guid);
                lists ??= new Dictionary<int, List<string>>();
                if (!lists.TryGetValue(appId, out var list))
                {
                    list = new List<string>();
                    lists.Add(appId, list);
                }

                list.Add(guid);
            }
            if (lists == null) return;

            // The per-dist refreshes run concurrently and are awaited together; a dist whose
            // config is missing or whose call fails is only logged, so the other dists still
            // update Datas.
            using (var multiTask = MultiTask.Create())
            {
                var cross = App.Config.CrossServer;
                foreach (var kvp in lists)
                {
                    // GetDistById may return null; RefreshLatestFromDistAsync logs that case and
                    // returns.
                    multiTask.Add(RefreshLatestFromDistAsync(self, cross.GetDistById(kvp.Key), kvp.Value));
                }

                await multiTask.Run();
            }
        }

        /// <summary>
        /// 重新拉取最新的外观信息
        /// </summary>
        public static async ETTask RefreshLatestAsync(this ZoneFigureComponent self, string guid)
        {
            if (string.IsNullOrEmpty(guid)) return;

            // Sends one request to the guid's own dist; nothing is stored if the reply fails.
            var config = App.Config.CrossServer.GetDistById(RadixHelper.AppId(guid));
            await RefreshLatestFromDistAsync(self, config, guid);
        }

        #region 解析外观信息
        public static async ETTask ResolveAsync(this ZoneFigureComponent self, IList<RoleModelInfo> members)
        {
            // Members whose figure is still absent after the load keep their current Model and
            // Name.
            if (members == null || members.Count == 0) return;

            await ResolveAsync(self, members, v => v.Guid, (v, figure) =>
            {
                // RoleModelInfo.Model takes the icon key "ic", the same value that
                // RoleFigureInfo.Icon gets below.
                v.Model = figure.QueryInt("ic");
                v.Name = figure.QueryString("n");
            });
        }

        public static async ETTask ResolveAsync(this ZoneFigureComponent self, IList<RoleFigureInfo> members)
        {
            if (members == null || members.Count == 0) return;

            await ResolveAsync(self, members, v => v.Guid, (v, figure) =>
            {
                v.Icon = figure.QueryInt("ic");
                v.Dist = figure.QueryInt("dist");
                v.Frame = figure.QueryInt("hf");
                v.Title = figure.QueryInt("tl");
                // Power is read as a long, unlike the other numeric keys.
                v.Power = figure.QueryLong("mpw");
                v.Name = figure.QueryString("n");
            });
        }

        public static async ETTask ResolveAsync(this ZoneFigureComponent self, RoleModelInfo member)
        {
            // Only Guid is checked here, so member itself must not be null.
            if (string.IsNullOrEmpty(member.Guid)) return;
            if (await self.GetAsync(member.Guid) is DData figure)
            {
                member.Model = figure.QueryInt("ic");
                member.Name = figure.QueryString("n");
            }
        }

        public static async ETTask ResolveAsync(this ZoneFigureComponent self, RoleFigureInfo member)
        {
            if (string.IsNullOrEmpty(member.Guid)) return;
            if (await self.GetAsync(member.Guid) is DData figure)
            {
                member.Icon = figure.QueryInt("ic");
                member.Dist = figure.QueryInt("dist");
                member.Frame = figure.QueryInt("hf");
                member.Title = figure.QueryInt("tl");
                member.Power = figure.QueryLong("mpw");
                member.Name = figure.QueryString("n");
            }
        }

        /// <summary>
        /// source is enumerated twice, once through Select for the load and once to apply the
        /// figures, so it must yield the same items both times; the load finishes before any
        /// resolver call.
        /// </summary>
        public static async ETTask ResolveAsync<TSource>(this ZoneFigureComponent self, IEnumerable<TSource> source, System.Func<TSource, string> selector, System.Action<TSource, DData> resolver)
        {
            await self.AssureLoaded(source.Select(selector));

            foreach (var o in source)
            {
                string guid = selector(o);
                if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
                {
                    resolver(o, figure);
                }
            }
        }

        /// <summary>
        /// Same flow as the overload above; arg is handed to resolver so the callback can get extra
        /// state without capturing it.
        /// </summary>
        public static async ETTask ResolveAsync<TSource,TArg>(this ZoneFigureComponent self, IEnumerable<TSource> source, System.Func<TSource, string> selector, System.Action<TArg, TSource, DData> resolver, TArg arg)
        {
            await self.AssureLoaded(source.Select(selector));

            foreach (var o in source)
            {
                string guid = selector(o);
                if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
                {
                    resolver(arg, o, figure);
                }
            }
        }

        /// <summary>
        /// Same flow again, with two pass-through arguments.
        /// </summary>
        public static async ETTask ResolveAsync<TSource,TArg, TArg2>(this ZoneFigureComponent self, IEnumerable<TSource> source, System.Func<TSource, string> selector, System.Action<TArg,TArg2, TSource, DData> resolver, TArg arg, TArg2 arg2)
        {
            await self.AssureLoaded(source.Select(selector));

            foreach (var o in source)
            {
                string guid = selector(o);
                if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
                {
                    resolver(arg, arg2, o, figure);
                }
            }
        }

        /// <summary>
        /// Here the guids are used directly, without the empty-guid check the selector overloads
        /// make.
        /// </summary>
        public static async ETTask ResolveAsync<TArg>(this ZoneFigureComponent self, IEnumerable<string> guids, System.Action<TArg, string, DData> resolver, TArg arg)
        {
            await self.AssureLoaded(guids);

            foreach (var guid in guids)
            {
                if (self.Datas.TryGetValue(guid, out var figure))
                {
                    resolver(arg, guid, figure);
                }
            }
        }

        public static async ETTask ResolveAsync<TArg,TArg2>(this ZoneFigureComponent self, IEnumerable<string> guids, System.Action<TArg,TArg2, string, DData> resolver, TArg arg, TArg2 arg2)
        {
            await self.AssureLoaded(guids);

            foreach (var guid in guids)
            {
                if (self.Datas.TryGetValue(guid, out var figure))
                {
                    resolver(arg, arg2, guid, figure);
                }
            }
        }

        /// <summary>
        /// resolver gets the name, icon and frame in that order, and only when a non-null figure is
        /// cached after the wait.
        /// </summary>
        public static async ETTask ResolveAsync<T>(this ZoneFigureComponent self, string guid, T receiver, System.Action<T, string, int, int> resolver)
        {
            await self.AssureLoaded(guid);

            if (self.Datas.TryGetValue(guid, out var figure) && figure != null)
            {
                resolver(receiver, figure.QueryString("n"), figure.QueryInt("ic"), figure.QueryInt("hf"));
            }
        }


        /// <summary>
        /// Same field mapping as ResolveAsync, but the figures are fetched fresh from the dists
        /// first.
        /// </summary>
        public static async ETTask ResolveLatestAsync(this ZoneFigureComponent self, IList<RoleModelInfo> members)
        {
            if (members == null || members.Count == 0) return;

            await ResolveLatestAsync(self, members, v => v.Guid, (v, figure) =>
            {
                v.Model = figure.QueryInt("ic");
                v.Name = figure.QueryString("n");
            });
        }

        public static async ETTask ResolveLatestAsync(this ZoneFigureComponent self, IList<RoleFigureInfo> members)
        {
            if (members == null || members.Count == 0) return;

            await ResolveLatestAsync(self, members, v => v.Guid, (v, figure) =>
            {
                v.Icon = figure.QueryInt("ic");
                v.Dist = figure.QueryInt("dist");
                v.Frame = figure.QueryInt("hf");
                v.Title = figure.QueryInt("tl");
                v.Power = figure.QueryLong("mpw");
                v.Name = figure.QueryString("n");
            });
        }

        public static async ETTask ResolveLatestAsync(this ZoneFigureComponent self, RoleModelInfo member)
        {
            if (string.IsNullOrEmpty(member.Guid)) return;
            if (await self.GetLatestAsync(member.Guid) is DData figure)
            {
                member.Model = figure.QueryInt("ic");
                member.Name = figure.QueryString("n");
            }
        }

        public static async ETTask ResolveLatestAsync(this ZoneFigureComponent self, RoleFigureInfo member)
        {
            if (string.IsNullOrEmpty(member.Guid)) return;
            if (await self.GetLatestAsync(member.Guid) is DData figure)
            {
                member.Icon = figure.QueryInt("ic");
                member.Dist = figure.QueryInt("dist");
                member.Frame = figure.QueryInt("hf");
                member.Title = figure.QueryInt("tl");
                member.Power = figure.QueryLong("mpw");
                member.Name = figure.QueryString("n");
            }
        }

        /// <summary>
        /// Queries every dist involved through command 7044 even for cached guids; if a refresh
        /// fails, any figure already in Datas is still applied, so callers may get older data
        /// rather than none.
        /// </summary>
        public static async ETTask ResolveLatestAsync<TSource>(this ZoneFigureComponent self, IEnumerable<TSource> source, System.Func<TSource, string> selector, System.Action<TSource, DData> resolver)
        {
            await self.RefreshLatestAsync(source.Select(selector));

            foreach (var o in source)
            {
                string guid = selector(o);
                if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
                {
                    resolver(o, figure);
                }
            }
        }

        public static async ETTask ResolveLatestAsync<TSource, TArg>(this ZoneFigureComponent self, IEnumerable<TSource> source, System.Func<TSource, string> selector, System.Action<TArg, TSource, DData> resolver, TArg arg)
        {
            await self.RefreshLatestAsync(source.Select(selector));

            foreach (var o in source)
            {
                string guid = selector(o);
                if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
                {
                    resolver(arg, o, figure);
                }
            }
        }

        public static async ETTask ResolveLatestAsync<TSource, TArg, TArg2>(this ZoneFigureComponent self, IEnumerable<TSource> source, System.Func<TSource, string> selector, System.Action<TArg, TArg2, TSource, DData> resolver, TArg arg, TArg2 arg2)
        {
            await self.RefreshLatestAsync(source.Select(selector));

            foreach (var o in source)
            {
                string guid = selector(o);
                if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
                {
                    resolver(arg, arg2, o, figure);
                }
            }
        }

        public static async ETTask ResolveLatestAsync<TArg>(this ZoneFigureComponent self, IEnumerable<string> guids, System.Action<TArg, string, DData> resolver, TArg arg)
        {
            await self.RefreshLatestAsync(guids);

            foreach (var guid in guids)
            {
                if (self.Datas.TryGetValue(guid, out var figure))
                {
                    resolver(arg, guid, figure);
                }
            }
        }

        public static async ETTask ResolveLatestAsync<TArg, TArg2>(this ZoneFigureComponent self, IEnumerable<string> guids, System.Action<TArg, TArg2, string, DData> resolver, TArg arg, TArg2 arg2)
        {
            await self.RefreshLatestAsync(guids);

            foreach (var guid in guids)
            {
                if (self.Datas.TryGetValue(guid, out var figure))
                {
                    resolver(arg, arg2, guid, figure);
                }
            }
        }

        /// <summary>
        /// GetLatestAsync returns null for an empty guid, so resolver is skipped in that case.
        /// </summary>
        public static async ETTask ResolveLatestAsync<T>(this ZoneFigureComponent self, string guid, T receiver, System.Action<T, string, int, int> resolver)
        {
            if (await self.GetLatestAsync(guid) is DData figure)
            {
                resolver(receiver, figure.QueryString("n"), figure.QueryInt("ic"), figure.QueryInt("hf"));
            }
        }
        #endregion

        #region 获取外观简易数据

        /// <summary>
        /// A cached guid returns without waiting on Task; null comes back when the guid's dist had
        /// no figure for it or the load failed.
        /// </summary>
        public static async ETTask<DData> GetAsync(this ZoneFigureComponent self, string guid)
        {
            await self.AssureLoaded(guid);

            if (self.Datas.TryGetValue(guid, out var data))
            {
                return data;
            }
            return null;
        }

        /// <summary>
        /// Refreshes even when the guid is cached; if the refresh fails, the cached value, if any,
        /// is returned.
        /// </summary>
        public static async ETTask<DData> GetLatestAsync(this ZoneFigureComponent self, string guid)
        {
            if (string.IsNullOrEmpty(guid)) return null;
            await self.RefreshLatestAsync(guid);
            if (self.Datas.TryGetValue(guid, out var data))
            {
                return data;
            }
            return null;
        }

        /// <summary>
        /// Fills result with a guid → figure entry for each guid found; guids without a figure get
        /// no entry.
        /// </summary>
        private static async ETTask GetAsync(this ZoneFigureComponent self, DData result, IEnumerable<string> guids)
        {
            await self.AssureLoaded(guids);

            foreach (var guid in guids)
            {
                if (self.Datas.TryGetValue(guid, out var figure))
                {
                    result.Set(guid, figure);
                }
            }
        }
        private static async ETTask GetLatestAsync(this ZoneFigureComponent self, DData result, IEnumerable<string> guids)
        {
            await self.RefreshLatestAsync(guids);
            foreach (var guid in guids)
            {
                if (self.Datas.TryGetValue(guid, out var figure))
                {
                    result.Set(guid, figure);
                }
            }
        }

        /// <summary>
        /// Returns null when no figure is cached after the load.
        /// </summary>
        public static async ETTask<string> GetNameAsync(this ZoneFigureComponent self, string guid)
        {
            await self.AssureLoaded(guid);

            if (self.Datas.TryGetValue(guid, out var figure))
            {
                return figure.QueryString("n");
            }
            return null;
        }

        public static async ETTask<int> GetIconAsync(this ZoneFigureComponent self, string guid)
        {
            await self.AssureLoaded(guid);

            if (self.Datas.TryGetValue(guid, out var figure))
            {
                return figure.QueryInt("ic");
            }
            // Fallback icon id returned when the guid has no cached figure.
            return 30001;
        }

        public static async ETTask<int> GetFrameAsync(this ZoneFigureComponent self, string guid)
        {
            await self.AssureLoaded(guid);

            if (self.Datas.TryGetValue(guid, out var figure))
            {
                return figure.QueryInt("hf");
            }
            // Fallback frame id returned when the guid has no cached figure.
            return 36001;
        }
        #endregion

        private static async ETTask AssureLoaded(this ZoneFigureComponent self, string guid)
        {
            // Only uncached guids wait on Task; a cached guid returns straight away.
            if (!self.Datas.ContainsKey(guid))
            {
                await self.Task.Wait(guid);
            }
        }

        private static bool IsLoaded(this ZoneFigureComponent self, string guid)
        {
            // Null or empty guids count as loaded, so they never call for a request.
            return string.IsNullOrEmpty(guid) || self.Datas.ContainsKey(guid);
        }


        #region 加载外观数据

        /// <summary>
        /// 加载单个外观数据
        /// </summary>
        private static async ETTask LoadFigureAsync(this ZoneFigureComponent self, string guid)
        {
            // Single-guid form of LoadFromDistAsync using the same command 7013 with a "guid"
            // argument; unlike it, this does not call Task.SetResult, so it releases no Task
            // waiters.
            var config = App.Config.CrossServer.GetDistById(RadixHelper.AppId(guid));
            if (config != null)
            {
                var result = await InnerCommand.Send(config.InnerIPPort, 7013, new DData("guid", guid));
                if (ErrType.IsSuccess(result))
                {
                    var data = result.QueryData(guid);
                    if (data != null && data.Count > 0)
                    {
                        // Empty replies are not cached, so a later AssureLoaded asks for the guid
                        // again.
                        self.Datas[guid] = data;
                        self.Add2Dist(config.DistId, guid);
                    }
                }
            }
        }

        /// <summary>
        /// 通知各个区服拉取多个外观数据
        /// </summary>
        private static void LoadFigures(this ZoneFigureComponent self, List<string> guids)
        {
            // 不需要当前流程执行等待返回
            LoadFiguresAsync(self, guids).Coroutine();
        }

        /// <summary>
        /// Runs as the Task's loader with the batch of guids to fetch; waiters are released by the
        /// SetResult at the end of each LoadFromDistAsync, one dist group at a time, not by this
        /// method returning.
        /// </summary>
        private static async ETVoid LoadFiguresAsync(ZoneFigureComponent self, List<string> guids)
        {
            using (var multiTask = MultiTask.Create())
            {
                var cross = App.Config.CrossServer;
                // E.g. guids a and b with AppId 3 and c with AppId 5 form two groups: the dist for
                // 3 gets a request listing a and b, and the dist for 5 one listing c.
                foreach (var group in guids.GroupBy(v => RadixHelper.AppId(v)))
                {
                    multiTask.Add(LoadFromDistAsync(self, cross.GetDistById(group.Key), group));
                }
                await multiTask.Run();
            }
        }

        private static async ETTask LoadFromDistAsync(this ZoneFigureComponent self, GameServerConfig config, IEnumerable<string> guids)
        {
            // A missing config skips the request but still reaches SetResult below, so waiters for
            // those guids resume with nothing cached.
            if (config != null)
            {
                var result = await InnerCommand.Send(config.InnerIPPort, 7013, new DData("list", guids));
                if (ErrType.IsSuccess(result))
                {
                    int distId = config.DistId;
                    // Each reply entry is guid → figure; values that are not DData or are empty
                    // are skipped, and Datas is written before SetResult so resumed waiters find
                    // the data.
                    foreach (var kvp in result)
                    {
                        if (kvp.Value is DData data && data.Count > 0)
                        {
                            self.Datas[kvp.Key] = data;
                            self.Add2Dist(distId, kvp.Key);
                        }
                    }
                }
            }
            // Reached after a failed reply and after a missing config too, so the Wait for this
            // group is answered either way.
            self.Task.SetResult(guids);
        }

        /// <summary>
        /// Refresh counterpart of LoadFromDistAsync using command 7044; it calls no Task.SetResult
        /// because its callers await it directly. Up to ten guids are logged as a sample on
        /// failure.
        /// </summary>
        private static async ETTask RefreshLatestFromDistAsync(this ZoneFigureComponent self, GameServerConfig config, IList<string> guids)
        {
            if (config == null) {
                Log.Error($"刷新战区最新外观数据失败，找不到区服配置，sample:{string.Join(",", guids.Take(10))}");
                return;
            }

            var result = await InnerCommand.Send(config.InnerIPPort, 7044, new DData("list", guids));
            if (!ErrType.IsSuccess(result)) {
                Log.Error($"刷新战区最新外观数据失败，dist:{config.DistId}，count:{guids.Count}，sample:{string.Join(",", guids.Take(10))}");
                return;
            }

            int distId = config.DistId;
            foreach (var kvp in result)
            {
                if (kvp.Value is DData data && data.Count > 0)
                {
                    self.Datas[kvp.Key] = data;
                    self.Add2Dist(distId, kvp.Key);
                }
            }
        }

        /// <summary>
        /// Same as the list form but sends a single "guid"; the reply is still read as a map, so
        /// every entry it returns is cached.
        /// </summary>
        private static async ETTask RefreshLatestFromDistAsync(this ZoneFigureComponent self, GameServerConfig config, string guid)
        {
            if (config == null) {
                Log.Error($"刷新战区最新外观数据失败，找不到区服配置，guid:{guid}");
                return;
            }

            var result = await InnerCommand.Send(config.InnerIPPort, 7044, new DData("guid", guid));
            if (!ErrType.IsSuccess(result)) {
                Log.Error($"刷新战区最新外观数据失败，dist:{config.DistId}，guid:{guid}");
                return;
            }

            int distId = config.DistId;
            foreach (var kvp in result)
            {
                if (kvp.Value is DData data && data.Count > 0)
                {
                    self.Datas[kvp.Key] = data;
                    self.Add2Dist(distId, kvp.Key);
                }
            }
        }

        #endregion

        /// <summary>
        /// Records the dist each cached guid came from; the HashSet keeps a guid once per dist even
        /// when it is loaded or refreshed again.
        /// </summary>
        private static void Add2Dist(this ZoneFigureComponent self, int distId, string guid)
        {
            if (!self.DistDatas.TryGetValue(distId, out var guids))
            {
                guids = new HashSet<string>();
                self.DistDatas[distId] = guids;
            }
            guids.Add(guid);
        }

        public static void ListenDist(this ZoneFigureComponent self, int distId)
        {
            // Posts command 7014 with every guid cached from this dist; nothing is sent when no
            // guid from it is recorded. The config is looked up with GetDist rather than
            // GetDistById.
            var config = App.Config.CrossServer.GetDist(distId);
            if (config != null && self.DistDatas.TryGetValue(distId, out var guids))
            {
                InnerCommand.Post(config.InnerIPPort, 7014, new DData("list", guids));
            }
        }

        public static void ClearDist(this ZoneFigureComponent self, int distId)
        {
            // Sends the same 7014 notice as ListenDist, then drops those figures from Datas and
            // forgets the dist.
            var config = App.Config.CrossServer.GetDist(distId);
            if (config != null && self.DistDatas.TryGetValue(distId, out var guids))
            {
                InnerCommand.Post(config.InnerIPPort, 7014, new DData("list", guids));
                foreach (var guid in guids)
                {
                    self.Datas.Remove(guid);
                }
                self.DistDatas.Remove(distId);
            }
        }

        #region G2CS接口

        /// <summary>
        /// 各个区服查询战区内外观数据
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_QUERY_FIGURES(this ZoneFigureComponent self, DData args)
        {
            // A "guid" argument takes precedence over "list"; with neither, the generic success
            // response is returned.
            string guid = args.QueryString("guid");
            if (!string.IsNullOrEmpty(guid))
            {
                var result = new DData(1);
                // The key is set with whatever GetAsync returns, null included, whereas the list
                // path only adds found figures.
                result.Set(guid, await self.GetAsync(guid));
                return result;
            }

            var list = args.QueryStringList("list");
            if (list != null)
            {
                var result = new DData(list.Count);
                await self.GetAsync(result, list);
                return result;
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 各个区服查询战区内最新外观数据
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_REFRESH_LATEST_FIGURES(this ZoneFigureComponent self, DData args)
        {
            string guid = args.QueryString("guid");
            if (!string.IsNullOrEmpty(guid))
            {
                var result = new DData(1);
                // Here the guid is set only when a figure is found.
                if (await self.GetLatestAsync(guid) is DData data)
                {
                    result.Set(guid, data);
                }
                return result;
            }

            var list = args.QueryStringList("list");
            if (list != null)
            {
                var result = new DData(list.Count);
                await self.GetLatestAsync(result, list);
                return result;
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 区服内的外观数据同步到战区上来
        /// </summary>
        public static async ETTask MSG_G2CS_SYNC_FIGURES(this ZoneFigureComponent self, DData args)
        {
            // "dist" is removed first so every remaining entry is a guid → figure pair; values
            // that are not DData are skipped when storing.
            int distId = args.QueryInt("dist");
            args.Remove("dist");

            foreach (var kvp in args)
            {
                if (kvp.Value is DData figure)
                {
                    // Stored without Add2Dist, so these guids are not in DistDatas and ListenDist
                    // and ClearDist do not include them.
                    self.Datas[kvp.Key] = figure;
                }
            }
            // Posts command 7015 with all remaining keys, including any whose value was skipped
            // above, and passes along the sending dist's id.
            Api.Zone.PostDistsFromZone(7015, new DData("list", args.Keys), distId);
        }

        /// <summary>
        /// 它服战力变化请求更新战区数据
        /// </summary>
        public static async ETTask MSG_G2CS_UPDATE_PVP_POWER(this ZoneFigureComponent self, DData args)
        {
            string guid = args.QueryString("guid");
            long power = args.QueryLong("power");
            // Only forwards guid and power to the legion war component; Datas is not updated here.
            ZoneLegionWarComponentSystem.MSG_CS2G_DIRTY_FIGURES(SingleComponent<ZoneLegionWarComponent>.Instance, guid, power);
        }
        #endregion
    }
}

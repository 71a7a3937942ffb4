/*
 * Caches player figure data (DData keyed by guid) and moves it between this server, the
 * cross-server zone and the area. Reads either use the cache only or go through AssureLoaded,
 * which treats area entries aged 45 or more as stale and routes misses by the guid's app id: this
 * server's own players are loaded locally, cross-server ids go in one zone batch, and all others
 * go in one area batch. The "Latest" variants request data again even when a cached entry exists.
 * Remote entries are tagged in ZoneDatas, or in AreaDatas with their load time, so they can be
 * invalidated, reset, or expired by Scan. Peers that load figures are added to Sync2Zone or
 * Sync2Area; Sync and SetSyncDirty queue changed guids, and Scan posts the queued figures and then
 * clears the queues.
 */
using ETModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ETHotfix
{
	public static partial class FigureComponentSystem
	{
		/// <summary>
		/// Records which side a forced-refresh result came from, so ApplyLatestResult knows whether
		/// to add the guid to ZoneDatas or time-stamp it in AreaDatas.
		/// </summary>
		private enum FigureCacheSource
		{
			Zone,
			Area,
		}

		/// <summary>
		/// Age at which IsValid treats an area entry as stale and forces a reload on the next read;
		/// the entry itself stays cached until it reaches AreaScanTime.
		/// </summary>
		private const int AreaExpiredTime = 45;
		/// <summary>
		/// Age at which Scan removes an area entry outright. For an entry stamped at 1000, reads
		/// reload it from 1045 on, and a Scan at 1060 or later drops it unless a reload has stamped
		/// it again.
		/// </summary>
		private const int AreaScanTime = 60;

		/// <summary>
		/// Periodic pass: pushes queued figure changes to zone and area listeners, then evicts aged
		/// area entries.
		/// </summary>
		private static void Scan(this FigureComponent self)
		{
			if (self.Sync2ZoneDirty.Count > 0)
			{
				// Capacity is one more than the dirty count because the "dist" entry is added
				// before the figures.
				DData list = new DData(self.Sync2ZoneDirty.Count + 1);
				list.Set("dist", App.DistId);
				foreach (string guid in self.Sync2ZoneDirty)
				{
					// A guid that is queued but no longer cached is skipped, and it still leaves
					// the queue when it is cleared below.
					if (self.Datas.TryGetValue(guid, out var data))
						list.Set(guid, data);
				}
				self.Sync2ZoneDirty.Clear();
				Api.Zone.PostZones(9003, list);
			}
			if (self.Sync2AreaDirty.Count > 0)
			{
				DData list = new DData(self.Sync2AreaDirty.Count);
				foreach (string guid in self.Sync2AreaDirty)
				{
					if (self.Datas.TryGetValue(guid, out var data))
						list.Set(guid, data);
				}
				self.Sync2AreaDirty.Clear();
				Api.Area.PostArea(10005, list);
			}
			// Eviction uses AreaScanTime rather than AreaExpiredTime, so entries between the two
			// ages stay readable through the cache-only getters.
			if (self.AreaDatas.Count > 0)
			{
				int now = DateMgr.Game.Now;
				List<string> expired = null;
				foreach (var pair in self.AreaDatas)
				{
					if (now - pair.Value >= AreaScanTime)
					{
						// Keys are gathered first and removed afterwards because the dictionary
						// cannot change while it is being enumerated; the list is created only if
						// something has actually expired.
						if (expired == null)
							expired = new List<string>(7);
						expired.Add(pair.Key);
					}
				}
				if (expired != null)
				{
					foreach (string guid in expired)
					{
						self.Datas.Remove(guid);
						self.AreaDatas.Remove(guid);
					}
				}
			}
		}

		/// <summary>
		/// Drops every zone-sourced figure from the cache. Entries from local players, Redis or the
		/// area stay, and so do the Sync2Zone subscriptions.
		/// </summary>
		public static void ResetZoneData(this FigureComponent self)
		{
			foreach (string guid in self.ZoneDatas)
				self.Datas.Remove(guid);
			self.ZoneDatas.Clear();
		}

		/// <summary>
		/// Unlike ResetZoneData, this also forgets the area subscriptions and any pending area
		/// pushes, along with every area-sourced figure.
		/// </summary>
		public static void ResetAreaData(this FigureComponent self)
		{
			self.Sync2Area.Clear();
			self.Sync2AreaDirty.Clear();
			foreach (var pair in self.AreaDatas)
				self.Datas.Remove(pair.Key);
			self.AreaDatas.Clear();
		}

		/// <summary>
		/// Overwrites any cached entry with the online player's current figure; the sides listening to it get it at the next scan.
		/// </summary>
		public static void Sync(this FigureComponent self, Player player)
		{
			self.Datas[player.Guid] = player.Figure.GetDData();
			self.SetSyncDirty(player.Guid);
		}

		/// <summary>
		/// 刷新缓存。
		/// 本服在线玩家直接同步；否则从 Redis 读取。
		/// </summary>
		public static async ETTask Refresh(this FigureComponent self, string guid)
		{
			// An online player's figure is taken straight from memory, which also queues it for
			// any subscribed peer.
			if (PlayerComponent.Instance.Get(guid) is Player player)
			{
				Sync(self, player);
				return;
			}
			// LoadFromRedisAsync writes only when the guid is not cached yet, so an offline guid
			// that already has an entry keeps its current value.
			await LoadFromRedisAsync(self, guid);
		}

		/// <summary>
		/// 通用强刷：按 guid 归属分桶后并发刷新。
		/// </summary>
		public static async ETTask RefreshLatestAsync(this FigureComponent self, IEnumerable<string> guids)
		{
			// Same routing as AssureLoaded, but without the validity check, so every non-empty
			// guid is requested again.
			if (guids == null) return;

			List<string> zoneGuids = null;
			List<string> areaGuids = null;
			var crossServer = App.Config.CrossServer;

			// One MultiTask gathers the local loads and the two remote batches, so they run
			// concurrently and are awaited together.
			using var task = MultiTask.Create();
			foreach (var guid in guids)
			{
				if (string.IsNullOrEmpty(guid)) continue;
				// The owning app id is read from the guid itself; a guid of this app never leaves
				// the server.
				var appId = RadixHelper.AppId(guid);
				if (appId == App.AppId)
				{
					AssureLocalLoaded(self, guid, task);
					continue;
				}
				// Ids in App.Config.CrossServer are served by the zone (request 9028); every other
				// foreign id goes to the area (request 10029).
				if (crossServer.Contains(appId))
				{
					(zoneGuids ??= new List<string>()).Add(guid);
					continue;
				}
				(areaGuids ??= new List<string>()).Add(guid);
			}
			if (zoneGuids != null) task.Add(RefreshLatestFromZoneAsync(self, zoneGuids));
			if (areaGuids != null) task.Add(RefreshLatestFromAreaAsync(self, areaGuids));
			await task.Run();
		}

		/// <summary>
		/// 通用单个强刷。
		/// </summary>
		public static async ETTask RefreshLatestAsync(this FigureComponent self, string guid)
		{
			// Single-guid form of the routing above. A local guid that is already cached is left
			// as is, because AssureLocalLoaded returns at once in that case.
			if (string.IsNullOrEmpty(guid)) return;

			var appId = RadixHelper.AppId(guid);
			if (appId == App.AppId)
			{
				await AssureLocalLoaded(self, guid);
				return;
			}
			if (App.Config.CrossServer.Contains(appId))
			{
				await RefreshLatestFromZoneAsync(self, guid);
				return;
			}
			await RefreshLatestFromAreaAsync(self, guid);
		}

		#region Resolve 批量写回（IList 显式重载）

		/// <summary>
		/// List helper: loads any missing figures, then writes the icon value ("ic") into Model and
		/// the name ("n") into each member. Members with no figure are left unchanged.
		/// </summary>
		public static async ETTask ResolveAsync(this FigureComponent self, IList<RoleModelInfo> members)
		{
			if (members == null || members.Count == 0) return;
			await self.ResolveAsync(members, v => v.Guid, (v, figure) =>
			{
				v.Model = figure.QueryInt("ic");
				v.Name = figure.QueryString("n");
			});
		}

		/// <summary>
		/// Copies icon, dist, frame, title, max power and name from each member's figure; members
		/// with no figure keep their current values.
		/// </summary>
		public static async ETTask ResolveAsync(this FigureComponent self, IList<RoleFigureInfo> members)
		{
			if (members == null || members.Count == 0) return;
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
		/// 单人写回 RoleModelInfo.Model + Name
		/// </summary>
		public static async ETTask ResolveAsync(this FigureComponent self, RoleModelInfo member)
		{
			// Empty guids are skipped without any lookup.
			if (string.IsNullOrEmpty(member.Guid)) return;
			if (await self.GetAsync(member.Guid) is DData figure)
			{
				member.Model = figure.QueryInt("ic");
				member.Name = figure.QueryString("n");
			}
		}

		/// <summary>
		/// 单人写回 RoleFigureInfo 全量字段
		/// </summary>
		public static async ETTask ResolveAsync(this FigureComponent self, RoleFigureInfo member)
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
		/// 通用批量写回：调用方提供 selector / resolver。
		/// 只对缓存中取到 figure 的项调用 resolver。
		/// </summary>
		public static async ETTask ResolveAsync<TSource>(this FigureComponent self, IEnumerable<TSource> source, Func<TSource, string> selector, Action<TSource, DData> resolver)
		{
			// selector runs once for each item inside AssureLoaded and again in the loop below, so
			// it must return the same guid each time it is called.
			await self.AssureLoaded(source.Select(selector!));
			foreach (var v in source)
			{
				var guid = selector(v);
				// Items whose guid is empty, or that are still not cached after loading (a failed
				// request or an unknown player), are never passed to resolver.
				if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
					resolver(v, figure);
			}
		}

		public static async ETTask ResolveAsync<TSource, TArg>(this FigureComponent self, IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TSource, DData> resolver, TArg arg)
		{
			await self.AssureLoaded(source.Select(selector!));
			foreach (var v in source)
			{
				var guid = selector(v);
				if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
					resolver(arg, v, figure);
			}
		}

		public static async ETTask ResolveAsync<TSource, TArg, TArg2>(this FigureComponent self, IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TArg2, TSource, DData> resolver, TArg arg, TArg2 arg2)
		{
			await self.AssureLoaded(source.Select(selector!));
			foreach (var v in source)
			{
				var guid = selector(v);
				if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
					resolver(arg, arg2, v, figure);
			}
		}

		/// <summary>
		/// guid 粒度批量写回
		/// </summary>
		public static async ETTask ResolveAsync<TArg>(this FigureComponent self, IEnumerable<string> guids, Action<TArg, string, DData> resolver, TArg arg)
		{
			// guids is enumerated twice, once to load and once to resolve, so a lazy sequence is
			// evaluated twice.
			await self.AssureLoaded(guids);
			foreach (var guid in guids)
			{
				if (self.Datas.TryGetValue(guid, out var figure))
					resolver(arg, guid, figure);
			}
		}

		public static async ETTask ResolveAsync<TArg, TArg2>(this FigureComponent self, IEnumerable<string> guids, Action<TArg, TArg2, string, DData> resolver, TArg arg, TArg2 arg2)
		{
			await self.AssureLoaded(guids);
			foreach (var guid in guids)
			{
				if (self.Datas.TryGetValue(guid, out var figure))
					resolver(arg, arg2, guid, figure);
			}
		}

		/// <summary>
		/// 单人写回自定义 receiver（n/ic/hf）
		/// </summary>
		public static async ETTask ResolveAsync<T>(this FigureComponent self, string guid, T receiver, Action<T, string, int, int> resolver)
		{
			// Passes name, icon and frame to resolver in that order, and only when a non-null
			// figure is cached after loading.
			await self.AssureLoaded(guid);
			if (self.Datas.TryGetValue(guid, out var figure) && figure != null)
				resolver(receiver, figure.QueryString("n"), figure.QueryInt("ic"), figure.QueryInt("hf"));
		}

        #endregion

        #region Resolve 强刷版（业务显式调用）

		/// <summary>
		/// 批量写回（强刷）
		/// </summary>
		public static async ETTask ResolveLatestAsync(this FigureComponent self, IList<RoleModelInfo> members)
		{
			// The forced counterparts below mirror the cached ResolveAsync overloads field for
			// field, but they re-request every guid through RefreshLatestAsync or GetLatestAsync
			// before writing.
			if (members == null || members.Count == 0) return;
			await self.ResolveLatestAsync(members, v => v.Guid, (v, figure) =>
			{
				v.Model = figure.QueryInt("ic");
				v.Name = figure.QueryString("n");
			});
		}

		public static async ETTask ResolveLatestAsync(this FigureComponent self, IList<RoleFigureInfo> members)
		{
			if (members == null || members.Count == 0) return;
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

		/// <summary>
		/// 单人强刷写回 RoleModelInfo.Model + Name
		/// </summary>
		public static async ETTask ResolveLatestAsync(this FigureComponent self, RoleModelInfo member)
		{
			if (string.IsNullOrEmpty(member.Guid)) return;
			if (await self.GetLatestAsync(member.Guid) is DData figure)
			{
				member.Model = figure.QueryInt("ic");
				member.Name = figure.QueryString("n");
			}
		}

		/// <summary>
		/// 单人强刷写回 RoleFigureInfo 全量字段
		/// </summary>
		public static async ETTask ResolveLatestAsync(this FigureComponent self, RoleFigureInfo member)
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
		/// 通用强刷批量写回
		/// </summary>
		public static async ETTask ResolveLatestAsync<TSource>(this FigureComponent self, IEnumerable<TSource> source, Func<TSource, string> selector, Action<TSource, DData> resolver)
		{
            // Forced refresh first; the loop then reads whatever is cached, which after a failed
            // request is the previous entry, if there is one.
            await self.RefreshLatestAsync(source.Select(selector!));
			foreach (var v in source)
			{
				var guid = selector(v);
				if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
					resolver(v, figure);
			}
		}

		public static async ETTask ResolveLatestAsync<TSource, TArg>(this FigureComponent self, IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TSource, DData> resolver, TArg arg)
		{
            await self.RefreshLatestAsync(source.Select(selector!));
			foreach (var v in source)
			{
				var guid = selector(v);
				if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
					resolver(arg, v, figure);
			}
		}

		public static async ETTask ResolveLatestAsync<TSource, TArg, TArg2>(this FigureComponent self, IEnumerable<TSource> source, Func<TSource, string> selector, Action<TArg, TArg2, TSource, DData> resolver, TArg arg, TArg2 arg2)
		{
            await self.RefreshLatestAsync(source.Select(selector!));
			foreach (var v in source)
			{
				var guid = selector(v);
				if (!string.IsNullOrEmpty(guid) && self.Datas.TryGetValue(guid, out var figure))
					resolver(arg, arg2, v, figure);
			}
		}

		/// <summary>
		/// guid 粒度批量强刷
		/// </summary>
		public static async ETTask ResolveLatestAsync<TArg>(this FigureComponent self, IEnumerable<string> guids, Action<TArg, string, DData> resolver, TArg arg)
		{
            await self.RefreshLatestAsync(guids);
			foreach (var guid in guids)
			{
				if (self.Datas.TryGetValue(guid, out var figure))
					resolver(arg, guid, figure);
			}
		}

		public static async ETTask ResolveLatestAsync<TArg, TArg2>(this FigureComponent self, IEnumerable<string> guids, Action<TArg, TArg2, string, DData> resolver, TArg arg, TArg2 arg2)
		{
            await self.RefreshLatestAsync(guids);
			foreach (var guid in guids)
			{
				if (self.Datas.TryGetValue(guid, out var figure))
					resolver(arg, arg2, guid, figure);
			}
		}

		/// <summary>
		/// 单人强刷写回自定义 receiver（n/ic/hf）
		/// </summary>
		public static async ETTask ResolveLatestAsync<T>(this FigureComponent self, string guid, T receiver, Action<T, string, int, int> resolver)
		{
			// GetLatestAsync returns null for an empty guid, so resolver is not called in that
			// case.
			if (await self.GetLatestAsync(guid) is DData figure && figure != null)
				resolver(receiver, figure.QueryString("n"), figure.QueryInt("ic"), figure.QueryInt("hf"));
		}

		#endregion

		#region Get（带自动加载）

		/// <summary>
		/// Loads the guid if it is missing or stale, then returns the cached figure, or null if
		/// loading produced nothing.
		/// </summary>
		public static async ETTask<DData> GetAsync(this FigureComponent self, string guid)
		{
			await self.AssureLoaded(guid);
			if (self.Datas.TryGetValue(guid, out var data))
				return data;
			return null;
		}

		/// <summary>
		/// 手动强刷 figure，无论是否已有缓存都重新请求/读取，并在成功时覆盖旧值。
		/// </summary>
		public static async ETTask<DData> GetLatestAsync(this FigureComponent self, string guid)
		{
			// Empty guids are rejected here because RefreshLatestAsync would otherwise return
			// without doing anything and the lookup below would follow.
			if (string.IsNullOrEmpty(guid))
				return null;

			// Refresh failures only log an error, so the lookup can still return an older cached
			// figure.
			await self.RefreshLatestAsync(guid);
			if (self.Datas.TryGetValue(guid, out var data))
				return data;
			return null;
		}

		/// <summary>
		/// Fills result with guid → figure for every guid that is cached after loading; guids that
		/// were not found are simply absent from result.
		/// </summary>
		private static async ETTask GetAsync(this FigureComponent self, DData result, IEnumerable<string> guids)
		{
			await self.AssureLoaded(guids);
			foreach (var guid in guids)
			{
				if (self.Datas.TryGetValue(guid, out var datas))
					result.Set(guid, datas);
			}
		}

		/// <summary>
		/// Forced variant of the fill above, used by the REFRESH_LATEST handlers.
		/// </summary>
		private static async ETTask GetLatestAsync(this FigureComponent self, DData result, IEnumerable<string> guids)
		{
			await self.RefreshLatestAsync(guids);
			foreach (var guid in guids)
			{
				if (self.Datas.TryGetValue(guid, out var datas))
					result.Set(guid, datas);
			}
		}

		public static async ETTask<string> GetNameAsync(this FigureComponent self, string guid)
		{
			await self.AssureLoaded(guid);

			if (self.Datas.TryGetValue(guid, out var figure))
				return figure.QueryString("n");
			return null;
		}

		public static async ETTask<int> GetLevelAsync(this FigureComponent self, string guid)
		{
			await self.AssureLoaded(guid);

			if (self.Datas.TryGetValue(guid, out var figure))
				return figure.QueryInt("lv");
			return 0;
		}

		public static async ETTask<int> GetIconAsync(this FigureComponent self, string guid)
		{
			await self.AssureLoaded(guid);

			if (self.Datas.TryGetValue(guid, out var figure))
				return figure.QueryInt("ic");
			// Uncached fallback icon for the loading getter; the cache-only GetIcon returns 0
			// instead.
			return 30001;
		}

		public static async ETTask<int> GetFrameAsync(this FigureComponent self, string guid)
		{
			await self.AssureLoaded(guid);

			if (self.Datas.TryGetValue(guid, out var figure))
				return figure.QueryInt("hf");
			// Uncached fallback frame for the loading getter; the cache-only GetFrame returns 0
			// instead.
			return 36001;
		}

		#endregion

		#region Get（仅从缓存读，不会自动加载）

		/// <summary>
		/// Cache-only lookup: it never loads and never checks age, so it may return an area entry
		/// past AreaExpiredTime until Scan evicts it.
		/// </summary>
		public static DData Get(this FigureComponent self, string guid)
		{
			if (self.Datas.TryGetValue(guid, out var data))
				return data;
			return null;
		}

		public static string GetName(this FigureComponent self, string guid)
		{
			var data = self.Get(guid);
			return data?.QueryString("n");
		}

		public static int GetIcon(this FigureComponent self, string guid)
		{
			var data = self.Get(guid);
			return data?.QueryInt("ic") ?? 0;
		}

		public static int GetFrame(this FigureComponent self, string guid)
		{
			var data = self.Get(guid);
			return data?.QueryInt("hf") ?? 0;
		}

		public static int GetLevel(this FigureComponent self, string guid)
		{
			var data = self.Get(guid);
			return data?.QueryInt("lv") ?? 0;
		}

        public static long GetMaxPower(this FigureComponent self, string guid)
        {
            var data = self.Get(guid);
            return data?.QueryLong("mpw") ?? 0;
        }

        #endregion

        #region Load/Refresh（加载数据）

        /// <summary>
        /// Queues a guid for the next Scan only on the sides that subscribed to it; a guid that no
        /// one listens to is ignored.
        /// </summary>
        public static void SetSyncDirty(this FigureComponent self, string guid)
		{
			if (self.Sync2Zone.Contains(guid))
				self.Sync2ZoneDirty.Add(guid);
			if (self.Sync2Area.Contains(guid))
				self.Sync2AreaDirty.Add(guid);
		}

		/// <summary>
		/// Starts a local load for each guid on one shared task and awaits them all together.
		/// </summary>
		public static async ETTask AssureLocalLoaded(this FigureComponent self, IEnumerable<string> guids)
		{
			using var task = MultiTask.Create();
			foreach (var guid in guids)
			{
				AssureLocalLoaded(self, guid, task);
			}
			await task.Run();
		}

		/// <summary>
		/// Batch forced refresh from the zone. On success each returned figure overwrites the cache
		/// and is tagged as zone data.
		/// </summary>
		private static async ETTask RefreshLatestFromZoneAsync(this FigureComponent self, IList<string> guids)
		{
			if (await Api.Zone.SendDefaultZone(9028, new DData("list", guids)) is DData result && ErrType.IsSuccess(result))
			{
				ApplyLatestResult(self, result, FigureCacheSource.Zone);
				return;
			}

			// On failure the cache is left untouched; the log records the batch size and at most
			// the first ten guids.
			Log.Error($"刷新战区玩家最新外观数据失败，count:{guids.Count}，sample:{string.Join(",", guids.Take(10))}");
		}

		private static async ETTask RefreshLatestFromZoneAsync(this FigureComponent self, string guid)
		{
			if (await Api.Zone.SendDefaultZone(9028, new DData("guid", guid)) is DData result && ErrType.IsSuccess(result))
			{
				ApplyLatestResult(self, result, FigureCacheSource.Zone);
				return;
			}

			Log.Error($"刷新战区玩家最新外观数据失败，guid:{guid}");
		}

		/// <summary>
		/// Batch forced refresh from the area. Returned figures are time-stamped, which restarts
		/// their expiry windows.
		/// </summary>
		private static async ETTask RefreshLatestFromAreaAsync(this FigureComponent self, IList<string> guids)
		{
			if (await Api.Area.SendArea(10029, new DData("list", guids)) is DData result && ErrType.IsSuccess(result))
			{
				ApplyLatestResult(self, result, FigureCacheSource.Area);
				return;
			}

			Log.Error($"刷新区域玩家最新外观数据失败，count:{guids.Count}，sample:{string.Join(",", guids.Take(10))}");
		}

		private static async ETTask RefreshLatestFromAreaAsync(this FigureComponent self, string guid)
		{
			if (await Api.Area.SendArea(10029, new DData("guid", guid)) is DData result && ErrType.IsSuccess(result))
			{
				ApplyLatestResult(self, result, FigureCacheSource.Area);
				return;
			}

			Log.Error($"刷新区域玩家最新外观数据失败，guid:{guid}");
		}

		/// <summary>
		/// Writes every non-empty figure in a success reply into the cache and tags its source.
		/// Guids missing from the reply keep any entry they already had.
		/// </summary>
		private static void ApplyLatestResult(this FigureComponent self, DData result, FigureCacheSource source)
		{
			int now = DateMgr.Game.Now;
			foreach (var pair in result)
			{
				// Reply values that are not DData, and empty figures, are skipped, so only real
				// figures reach the cache.
				if (pair.Value is not DData data || data.Count == 0) continue;
				self.Datas[pair.Key] = data;
				switch (source)
				{
					case FigureCacheSource.Zone:
						self.ZoneDatas.Add(pair.Key);
						break;
					case FigureCacheSource.Area:
						// Overwriting the timestamp makes a refreshed area entry count as fresh
						// again in IsValid.
						self.AreaDatas[pair.Key] = now;
						break;
				}
			}
		}

		/// <summary>
		/// For a guid of this server: any cached entry is kept as is, and otherwise one area
		/// refresh is requested.
		/// </summary>
		private static async ETTask AssureLocalLoaded(this FigureComponent self, string guid)
		{
			if (self.Datas.ContainsKey(guid)) return;
			await self.RefreshLatestFromAreaAsync(guid);
		}

		/// <summary>
		/// An entry is valid when it is cached and either has no area timestamp or is younger than
		/// AreaExpiredTime. Zone, Redis and local-player entries never age out here; they leave
		/// only through MSG_CS2G_DIRTY_FIGURES, the Reset methods or an overwrite.
		/// </summary>
		private static bool IsValid(this FigureComponent self, string guid, long now)
		{
			if (!self.Datas.ContainsKey(guid))
				return false;
			// Example: an entry stamped at 1000 is valid at 1044 and invalid from 1045.
			if (self.AreaDatas.ContainsKey(guid) && now - self.AreaDatas[guid] >= AreaExpiredTime)
				return false;
			return true;
		}

		/// <summary>
		/// Batch load of only those guids that are missing or stale, routed the same way as
		/// RefreshLatestAsync. Remote guids are not requested directly but awaited through the
		/// component's shared Task.
		/// </summary>
		private static async ETTask AssureLoaded(this FigureComponent self, IEnumerable<string> guids)
		{
			using var task = MultiTask.Create();

			List<string> zoneGuids = null;
			List<string> areaGuids = null;
			int now = DateMgr.Game.Now;
			var crossServer = App.Config.CrossServer;
			foreach (var guid in guids)
			{
				// A single timestamp is taken before the loop so every guid in the batch is judged
				// against the same time.
				if (string.IsNullOrEmpty(guid) || self.IsValid(guid, now))
					continue;
				var appId = RadixHelper.AppId(guid);
				if (appId == App.AppId)
				{
					AssureLocalLoaded(self, guid, task);
					continue;
				}
				if (crossServer.Contains(appId))
				{
					(zoneGuids ??= new List<string>()).Add(guid);
					continue;
				}
				(areaGuids ??= new List<string>()).Add(guid);
			}

			// Zone and area guids are kept in separate lists because LoadFigures routes a whole
			// list by its first guid.
			if (zoneGuids != null) task.Add(self.Task.Wait(zoneGuids));
			if (areaGuids != null) task.Add(self.Task.Wait(areaGuids));

			await task.Run();
		}

		private static async ETTask AssureLoaded(this FigureComponent self, string guid)
		{
			if (self.IsValid(guid, DateMgr.Game.Now))
				return;
			// An online player is synced from memory rather than loaded, which also refreshes any
			// subscribed peer on the next Scan.
			if (PlayerComponent.Instance.Get(guid) is Player player)
			{
				Sync(self, player);
				return;
			}
			// Routed as the batch is: this server's from its own store, the others' by the shared load (LoadFigures).
			await self.AssureLoaded(new[] { guid });
		}

		/// <summary>
		/// Chooses zone or area for the whole list from the first guid's app id. The list must be
		/// non-empty, and every guid in it must share that routing.
		/// </summary>
		private static void LoadFigures(this FigureComponent self, List<string> guids)
		{
			var appId = RadixHelper.AppId(guids[0]);
			if (App.Config.CrossServer.Contains(appId))
				self.LoadFromZonesAsync(guids).Coroutine();
			else
				self.LoadFromAreasAsync(guids).Coroutine();
		}

		/// <summary>
		/// Single-guid loader: this server's guids are read from Redis, cross-server ids from the
		/// zone (9002), and the rest from the area (10004).
		/// </summary>
		private static ETTask LoadFigureAsync(this FigureComponent self, string guid)
		{
			var appId = RadixHelper.AppId(guid);
			if (appId == App.AppId)
				return self.LoadFromRedisAsync(guid);
			if (App.Config.CrossServer.Contains(appId))   
				return self.LoadFromZoneAsync(guid);
			return self.LoadFromAreaAsync(guid);
		}

		/// <summary>
		/// Reads the figure stored under the guid's "fi" Redis key. Entries loaded this way carry
		/// no zone or area tag, so they never expire and are never evicted.
		/// </summary>
		private static async ETTask LoadFromRedisAsync(this FigureComponent self, string guid)
		{
			string figKey = RedisConst.GenerateKey(guid, "fi");

			// The ContainsKey check comes after the await, so a figure cached by another path
			// during the read is not overwritten.
			if (await Redis.USER.LoadDDataAsync(figKey) is DData figure && !self.Datas.ContainsKey(guid) && figure.Count > 0)
			{
				self.Datas[guid] = figure;
			}
		}

		/// <summary>
		/// Batch zone load (request 9002). Figures are stored as zone data with no timestamp.
		/// </summary>
		private static async ETVoid LoadFromZonesAsync(this FigureComponent self, List<string> guids)
		{
			if (await Api.Zone.SendDefaultZone(9002, new DData("list", guids)) is DData result && ErrType.IsSuccess(result))
			{
				foreach (var pair in result)
				{
					if (pair.Value is not DData data || data.Count == 0) continue;
					self.Datas[pair.Key] = data;
					self.ZoneDatas.Add(pair.Key);
				}
			}
			// Reached on both success and failure, so completion is signalled for these guids
			// whether or not any figures were returned.
			self.Task.SetResult(guids);
		}

		/// <summary>
		/// Batch area load (request 10004). Each figure is stamped with the time it was received.
		/// </summary>
		private static async ETVoid LoadFromAreasAsync(this FigureComponent self, List<string> guids)
		{
			if (await Api.Area.SendArea(10004, new DData("list", guids)) is DData result && ErrType.IsSuccess(result))
			{
				int now = DateMgr.Game.Now;
				foreach (var pair in result)
				{
					if (pair.Value is not DData data || data.Count == 0) continue;
					self.Datas[pair.Key] = data;
					self.AreaDatas[pair.Key] = now;
				}
			}
			self.Task.SetResult(guids);
		}

		/// <summary>
		/// Single-guid zone load; only a non-empty figure stored under that guid in the reply is
		/// cached.
		/// </summary>
		private static async ETTask LoadFromZoneAsync(this FigureComponent self, string guid)
		{
			if (await Api.Zone.SendDefaultZone(9002, new DData("guid", guid)) is DData result && ErrType.IsSuccess(result))
			{
				if (result.QueryData(guid) is DData data && data.Count > 0)
				{
					self.Datas[guid] = data;
					self.ZoneDatas.Add(guid);
				}
			}
		}

		private static async ETTask LoadFromAreaAsync(this FigureComponent self, string guid)
		{
			if (await Api.Area.SendArea(10004, new DData("guid", guid)) is DData result && ErrType.IsSuccess(result))
			{
				if (result.QueryData(guid) is DData data && data.Count > 0)
				{
					self.Datas[guid] = data;
					self.AreaDatas[guid] = DateMgr.Game.Now;
				}
			}
		}

		#endregion

		#region Handle Cross

		/// <summary>
		/// Zone request for figures: answers either a single "guid" or a "list" from the cache,
		/// loading when needed, and subscribes the zone to later changes. If neither is present it
		/// returns ResponseUtil.Success.
		/// </summary>
		public static async ETTask<DData> CMD_CS2G_LOAD_FIGURES(this FigureComponent self, DData args)
		{
			if (args.QueryString("guid") is string guid && !string.IsNullOrEmpty(guid))
			{
				var result = new DData(1);
				if (await self.GetAsync(guid) is DData data)
				{
					result.Set(guid, data);
					// In the single-guid case only a guid that was found is subscribed, while the
					// list branch subscribes every requested guid, found or not.
					self.Sync2Zone.Add(guid);
				}
				return result;
				
			}

			if (args.QueryStringList("list") is List<string> list)
			{
				var result = new DData(list.Count);
                await self.GetAsync(result, list);
				self.Sync2Zone.UnionWith(list);
				return result;
			}
			return ResponseUtil.Success;
		}

		/// <summary>
		/// Same as CMD_CS2G_LOAD_FIGURES, but every guid is re-requested before the reply is built.
		/// </summary>
		public static async ETTask<DData> CMD_CS2G_REFRESH_LATEST_FIGURES(this FigureComponent self, DData args)
		{
			if (args.QueryString("guid") is string guid && !string.IsNullOrEmpty(guid))
			{
				var result = new DData(1);
				if (await self.GetLatestAsync(guid) is DData data)
				{
					result.Set(guid, data);
					self.Sync2Zone.Add(guid);
				}
				return result;
			}

			if (args.QueryStringList("list") is List<string> list)
			{
				var result = new DData(list.Count);
				await self.GetLatestAsync(result, list);
				self.Sync2Zone.UnionWith(list);
				return result;
			}
			return ResponseUtil.Success;
		}

		/// <summary>
		/// Subscribes the zone to the listed guids without sending any data back now; their changes
		/// arrive with later Scan pushes.
		/// </summary>
		public static async ETTask MSG_CS2G_LISTEN_FIGURES(this FigureComponent self, DData args)
		{
			if (args.QueryStringList("list") is List<string> list)
			{
				self.Sync2Zone.UnionWith(list);
			}
		}

		/// <summary>
		/// The zone reports changed figures. Only entries that came from the zone are dropped, so
		/// the next read loads them again; local, Redis and area entries are kept.
		/// </summary>
		public static async ETTask MSG_CS2G_DIRTY_FIGURES(this FigureComponent self, DData args)
		{
			if (args.QueryStringList("list") is List<string> list)
			{
				foreach(var guid in list)
				{
					if (self.ZoneDatas.Remove(guid))
						self.Datas.Remove(guid);
				}
			}
		}

		#endregion

		#region Handle Area

		/// <summary>
		/// Area counterpart of CMD_CS2G_LOAD_FIGURES, which subscribes through Sync2Area instead.
		/// </summary>
		public static async ETTask<DData> CMD_AS2G_LOAD_FIGURES(this FigureComponent self, DData args)
		{
			if (args.QueryString("guid") is string guid && !string.IsNullOrEmpty(guid))
			{
				var result = new DData(1);
				if (await self.GetAsync(guid) is DData data)
				{
					result.Set(guid, data);
					self.Sync2Area.Add(guid);
				}
				return result;
			}

			if (args.QueryStringList("list") is List<string> list)
			{
				var result = new DData(list.Count);
                await self.GetAsync(result, list);
				self.Sync2Area.UnionWith(list);
				return result;
			}
			return ResponseUtil.Success;
		}

		/// <summary>
		/// Area counterpart of CMD_CS2G_REFRESH_LATEST_FIGURES, which subscribes through Sync2Area.
		/// </summary>
		public static async ETTask<DData> CMD_AS2G_REFRESH_LATEST_FIGURES(this FigureComponent self, DData args)
		{
			if (args.QueryString("guid") is string guid && !string.IsNullOrEmpty(guid))
			{
				var result = new DData(1);
				if (await self.GetLatestAsync(guid) is DData data)
				{
					result.Set(guid, data);
					self.Sync2Area.Add(guid);
				}
				return result;
			}

			if (args.QueryStringList("list") is List<string> list)
			{
				var result = new DData(list.Count);
				await self.GetLatestAsync(result, list);
				self.Sync2Area.UnionWith(list);
				return result;
			}
			return ResponseUtil.Success;
		}

		/// <summary>
		/// Subscribes the area to the listed guids so that later changes reach it through Scan.
		/// </summary>
		public static async ETTask MSG_AS2G_LISTEN_FIGURES(this FigureComponent self, DData args)
		{
			if (args.QueryStringList("list") is List<string> list)
			{
				self.Sync2Area.UnionWith(list);
			}
		}

        #endregion


    }
}

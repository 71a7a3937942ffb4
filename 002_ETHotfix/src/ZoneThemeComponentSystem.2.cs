/*
 * Extension methods for ZoneThemeComponent that build its theme modules and per-theme handlers,
 * drive their lifecycle, route cross-server requests to the matching handler, and settle theme
 * rankings. Awake creates an instance of each type returned for IZoneThemeModule, keyed by Name,
 * then LoadHandlers rebuilds Handlers from the themes config; Ready starts the handlers and Unload
 * saves all modules concurrently. Ranking settlement pages through the rank service 800 records at
 * a time and can shift ranks after a score threshold. It groups records by the app id in each guid
 * and sends each game server its own list. The CMD_ and MSG_ methods read ids from a DData
 * argument and delegate to the handler found by GetHandler<T>.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
	public static partial class ZoneThemeComponentSystem
	{
		/// <summary>
		/// Page size for rank queries; a page shorter than this ends the paging loops.
		/// </summary>
		private const int PER_QUERY_COUNT = 800;

		/// <summary>
		/// Creates one module instance per returned type and keys it by the module's Name, then
		/// builds the theme handlers.
		/// </summary>
		public static void Awake(this ZoneThemeComponent self)
		{
			foreach(var t in ThemeModule.GetTypes(typeof(IZoneThemeModule)))
			{
				var module = Activator.CreateInstance(t) as ThemeModule;
				self.Modules.Add(module.Name, module);
			}

			self.LoadHandlers();
		}

		/// <summary>
		/// Rebuilds Handlers from scratch: existing handlers are disposed and removed first, so a
		/// second call leaves no stale handlers behind.
		/// </summary>
		private static void LoadHandlers(this ZoneThemeComponent self)
		{
			foreach(var handler in self.Handlers.Values)
			{
				handler.Dispose();
			}
			self.Handlers.Clear();

			// Maps each handler type's simple name to its type; two handler types sharing a name
			// make Dictionary.Add throw.
			var subclasses = new Dictionary<string, Type>();
			foreach(var type in Game.EventSystem.GetSubclass(typeof(IZoneThemeHandler)))
			{
				subclasses.Add(type.Name, type);
			}

			foreach(var theme in ThemesConfigCategory.Instance.Values)
			{
				var handlerClz = theme.Theme.ZoneHandler;
				// Themes with no ZoneHandler configured get no handler, so GetHandler finds
				// nothing for their id.
				if(string.IsNullOrEmpty(handlerClz))
				{
					continue;
				}
				// The configured ZoneHandler must equal a handler type's simple name; an unknown
				// name makes the dictionary indexer throw KeyNotFoundException.
				var handler = Activator.CreateInstance(subclasses[handlerClz]) as AZoneThemeHandler;
				// The handler is registered under the theme's config id before Initialize runs on
				// it.
				self.Handlers.Add(theme.Id, (IZoneThemeHandler)handler);
				handler.Initialize(theme);
			}
		}

		/// <summary>
		/// Passes true to each handler's Start, while Reload passes false.
		/// </summary>
		private static void Start(this ZoneThemeComponent self)
		{
			foreach(var handler in self.Handlers.Values)
			{
				handler.Start(true);
			}
		}

		private static void Reload(this ZoneThemeComponent self)
		{
			foreach(var handler in self.Handlers.Values)
			{
				handler.Start(false);
			}
		}

		public static async ETTask Init(this ZoneThemeComponent self)
		{
			await self.Restore();
		}

		/// <summary>
		/// Starts SaveAsync(false) on every module at once and completes only when all of them have
		/// finished.
		/// </summary>
		public static async ETTask Unload(this ZoneThemeComponent self)
		{
			using(var task = MultiTask.Create())
			{
				foreach(var theme in self.Modules.Values)
				{
					task.Add(theme.SaveAsync(false));
				}
				await task.Run();
			}
		}

		/// <summary>
		/// 准备开始
		/// </summary>
		public static void Ready(this ZoneThemeComponent self)
		{
			self.Start();
		}

		/// <summary>
		/// Synchronous counterpart to Unload: saves the modules one after another.
		/// </summary>
		private static void Scan(this ZoneThemeComponent self)
		{
			foreach(var theme in self.Modules.Values)
			{
				theme.Save();
			}
		}

		/// <summary>
		/// A positive id resets only that theme's handler; zero or a negative id resets every
		/// handler.
		/// </summary>
		public static void Reset(this ZoneThemeComponent self, int id = 0)
		{
			if(id > 0)
			{
				self.GetHandler(id).Reset();
				return;
			}

			foreach(var theme in self.Handlers.Values)
			{
				theme.Reset();
			}
		}

		public static IZoneThemeHandler GetHandler(this ZoneThemeComponent self, int id)
		{
			return self.Handlers.GetValue(id);
		}

		/// <summary>
		/// Returns default, which is null for reference types, when the id has no handler or its
		/// handler is not a T, because the is-pattern fails in both cases.
		/// </summary>
		public static T GetHandler<T>(this ZoneThemeComponent self, int id) where T : IZoneThemeHandler
		{
			return self.Handlers.GetValue(id) is T handler ? handler : default;
		}

		public static ThemeModule GetModule(this ZoneThemeComponent self, string type)
		{
			return self.Modules.GetValue(type);
		}

        #region 功能

        /// <summary>
        /// Calls to this method are dropped unless the DEBUG symbol is defined where they are made.
        /// </summary>
        [Conditional("DEBUG")]
		public static void Debug_Clear(this ZoneThemeComponent self)
		{
			foreach(var theme in self.Modules.Values)
			{
				theme.Clear();
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ETTask<RankRecord[]> QueryRankRecordsAsync(this ZoneThemeComponent self, int themeId, int from, int count, long rankDate)
		{
			return Api.Rank.QueryRecordsAsync(1999, themeId, from, count, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ETTask<RankMember[]> QueryRankMembersAsync(this ZoneThemeComponent self, int themeId, int from, int count, long rankDate)
		{
			return Api.Rank.QueryMembersAsync(1999, themeId, from, count, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ETTask BalanceRank(this ZoneThemeComponent self, int themeId, long rankDate, long time)
		{
			return self.BalanceRank(themeId, rankDate, time, 0);
		}

		/// <summary>
		/// Settles one theme's ranking for every game server: all pages are fetched into dict
		/// first, keyed by app id, then each group is sent to its server concurrently. A positive
		/// threshold shifts ranks as in AddRecordsWithThreshold; zero or less keeps the service's
		/// ranks.
		/// </summary>
		public static async ETTask BalanceRank(this ZoneThemeComponent self, int themeId, long rankDate, long time, int threshold)
		{
			var skip = 0;
			var times = 0;
			var dict = new Dictionary<int, List<RankRecord>>();
			while(true)
			{
				// from is 1-based: with 1700 records the pages start at 1, 801 and 1601, and the
				// third returns 100 records, which ends the loop.
				RankRecord[] records = await QueryRankRecordsAsync(self, themeId, times * PER_QUERY_COUNT + 1, PER_QUERY_COUNT, rankDate);
				if(records != null)
				{
					if(threshold > 0)
					{
						AddRecordsWithThreshold(dict, records, threshold, times, ref skip);
					} else
					{
						AddRecords(dict, records);
					}
				}

				// A null page or a short page ends paging; when the total is an exact multiple of
				// 800, one extra query is made and its result ends the loop.
				if(records == null || records.Length < PER_QUERY_COUNT)
					break;
				times++;
			}

			using(var task = MultiTask.Create())
			{
				foreach(var kv in dict)
				{
					// Groups whose app id matches no configured game server are logged and
					// skipped; the other groups are still settled.
					var dist = App.Config.CrossServer.GetDistById(kv.Key);
					if(dist is null)
					{
						Log.Error($"{nameof(ZoneThemeComponent)}.{nameof(BalanceRank)} of theme {themeId} [{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}] can't find game server {kv.Key}");
						continue;
					}
					task.Add(self.BalanceRank(dist.DistId, themeId, rankDate, time, kv.Value));
				}
				await task.Run();
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ETTask BalanceRank(this ZoneThemeComponent self, int distId, int themeId, long rankDate, long time)
		{
			return self.BalanceRank(distId, themeId, rankDate, time, 0);
		}

		/// <summary>
		/// Settles one game server only. It still pages through the full ranking, so the threshold
		/// shift is decided over all records, but it keeps only records whose guid app id equals
		/// this server's config Id.
		/// </summary>
		public static async ETTask BalanceRank(this ZoneThemeComponent self, int distId, int themeId, long rankDate, long time, int threshold)
		{
			var dist = App.Config.CrossServer.GetDist(distId);
			if(dist is null)
			{
				Log.Error($"{nameof(ZoneThemeComponent)}.{nameof(BalanceRank)} not find dist({distId}) of theme({themeId})");
				return;
			}

			var skip = 0;
			var times = 0;
			var appId = ((AServerConfig)dist).Id;
			var records = new List<RankRecord>();
			while(true)
			{
				RankRecord[] part = await QueryRankRecordsAsync(self, themeId, times * PER_QUERY_COUNT + 1, PER_QUERY_COUNT, rankDate);
				if(part != null)
				{
					if(threshold > 0)
					{
						AddDistRecordsWithThreshold(records, part, appId, threshold, times, ref skip);
					} else
					{
						AddDistRecords(records, part, appId);
					}
				}

				if(part == null || part.Length < PER_QUERY_COUNT)
					break;
				times++;
			}

			await self.BalanceRank(distId, themeId, rankDate, time, records);
		}

		/// <summary>
		/// Sends the collected list to the server as message 7131. An empty list is logged and
		/// nothing is sent. A failed response is only logged, not retried or thrown.
		/// </summary>
		private static async ETTask BalanceRank(this ZoneThemeComponent self, int distId, int themeId, long rankDate, long time, List<RankRecord> records)
		{
			var count = records.Count;
			if(count == 0)
			{
				LogBalance(distId, themeId, rankDate, time, $"跳过，总人数为：{count}");
				return;
			}

			LogBalance(distId, themeId, rankDate, time, $"开始，总人数为：{count}");
			var request = new DData("id", themeId, "date", rankDate, "time", time, "list", records);
			var response = await Api.Zone.SendDist(distId, 7131, request);
			if(ErrType.IsSuccess(response))
			{
				LogBalance(distId, themeId, rankDate, time, "成功");
			} else
			{
				LogBalance(distId, themeId, rankDate, time, $"失败：{response}");
			}
		}

		public static async ETTask MSG_G2CS_THEME_RANK_BALANCE(this ZoneThemeComponent self, DData args)
		{
			var themeId = args.QueryInt("id");
			// The request's score field becomes the threshold; a score of zero means no rank
			// shift.
			var threshold = args.QueryInt("score");
			var rankDate = args.QueryLong("date");
			var time = args.QueryLong("time");
			await self.BalanceRank(themeId, rankDate, time, threshold);
		}

		public static async ETTask<DData> CMD_G2CS_THEME_RALLYMATCH_ROLES(this ZoneThemeComponent self, DData args)
		{
			var handler = self.GetHandler<ZTheme_RallyMatch>(args.QueryInt("id"));
			List<RoleFigureInfo> list = await handler.GetTopListAsync();
			// A null list from the handler means the activity is not open, and the caller gets an
			// Activity_NoOpen error.
			if(list is null)
				return ResponseUtil.CommonError("Activity_NoOpen");

			var response = new DData("list", list);
			return response;
		}

		public static async ETTask<DData> CMD_G2CS_THEME_RALLYMATCH_ROLE(this ZoneThemeComponent self, DData args)
		{
			var handler = self.GetHandler<ZTheme_RallyMatch>(args.QueryInt("id"));
			DData team = await handler.GetTeamAsync(args.QueryInt("rank"));
            
			return team;
		}


		public static async ETTask<DData> CMD_G2CS_THEME_RALLYMATCH_REPLACE(this ZoneThemeComponent self,
			DData args)
		{
			var rank = args.QueryInt("rank");
			var opponent = args.QueryLong("opponent");
			var handler = self.GetHandler<ZTheme_RallyMatch>(args.QueryInt("id"));
			// A non-null string from DefeatOpponent is an error key returned to the caller; null
			// means success.
			var error = handler.DefeatOpponent(args.QueryString("guid"), rank, opponent.UID());
			if(error is not null)
				return ResponseUtil.CommonError(error);

			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_G2CS_THEME_RALLYMATCH_RANK(this ZoneThemeComponent self, DData args)
		{
			var handler = self.GetHandler<ZTheme_RallyMatch>(args.QueryInt("id"));
			var rank = await handler.QueryRankAsync(args.QueryString("guid"));
            
			var response = new DData("rank", rank);
			return response;
		}

		public static async ETTask<DData> CMD_G2CS_THEME_RALLYMATCH_MODEL(this ZoneThemeComponent self, DData args)
		{
			var handler = self.GetHandler<ZTheme_RallyMatch>(args.QueryInt("id"));
			RoleFigureInfo role = await handler.GetTopModelAsync();
			
			var response = new DData("role", role);
			return response;
		}

		public static async ETTask<DData> MSG_G2CS_THEME_BOSS_SYNC_REMOTE(this ZoneThemeComponent self, DData args)
		{
			var handler = self.GetHandler<ZTheme_ThemeBoss>(args.QueryInt("id"));
			handler.SyncRemote(args.QueryInt("dist"));

			DData response = await ResponseUtil.SuccessTask();
			return response;
		}

		public static async ETTask<DData> CMD_G2CS_THEME_BOSS_SYNC_DAMAGE(this ZoneThemeComponent self, DData args)
		{
			var handler = self.GetHandler<ZTheme_ThemeBoss>(args.QueryInt("id"));
			return handler.AddDamage(args.QueryInt("stage"), args.QueryLong("damage"));
		}

		public static async ETTask<DData> CMD_G2CS_THEME_VOIDCLASH_SCORE(this ZoneThemeComponent self, DData args)
		{
			var handler = self.GetHandler<ZTheme_VoidClashBattle>(args.QueryInt("id"));
			var error = handler.ChangerScore(args.QueryString("guid"), args.QueryInt("v"));
			if(error is not null)
				return ResponseUtil.CommonError(error);

			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_G2CS_THEME_VOIDCLASH_QUERY_RANK(this ZoneThemeComponent self, DData args)
		{
			// This lookup reads the handler id from the stype field, not from id.
			var handler = self.GetHandler<ZTheme_VoidClashBattle>(args.QueryInt("stype"));
			DData response = await handler.GetRank(args);

			return response;
		}


		public static async ETTask<DData> CMD_G2CS_THEME_VOIDCLASH_QUERY_SCORE(this ZoneThemeComponent self, DData args)
		{
			var handler = self.GetHandler<ZTheme_VoidClashBattle>(args.QueryInt("id"));
			DData response = await handler.GetPlayerScore(args.QueryString("guid"));

			return response;
		}

		public static async ETTask<DData> CMD_G2CS_ZONE_LUCKY_CODE_EXCHANGE(this ZoneThemeComponent self, DData args)
		{
			ZTheme_LuckyCode handler = self.GetHandler<ZTheme_LuckyCode>(args.QueryInt("id"));
			// A missing handler and a theme that is not open both get the Activity_Expired answer.
			if(handler is null || !handler.IsOpening())
				return ResponseUtil.CommonError("Activity_Expired");

			return handler.CMD_G2CS_ZONE_LUCKY_CODE_EXCHANGE(args);
		}

		public static async ETTask<DData> CMD_G2CS_ZONE_LUCKY_CODE_DISPLAY(this ZoneThemeComponent self, DData args)
		{
			ZTheme_LuckyCode handler = self.GetHandler<ZTheme_LuckyCode>(args.QueryInt("id"));
			if(handler is null || !handler.IsOpening())
				return ResponseUtil.CommonError("Activity_Expired");

			DData response = await handler.CMD_G2CS_ZONE_LUCKY_CODE_DISPLAY(args);

            return response;
		}

		public static async ETTask<DData> CMD_G2CS_ZONE_LUCKY_CODE_BOARD(this ZoneThemeComponent self, DData args)
		{
			ZTheme_LuckyCode handler = self.GetHandler<ZTheme_LuckyCode>(args.QueryInt("id"));
			if(handler is null || !handler.IsOpening())
				return ResponseUtil.CommonError("Activity_Expired");

			DData response = await handler.CMD_G2CS_ZONE_LUCKY_CODE_BOARD(args);

			return response;
		}

		#region CallBack

		// 获取排名函数
		internal static void AddRecords(Dictionary<int, List<RankRecord>> result, RankRecord[] records)
		{
			// Groups each record under the app id taken from its guid and keeps the service's
			// rank.
			foreach(var record in records)
			{
				result.Add(record.Guid.AppId(), record);
			}
		}

		// 获取排名函数
		internal static void AddRecordsWithThreshold(Dictionary<int, List<RankRecord>> result, RankRecord[] records, int threshold, int times, ref int skip)
		{
			// Only the first page (times == 0) is checked, and only its top three records. The
			// first of them scoring below threshold sets skip to 3 minus its index, so it and
			// every later record move past rank 3. For example, ranks 1 to 5 with the second
			// record below threshold give skip 2 and ranks 1, 4, 5, 6, 7. If all three meet the
			// threshold, skip stays 0.
			var cSkip = 0;
			if(times == 0)
			{
				var len = System.Math.Min(3, records.Length);
				for(var i = 0; i < len; i++)
				{
					RankRecord record = records[i];
					if(skip == 0 && record.Score < threshold)
					{
						skip = 3 - cSkip;
					}
					cSkip++;
					record.Rank += skip;
					result.Add(record.Guid.AppId(), record);
				}
			}
			// cSkip counts the records already handled on the first page, so this loop starts
			// after them; on later pages it is 0 and the whole page gets the skip carried in by
			// ref.
			for(var i = cSkip; i < records.Length; i++)
			{
				RankRecord record = records[i];
				record.Rank += skip;
				result.Add(record.Guid.AppId(), record);
			}
		}

		// 获取排名函数
		internal static void AddDistRecords(List<RankRecord> result, RankRecord[] records, int appId)
		{
			foreach(var record in records)
			{
				if(record.Guid.AppId() == appId)
				{
					result.Add(record);
				}
			}
		}

		// 获取排名函数
		internal static void AddDistRecordsWithThreshold(List<RankRecord> result, RankRecord[] records, int appId, int threshold, int times, ref int skip)
		{
			// Same rank shift as AddRecordsWithThreshold, but skip is decided from the top three
			// records of any server, while only records whose guid app id equals appId are added.
			var cSkip = 0;
			if(times == 0)
			{
				var len = System.Math.Min(3, records.Length);
				for(var i = 0; i < len; i++)
				{
					RankRecord record = records[i];
					if(skip == 0 && record.Score < threshold)
					{
						skip = 3 - cSkip;
					}
					cSkip++;
					if(record.Guid.AppId() == appId)
					{
						record.Rank += skip;
						result.Add(record);
					}
				}
			}
			for(var i = cSkip; i < records.Length; i++)
			{
				RankRecord record = records[i];
				if(record.Guid.AppId() == appId)
				{
					record.Rank += skip;
					result.Add(record);
				}	
			}
		}

		/// <summary>
		/// Writes an event log line naming the server and the theme, with rankDate and time both
		/// formatted as yyyyMMddHHmmss.
		/// </summary>
		internal static void LogBalance(int distId, int themeId, long rankDate, long time, string desc)
		{
			Log.Event("跨服活动排行结算", $"区服({distId})活动{themeId}排行结算[{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]{desc}");
		}

		#endregion
		#endregion
	}
}

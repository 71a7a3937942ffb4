/*
 * Sends push notifications to players who are not connected. Device tokens are kept in a Redis
 * hash keyed by guid, and each notification config has its own Redis subscriber hash. The hourly
 * event handles configs flagged Hour: it pushes only to entries whose stored timestamp is due,
 * then deletes them. A daily ChainTimer handles timed configs: nodes are built from OtherTime or
 * Hours, and each node pushes to every offline subscriber of its config. Every push path returns
 * early when App.DebugTrue() is true.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class PushNotificationAwakeSystem : AwakeSystem<PushNotificationComponent>
    {
        public override void Awake(PushNotificationComponent self)
        {
            PushNotificationSystem.Awake(self);
        }
    }

    [ObjectSystem]
    public class PushNotificationLoadSystem : LoadSystem<PushNotificationComponent>
    {
        public override void Load(PushNotificationComponent self)
        {
            PushNotificationSystem.Load(self);
        }
    }

    /// <summary>
    /// 推送通知实现
    /// </summary>
    public static class PushNotificationSystem
    {
        /// <summary>
        /// Redis hash field name, mapping a player guid to that player's device push token.
        /// </summary>
        public const string RolePushToken = "r_token";

        public static void SetToken(this PushNotificationComponent self, string guid, string token)
        {
            Redis.USER.SetHashAsync(RolePushToken, guid, token).Coroutine();
        }

		/// <summary>
		/// 给指定玩家推送消息
		/// </summary>
		public static void PushToRole(this PushNotificationComponent self, Role role, string title, string content)
        {
            if (App.DebugTrue())
                return;

			// The token comes from the role's server profile rather than the r_token hash.
			self.PushNotification(role.SerProfile.FirebaseToken, title, content);
        }

        /// <summary>
        /// 推送消息
        /// </summary>
        public static void PushNotification(this PushNotificationComponent self, string token, string title, string content)
        {
            if (App.DebugTrue())
                return;

			// PN is only created in Awake when Google push is not disabled; otherwise it stays
			// null and this call does nothing.
			self.PN?.Push(token, title, content);
        }

        /// <summary>
        /// 推送消息
        /// </summary>
        public static void PushNotifications(this PushNotificationComponent self, List<string> tokens, string title, string content)
        {
            if (App.DebugTrue())
                return;

			self.PN?.Push(tokens, title, content);
        }

        public static void Awake(this PushNotificationComponent self)
        {
            var settings = App.Options.Settings;
            if (!settings.DisableGooglePush)
            {
				self.PN = new ZKPushNotification();

				self.LoadChainTimer();
			}
        }

        public static void Load(this PushNotificationComponent self)
        {
			// LoadChainTimer disposes any existing timer before building a new one, so repeated
			// loads leave one timer.
			self.LoadChainTimer();
		}

        /// <summary>
        /// 整点
        /// </summary>
        public static async void OnHourEvent(this PushNotificationComponent self)
        {
            if (App.DebugTrue())
                return;

            var cfgs = PushNotificationTextConfigCategory.Instance.GetAll();
            for (int i = 0, t = cfgs.Length; i < t; i++)
            {
                var cfg = (PushNotificationTextConfig)cfgs[i];
                // Configs without Hour are skipped here and are left to the daily timer.
                if (cfg.Hour)
                {
					var users = await Redis.USER.GetHashAllAsync(RedisConst.PUSH_KEY("push_noti", cfg.Id));
					if (users != null && users.Count > 0)
					{
						var now = DateMgr.Game.Now;
						var guids = new List<string>();
						foreach (var pair in users)
						{
							var plyr = SingleComponent<PlayerComponent>.Instance.Get(pair.Key.UID());
							if (plyr == null || !plyr.IsConnected)
							{
								// Each value is a timestamp. An entry is sent only if it parses,
								// is positive and is at or before now, e.g. stamp 1000 with now
								// 1200 is sent. Unparseable entries and connected players stay in
								// the hash and are checked again next hour.
								if (int.TryParse(pair.Value, out var stamp))
								{
									if (stamp > 0 && stamp <= now)
										guids.Add(pair.Key);
								}
							}
						}

						if (guids.Count > 0)
						{
							var guidsArray = guids.ToArray();
							var tokens = await Redis.USER.GetMultiHashAsync(RolePushToken, guidsArray);
							if (tokens.Count > 0)
							{
								SingleComponent<PushNotificationComponent>.Instance.PushNotifications(tokens, cfg.Title, cfg.Content);
							}
							// Due guids are removed even when no token was found, so each
							// scheduled entry fires at most once.
							Redis.USER.RemoveMultiHashAsync(RedisConst.PUSH_KEY("push_noti", cfg.Id), guidsArray).Coroutine();
						}
					}
				}
            }
        }

		public static void OnTimer(ChainTimer timer)
		{
            // State holds the config id passed as the second argument to AddNode.
            var type = timer.State;
            PushNotification(type);
		}

		static async void PushNotification(int type)
		{
			var cfg = PushNotificationTextConfigCategory.Instance.Get(type);
			if (cfg == null)
				return;

			// A null or empty DaysOfWeek means the config applies every day.
			if (cfg.DaysOfWeek?.Length > 0)
			{
				var dayOfWeek = DateMgr.Game.GetDayOfWeek();
				if (!cfg.DaysOfWeek.Contains(dayOfWeek))
					return;
			}

			var users = await Redis.USER.GetHashAllAsync(RedisConst.PUSH_KEY("push_noti", type));
			if (users == null || users.Count <= 0)
				return;

			// Unlike the hourly path, entries are neither timestamp-checked nor removed, so
			// offline subscribers receive this push at every scheduled time.
			var offLines = new List<string>();
			foreach (var pair in users)
			{
				var plyr = SingleComponent<PlayerComponent>.Instance.Get(pair.Key.UID());
				if (plyr == null || !plyr.IsConnected)
				{
					offLines.Add(pair.Key);
				}
			}

			if (offLines.Count <= 0)
				return;

			var tokens = await Redis.USER.GetMultiHashAsync(RolePushToken, offLines.ToArray());
			if (tokens.Count <= 0)
				return;

			SingleComponent<PushNotificationComponent>.Instance.PushNotifications(tokens, cfg.Title, cfg.Content);
		}

		static void LoadChainTimer(this PushNotificationComponent self)
		{
			self.Timer?.Dispose();
			var now = DateMgr.Game.Now;
			var dayStart = DateMgr.Game.GetDayStartTime();
			// The timer is anchored at the start of the game day and repeats each day, with a base
			// node at offset 0.
			self.Timer = ChainTimer.Create(nameof(PushNotificationComponent))
				.SetTime(dayStart)
				.SetInterval(1, TimeUnitType.Day)
				.ConfigDebug(true)
				.ConfigSkipNode(true)
				.AddNode(0);

			var cfgs = PushNotificationTextConfigCategory.Instance.GetAll();
			var infos = Pools.GetList<(int time, int id)>();
			for (int i = 0, t = cfgs.Length; i < t; i++)
			{
				var cfg = (PushNotificationTextConfig)cfgs[i];
				// OtherTime takes precedence over Hours and is used as a seconds offset; Hours are
				// converted to seconds, e.g. Hours [8, 20] gives nodes 28800 and 72000.
				if (cfg.OtherTime > 0)
				{
					infos.Add((cfg.OtherTime, cfg.Id));
				}
				else if (cfg.Hours?.Length > 0)
				{
					for (int j = 0, q = cfg.Hours.Length; j < q; j++)
					{
						infos.Add((cfg.Hours[j] * 3600, cfg.Id));
					}
				}
			}

			if (infos.Count > 0)
			{
				// Nodes are added in the order set by the SortTime key.
				SortHelper.SortQ(infos, SortTime, true);
				foreach (var info in infos)
				{
					self.Timer.AddNode(info.time, info.id);
				}
			}
			Pools.Release(infos);

			self.Timer.SetHandler(OnTimer).Start();
		}

		static ulong SortTime((int time, int id) info)
		{
			ulong sortValue = 0;
			// Only time goes into the key, in a 32-bit field starting at bit 0; id is not part of
			// the ordering.
			sortValue.SetSortValueBits(0, 32, info.time);
			return sortValue;
		}
    }
}

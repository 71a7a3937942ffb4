/*
 * Keeps the debug-shifted game clock in the DEBUG Redis hash so that it survives a restart, and
 * schedules delayed shutdowns. It only acts on apps matching Game or Title. Unload and
 * SaveTimeAsync write the current game millisecond to the hash field "time". On Init, if that
 * stored time is ahead of the real clock, the difference becomes the new shift, so game time
 * resumes at the stored instant. Init and Unload also require DebugLevel to reach the Player
 * permission. SaveTime and Shutdown start their async work fire-and-forget.
 */
using ETModel;
using System;

namespace ETHotfix
{
	/// <summary>
	/// GM调试命令管理
	/// </summary>
	public static partial class DebugComponentSystem
	{
		#region Service

		private const string HASH_KEY = "DEBUG";

		#endregion

		#region Common

		public static async ETTask Init(this DebugComponent self)
		{
			if (!App.AppType.Is(AppType.Game | AppType.Title))
			{
				return;
			}

			if (self.DebugLevel >= (byte)App.Permission.Player)
			{
				// The store depends on app type: Manager uses COMMON, Zone uses CROSS and anything
				// else uses REGION. Init, Unload and SaveTimeAsync pick it the same way, which is
				// what lets the saved time be found again.
				var redis = App.AppType.Is(AppType.Manager) ? Redis.COMMON : App.AppType.Is(AppType.Zone) ? Redis.CROSS : Redis.REGION;
				var value = await redis.GetHashAsync(HASH_KEY, "time");
				if (!string.IsNullOrEmpty(value))
				{
					var time = long.Parse(value);
					var now = DateMgr.Game.GetRealMillisecond();
					// For example, a stored time 10,000 ms ahead of real time gives a shift of
					// 10,000 ms. A stored time at or behind real time is ignored.
					if (now < time)
					{
						DateMgr.Game.SetShiftTimeValue(time - now);
						Log.EventRed("****** " + "检测到上次停服有修改时间，正在恢复时间" + " ******");
					}
				}
			}
		}

		public static async ETTask Unload(this DebugComponent self)
		{
			if (!App.AppType.Is(AppType.Game | AppType.Title))
			{
				return;
			}

			if (self.DebugLevel >= (byte)App.Permission.Player)
			{
				var redis = App.AppType.Is(AppType.Manager) ? Redis.COMMON : App.AppType.Is(AppType.Zone) ? Redis.CROSS : Redis.REGION;
				await redis.SafeSetHashAsync(HASH_KEY, "time", DateMgr.Game.GetMillisecond().ToString());
			}
		}

		public static async ETTask SaveTimeAsync(this DebugComponent self)
		{
			if (App.AppType.Is(AppType.Game | AppType.Title))
			{
				var redis = App.AppType.Is(AppType.Manager) ? Redis.COMMON : App.AppType.Is(AppType.Zone) ? Redis.CROSS : Redis.REGION;
				await redis.SafeSetHashAsync(HASH_KEY, "time", DateMgr.Game.GetMillisecond().ToString());
			}
		}

		public static void SaveTime(this DebugComponent self)
		{
			self.SaveTimeAsync().Coroutine();
		}

		public static void Shutdown(this DebugComponent self, int millisecond)
		{
			self.ShutdownAsync(millisecond).Coroutine();
		}

		private static async ETVoid ShutdownAsync(this DebugComponent self, int millisecond)
		{
			await TimerComponent.Instance.WaitAsync(millisecond);
			await ServerStateComponentSystem.Shutdown(SingleComponent<ServerStateComponent>.Instance);
		}

		#endregion
	}
}

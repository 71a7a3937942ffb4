/*
 * Handles GM commands from players and changes the game clock on a game server, telling clients
 * about each change. CMD_GM_COMMAND checks the command name, its permission level and a per-player
 * limit before running Handle. Each time change records the current time in BeforeChangeTime and
 * then alters DateMgr.Game. It broadcasts the resulting clock state to every player with code 500
 * and finishes with AfterChangeTime, which resets timers and notifies each time-dependent
 * component that exists. The Before/After pair must surround every change, or the day-change check
 * compares the wrong instants.
 */
using ETModel;
using System;
namespace ETHotfix
{
	// 游戏层调试命令实现

	public static partial class DebugComponentSystem
	{
		#region GM命令实现

		/// <summary>
		/// GM命令：玩家发起
		/// </summary>
		/// <param name="self"></param>
		/// <param name="player"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> CMD_GM_COMMAND(this DebugComponent self, Player player, DData args)
		{
			var cmd = args.QueryString("cmd", null);
			if (string.IsNullOrEmpty(cmd))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (!self.TryGetValue(cmd, out var command))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (command.Level > self.DebugLevel)
			{
				return ResponseUtil.CommonError("App_Permission_Denied");
			}

			// Even with a high enough level, IsLimit can still refuse a particular player.
			if (command.IsLimit(player))
			{
				return ResponseUtil.CommonError("App_Permission_Denied");
			}

			return await command.Handle(player, args.QueryData("args"));
		}

		/// <summary>
		/// 广播通知
		/// </summary>
		/// <param name="self"></param>
		/// <param name="msg"></param>
		/// <param name="args"></param>
		public static void Broadcast(this DebugComponent self, string msg, DData args)
		{
			// Broadcast and Notify build the same msg/args payload; Broadcast sends it to every
			// player through PlayerComponent, and Notify sends it to one player.
			DData message = new DData() { { "msg", msg }, { "args", args } };
			SingleComponent<PlayerComponent>.Instance.Broadcast(500, message);
		}

		/// <summary>
		/// 通知客户端
		/// </summary>
		/// <param name="self"></param>
		/// <param name="player"></param>
		/// <param name="msg"></param>
		/// <param name="args"></param>
		public static void Notify(this DebugComponent self, Player player, string msg, DData args)
		{
			DData message = new DData() { { "msg", msg }, { "args", args } };
			player.SendMessage(500, message);
		}

		/// <summary>
		/// 添加时间
		/// </summary>
		/// <param name="self"></param>
		/// <param name="second"></param>
		/// <returns></returns>
		public static ETTask<DData> AddShiftTime(this DebugComponent self, long second)
		{
			// A zero offset returns success without resetting timers or broadcasting.
			if (second != 0)
			{
				self.BeforeChangeTime();
				DateMgr.Game.AddShiftTimeValue(second * 1000L);
				// The five clock values are read after the change, so they reflect the new clock:
				// real time, zone offset, scale, scale start and shift.
				DData details = new DData(5);
				details.Set("_t_now", DateMgr.Game.GetRealMillisecond());
				details.Set("_t_zone", DateMgr.Game.ZoneOffset);
				details.Set("_t_scale", DateMgr.Game.TimeScale);
				details.Set("_t_scale_start", DateMgr.Game.StartTimeOfScale);
				details.Set("_t_shift", DateMgr.Game.ShiftTimeValue);
				self.Broadcast("shift_time", details);
				self.AfterChangeTime();
			}

			return ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// 设置时间
		/// </summary>
		/// <param name="self"></param>
		/// <param name="second"></param>
		public static ETTask<DData> SetShiftTime(this DebugComponent self, long second)
		{
			self.BeforeChangeTime();
			// Set replaces the shift, so 60 seconds makes it exactly 60,000 ms whatever it was
			// before.
			DateMgr.Game.SetShiftTimeValue(second * 1000L);
			DData details = new DData(5);
			details.Set("_t_now", DateMgr.Game.GetRealMillisecond());
			details.Set("_t_zone", DateMgr.Game.ZoneOffset);
			details.Set("_t_scale", DateMgr.Game.TimeScale);
			details.Set("_t_scale_start", DateMgr.Game.StartTimeOfScale);
			details.Set("_t_shift", DateMgr.Game.ShiftTimeValue);
			self.Broadcast("shift_time", details);
			self.AfterChangeTime();
			return ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// 设置时间加速比例
		/// </summary>
		/// <param name="self"></param>
		/// <param name="scale"></param>
		public static ETTask<DData> SetTimeScale(this DebugComponent self, int scale)
		{
			self.BeforeChangeTime();
			DateMgr.Game.SetTimeScale(scale);
			DData details = new DData(5);
			details.Set("_t_now", DateMgr.Game.GetRealMillisecond());
			details.Set("_t_zone", DateMgr.Game.ZoneOffset);
			details.Set("_t_scale", DateMgr.Game.TimeScale);
			details.Set("_t_scale_start", DateMgr.Game.StartTimeOfScale);
			details.Set("_t_shift", DateMgr.Game.ShiftTimeValue);
			self.Broadcast("shift_time", details);
			self.AfterChangeTime();
			return ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// 重置时间
		/// </summary>
		/// <param name="self"></param>
		public static ETTask<DData> ResetTime(this DebugComponent self)
		{
			// Resetting zeroes the shift and restores scale 1. It flags the change as backward for
			// the hooks, then saves the restored time to Redis.
			self.BeforeChangeTime(true);
			DateMgr.Game.SetShiftTimeValue(0);
			DateMgr.Game.SetTimeScale(1);
			DData details = new DData(5);
			details.Set("_t_now", DateMgr.Game.GetRealMillisecond());
			details.Set("_t_zone", DateMgr.Game.ZoneOffset);
			details.Set("_t_scale", DateMgr.Game.TimeScale);
			details.Set("_t_scale_start", DateMgr.Game.StartTimeOfScale);
			details.Set("_t_shift", DateMgr.Game.ShiftTimeValue);
			self.Broadcast("shift_time", details);
			self.AfterChangeTime(true);
			self.SaveTime();
			return ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// 保存当前时间
		/// <para>用于重放时间。</para>
		/// </summary>
		/// <param name="self"></param>
		/// <param name="shutdown">[参数]服务器是否退出</param>
		public static void SaveTime(this DebugComponent self, bool shutdown)
		{
			// With shutdown, the time is not saved here and the server stops after one second.
			if (!shutdown)
			{
				self.SaveTime();
			}
			else
			{
				self.Shutdown(1000);
			}
		}

		private static void BeforeChangeTime(this DebugComponent self, bool backward = false)
		{
			// PreShiftTime holds the game time from before the change, so AfterChangeTime can tell
			// whether the day rolled over.
			self.PreShiftTime = DateMgr.Game.Now;
		}

		private static void AfterChangeTime(this DebugComponent self, bool backward = false)
		{
			// Timers are reset before the components react. Each singleton is notified only if its
			// instance is not null, so a server without one of these features still works.
			TimerComponent.Instance?.Reset();
			var activity = SingleComponent<ActivityComponent>.Instance;
			activity?.OnShiftTime(backward);
			var theme = SingleComponent<ThemeComponent>.Instance;
			theme?.OnShiftTime(backward);
			var zone = SingleComponent<ZoneThemeComponent>.Instance;
			zone?.OnShiftTime(backward);
			var area = SingleComponent<AreaThemeComponent>.Instance;
			area?.OnShiftTime(backward);
			var boss = SingleComponent<DailyBossComponent>.Instance;
			boss?.OnShiftTime(backward);
			var zoneBoss = SingleComponent<ZoneDailyBossComponent>.Instance;
			zoneBoss?.OnShiftTime(backward);
			var gameplay = SingleComponent<GameplayComponent>.Instance;
			gameplay?.OnShiftTime(backward);
			// The Daily event runs once when the change crosses a calendar day in either
			// direction. Shifting from 23:00 to 01:00 the next day fires it; a two-hour shift
			// within one day does not.
			if (!DateMgr.Game.IsSameDay(self.PreShiftTime, DateMgr.Game.Now))
			{
				ETModel.Game.EventSystem.Run("Daily");
			}
		}

		public static bool UnAvalibleGM(this DebugComponent self)
		{
			// GM is unavailable when DebugLevel is below the Player permission, the same threshold
			// that Init and Unload use.
			return self.DebugLevel < (byte)App.Permission.Player;
		}
		#endregion
	}
}

/*
 * Routes GM commands between game servers and the cross-server zone and changes the clock across a
 * zone. The public senders run the command locally in an all-in-one process; otherwise they wrap
 * cmd and args in a message. The receiving handlers share one rule set: a missing or unknown name
 * gives Data_Error, and a level above DebugLevel gives App_Permission_Denied. The zone time
 * setters change the local clock between BeforeChangeTime and AfterChangeTime. They then post the
 * same shift_time change to every dist with code 102.
 */
using ETModel;
using System;
using System.Linq;
namespace ETHotfix
{
	// 战区层调试命令实现

	public static partial class DebugComponentSystem
	{
		#region GM命令实现

		/// <summary>
		/// 发送战区命令
		/// </summary>
		/// <param name="self"></param>
		/// <param name="cmd"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> SendZone(this DebugComponent self, string cmd, DData args)
		{
			if (App.AppType == ETModel.AppType.All)
			{
				if (!self.TryGetValue(cmd, out var command))
				{
					return ResponseUtil.CommonError("Data_Error");
				}

				return await command.ProcessZone(args);
			}

			// Outside all-in-one mode, the command goes to the default zone with code 101 and the
			// zone's reply is returned.
			return await Api.Zone.SendDefaultZone(101, new DData() { { "cmd", cmd }, { "args", args } });
		}

		/// <summary>
		/// 发送战区到服务器
		/// </summary>
		/// <param name="self"></param>
		/// <param name="dist"></param>
		/// <param name="cmd"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> SendZoneDist(this DebugComponent self, int dist, string cmd, DData args)
		{
			if (App.AppType == ETModel.AppType.All)
			{
				if (!self.TryGetValue(cmd, out var command))
				{
					return ResponseUtil.CommonError("Data_Error");
				}

				return await command.ProcessDist(args);
			}

			// The dist id also goes into the message body; CMD_G2G_GM_COMMAND reads that key to
			// skip messages meant for other dists.
			return await Api.Zone.SendDist(dist, 103, new DData() { { "dist", dist }, { "cmd", cmd }, { "args", args } });
		}

		/// <summary>
		/// 发送战区到游戏服
		/// </summary>
		/// <param name="self"></param>
		/// <param name="cmd"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static void PostZoneDists(this DebugComponent self, string cmd, DData args)
		{
			if (App.AppType == ETModel.AppType.All)
			{
				// Posting is fire-and-forget: locally the command runs as a coroutine, an unknown
				// name is ignored without an error, and nothing is returned.
				if (self.TryGetValue(cmd, out var command))
				{
					command.ProcessDist(args).Coroutine();
				}

				return;
			}

			Api.Zone.PostDists(103, new DData() { { "cmd", cmd }, { "args", args } });
		}

		/// <summary>
		/// GM命令：游戏服 ==> 战区
		/// </summary>
		/// <param name="self"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> CMD_G2CS_GM_COMMAND(this DebugComponent self, DData args)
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

			return await command.ProcessZone(args.QueryData("args"));
		}

		/// <summary>
		/// GM命令：战区 ==> 游戏服
		/// </summary>
		/// <param name="self"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> CMD_G2G_GM_COMMAND(this DebugComponent self, DData args)
		{
			var dist = args.QueryInt("dist");
			// A positive dist that differs from this server's returns success without running
			// anything, so only the target runs the command. A dist of zero or less runs on every
			// receiver.
			if (dist > 0 && App.DistId != dist)
			{
				return ResponseUtil.Success;
			}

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

			return await command.ProcessDist(args.QueryData("args"));
		}
		#endregion

		#region Configs

		/// <summary>
		/// GM命令：战区通知游戏服
		/// </summary>
		/// <param name="self"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> MSG_CS2G_GM_COMMAND(this DebugComponent self, DData args)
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

			return await command.ProcessDist(args.QueryData("args"));
		}

		/// <summary>
		/// 发送战区命令
		/// </summary>
		/// <param name="self"></param>
		/// <param name="cmd"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		static void SendZoneDist(this DebugComponent self, string cmd, DData args)
		{
			// This overload takes no dist and always posts to all dists with code 102, while the
			// public SendZoneDist uses 103.
			Api.Zone.PostDists(102, new DData() { { "cmd", cmd }, { "args", args } });
		}

		/// <summary>
		/// 往战区发送增加时间
		/// <para>谨慎使用。使用后需要等一个普通循环时间周期才可重新开启该功能。</para>
		/// </summary>
		/// <param name="self"></param>
		/// <param name="second"></param>
		public static void AddZoneShiftTime(this DebugComponent self, long second)
		{
			// Zero is a no-op. For example, 90 seconds adds 90,000 ms locally and sends value 90
			// in seconds.
			if (second != 0)
			{
				self.BeforeChangeTime();
				DateMgr.Game.AddShiftTimeValue(second * 1000L);
				self.SendZoneDist("shift_time", new DData() { { "value", second } });
				self.AfterChangeTime();
			}
		}

		/// <summary>
		/// 往战区发送设置时间
		/// <para>谨慎使用。使用后需要等一个普通循环时间周期才可重新开启该功能。</para>
		/// </summary>
		/// <param name="self"></param>
		/// <param name="second"></param>
		public static void SetZoneShiftTime(this DebugComponent self, long second)
		{
			self.BeforeChangeTime();
			DateMgr.Game.SetShiftTimeValue(second * 1000L);
			// The set flag is what separates this payload from the add payload, which uses the
			// same value key.
			self.SendZoneDist("shift_time", new DData() { { "value", second }, { "set", true } });
			self.AfterChangeTime();
		}

		/// <summary>
		/// 往战区发送设置时间加速比例
		/// <para>谨慎使用。使用后需要等一个普通循环时间周期才可重新开启该功能。</para>
		/// </summary>
		/// <param name="self"></param>
		/// <param name="scale"></param>
		public static void SetZoneTimeScale(this DebugComponent self, int scale)
		{
			self.BeforeChangeTime();
			DateMgr.Game.SetTimeScale(scale);
			// The scale flag marks value as a scale factor within the shared shift_time command.
			self.SendZoneDist("shift_time", new DData() { { "scale", true }, { "value", scale } });
			self.AfterChangeTime();
		}

		/// <summary>
		/// 重置战区时间
		/// </summary>
		/// <param name="self"></param>
		public static void ResetZoneTime(this DebugComponent self)
		{
			// Reset clears the shift and scale and treats the change as backward for the hooks. It
			// then saves the cleared time and asks the dists to save theirs.
			self.BeforeChangeTime(true);
			DateMgr.Game.SetShiftTimeValue(0);
			DateMgr.Game.SetTimeScale(1);
			self.SendZoneDist("shift_time", new DData() { { "value", 0 } });
			self.AfterChangeTime(true);
			self.SaveZoneTime();
		}

		/// <summary>
		/// 保存战区时间
		/// <para>用于重放时间。</para>
		/// </summary>
		/// <param name="self"></param>
		public static void SaveZoneTime(this DebugComponent self)
		{
			self.SaveZoneTime(false);
		}

		/// <summary>
		/// 保存战区时间
		/// </summary>
		/// <param name="self"></param>
		/// <param name="shutdown">[参数]服务器是否退出</param>
		public static void SaveZoneTime(this DebugComponent self, bool shutdown)
		{
			if (!shutdown)
			{
				self.SaveTime();
				// Without shutdown, the local time is saved to Redis and every dist is sent type
				// 0x21.
				self.SendZoneDist("shift_time", new DData() { { "type", 0x21 } });
			}
			else
			{
				// On shutdown, the close flag goes out first and the process stops 1.5 seconds
				// later.
				self.SendZoneDist("shift_time", new DData() { { "type", 0x21 }, { "close", true } });
				self.Shutdown(1500); // 删除数据之前要等战区通知处理完毕。
			}
		}
		#endregion
	}
}

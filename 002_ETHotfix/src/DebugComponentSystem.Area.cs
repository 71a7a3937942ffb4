/*
 * Routes GM debug commands for an area layer and changes the game clock across an area. SendArea
 * resolves this dist's play service. In an all-in-one process it runs the command locally;
 * otherwise it sends cmd, args and the service id to the area server with code 104.
 * CMD_G2AS_GM_COMMAND and MSG_AS2G_GM_COMMAND are receiving handlers that validate the name and
 * level before running the area-side or dist-side handler. The area time setters change the local
 * clock between BeforeChangeTime and AfterChangeTime, then post the same change as "shift_time" to
 * the game servers of the area's services.
 */
using ETModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace ETHotfix
{
	// 圈层调试命令实现

	public static partial class DebugComponentSystem
	{
		#region GM命令实现

		/// <summary>
		/// 发送圈层
		/// </summary>
		/// <param name="self"></param>
		/// <param name="service"></param>
		/// <param name="cmd"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> SendArea(this DebugComponent self, int service, string cmd, DData args)
		{
			// A null config means this dist has no game service of the given type, so the caller
			// gets an error response and nothing is sent.
			var config = SingleComponent<ServerConfigComponent>.Instance.Services.GetGameService(service, App.DistId);
			if (config == null)
			{
				return ResponseUtil.CommonError("未指定有效的玩法类型。");
			}

			if (App.AppType == ETModel.AppType.All)
			{
				// An all-in-one process has no separate area server, so the command is looked up
				// by name and run in place through ProcessArea.
				if (!self.TryGetValue(cmd, out var command))
				{
					return ResponseUtil.CommonError("Data_Error");
				}

				return await command.ProcessArea(config, args);
			}

			DData message = new DData(3) { { "cmd", cmd }, { "args", args }, { "service", config.Id } };
			return await InnerCommand.Send(config.Area, 104, message);
		}

		/// <summary>
		/// GM命令：游戏服 ==> 圈层
		/// </summary>
		/// <param name="self"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> CMD_G2AS_GM_COMMAND(this DebugComponent self, DData args)
		{
			var cmd = args.QueryString("cmd", null);
			if (string.IsNullOrEmpty(cmd))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// The checks run on the receiving side: an unknown name gives Data_Error, and a
			// command whose Level exceeds this server's DebugLevel gives App_Permission_Denied.
			if (!self.TryGetValue(cmd, out var command))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (command.Level > self.DebugLevel)
			{
				return ResponseUtil.CommonError("App_Permission_Denied");
			}

			// The service is looked up by the id carried in the message, not by this server's
			// dist.
			var config = SingleComponent<ServerConfigComponent>.Instance.Services.Get(args.QueryInt("service"));
			if (config == null)
			{
				return ResponseUtil.CommonError("未指定有效的玩法类型。");
			}

			return await command.ProcessArea(config, args.QueryData("args"));
		}

		/// <summary>
		/// GM命令：圈层 ==> 游戏服
		/// </summary>
		/// <param name="self"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> MSG_AS2G_GM_COMMAND(this DebugComponent self, DData args)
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
		#endregion

		#region Configs

		/// <summary>
		/// 往圈层增加时间
		/// </summary>
		/// <param name="self"></param>
		/// <param name="service"></param>
		/// <param name="second"></param>
		public static void AddAreaShiftTime(this DebugComponent self, PlayServiceConfig service, long second)
		{
			// Zero seconds is a no-op, so no timers are reset and nothing is sent.
			if (second != 0)
			{
				self.BeforeChangeTime();
				// Seconds become milliseconds, so 30 adds 30,000 to the current shift.
				DateMgr.Game.AddShiftTimeValue(second * 1000L);
				self.SendAreaDist(service, "shift_time", new DData() { { "value", second } });
				self.AfterChangeTime();
			}
		}

		/// <summary>
		/// 往圈层设置时间
		/// </summary>
		/// <param name="self"></param>
		/// <param name="service"></param>
		/// <param name="second"></param>
		public static void SetAreaShiftTime(this DebugComponent self, PlayServiceConfig service, long second)
		{
			self.BeforeChangeTime();
			DateMgr.Game.SetShiftTimeValue(second * 1000L);
			// The set flag is what separates this payload from the add payload, which uses the
			// same value key.
			self.SendAreaDist(service, "shift_time", new DData() { { "value", second }, { "set", true } });
			self.AfterChangeTime();
		}

		/// <summary>
		/// 往圈层设置时间加速比例
		/// </summary>
		/// <param name="self"></param>
		/// <param name="service"></param>
		/// <param name="scale"></param>
		public static void SetAreaTimeScale(this DebugComponent self, PlayServiceConfig service, int scale)
		{
			self.BeforeChangeTime();
			DateMgr.Game.SetTimeScale(scale);
			// The scale flag marks value as a scale factor while reusing the shift_time command.
			self.SendAreaDist(service, "shift_time", new DData() { { "scale", true }, { "value", scale } });
			self.AfterChangeTime();
		}

		/// <summary>
		/// 重置圈层时间
		/// </summary>
		/// <param name="self"></param>
		/// <param name="service"></param>
		public static void ResetAreaTime(this DebugComponent self, PlayServiceConfig service)
		{
			// Reset passes backward = true to both hooks, then saves the cleared time and notifies
			// the area through SaveAreaTime.
			self.BeforeChangeTime(true);
			DateMgr.Game.SetShiftTimeValue(0);
			DateMgr.Game.SetTimeScale(1);
			self.SendAreaDist(service, "shift_time", new DData() { { "value", 0 } });
			self.AfterChangeTime(true);
			self.SaveAreaTime(service);
		}

		/// <summary>
		/// 发送圈层命令
		/// </summary>
		/// <param name="self"></param>
		/// <param name="service"></param>
		/// <param name="cmd"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		private static void SendAreaDist(this DebugComponent self, PlayServiceConfig service, string cmd, DData args)
		{
			// Dist configs from every service in the area go into a set, so a game server shared
			// by several services receives the post once. With no services or no dists, nothing is
			// posted.
			var array = SingleComponent<ServerConfigComponent>.Instance.Services.GetAreaServices(service.Area.Id);
			if (array != null)
			{
				HashSet<GameServerConfig> hashset = new HashSet<GameServerConfig>();
				foreach (var s in array)
				{
					foreach (var g in s.DistConfigs)
					{
						hashset.Add(g);
					}
				}

				if (hashset.Count > 0)
				{
					InnerCommand.Post(hashset, 105, new DData() { { "cmd", cmd }, { "args", args } });
				}
			}
		}

		/// <summary>
		/// 保存圈层时间
		/// <para>用于重放时间。</para>
		/// </summary>
		/// <param name="self"></param>
		/// <param name="service"></param>
		public static void SaveAreaTime(this DebugComponent self, PlayServiceConfig service)
		{
			self.SaveAreaTime(service, false);
		}

		/// <summary>
		/// 保存圈层时间
		/// </summary>
		/// <param name="self"></param>
		/// <param name="service"></param>
		/// <param name="shutdown">[参数]服务器是否退出</param>
		public static void SaveAreaTime(this DebugComponent self, PlayServiceConfig service, bool shutdown)
		{
			if(!shutdown)
			{
				self.SaveTime();
				// Without shutdown, the local time is saved and the area's dists are sent type
				// 0x21.
				self.SendAreaDist(service, "shift_time", new DData() { { "type", 0x21 } });
			}
			else
			{
				// The close flag is posted before the delayed shutdown is started.
				self.SendAreaDist(service, "shift_time", new DData() { { "type", 0x21 }, { "close", true } });
				self.Shutdown(1500); // 删除数据之前要等战区通知处理完毕。
			}
		}
		#endregion
	}
}

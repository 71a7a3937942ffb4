/*
 * Routes GM commands to the game manager and changes the clock on every server. SendManager runs
 * the command locally in an all-in-one process; otherwise it sends cmd and args to GameManager
 * with code 106. CMD_G2M_GM_COMMAND validates a received command and reposts the whole message
 * with code 107 to every manager server. MSG_M2A_GM_COMMAND validates a received command and runs
 * its inner args through Process. The All-time methods take the broadcasting Game path on Manager
 * apps and only change the local clock elsewhere.
 */
using ETModel;
using System;
using System.Linq;
namespace ETHotfix
{
	// 管理层调试命令实现

	public static partial class DebugComponentSystem
	{
		#region GM命令实现

		/// <summary>
		/// 发送管理员请求
		/// </summary>
		/// <param name="self"></param>
		/// <param name="cmd"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> SendManager(this DebugComponent self, string cmd, DData args)
		{
			if (App.AppType == ETModel.AppType.All)
			{
				if (!self.TryGetValue(cmd, out var command))
				{
					return ResponseUtil.CommonError("Data_Error");
				}

				return await command.Process(args);
			}

			return await InnerCommand.Send(ETModel.AppType.GameManager, 106, new DData() { { "cmd", cmd }, { "args", args } });
		}

		/// <summary>
		/// GM命令：游戏服 ==> 管理
		/// </summary>
		/// <param name="self"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> CMD_G2M_GM_COMMAND(this DebugComponent self, DData args)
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

			// The received args, cmd included, are forwarded unchanged, so each manager server can
			// validate the command again. The caller gets success without waiting for any result.
			InnerCommand.Post(App.Config.ManagerServer.GetAll(true), 107, args);
			return ResponseUtil.Success;
		}

		/// <summary>
		/// GM命令：管理 ==> 所有管理服
		/// </summary>
		/// <param name="self"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> MSG_M2A_GM_COMMAND(this DebugComponent self, DData args)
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

			// Only the inner args reach Process; the outer cmd was used for lookup and the level
			// check.
			return await command.Process(args.QueryData("args"));
		}
		#endregion

		#region Configs

		/// <summary>
		/// 增加所有服务器的时间
		/// </summary>
		/// <param name="self"></param>
		/// <param name="second"></param>
		/// <returns></returns>
		public static ETTask<DData> AddAllShiftTime(this DebugComponent self, long second)
		{
			// Zero seconds does nothing on either path.
			if (second != 0)
			{
				// On a Manager app, AddShiftTime also broadcasts the new clock to players. Other
				// apps only shift, reset timers and notify components.
				if (App.AppType.Is(AppType.Manager))
				{
					self.AddShiftTime(second);
				}
				else
				{
					self.BeforeChangeTime();
					DateMgr.Game.AddShiftTimeValue(second * 1000L);
					self.AfterChangeTime();
				}
			}

			return ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// 设置所有服务器的时间
		/// </summary>
		/// <param name="self"></param>
		/// <param name="second"></param>
		/// <returns></returns>
		public static ETTask<DData> SetAllShiftTime(this DebugComponent self, long second)
		{
			if (App.AppType.Is(AppType.Manager))
			{
				self.SetShiftTime(second);
			}
			else
			{
				self.BeforeChangeTime();
				DateMgr.Game.SetShiftTimeValue(second * 1000L);
				self.AfterChangeTime();
			}

			return ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// 设置所有服务器的时间加速比例
		/// </summary>
		/// <param name="self"></param>
		/// <param name="scale"></param>
		/// <returns></returns>
		public static ETTask<DData> SetAllTimeScale(this DebugComponent self, int scale)
		{
			if (App.AppType.Is(AppType.Manager))
			{
				self.SetTimeScale(scale);
			}
			else
			{
				self.BeforeChangeTime();
				DateMgr.Game.SetTimeScale(scale);
				self.AfterChangeTime();
			}

			return ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// 重置所有服务器的时间
		/// </summary>
		/// <param name="self"></param>
		/// <returns></returns>
		public static ETTask<DData> ResetAllTime(this DebugComponent self)
		{
			if (App.AppType.Is(AppType.Manager))
			{
				self.ResetTime();
			}
			else
			{
				self.BeforeChangeTime(true);
				DateMgr.Game.SetShiftTimeValue(0);
				DateMgr.Game.SetTimeScale(1);
				self.AfterChangeTime(true);
				// The non-Manager reset also saves the cleared time to Redis, as ResetTime does on
				// the Manager path.
				self.SaveTime();
			}

			return ResponseUtil.SuccessTask();
		}
		#endregion
	}
}

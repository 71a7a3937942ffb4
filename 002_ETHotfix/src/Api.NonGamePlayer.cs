/*
 * Implements the same per-player contract as GamePlayerApi for a process that has no local player
 * state. Every request goes to the player's app through SendDist or PostDist keyed by actorId, or
 * through Tracker.SendDist keyed by appId, with no local branch. The message ids that also appear
 * in GamePlayerApi are the same numbers, so one set of handlers serves both. Queries await a reply
 * DData and read one field from it, while notifications are posted without waiting.
 */
using System;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
	public partial class Api
	{
		public class NonGamePlayerApi: IPlayerApi
		{
			#region 消息
			/// <summary>
			/// Message 7024 is posted without waiting for a reply.
			/// </summary>
			public override void Confirm(long actorId, string content, params object[] msgArgs)
			{
				PostDist(actorId, 7024, MsgArgs.BuildConfirmArgs(actorId, content, msgArgs));
			}

			public override void Confirm(long actorId, int id, DData args, string content, params object[] msgArgs)
			{
				PostDist(actorId, 7024, MsgArgs.BuildConfirmArgs(actorId, content, msgArgs));
			}
			#endregion

			#region 属性
			/// <summary>
			/// 获取属性值
			/// </summary>
			/// <param name="actorId">角色ID</param>
			/// <param name="attrKey">属性键</param>
			/// <returns></returns>
			public override async ETTask<Fix64> GetAttrAsync(long actorId, string attrKey)
			{
				// An unknown key returns 0 without sending anything.
				var config = PlayerAttrConfigCategory.Instance.GetConfig(attrKey);
				if (config == null) return 0;
				
				var data = await SendDist(actorId, 7028, MsgArgs.BuildAttrArgs(actorId, config.Id));
				var value = data.QueryInt("value");
				// If IsValue is true, the raw int is returned. Otherwise it is divided by 10000,
				// so a stored 20000 becomes 2.
				return config.IsValue? value:value/10000;
			}

			public override async ETTask<int> GetIntAttrAsync(long actorId, string attrKey)
			{
				var config = PlayerAttrConfigCategory.Instance.GetConfig(attrKey);
				if (config == null) return 0;
				
				// Uses the same message 7028 as GetAttrAsync, but returns the reply unscaled
				// whatever IsValue says.
				var data = await SendDist(actorId, 7028, MsgArgs.BuildAttrArgs(actorId, config.Id));
				return data.QueryInt("value");
			}
			#endregion

			#region Team
			public override async ETTask<DData> GetTeamAsync(long actorId, TeamType teamType)
			{
				// Message 7026 asks for the team, which is read from the reply's "data" field.
				var data = await SendDist(actorId, 7026, MsgArgs.BuildTeamArgs(actorId, teamType));
				return data.QueryData("data");
			}

			/// <summary>
			/// 获取阵容战力
			/// </summary>
			/// <param name="actorId">角色ID</param>
			/// <param name="teamType">阵容类型</param>
			/// <returns></returns>
			public override async ETTask<long> GetTeamPowerAsync(long actorId, TeamType teamType)
			{
				// Message 7027 asks for team power, read from "power" as a long.
				var data = await SendDist(actorId, 7027, MsgArgs.BuildTeamArgs(actorId, teamType));
				return data.QueryLong("power");
			}
			#endregion

			#region 消息
			/// <summary>
			/// 玩家通知
			/// </summary>
			/// <param name="actorId">角色ID</param>
			/// <param name="content">通知内容</param>
			/// <param name="msgArgs">替换参数</param>
			public override void Notice(long actorId, string content, params object[] msgArgs)
			{
				// Posted to the player's app with no reply expected.
				PostDist(actorId, 7023, MsgArgs.BuildNoticeArgs(actorId, content, msgArgs));
			}

			/// <summary>
			/// 弹窗选项
			/// </summary>
			/// <param name="actorId">角色ID</param>
			/// <param name="id">功能ID</param>
			/// <param name="args">界面参数</param>
			/// <param name="content">操作信息</param>
			/// <param name="msgArgs">替换参数</param>
			public override void Option(long actorId, int id, DData args, string content, params object[] msgArgs)
			{
				PostDist(actorId, 7025, MsgArgs.BuildOptionArgs(actorId, id, args, content, msgArgs));
			}

			/// <summary>
			/// 推送玩家自定义协议消息
			/// </summary>
			/// <param name="actorId">角色ID</param>
			/// <param name="msgId">消息ID</param>
			/// <param name="args">消息数据</param>
			public override void SendMessage(long actorId, ushort msgId, DData args)
			{
				PostDist(actorId, 7019, MsgArgs.BuildMessageArgs(actorId, msgId, args));
			}
			#endregion

			#region trace
			protected override void PushRoleCore(int appId, string guid, string type, DData args)
			{
				// Sends by appId through Tracker under the PushRole tag, with message 7016 as on
				// GamePlayerApi's relay paths.
				Tracker.SendDist(TrackerMessage.PushRole, appId, 7016,
					MsgArgs.BuildPushArgs(guid, type, args));
			}

			protected override void SendMailCore(int appId, string guid, DData mail)
			{
				Tracker.SendDist(TrackerMessage.SendMail, appId, 7033,
					MsgArgs.BuildMailArgs(guid, mail));
			}
			#endregion

			#region 其它
			public override ETTask<DData> GetRoleInfoAsync(long actorId, int type)
			{
				// Returns the SendDist task directly, so the reply DData is not reshaped.
				return SendDist(actorId, 7010, MsgArgs.BuildRoleInfoArgs(actorId, type));
			}

			public override ETTask<DData> GetRoleDuelAsync(long actorId)
			{
				return SendDist(actorId, 7105, MsgArgs.BuildRoleDuelArgs(actorId));
			}
			#endregion
		}
	}
}

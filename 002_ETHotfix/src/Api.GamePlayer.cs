/*
 * Routes per-player requests by the app id that RadixHelper.AppId derives from the actorId. If
 * that id equals App.AppId, the request is served in process through PlayerComponent,
 * MailComponent or FriendComponent. If the id is in App.Config.CrossServer, it goes out as a zone
 * relay, and any other id goes out as an area relay. Queries await the relay and read one field
 * from the returned DData, while notifications use Post calls that do not wait. Both relay paths
 * use the same numeric message id for each operation, built by the matching MsgArgs helper.
 */
using System;
using System.Runtime.CompilerServices;

using ETModel;

namespace ETHotfix
{
	public partial class Api
	{
		public partial class GamePlayerApi: IPlayerApi
		{
			#region 属性
			/// <summary>
			/// 获取属性值
			/// </summary>
			/// <param name="actorId">角色ID</param>
			/// <param name="attrKey">属性键</param>
			/// <returns></returns>
			public override async ETTask<int> GetIntAttrAsync(long actorId, string attrKey)
			{
				// An unknown attribute key returns 0 before any routing, so no message is sent.
				var config = PlayerAttrConfigCategory.Instance.GetConfig(attrKey);
				if (config == null) return 0;
				
				// The order of checks matters: the local app comes first, then the cross-server
				// list, and any other app falls through to the area relay.
				var appId = RadixHelper.AppId(actorId);
				if (appId == App.AppId)
				{
					return await PlayerComponentSystem.GetPlayerAttrAsync(SingleComponent<PlayerComponent>.Instance, actorId, config.Id);
				}
				else if (App.Config.CrossServer.Contains(appId))
				{
					// Message 7028 carries the attribute request. The reply's "value" field is
					// returned as an int.
					var data = await SendZoneRelay(appId, 7028, MsgArgs.BuildAttrArgs(actorId, config.Id));
					return data.QueryInt("value");
				}
				else
				{
					var data = await SendAreaRelay(appId, 7028, MsgArgs.BuildAttrArgs(actorId, config.Id));
					return data.QueryInt("value");
				}
			}
			#endregion

			#region Team
			/// <summary>
			/// 获取阵容
			/// </summary>
			/// <param name="actorId">角色ID</param>
			/// <param name="teamType">阵容类型</param>
			/// <returns></returns>
			public override async ETTask<DData> GetTeamAsync(long actorId, TeamType teamType)
			{
				var appId = RadixHelper.AppId(actorId);
				if (appId == App.AppId)
				{
					// Locally, the team is read from the PlayerComponent singleton instead of
					// through a relay.
					return await PlayerComponentSystem.GetPlayerTeam(SingleComponent<PlayerComponent>.Instance, actorId, teamType);
				}
				else if (App.Config.CrossServer.Contains(appId))
				{
					// Message 7026 asks for the team, and the team DData sits under "data" in the
					// reply.
					var data = await SendZoneRelay(appId, 7026, MsgArgs.BuildTeamArgs(actorId, teamType));
					return data.QueryData("data");
				}
				else
				{
					var data = await SendAreaRelay(appId, 7026, MsgArgs.BuildTeamArgs(actorId, teamType));
					return data.QueryData("data");
				}
			}

			/// <summary>
			/// 获取阵容战力
			/// </summary>
			/// <param name="actorId">角色ID</param>
			/// <param name="teamType">阵容类型</param>
			/// <returns></returns>
			public override async ETTask<long> GetTeamPowerAsync(long actorId, TeamType teamType)
			{
				var appId = RadixHelper.AppId(actorId);
				if (appId == App.AppId)
				{
					return await PlayerComponentSystem.GetPlayerTeamPower(SingleComponent<PlayerComponent>.Instance, actorId, teamType);
				}
				else if (App.Config.CrossServer.Contains(appId))
				{
					// Message 7027 asks for team power, which is read from the reply's "power"
					// field as a long.
					var data = await SendZoneRelay(appId, 7027, MsgArgs.BuildTeamArgs(actorId, teamType));
					return data.QueryLong("power");
				}
				else
				{
					var data = await SendAreaRelay(appId, 7027, MsgArgs.BuildTeamArgs(actorId, teamType));
					return data.QueryLong("power");
				}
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
				var appId = RadixHelper.AppId(actorId);
				if (appId == App.AppId)
				{
					// The local notice is sent straight away. Remote notices below use Post, so
					// none of the three paths waits.
					PlayerComponentSystem.SendNotice(SingleComponent<PlayerComponent>.Instance, actorId, content, msgArgs);
				}
				else if (App.Config.CrossServer.Contains(appId))
				{
					// Message 7023 is posted to a cross-server app without awaiting a reply.
					PostZoneRelay(appId, 7023, MsgArgs.BuildNoticeArgs(actorId, content, msgArgs));
				}
				else
				{
					PostAreaRelay(appId, 7023, MsgArgs.BuildNoticeArgs(actorId, content, msgArgs));
				}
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
				var appId = RadixHelper.AppId(actorId);
				if (appId == App.AppId)
				{
					PlayerComponentSystem.SendOption(SingleComponent<PlayerComponent>.Instance, actorId, id, args, content, msgArgs);
				}
				else if (App.Config.CrossServer.Contains(appId))
				{
					// Message 7025 is posted to a cross-server app for option prompts.
					PostZoneRelay(appId, 7025, MsgArgs.BuildOptionArgs(actorId, id, args, content, msgArgs));
				}
				else
				{
					PostAreaRelay(appId, 7025, MsgArgs.BuildOptionArgs(actorId, id, args, content, msgArgs));
				}
			}

			/// <summary>
			/// 推送玩家自定义协议消息
			/// </summary>
			/// <param name="actorId">角色ID</param>
			/// <param name="msgId">消息ID</param>
			/// <param name="args">消息数据</param>
			public override void SendMessage(long actorId, ushort msgId, DData args)
			{
				var appId = RadixHelper.AppId(actorId);
				if (appId == App.AppId)
				{
					// Locally, the custom message is sent through PlayerComponent. Remote targets
					// get it wrapped in message 7019.
					SingleComponent<PlayerComponent>.Instance.Send(actorId, msgId, args);
				}
				else if (App.Config.CrossServer.Contains(appId))
				{
					PostZoneRelay(appId, 7019, MsgArgs.BuildMessageArgs(actorId, msgId, args));
				}
				else
				{
					PostAreaRelay(appId, 7019, MsgArgs.BuildMessageArgs(actorId, msgId, args));
				}
			}
			#endregion

			#region trace
			/// <summary>
			/// Receives an appId directly, not an actorId, so no RadixHelper lookup happens here.
			/// </summary>
			protected override void PushRoleCore(int appId, string guid, string type, DData args)
			{
				if (appId == App.AppId)
				{
					SingleComponent<PlayerComponent>.Instance.Push(guid, type, args);
				}
				else if (App.Config.CrossServer.Contains(appId))
				{
					// Remote pushes go through Tracker under the PushRole tag with message 7016.
					Tracker.SendZoneRelay(TrackerMessage.PushRole, appId, 7016,
						MsgArgs.BuildPushArgs(guid, type, args));
				}
				else
				{
					Tracker.SendAreaRelay(TrackerMessage.PushRole, appId, 7016,
						MsgArgs.BuildPushArgs(guid, type, args));
				}
			}

			protected override void SendMailCore(int appId, string guid, DData mail)
			{
				if (appId == App.AppId)
				{
					// Local mail is written directly into the MailComponent singleton.
					MailComponentSystem.WriteMail(SingleEntity<MailComponent>.Instance, guid, mail, true);
				}
				else if (App.Config.CrossServer.Contains(appId))
				{
					// Remote mail goes through Tracker under the SendMail tag with message 7033.
					Tracker.SendZoneRelay(TrackerMessage.SendMail, appId, 7033,
						MsgArgs.BuildMailArgs(guid, mail));
				}
				else
				{
					Tracker.SendAreaRelay(TrackerMessage.SendMail, appId, 7033,
						MsgArgs.BuildMailArgs(guid, mail));
				}
			}
			#endregion

			#region 其它
			/// <summary>
			/// Not async: the task from the chosen path is returned as is, so a relay reply reaches
			/// the caller whole.
			/// </summary>
			public override ETTask<DData> GetRoleInfoAsync(long actorId, int type)
			{
				var appId = RadixHelper.AppId(actorId);
				if (appId == App.AppId)
				{
					return PlayerComponentSystem.QueryPlayerInfo(SingleComponent<PlayerComponent>.Instance, actorId, type);
				}
				else if (App.Config.CrossServer.Contains(appId))
				{
					return SendZoneRelay(appId, 7010, MsgArgs.BuildRoleInfoArgs(actorId, type));
				}
				else
				{
					return SendAreaRelay(appId, 7010, MsgArgs.BuildRoleInfoArgs(actorId, type));
				}
			}

			public override ETTask<DData> GetRoleDuelAsync(long actorId)
			{
				var appId = RadixHelper.AppId(actorId);
				if (appId == App.AppId)
				{
					// Locally, duel data comes from FriendComponent. Remote lookups use message
					// 7105.
					return FriendComponentSystem.GetRoleDuelAsync(SingleComponent<FriendComponent>.Instance, actorId);
				}
				else if (App.Config.CrossServer.Contains(appId))
				{
					return SendZoneRelay(appId, 7105, MsgArgs.BuildRoleDuelArgs(actorId));
				}
				else
				{
					return SendAreaRelay(appId, 7105, MsgArgs.BuildRoleDuelArgs(actorId));
				}
			}
			#endregion
		}
	}
}

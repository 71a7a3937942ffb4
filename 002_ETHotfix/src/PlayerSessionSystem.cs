/*
 * Manages the lifecycle of a PlayerSession that ties a Player to a network Session. The awake and
 * destroy systems forward to extension methods that register and unregister the session in
 * PlayerSessionComponent. On disconnect, a session that still owns its player clears its Session
 * and queues the close on the player's actor through PlayerComponent.Dispatch. A session that has
 * lost its player is disposed at once. Logout records offline state and reports, then always
 * disposes the PlayerSession and closes the old Session one second later unless that Session
 * changed.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class PlayerSessionAwakeSystem: AwakeSystem<PlayerSession, Player, Session, LoginParameter>
	{
		public override void Awake(PlayerSession self, Player player, Session session, LoginParameter parameter)
		{
			self.Awake(player, session, parameter);
		}
	}

	[ObjectSystem]
	public class PlayerSessionDestorySystem: DestroySystem<PlayerSession>
	{
		public override void Destroy(PlayerSession self)
		{
			self.Destory();
		}
	}

	public static class PlayerSessionSystem
	{
		public static void Awake(this PlayerSession self, Player player, Session session, LoginParameter parameter)
		{
			self.Bind(player, session);
			self.LoginParameter = parameter;
			SingleComponent<PlayerSessionComponent>.Instance.Add(self);
		}

		public static void Destory(this PlayerSession self)
		{
			SingleComponent<PlayerSessionComponent>.Instance.Remove(self);
		}

		public static void OnDisconnect(this PlayerSession self)
		{
			// A session that no longer owns its player, because the player is gone or now bound to
			// another session, is disposed directly without touching the player.
			if (self.Player == null || self.Player.Session != self)
			{
				self.Dispose();
				return;
			}

			self.Session = null;
			SingleComponent<PlayerComponent>.Instance.Dispatch(self.Player.ActorId, () =>
			{
				return DoDisconnect(self);
			}, "OnDisconnect", 10000).Coroutine();
		}

		static async ETTask DoDisconnect(PlayerSession self)
		{
			// The ownership check runs again because the player may have been rebound to a newer
			// session between dispatch and execution.
			if (self.Player == null || self.Player.Session != self)
			{
				self.Dispose();
				return;
			}

			await self.Close(DisconnectType.OnDisconnect);
		}

		public static async ETTask Logout(PlayerSession self)
		{
			Session session = self.Session;
			// An id of 0 marks a missing session, which makes DisposeWithDelayedSessionClose skip
			// the delayed close.
			long sessionInstanceId = session?.InstanceId ?? 0;
			SessionDisposeListener sessionListener = session?.GetComponent<SessionDisposeListener>();
			// The dispose listener is cleared and the session unregistered before the first await.
			if (sessionListener != null) sessionListener.Listener = null;
			SingleComponent<PlayerSessionComponent>.Instance.Remove(self);

			try
			{
				try
				{
					// 顺序上需要先Login再下线记录时间,否则登录过程中的时间会挪到logout时的时间而算进了离线时间.
					int now = DateMgr.Game.Now;
					self.Player.Figure.LastOfflineTime = now;
					self.Player.Role.SyncLegionTimes();
					self.Player.Figure.Balance(now);
					SingleComponent<FigureComponent>.Instance.Sync(self.Player);
					// LeaveWorld and the flush each have their own catch, so a failure in one does
					// not stop the other or the reporting after it.
					try
					{
						await AsyncEvent.LeaveWorld.Publish(self.Player.Role);
					}
					catch (Exception e)
					{
						self.Player.LogError($"LeaveWorld failed during logout: {e}");
					}
					try
					{
						await self.Player.Role.FlushAsync();
					}
					catch (Exception e)
					{
						self.Player.LogError($"Flush failed during logout: {e}");
					}
					LogUtil.LogLogin(self.Player, self.State);
					DA.SetLogout(self.Player, (int)self.State);
					//上传阵型
					var team = self.Player.GetTeam(TeamType.STARTEAM);
					if (team != null)
					{
						DA.UploadTeamData(self.Player.Role, team);
					}

					team = self.Player.GetTeam(TeamType.ARENA_DEFENCE);
					if (team != null)
						DA.UploadTeamData(self.Player.Role, team);
					var loginChannel = SingleComponent<ChannelComponent>.Instance.Get(self.Player.User?.Channel);
					loginChannel?.ReportLogout(self.Player);
				}
				catch (Exception e)
				{
					// Any other failure is only logged; the finally block still disposes the
					// PlayerSession.
					self.Player?.LogError($"Logout cleanup failed: {e}");
				}
			}
			finally
			{
				DisposeWithDelayedSessionClose(self, session, sessionInstanceId);
			}
		}

		private static void DisposeWithDelayedSessionClose(PlayerSession self, Session session, long instanceId, long millisecond = 1000)
		{
			self.Session = null;
			self.Dispose();

			// If the Session was disposed or its instance id changed since it was captured, no
			// close is scheduled.
			if (session == null || instanceId == 0 || session.InstanceId != instanceId) return;

			TimerComponent.Instance.Delay(millisecond, () =>
			{
				// The id is checked again when the timer fires, after the default 1000 ms, since
				// the session may have changed during the delay.
				if (session.InstanceId != instanceId)
					return;

				session.Close();
			});
		}

		public static async ETTask Replace(this PlayerSession self, string prompt = null)
		{
			if (string.IsNullOrEmpty(prompt))
				prompt = "User_Login_Replace";
			// Message type 2 carries the replacement prompt, while Kickout sends type 1.
			self.SendMessage(2, new DData("msg", prompt));
			await self.Close(DisconnectType.onReplace);
		}

		public static async ETTask Kickout(this PlayerSession self, string prompt = null, bool relogin = false)
		{
			if (string.IsNullOrEmpty(prompt))
				prompt = "Server_Maintain_Kick";
			var data = new DData("msg", prompt);
			// The relogin flag is added only when requested.
			if (relogin)
				data.Set("relogin", true);
			self.SendMessage(1, data);

			await self.Close(DisconnectType.kickOut);
		}

		public static void Login(this PlayerSession self, bool replace)
		{
			// A replaced login gets the replace state. Otherwise a reconnect gets login and a
			// fresh entry gets enter.
			if (replace)
				self.SetState(LoginState.replace);
			else
				self.SetState(self.LoginParameter.IsReconnect ? LoginState.login : LoginState.enter);
			LogUtil.LogLogin(self.Player, self.State);
			DA.SetLogin(self.Player, (int)self.State);

			var role = self.Player.Role;
			role.SerProfile.Login();
			// LastOnlineTime comes from the same game clock that Logout uses for LastOfflineTime.
			role.Figure.LastOnlineTime = DateMgr.Game.Now;
			role.SyncLegionTimes();
			SingleComponent<FigureComponent>.Instance.Sync(self.Player);

			role.Update();
			var loginChannel = SingleComponent<ChannelComponent>.Instance.Get(self.Player.User?.Channel);
			loginChannel?.ReportLogin(self.Player);
		}
	}
}

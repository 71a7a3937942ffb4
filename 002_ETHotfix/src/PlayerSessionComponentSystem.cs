/*
 * Connects player sessions to hotfix code and tears them down. Load installs the static close,
 * disconnect and send delegates on PlayerSession, and Awake calls Load so they are set when the
 * component is created; the LoadSystem runs Load again on reload. Kicking a player is queued
 * through PlayerComponent's per-actor dispatch, and the queued step looks the session up again.
 * Unload keeps kicking until no ids remain.
 */
using System;

using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class PlayerSessionComponentAwakeSystem : AwakeSystem<PlayerSessionComponent>
	{
		public override void Awake(PlayerSessionComponent self)
		{
			self.Awake();
		}
	}

	[ObjectSystem]
	public class PlayerSessionComponentLoadSystem : LoadSystem<PlayerSessionComponent>
	{
		public override void Load(PlayerSessionComponent self)
		{
			self.Load();
		}
	}

	public static class PlayerSessionComponentSystem
    {
		public static void Awake(this PlayerSessionComponent self)
		{
			self.Load();
		}

		public static void Load(this PlayerSessionComponent self)
		{
			PlayerSession.CloseProxy = PlayerSessionSystem.Logout;
			PlayerSession.DisconnectProxy = PlayerSessionSystem.OnDisconnect;

			// Both send delegates go through the SendMessage overloads, which wrap the message id
			// and payload in a G2C_CommonM.
			PlayerSession.MessageSender = (session, opcode, data) =>
					   SendMessage(session, opcode, data);
			PlayerSession.MessageBSender = (session, opcode, data) =>
					SendMessage(session, opcode, data);
		}

		public static async ETTask Unload(this PlayerSessionComponent self, string prompt = null)
		{
			Log.EventYellow($"等待在线用户全部强制下线。");
			// Each round re-reads the ids and kicks all of them at once, then checks again. Any
			// session still registered afterwards is picked up by the next round, so the loop ends
			// only when GetIds returns an empty array.
			while (true)
			{
				var ids = self.GetIds();
				if (ids.Length == 0) break;

				Log.EventYellow($"仍有{ids.Length}个用户在线。");
				using (MultiTask task = MultiTask.Create())
				{
					foreach (var id in ids)
					{
						task.Add(Kickout(self, id, prompt));
					}

					await task.Run();
				}
			}

			Log.EventYellow("在线用户已全部强制下线。");
		}

		public static ETTask Kickout(this PlayerSessionComponent self, long actorId, string prompt = null)
		{
			return SingleComponent<PlayerComponent>.Instance.Dispatch(actorId, () =>
			{
				return DoKickout(self, actorId, prompt);
			}, "Kickout", 10000);
		}

		public static ETTask Kickout(this PlayerSessionComponent self, string guid, string prompt = null)
		{
			return Kickout(self, RadixHelper.UID(guid), prompt);
		}

		/// <summary>
		/// The session can be gone by the time the queued step runs, so it is looked up here rather
		/// than when the step is queued. A missing session is skipped without error.
		/// </summary>
		static async ETTask DoKickout(this PlayerSessionComponent self, long actorId, string prompt)
		{
			var playerSession = self.Get(actorId);
			if (playerSession == null) return;

			await PlayerSessionSystem.Kickout(playerSession, prompt, false);
		}

		private static void SendMessage(PlayerSession session, ushort msgId, DData data)
		{
			// A DData payload is turned into protobuf bytes first and then sent like any raw
			// payload.
			SendMessage(session, msgId, data.ToProtoBytes());
		}

		private static void SendMessage(PlayerSession session, ushort msgId, byte[] data)
		{
			session.Send(new G2C_CommonM()
			{
				MsgId = msgId,
				Data = data
			}, false);
		}
	}
}

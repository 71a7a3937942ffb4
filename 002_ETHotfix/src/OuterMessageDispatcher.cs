/*
 * Routes messages from client sessions. Actor location requests and messages go to the current
 * player's actor through a sender from ActorLocationSenderComponent; for requests, the response is
 * replied on the same session. Plain actor requests and messages are ignored, and every other
 * message goes to MessageDispatcherComponent. Dispatch starts the async work and returns without
 * waiting for it.
 */
using System;
using ETModel;


namespace ETHotfix
{
	public class OuterMessageDispatcher : IMessageDispatcher
	{
		public void Dispatch(Session session, ushort opcode, object message)
		{
			DispatchAsync(session, opcode, message).Coroutine();
		}

		public async ETVoid DispatchAsync(Session session, ushort opcode, object message)
		{
			// 收到actor消息,放入actor队列
			switch (message)
			{
				case IActorLocationRequest actorLocationRequest:
				{
					if (!TryGetCurrentPlayer(session, out Player player))
					{
						return;
					}

					long actorId = player.ActorId;
					ActorLocationSender actorLocationSender = await Game.Scene.GetComponent<ActorLocationSenderComponent>().Get(actorId);
					
					// 此处await必有长时间操作，导致player下线时未及时删除缓存，后续对原actorBox发消息时，会因为会话不对导致收不到消息
					if (!TryGetCurrentPlayer(session, out player) || player.ActorId != actorId)
					{
						return;
					}
					
					// The client's RpcId is saved before the call and written onto the response,
					// so the client can match the reply to its request.
					int rpcId = actorLocationRequest.RpcId;
					long instanceId = session.InstanceId;
					IActorLocationResponse response = await actorLocationSender.Call(actorLocationRequest);
					response.RpcId = rpcId;
					// If the session's InstanceId changed during the call, the original session is
					// gone, so the reply is dropped.
					if (session.InstanceId != instanceId)
					{
						return;
					}

					session.Reply(response);

					break;
				}
				case IActorLocationMessage actorLocationMessage:
				{
					if (!TryGetCurrentPlayer(session, out Player player))
					{
						return;
					}

					long actorId = player.ActorId;
					ActorLocationSender actorLocationSender = await Game.Scene.GetComponent<ActorLocationSenderComponent>().Get(actorId);

					// 此处await必有长时间操作，导致player下线时未及时删除缓存，后续对原actorBox发消息时，会因为会话不对导致收不到消息
					if (!TryGetCurrentPlayer(session, out player) || player.ActorId != actorId)
					{
						return;
					}
					
					actorLocationSender.Send(actorLocationMessage).Coroutine();
					
					break;
				}
				// Actor requests and messages without location info are ignored here.
				case IActorRequest actorRequest:
					break;
				case IActorMessage actorMessage:
					break;
				default:
				{
					Game.Scene.GetComponent<MessageDispatcherComponent>().Handle(session, new MessageInfo(opcode, message));
					break;
				}
			}
		}

		/// <summary>
		/// A player counts as current only when its session wrapper points back to this exact
		/// session. A missing proxy, player or session gives null, which never equals the non-null
		/// session, so the method returns false.
		/// </summary>
		private static bool TryGetCurrentPlayer(Session session, out Player player)
		{
			player = session.GetComponent<PlayerProxy>()?.Player;
			return player?.Session?.Session == session;
		}
	}
}

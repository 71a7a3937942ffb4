/*
 * Sends and handles commands between servers, with payloads carried as DData. The Send overloads
 * turn a dist id, endpoint, config or app type into a Session and then call the Session-based
 * Send. That method wraps the serialized args in an InnerRequest, awaits the reply and turns any
 * failure into a ResponseUtil.CommonError result instead of throwing. The Post overloads send
 * one-way InnerMessages, and batch posts serialize the args only once. HandleAsync runs on the
 * receiving side and dispatches by msgId to the handler registered in InnerCommandComponent.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
	public static class InnerCommand
	{
		#region 系统命令
		/// <summary>
		/// Error payloads are serialized once by the static initializer, so callers can reply with
		/// ready-made bytes instead of rebuilding the DData each time.
		/// </summary>
		public static readonly byte[] Server_Error = ResponseUtil.CommonError("Server_Error").ToBytes();
		public static readonly byte[] Server_Maintain = ResponseUtil.CommonError("Server_Maintain").ToBytes();
		public static readonly byte[] Server_Dist_Null = ResponseUtil.CommonError("Server_Dist_Null").ToBytes();
		public static readonly byte[] Server_Connect_Fail = ResponseUtil.CommonError("Server_Connect_Fail").ToBytes();
		public static readonly byte[] Server_Zone_Error = ResponseUtil.CommonError("Server_Zone_Error").ToBytes();
		public static readonly byte[] Server_Command_Missing = ResponseUtil.CommonError("Server_Command_Missing").ToBytes();
		public static readonly byte[] Server_Area_Service_Error = ResponseUtil.CommonError("Server_Area_Service_Error").ToBytes();
		public static readonly byte[] Server_Game_Service_Error = ResponseUtil.CommonError("Server_Game_Service_Error").ToBytes();
		public static readonly byte[] Server_Join_Area_Error = ResponseUtil.CommonError("Server_Join_Area_Error").ToBytes();
		#endregion

		#region Request
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ETTask<DData> Send(int distId, ushort msgId, DData args)
		{
			var server = GameServerConfigCategory.Instance.GetDist(distId);
			return Send(server.InnerIPPort, msgId, args);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ETTask<DData> Send(IPEndPoint innerIPPort, ushort msgId, DData args)
		{
			return Send(App.GetSession(innerIPPort), msgId, args);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ETTask<DData> Send(AServerConfig config, ushort msgId, DData args)
		{
			return Send(config.InnerIPPort, msgId, args);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ETTask<DData> Send(AppType appType, ushort msgId, DData args)
		{
			return Send(App.GetSession(appType), msgId, args);
		}

		/// <summary>
		/// RPC failures are never thrown to the caller: a non-zero response Error, an RpcException
		/// or any other exception all come back as a CommonError DData, so callers must check the
		/// result.
		/// </summary>
		public static async ETTask<DData> Send(Session session, ushort msgId, DData args)
		{
			try
			{
				Tracer.Inner.Trace("Send inner command({0}), with args: {1}", msgId, args);
				var response = await session.Call(new InnerRequest { MsgId = msgId, Data = args.ToBytes() });
				
				// A non-zero Error returns Server_Error without reading the payload; only a reply
				// with Error 0 is cast to InnerResponse and decoded.
				if (response.Error != 0) return ResponseUtil.CommonError("Server_Error");

				var rc = DData.FromBytes(((InnerResponse) response).Data);
				
				Tracer.Inner.Trace("Response inner command({0}), with result: {1}", msgId, rc);
				return rc;
			}
			catch(RpcException e)
			{
				Log.Warning($"Send {Tracer.Inner.GetName(msgId)} with args {args} error:\n {e}");

				// RpcException codes up to and including 100000 map to Server_Connect_Fail and
				// higher codes map to Server_Error; for example, 100000 gives Server_Connect_Fail
				// and 100001 gives Server_Error.
				var err = e.Error <= 100000 ? "Server_Connect_Fail" : "Server_Error";
				return ResponseUtil.CommonError(err);
			}
			catch(Exception e)
			{
				Log.Error(e);
				return ResponseUtil.CommonError("Server_Error");
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ETTask<DData> Send(IPEndPoint innerIPPort, ushort msgId, byte[] args)
		{
			return Send(App.GetSession(innerIPPort), msgId, args);
		}

		/// <summary>
		/// Works like the DData overload, but the args are already serialized, so they are passed
		/// through as they are and left out of the trace.
		/// </summary>
		public static async ETTask<DData> Send(Session session, ushort msgId, byte[] args)
		{
			try
			{
				Tracer.Inner.Trace("Send inner command({0})", msgId);
				var response = await session.Call(new InnerRequest { MsgId = msgId, Data = args });
				
				if (response.Error != 0) return ResponseUtil.CommonError("Server_Error");

				var rc = DData.FromBytes(((InnerResponse) response).Data);
				
				Tracer.Inner.Trace ("Response inner command({0}), with result: {1}", msgId, rc);
				return rc;
			}
			catch(RpcException e)
			{
				Log.Warning($"Send {Tracer.Inner.GetName(msgId)} error:\n {e}");

				var err = e.Error <= 100000 ? "Server_Connect_Fail" : "Server_Error";
				return ResponseUtil.CommonError(err);
			}
			catch(Exception e)
			{
				Log.Error(e);
				return ResponseUtil.CommonError("Server_Error");
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ETTask<DData> SendWithRetry(IPEndPoint innerIPPort, ushort msgId, byte[] args, int retryTimes = 5)
		{
			return SendWithRetry(App.GetSession(innerIPPort), msgId, args, retryTimes);
		}

		/// <summary>
		/// Makes up to retryTimes + 1 attempts and returns at the first success. After each failure
		/// it waits times × 1000 ms. With the default of 5 that means 6 attempts with waits of 1 to
		/// 6 seconds, and the 6-second wait comes after the last attempt, before the error is
		/// returned.
		/// </summary>
		public static async ETTask<DData> SendWithRetry(Session session, ushort msgId, byte[] args, int retryTimes = 5)
		{
			Tracer.Inner.Trace("Send inner command({0})", msgId);

			int times = 0;

			// Every failing path assigns error, so after the loop it holds the error name from the
			// last attempt.
			string error;
			
			do
			{
				try
				{
					var response = await session.Call(new InnerRequest { MsgId = msgId, Data = args });
				
					if (response.Error != 0)
					{
						error = "Server_Error";
					}
					else
					{
						var rc = DData.FromBytes(((InnerResponse) response).Data);
				
						Tracer.Inner.Trace ("Response inner command({0}), with result: {1}", msgId, rc);
						return rc;
					}
				}
				catch(RpcException e)
				{
					// The loop condition decrements retryTimes, so it is 0 or below only on the
					// last attempt; only that final failure is logged, and earlier failures pass
					// silently.
					if(retryTimes <= 0) Log.Warning($"Send {Tracer.Inner.GetName(msgId)} error:\n {e}");
					error = e.Error <= 100000 ? "Server_Connect_Fail" : "Server_Error";
				}
				catch(Exception e)
				{
					if(retryTimes <= 0) Log.Error(e);
					error = "Server_Error";
				}
				
				++times;
				// The wait grows by one second per attempt and also runs after the final failure,
				// which delays the returned error.
				await TimerComponent.Instance.WaitAsync(times * 1000);
				
			}while(retryTimes-- > 0);
			
			var rc2 = ResponseUtil.CommonError(error);
			
			Tracer.Inner.Trace ("Response inner command({0}), with failure: {1}", msgId, rc2);
			return rc2;
		}
		#endregion
		#region Post
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Post(int distId, ushort msgId, DData args)
		{
			// If there is no config for the dist id, nothing is sent and nothing is reported.
			var server = GameServerConfigCategory.Instance.GetDist(distId);
			if (server != null) Post(server.InnerIPPort, msgId, args);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Post(IPEndPoint innerIPPort, ushort msgId, DData args)
		{
			Post(App.GetSession(innerIPPort), msgId, args);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Post(AppType appType, ushort msgId, DData args)
		{
			Post(App.GetSession(appType), msgId, args);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Post(IEnumerable<AServerConfig> list, ushort msgId, DData args)
		{
			Tracer.Inner.Trace("Post batch inner message({0}), with args: {1}", msgId, args);

			// The args are serialized once, and the same InnerMessage instance is sent to every
			// config's inner endpoint.
			var message = new InnerMessage { MsgId = msgId, Data = args.ToBytes() };
			
			foreach(var config in list)
			{
				Post(App.GetSession(config.InnerIPPort), message);
			}
		}

		/// <summary>
		/// Works like the batch Post, but sends only to configs for which selector returns true;
		/// the message is built even if none of them match.
		/// </summary>
		public static void Post(IEnumerable<AServerConfig> list, ushort msgId, DData args, Func<AServerConfig, bool> selector)
		{
			Tracer.Inner.Trace("Post batch2 inner message({0}), with args: {1}", msgId, args);

			var message = new InnerMessage { MsgId = msgId, Data = args.ToBytes() };
			
			foreach(var config in list)
			{
				if(selector(config)) Post(App.GetSession(config.InnerIPPort), message);
			}
		}

		public static void Post(Session session, ushort msgId, DData args)
		{
			Tracer.Inner.Trace("Post inner message({0}), with args: {1}", msgId, args);
			
			Post(session, new InnerMessage { MsgId = msgId, Data = args.ToBytes() });
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Post(IPEndPoint innerIPPort, InnerMessage message)
		{
			Post(App.GetSession(innerIPPort), message);
		}

		/// <summary>
		/// Every Post overload returns void and awaits no reply, so the caller gets no result or
		/// error from the target.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		static void Post(Session session, InnerMessage message)
		{
			session.Send(message);
		}
		#endregion

		#region HandleCommand
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Handle(ushort msgId, DData args)
		{
			// Starts HandleAsync without awaiting it and discards its DData result; handler
			// exceptions are still logged inside HandleAsync.
			HandleAsync(msgId, args).Coroutine();
		}

		public static async ETTask<DData> HandleAsync(ushort msgId, DData args)
		{
			// If no handler is registered for msgId, this returns Server_Command_Missing without
			// logging anything.
			if(!SingleComponent<InnerCommandComponent>.Instance.TryGetValue(msgId, out AInnerCommand handler))
				return ResponseUtil.CommonError("Server_Command_Missing");
			
			try
			{
				Tracer.Inner.Trace("Handle inner command({0}), with args: {1}", msgId, args);
				// The try also covers the call into handler.Handle, so an exception raised there
				// is logged and returned as Server_Error.
				var rc = await handler.Handle(args);
				return rc;
			}
			catch(Exception e)
			{
				Log.Error(e);
				return ResponseUtil.CommonError("Server_Error");
			}
		}
		#endregion
	}
}

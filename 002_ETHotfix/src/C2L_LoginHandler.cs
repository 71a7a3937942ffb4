/*
 * Handles a client's login RPC on Login servers: it runs a chain of rejection checks and, if all
 * of them pass, hands the request to LoginServerComponent for a fresh login or a reconnect.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.Login)]
	public class C2L_LoginHandler : AMRpcHandler<C2L_Login, L2C_Login>
	{
		protected override  async ETTask Run(Session session, C2L_Login request, L2C_Login response, Action reply)
		{
			// Every early rejection fills response.Message, calls reply and returns; only a
			// blocked account also sets response.Error.
			if (string.IsNullOrEmpty(request.Account))
			{
				response.Message = "Data_Error";
				reply();
				return;
			}

			if (WhiteListSystem.IsBlackUser(SingleComponent<WhiteListComponent>.Instance, request.Account))
			{
				response.Error = ErrType.User_Login_Blocked;
				response.Message = "User_Login_Blocked";
				reply();
				return;
			}

			if (!SingleComponent<ServerStateComponent>.Instance.IsNormal)
			{
				response.Message = "Server_Maintain";
				reply();
				return;
			}

            if (!VersionComponentSystem.CheckLogin(SingleComponent<VersionComponent>.Instance, request.Version, request.Client))
            {
                response.Message = "Server_Version_Update";
				reply();
				return;
			}
			
			var clientIP = session.RemoteAddress.Address;
			if (WhiteListSystem.IsBlackIP(SingleComponent<WhiteListComponent>.Instance, clientIP))
			{
				response.Message = "User_Ip_Blocked";
				reply();
				return;
			}
			
			// When the state is not Normal, a whitelisted IP or account still gets through, and
			// anyone else receives the maintenance tips as the message.
			if (!SingleComponent<ServerStateComponent>.Instance.CheckState(ServerState.Normal))
			{
				bool ok = WhiteListSystem.IsWhiteIP(SingleComponent<WhiteListComponent>.Instance, clientIP) || WhiteListSystem.IsWhiteUser(SingleComponent<WhiteListComponent>.Instance, request.Account);
				if (!ok)
				{
					response.Message = ServerStateComponentSystem.GetMaintainTips(SingleComponent<ServerStateComponent>.Instance);
					reply();
					return;
				}
			}

			Tracer.Login.Trace(request.Account, "Start login({0}) from {1} to {2}", request.Reconnect, session.RemoteAddress, request.DistId);
			// The session's InstanceId is captured before any await, and the lambdas below compare
			// against it again. This lets the login component check that the session is still the
			// same instance before replying.
			long instanceId = session.InstanceId;
			DData client = DData.FromProtoBytes(request.Data);
			if (request.Reconnect)
			{
				Tracer.Login.BeginSample(request.Account);
				await LoginServerComponentSystem.Reconnect(SingleComponent<LoginServerComponent>.Instance, request.Account, request.DistId, client, response, reply, () => session.InstanceId == instanceId);
				Tracer.Login.EndSample(request.Account);
			}
			else
			{
				Tracer.Login.BeginSample(request.Account);
				await LoginServerComponentSystem.Login(SingleComponent<LoginServerComponent>.Instance, request.Account, request.DistId, client, response, reply, () => session.InstanceId == instanceId);
				Tracer.Login.EndSample(request.Account);
			}
			// Logs the outcome only after Login or Reconnect has returned, using whatever Message
			// and Error they left in response.
			Tracer.Login.Trace(request.Account, "Login({0}) to {1} with result {2}({3})", request.Reconnect, request.DistId, response.Message, response.Error);
		}
    }
}

/*
 * Gate handler for the client login RPC. While the server state is not normal it answers at once
 * with "Server_Maintain". Otherwise it wraps the login in a trace sample keyed by account and
 * passes session, request, response and reply to LoginComponentSystem.TryLoginAsync, which fills
 * the response and replies.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.Gate)]
	public class C2G_LoginHandler : AMRpcHandler<C2G_Login, G2C_Login>
	{
		protected override async ETTask Run(Session session, C2G_Login request, G2C_Login response, Action reply)
        {
            if (!SingleComponent<ServerStateComponent>.Instance.IsNormal)
            {
                response.Message = "Server_Maintain";
                // The client still gets an answer on this path, but no trace sample is opened.
                reply();
                return;
            }

            Tracer.Login.BeginSample(request.Account);
            Tracer.Login.Trace(request.Account, "start Login({0}) with key {1}", request.Reconnect, request.Key);

            await LoginComponentSystem.TryLoginAsync(SingleComponent<LoginComponent>.Instance,
                session, request, response, reply, session.InstanceId);

            Tracer.Login.Trace(request.Account, "Login({0}) with result {1}({2})", request.Reconnect, response.Message, response.Error);
            Tracer.Login.EndSample(request.Account);
        }
	}
}

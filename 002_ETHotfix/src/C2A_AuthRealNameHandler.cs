/*
 * Handles the client's real-name authentication RPC on the account server. While the server state
 * is normal it passes the account, user id, token, ID card and name to AccountServerComponent;
 * otherwise it answers Server_Maintain. Either result is written as text into response.Message
 * before reply.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.Account)]
    public class C2A_AuthRealNameHandler : AMRpcHandler<C2A_AuthRealName, A2C_AuthRealName>
    {
        protected override async ETTask Run(Session session, C2A_AuthRealName request, A2C_AuthRealName response,
            Action reply)
        {
            DData result;
            if (SingleComponent<ServerStateComponent>.Instance.IsNormal)
            {
                result = await SingleComponent<AccountServerComponent>.Instance.AuthRealName(request.Account,
                    request.UserId, request.Token, request.IDCard, request.Name);
            }
            else
            {
                result = ResponseUtil.CommonError("Server_Maintain");
            }

            response.Message = result.ToString();
            
            reply();
        }
    }
}

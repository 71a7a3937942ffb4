/*
 * Handles the client's login RPC. While the server state is normal it passes the account and
 * password to AccountServerComponent.Login; otherwise it answers Server_Maintain. The resulting
 * DData is written as text into response.Message and the reply is sent.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.Account)]
    public class C2A_LoginAccountHandler : AMRpcHandler<C2A_Login, A2C_Login>
    {
        protected override async ETTask Run(Session session, C2A_Login request, A2C_Login response, Action reply)
        {
            DData result;
            if (SingleComponent<ServerStateComponent>.Instance.IsNormal)
            {
                result = await SingleComponent<AccountServerComponent>.Instance.Login(request.Account, request.Password);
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

/*
 * Handles account registration on the account server. The account and password are validated
 * locally before AccountServerComponent.Register is called, and maintenance mode answers
 * Server_Maintain instead. Every outcome is returned as text in response.Message.
 */
using System;
using System.Text.RegularExpressions;
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.Account)]
    public class C2A_RegisterHandler : AMRpcHandler<C2A_Register, A2C_Register>
    {
        protected override async ETTask Run(Session session, C2A_Register request, A2C_Register response, Action reply)
        {
            DData result;
            if (SingleComponent<ServerStateComponent>.Instance.IsNormal)
            {
                var account = request.Account;
                // Accepts lengths 6 to 12 inclusive; the pattern is anchored only at the start, so
                // it tests that the first character is an ASCII letter or digit.
                if (account.Length < 6 || account.Length > 12 ||
                    !Regex.IsMatch(account, "^([a-zA-Z0-9])"))
                {
                    result = ResponseUtil.CommonError("User_Create_Wrongful");
                }
                else
                {
                    var password = request.Password;
                    // A null or empty password fails with the same User_Create_Wrongful key as a
                    // rejected account.
                    if (string.IsNullOrEmpty(password))
                    {
                        result = ResponseUtil.CommonError("User_Create_Wrongful");
                    }
                    else
                    {
                        result = await SingleComponent<AccountServerComponent>.Instance.Register(account, password);
                    }
                }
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

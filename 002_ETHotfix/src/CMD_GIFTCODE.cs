/*
 * Redeems a general gift code: a missing or empty "code" argument gets a format error, and any
 * other value goes to the data center's code exchange, whose reply is returned as it is.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_GIFTCODE : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_GIFTCODE; }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            string code = args.QueryString("code");
            if (string.IsNullOrEmpty(code))
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Code_FormatInvalid);
            }
            DData res = await DataCenterSystem.TryExchangeCode(SingleComponent<DataCenterComponent>.Instance, role, code);
            return res;
        }
    }
}

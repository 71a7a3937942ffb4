/*
 * Copies the request's "ip" and "address" strings onto the role's profile and always replies with
 * success.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_REFRESH_ADDRESS : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_REFRESH_ADDRESS; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            string ip = args.QueryString("ip");
            string address = args.QueryString("address");
            player.Role.Profile.Ip = ip;
            player.Role.Profile.Address = address;
            return ResponseUtil.Success;
        }
    }
}

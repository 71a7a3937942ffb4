/*
 * Forwards a log-record load for the role to LogRecordComponent. The type and version are taken
 * from the request, and the component's reply is returned unchanged.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LOAD_LOG_RECORD : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1202;
        }
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var response = await SingleComponent<LogRecordComponent>.Instance.LoadRecords(player.Role, args.QueryString("type"), args.QueryLong("version"));
            return response;
        }
    }
}

/*
 * Forwards the player info query for the role to PlayerComponent and returns its task unchanged.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_PLAYER_QUERY_INFO : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1201;
        }
        public override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            return SingleComponent<PlayerComponent>.Instance.CMD_PLAYER_QUERY_INFO(role, args);
        }
    }
}

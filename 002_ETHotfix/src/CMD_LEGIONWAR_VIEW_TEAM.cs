/*
 * Handles message 6905 by reading "guid" and returning that player's LegionWar team from
 * Api.Player.GetTeamAsync, without checking legion state.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LEGIONWAR_VIEW_TEAM : LegionCommand
    {
        public override ushort GetMsgID()
        {
            return 6905;
        }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var guid = args.QueryString("guid");
            return Api.Player.GetTeamAsync(guid, TeamType.LegionWar);
        }
    }
}

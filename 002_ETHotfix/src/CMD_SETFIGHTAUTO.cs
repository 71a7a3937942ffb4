/*
 * Updates the role's tactics switches from two parallel lists, "types" and "values", paired by
 * index. It then queues the tactics extra message and returns an empty response.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class CMD_SETFIGHTAUTO : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_SETFIGHTAUTO; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData resDB = new DData();
            List<int> types = args.QueryIntList("types");
            List<bool> values = args.QueryBooleanList("values");
            // The lists must pair up one to one. For example, three types with two values is
            // rejected before any change.
            if (types.Count != values.Count)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            for (int i = 0; i < types.Count; i++)
            {
                var preValue = player.Role.Profile.GetTactics(types[i]);
                // Only values that differ are written, so SetTactics is skipped for unchanged
                // types.
                if (preValue != values[i])
                {
                    player.Role.Profile.SetTactics(types[i], values[i]);
                }
            }

            player.AddExtraMessage((int)PropertyType.ExtraMessage_Tactics);

            return resDB;
        }
    }
}

/*
 * Handles message 1778; the profile stores the inverse of the show flag, so show=true clears
 * HideRelicDisplay.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RELIC_SET_SHOW : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1778;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Role role, DData args)
        {
            role.Profile.HideRelicDisplay = !args.QueryBoolean("show");
            return ResponseUtil.Success;
        }
    }
}

/*
 * Handles message 1752 by awaiting ZodiacHelper's CMD_ZODIAC_RESET with the player and request and
 * returning its result unchanged.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ZODIAC_RESET : RoleCommand
    {
        public override ushort GetMsgID() => 1752;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData rstl = await SingleComponent<ZodiacHelper>.Instance.CMD_ZODIAC_RESET(player, args);
            return rstl;
        }
    }
}

/*
 * Handles message 1753 by awaiting ZodiacHelper's CMD_ZODIAC_STELE_UPGRADE with the player and
 * request and returning its result unchanged.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ZODIAC_STELE_UPGRADE : RoleCommand
    {
        public override ushort GetMsgID() => 1753;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData rstl = await SingleComponent<ZodiacHelper>.Instance.CMD_ZODIAC_STELE_UPGRADE(player, args);
            return rstl;
        }
    }
}

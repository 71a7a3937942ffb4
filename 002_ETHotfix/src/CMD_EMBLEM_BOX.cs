/*
 * Handles message 4237, turning accumulated EmblemValue into item 1453 at a price of 1000 points
 * each.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_EMBLEM_BOX : RoleCommand
	{
        public override ushort GetMsgID()
        {
            return 4237;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (player.Profile.EmblemValue < 1000)
                return ResponseUtil.CommonError("Emblem_NotEnough_Lucky");

            var i = 0;
            while (player.Profile.EmblemValue >= 1000)
            {
                player.Profile.EmblemValue -= 1000;
                player.GiveBonus(1453, 1, "纹章宝箱");

                // The counter caps one request at 101 boxes. For example, EmblemValue 2500 gives
                // two boxes and leaves 500.
                if (i++ >= 100)
                    break;
            }

            return await ResponseUtil.SuccessTask();
        }
	}
}

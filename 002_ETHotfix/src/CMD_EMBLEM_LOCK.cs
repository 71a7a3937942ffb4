/*
 * Handles message 4239, flipping an emblem's Lock flag; compose and decompose refuse locked
 * emblems as materials.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_EMBLEM_LOCK : RoleCommand
	{
        public override ushort GetMsgID()
        {
            return 4239;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
			var iid = args.QueryLong("id");

			var emblem = player.Emblems.Get(iid);
			if (emblem == null)
				return ResponseUtil.CommonError("Data_Error");

			emblem.Lock = !emblem.Lock;
			return await ResponseUtil.SuccessTask();
		}
	}
}

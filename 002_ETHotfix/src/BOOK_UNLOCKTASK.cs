/*
 * Handles message 6305 by granting a handbook entry's bonus once, only after every task listed in
 * its config reports complete for the player's role.
 */
using ETModel;

namespace ETHotfix
{
	public class BOOK_UNLOCKTASK : RoleCommand
	{
		public override ushort GetMsgID() => 6305;
		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int id = args.QueryInt("id");
			var config = HandBookDataConfig2Category.Instance.Get(id);
			if (config is null) return ResponseUtil.CommonError();
			var tasks = config.GetTaskConfigs();
			foreach (var task in tasks)
			{
				if (!task.IsComplete(player.Role)) return ResponseUtil.CommonError("Task_NotFinish");
			}
			// The flag is checked after the task loop and set before the bonus is given, so a
			// second request returns Activity_Bonused instead of paying again.
			if (player.Profile.CheckHandBook2Flags(config.Id)) return ResponseUtil.CommonError("Activity_Bonused");
			player.Profile.SetHandBook2Flags(config.Id);
			var bonusGot = config.GetBonusInfos();
			player.GiveBonus(bonusGot, "玩法手册");
			return ResponseUtil.Success;
		}
	}
}

/*
 * Handles message 6303 by paying out, in one request, every handbook task reward under the given
 * book id that is complete and not yet recorded.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_BOOK_TASKWORK : RoleCommand
	{
		public override ushort GetMsgID() => 6303;
		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int id = args.QueryInt("id");
			var config = HandBookDataConfigCategory.Instance.Get(id);
			if (config is null) return ResponseUtil.CommonError();
			var role = player.Role;
			var configs = HandBookTaskConfigCategory.Instance.GetRewords(player, id);
			foreach (var config2 in configs)
			{
				// Already-claimed and unfinished tasks are skipped rather than failing the
				// request, so it succeeds even when nothing is paid.
				if (role.HasRecord(RecordType.HandBook2RewardMask, config2.Id)) continue;
				if (!config2.IsComplete(role)) continue;
				role.SetRecord(RecordType.HandBook2RewardMask, config2.Id);
				role.GiveBonus(config2.GetBonusInfos(), "指挥官手册任务");
			}
			return ResponseUtil.Success;
		}
	}
}

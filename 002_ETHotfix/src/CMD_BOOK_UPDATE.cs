/*
 * Handles message 6304 by finishing a handbook book only when its config exists, it is exactly one
 * above the profile's HandBookLevel, and all its tasks are complete.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_BOOK_UPDATE : RoleCommand
	{
		//完成手册
		public override ushort GetMsgID() => 6304;

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int bookId = args.QueryInt("id");
			var config = HandBookDataConfigCategory.Instance.Get(bookId);
			if (config is null) return ResponseUtil.CommonError();
			// Books must be finished in order: with HandBookLevel 3, only bookId 4 passes.
			if (player.Profile.HandBookLevel + 1 != bookId) return ResponseUtil.CommonError();
			if (!HandBookTaskConfigCategory.Instance.IsComplete(player.Role, bookId)) return ResponseUtil.CommonError();
			await player.FinishHandBook(bookId);
			return ResponseUtil.Success;
		}
	}
}

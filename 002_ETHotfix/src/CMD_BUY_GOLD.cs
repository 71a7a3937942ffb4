/*
 * Handles message 1002 by crediting the player with the requested amount of gold; no price or cap
 * is checked here.
 */
using ETModel;

namespace ETHotfix
{
	[RoleCommand(1002, needLock: true)]
	public class CMD_BUY_GOLD : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 1002;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int count = args?.QueryInt("num", 0) ?? 0;
			// A missing args or a num of zero or below gets a success reply but grants nothing.
			if (count <= 0)
			{
				return ResponseUtil.Success;
			}
			player.AddGold(count, "购买", 1);
			return ResponseUtil.Success;
		}
	}
}

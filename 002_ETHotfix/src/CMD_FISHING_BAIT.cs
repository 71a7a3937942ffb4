/*
 * Handles message 9061 by taking the balance amount from the role's fishing info and applying it
 * through FishingUpdate only when it is positive.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FISHING_BAIT : RoleCommand
	{
		public override ushort GetMsgID() => 9061;
		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			int amount = role.FishingInfo.Balance();
			if (amount > 0) role.FishingInfo.FishingUpdate(amount);
			return ResponseUtil.Success;
		}
	}
}

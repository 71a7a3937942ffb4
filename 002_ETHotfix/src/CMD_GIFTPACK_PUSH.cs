/*
 * Routes message 1552 to the GiftPackComponent singleton's CMD_GIFTPACK_PUSH, passing the player's
 * role and the arguments.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GIFTPACK_PUSH : RoleCommand
	{
		public override ushort GetMsgID() => 1552;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return SingleComponent<GiftPackComponent>.Instance.CMD_GIFTPACK_PUSH(player.Role, args);
		}
	}
}

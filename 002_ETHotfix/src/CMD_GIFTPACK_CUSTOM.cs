/*
 * Routes message 1551 to the GiftPackComponent singleton's CMD_GIFTPACK_CUSTOM, passing the
 * player's role and the arguments.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_GIFTPACK_CUSTOM : RoleCommand
	{
		public override ushort GetMsgID() => 1551;
		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return SingleComponent<GiftPackComponent>.Instance.CMD_GIFTPACK_CUSTOM(player.Role, args);
		}
	}
}

/*
 * Routes message 3221 to the FriendComponent singleton's CMD_FRIEND_DUEL, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_DUEL : RoleCommand
	{
		public override ushort GetMsgID() => 3221;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_DUEL(role, args);
		}
	}
}

/*
 * Routes message 3202 to the FriendComponent singleton's CMD_FRIEND_SUGGEST, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_SUGGEST : RoleCommand
	{
		public override ushort GetMsgID() => 3202;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_SUGGEST(role, args);
		}
	}
}

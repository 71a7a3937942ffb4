/*
 * Routes message 3201 to the FriendComponent singleton's CMD_FRIEND_SEARCH, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_SEARCH : RoleCommand
	{
		public override ushort GetMsgID() => 3201;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_SEARCH(role, args);
		}
	}
}

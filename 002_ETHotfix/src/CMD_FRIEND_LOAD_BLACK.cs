/*
 * Routes message 3215 to the FriendComponent singleton's CMD_FRIEND_LOAD_BLACK, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_LOAD_BLACK : RoleCommand
	{
		public override ushort GetMsgID() => 3215;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_LOAD_BLACK(role, args);
		}
	}
}

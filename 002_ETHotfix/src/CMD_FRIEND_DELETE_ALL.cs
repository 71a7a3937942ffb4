/*
 * Routes message 3210 to the FriendComponent singleton's CMD_FRIEND_DELETE_ALL, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_DELETE_ALL : RoleCommand
	{
		public override ushort GetMsgID() => 3210;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_DELETE_ALL(role, args);
		}
	}
}

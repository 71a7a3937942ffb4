/*
 * Routes message 3219 to the FriendComponent singleton's CMD_FRIEND_POINT_ALL, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_POINT_ALL : RoleCommand
	{
		public override ushort GetMsgID() => 3219;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_POINT_ALL(role, args);
		}
	}
}

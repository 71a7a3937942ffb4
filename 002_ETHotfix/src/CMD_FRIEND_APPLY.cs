/*
 * Routes message 3203 to the FriendComponent singleton's CMD_FRIEND_APPLY, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_APPLY : RoleCommand
	{
		public override ushort GetMsgID() => 3203;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_APPLY(role, args);
		}
	}
}

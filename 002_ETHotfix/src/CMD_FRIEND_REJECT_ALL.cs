/*
 * Routes message 3209 to the FriendComponent singleton's CMD_FRIEND_REJECT_ALL, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_REJECT_ALL : RoleCommand
	{
		public override ushort GetMsgID() => 3209;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_REJECT_ALL(role, args);
		}
	}
}

/*
 * Routes message 3216 to the FriendComponent singleton's CMD_FRIEND_LOCK, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_LOCK : RoleCommand
	{
		public override ushort GetMsgID() => 3216;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_LOCK(role, args);
		}
	}
}

/*
 * Routes message 3206 to the FriendComponent singleton's CMD_FRIEND_REJECT, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_REJECT : RoleCommand
	{
		public override ushort GetMsgID() => 3206;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_REJECT(role, args);
		}
	}
}

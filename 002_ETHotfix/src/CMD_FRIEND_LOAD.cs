/*
 * Routes message 3213 to the FriendComponent singleton's CMD_FRIEND_LOAD, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_LOAD : RoleCommand
	{
		public override ushort GetMsgID() => 3213;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_LOAD(role, args);
		}
	}
}

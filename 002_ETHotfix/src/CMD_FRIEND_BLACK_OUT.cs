/*
 * Routes message 3212 to the FriendComponent singleton's CMD_FRIEND_BLACK_OUT, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_BLACK_OUT : RoleCommand
	{
		public override ushort GetMsgID() => 3212;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_BLACK_OUT(role, args);
		}
	}
}

/*
 * Routes message 3208 to the FriendComponent singleton's CMD_FRIEND_AGREE_ALL, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_AGREE_ALL : RoleCommand
	{
		public override ushort GetMsgID() => 3208;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_AGREE_ALL(role, args);
		}
	}
}

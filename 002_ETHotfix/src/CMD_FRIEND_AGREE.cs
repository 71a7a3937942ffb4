/*
 * Routes message 3205 to the FriendComponent singleton's CMD_FRIEND_AGREE, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_AGREE : RoleCommand
	{
		public override ushort GetMsgID() => 3205;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_AGREE(role, args);
		}
	}
}

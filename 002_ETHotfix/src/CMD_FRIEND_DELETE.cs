/*
 * Routes message 3207 to the FriendComponent singleton's CMD_FRIEND_DELETE, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_DELETE : RoleCommand
	{
		public override ushort GetMsgID() => 3207;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_DELETE(role, args);
		}
	}
}

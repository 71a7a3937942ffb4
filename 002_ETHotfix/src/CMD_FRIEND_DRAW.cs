/*
 * Routes message 3220 to the FriendComponent singleton's CMD_FRIEND_DRAW, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_DRAW : RoleCommand
	{
		public override ushort GetMsgID() => 3220;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_DRAW(role, args);
		}
	}
}

/*
 * Routes message 3222 to the FriendComponent singleton's CMD_FRIEND_CHAT, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_CHAT : RoleCommand
	{
		public override ushort GetMsgID() => 3222;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_CHAT(role, args);
		}
	}
}

/*
 * Routes message 3223 to the FriendComponent singleton's CMD_FRIEND_LOAD_CHAT, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_FRIEND_LOAD_CHAT : RoleCommand
	{
		public override ushort GetMsgID() => 3223;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_FRIEND_LOAD_CHAT(role, args);
		}
	}
}

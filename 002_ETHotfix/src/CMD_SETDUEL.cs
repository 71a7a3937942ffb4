/*
 * Routes message 3224 to the FriendComponent singleton's CMD_SETDUEL, returning its task
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_SETDUEL : RoleCommand
	{
		public override ushort GetMsgID() => 3224;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<FriendComponent>.Instance.CMD_SETDUEL(role, args);
		}
	}
}

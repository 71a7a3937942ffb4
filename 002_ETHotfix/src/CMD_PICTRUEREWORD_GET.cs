/*
 * Answers the command with success and changes nothing.
 */
using ETModel;

namespace ETHotfix
{
	[Message(6155)]
	public class CMD_PICTRUEREWORD_GET : RoleCommand
	{
		public override ushort GetMsgID() => 6155;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return ResponseUtil.Success;
		}
	}
}

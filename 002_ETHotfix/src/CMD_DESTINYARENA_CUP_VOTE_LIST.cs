/*
 * Delegates the cup vote list query to DestinyArenaCupMatchSystem, passing the singleton match
 * component, the role and the raw arguments.
 */
using ETModel;

namespace ETHotfix
{

	public class CMD_DESTINYARENA_CUP_VOTE_LIST : RoleCommand
	{
		public override ushort GetMsgID() => 9454;

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return DestinyArenaCupMatchSystem.CMD_ZONE_DESTINYARENA_CUP_VOTE_LIST(SingleComponent<DestinyArenaCupMatchComponent>.Instance, role, args);
		}
	}

}

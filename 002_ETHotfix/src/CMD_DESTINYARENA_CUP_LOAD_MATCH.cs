/*
 * Forwards message 9459 from a role to DestinyArenaCupMatchSystem's match loader, using the shared
 * DestinyArenaCupMatchComponent instance, and returns that result unchanged.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 命运竞技场锦标赛_小组赛对战信息
	/// </summary>
	public class CMD_DESTINYARENA_CUP_LOAD_MATCH : RoleCommand
	{
		public override ushort GetMsgID() => 9459;

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return DestinyArenaCupMatchSystem.CMD_ZONE_DESTINYARENA_CUP_LOAD_MATCH(SingleComponent<DestinyArenaCupMatchComponent>.Instance, role, args);
		}
	}
}

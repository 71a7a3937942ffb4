/*
 * Forwards message 9458 from a role to DestinyArenaCupMatchSystem's team update, using the shared
 * DestinyArenaCupMatchComponent instance, and returns that result unchanged.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 命运竞技场锦标赛_修改战队信息
	/// </summary>
	public class CMD_DESTINYARENA_CUP_UPDATE_TEAM : RoleCommand
	{
		public override ushort GetMsgID() => 9458;

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return DestinyArenaCupMatchSystem.CMD_ZONE_DESTINYARENA_CUP_UPDATE_TEAM(SingleComponent<DestinyArenaCupMatchComponent>.Instance, role, args);
		}
	}
}

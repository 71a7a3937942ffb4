/*
 * Forwards message 9456 from a role to DestinyArenaCupMatchSystem's group loader, using the shared
 * DestinyArenaCupMatchComponent instance, and returns that result unchanged.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 命运竞技场锦标赛_获取分组信息
	/// </summary>
	public class CMD_DESTINYARENA_CUP_LOAD_GROUPS : RoleCommand
	{
		public override ushort GetMsgID() => 9456;

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return DestinyArenaCupMatchSystem.CMD_ZONE_DESTINYARENA_CUP_LOAD_GROUPS(SingleComponent<DestinyArenaCupMatchComponent>.Instance, role, args);
		}
	}
}

/*
 * Forwards message 9460 from a role to DestinyArenaCupMatchSystem's rank handler, using the shared
 * DestinyArenaCupMatchComponent instance, and returns that result unchanged.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 命运竞技场锦标赛_晋级排行
	/// </summary>
	public class CMD_DESTINYARENA_CUP_RANK : RoleCommand
	{
		public override ushort GetMsgID() => 9460;

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return DestinyArenaCupMatchSystem.CMD_ZONE_DESTINYARENA_CUP_RANK(SingleComponent<DestinyArenaCupMatchComponent>.Instance, role, args);
		}
	}
}

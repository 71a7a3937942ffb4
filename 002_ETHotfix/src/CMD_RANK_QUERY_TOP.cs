/*
 * Passes a role's top-rank query as it is to the same-named handler on the single RankComponent.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_RANK_QUERY_TOP : RoleCommand
	{
		public override ushort GetMsgID() => MSGID.CMD_RANK_QUERY_TOP;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<RankComponent>.Instance.CMD_RANK_QUERY_TOP(role, args);
		}
	}
}

/*
 * Handles message 6153 by giving item 1002 once per monster unit id, the amount taken from
 * MonsterAtlasDiscoveryReward at the unit config's MonsterType.
 */
using ETModel;

namespace ETHotfix
{
	//收集新怪获得系统赠送的钻石
	public class CMD_MONSTERATLAS_NEW : RoleCommand
	{
		public override ushort GetMsgID() => 6153;

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int unitId = args.QueryInt("unitId");
			var config = UnitConfigCategory.Instance.Get(unitId);
			// A unit already rewarded still gets Success, so repeated requests change nothing.
			if (player.HasRecord(RecordType.RecordOfFoundMonsterReward, unitId))
			{
				return ResponseUtil.Success;
			}
			player.SetRecord(RecordType.RecordOfFoundMonsterReward, unitId);
			player.GiveBonus(1002, CommonConfig.MonsterAtlasDiscoveryReward[(int)config.MonsterType], "收集新怪物奖励");
			return ResponseUtil.Success;
		}
	}
}

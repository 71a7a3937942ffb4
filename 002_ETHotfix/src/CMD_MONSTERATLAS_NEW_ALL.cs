/*
 * Pays the discovery reward for every Orchin, Elite and Boss monster the player has seen or that
 * is flagged NoNewEnemy, skipping units already paid.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Message(6156)]
	public class CMD_MONSTERATLAS_NEW_ALL : RoleCommand
	{
		public override ushort GetMsgID() => 6156;

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			List<MonsterType> types = new List<MonsterType>()
			{
				MonsterType.Orchin,
				MonsterType.Elite,
				MonsterType.Boss
			};
			foreach (var type in types)
			{
				List<int> unitIdList = UnitConfigCategory.Instance.GetMonsters(type);
				foreach (int unitId in unitIdList)
				{
					var config = UnitConfigCategory.Instance.Get(unitId);
					if (player.HasRecord(RecordKey.MonsterAtlasSeen, unitId) 
					    || config.NoNewEnemy)
					{
						// The reward-get record means repeated calls pay nothing for units already
						// claimed. The amount is looked up by the unit's monster type.
						if (!player.HasRecord(RecordKey.MonsterAtlasRewardGet, unitId))
						{
							player.SetRecord(RecordKey.MonsterAtlasRewardGet, unitId, true);
							player.GiveBonus(QueueItemType.Polong, CommonConfig.MonsterAtlasDiscoveryReward[(int)config.MonsterType],"收集新怪物奖励");
						}
					}
				}
			}
			return ResponseUtil.Success;
		}
	}
}

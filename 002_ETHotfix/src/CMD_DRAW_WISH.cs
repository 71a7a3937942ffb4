/*
 * Handles message 6053, which stores up to 4 wished unit ids for a race key in DrawInfo.DrawWishs.
 * Ids of 0 or below are skipped. Every other id must exist and have CanWish, and when race is 0
 * the unit at position i must belong to race GetRace(i + 1).
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
	[RoleCommand(6053, needLock: true)]
	public class CMD_DRAW_WISH : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 6053;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			List<int> list = args.QueryIntList("list");
			int race = args.QueryInt("race", 0);
			if (list == null || list.Count > 4)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			for (int i = 0; i < list.Count; i++)
			{
				int unitId = list[i];
				if (unitId <= 0)
				{
					continue;
				}
				UnitConfig unitConfig = UnitConfigCategory.Instance.Get(unitId);
				if (unitConfig == null || !unitConfig.Other.QueryBoolean("CanWish") || (race == 0 && unitConfig.UnitRace != (UnitRace)CollectionUtil.Instance.GetRace(i + 1)))
				{
					return ResponseUtil.CommonError("Data_Error");
				}
			}
			DData wish = player.DrawInfo.DrawWishs;
			if (wish == null)
			{
				wish = new DData();
			}
			// The list is stored under the race number as text, replacing any earlier wish for
			// that race.
			wish.Set(race.ToString(), list);
			player.DrawInfo.DrawWishs = wish;
			return ResponseUtil.Success;
		}
	}
}

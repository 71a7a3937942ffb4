/*
 * Replaces the reinforcement heroes stored on a team for one slot. The handler resolves the team
 * and its link target, then checks that the slot is a reinforcement slot and that every listed id
 * is a guard. It then clears the old set on the requested team and writes the new one.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_TEAM_REINFORCEMENTS_SET : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.TEAM_REINFORCEMENTS_SET;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
			int teamNo = args.QueryInt("id");
			TeamEns team = player.GetTeam(teamNo);
			if(team == null)
				return ResponseUtil.CommonError("Data_Error");
			
			// 先判断是不是外应联军
			TeamEns parent = team;
			// A linked team must exist, but the settings still go on the requested team held in
			// parent.
			if (team.LinkTeam > 0)
			{
				team = player.GetTeam(team.LinkTeam);
				if(team == null)
					return ResponseUtil.CommonError("Data_Error");
			}

			// 判断位置是否为外援
			int slot = args.QueryInt("slot");
			UnitType unitType = UnitSlotConfigCategory.Instance.GetSlotUnitType(slot);
			if(unitType != UnitType.Reinforcements)
				return ResponseUtil.CommonError("Data_Error");
			
			// 读取数据
			List<int> hids = args.QueryIntList("list");
			// A missing list skips the guard checks and only clears the set.
			if (hids != null)
			{
				// 判断是否都是守卫
				int guardCount = 0;
				for (int n = 0; n < hids.Count; n++)
				{
					unitType = UnitSlotConfigCategory.Instance.GetSlotUnitType(hids[n]);
					if (unitType == UnitType.Guard)
						guardCount++;
					else
						return ResponseUtil.CommonError("Team_Reinforcements_NoLeader");
				}
				// Any non-guard id has already returned, so guardCount equals the list length: six
				// ids pass, seven fail.
				if(guardCount > 6)
					return ResponseUtil.CommonError("Team_Reinforcements_NoGuard");

				// 清理旧数据
				parent.ClearReinforcementsSet();
			
				// 设置英雄为外援
				for (int n = 0; n < hids.Count; n++)
				{
					parent.SetReinforcementsSet(hids[n], slot, true);
				}
			}
			else
			{
				// 全清理掉
				parent.ClearReinforcementsSet();
			}

			// 刷新联队关联
			if (team != parent)
			{
				// Setting the link to its current value runs only for linked teams, refreshing the
				// link after the change.
				parent.SetLinkTeam(parent.LinkTeam);
			}
			
			return await ResponseUtil.SuccessTask();
        }
    }
}

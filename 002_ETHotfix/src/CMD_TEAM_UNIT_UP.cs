/*
 * Places a unit into a team slot. TeamUnitUpRuleService.Validate checks the request and reports
 * whether it is a swap and the unit's old slot. A swap moves the unit between slots; otherwise it
 * is put into the slot. Linked teams follow the same requested/resolved pattern as the other team
 * commands. Afterwards task records, holy resonance, max hero power and void-clash lineups are
 * updated.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TEAM_UNIT_UP : RoleCommand
    {
        public override ushort GetMsgID() => 3001;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int teamNo = args.QueryInt("id");
            TeamEns team = player.GetTeam(teamNo);
            if (team == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            
            // 联动队伍
            TeamEns showTeam = team;
            int linkTeam = showTeam.LinkTeam;
            if (linkTeam > 0)
            {
                team = player.GetTeam(linkTeam);
                if (team == null)
                {
                    return ResponseUtil.CommonError("Data_Error");
                }
            }

            // "slot" defaults to 0, and both the unit and the slot are passed to Validate.
            UnitEns unit = player.GetUnit(args.QueryLong("iid", 0));
            int slot = args.QueryInt("slot", 0);
            // Validate gets both the requested and the resolved team, and a failed result carries
            // the error key.
            TeamUnitUpRuleResult ruleResult = TeamUnitUpRuleService.Validate(player, showTeam, team, unit, slot);
            if (!ruleResult.Success)
            {
                return ResponseUtil.CommonError(ruleResult.Error);
            }

            // Resonance involvement is captured before the move: it is true when resonance is
            // unlocked and either the slot's current occupant or the incoming unit is a resonance
            // holy item; ?? 0 covers an empty slot.
            bool isBeforeResonance = player.IsUnlockResonance() 
                                     && (player.ResonanceInfo.CheckResonanceHolyItem(team.GetUnit(slot)?.UnitId ?? 0)
                                         || player.ResonanceInfo.CheckResonanceHolyItem(unit.UnitId));
            
            int beforeSlot = ruleResult.OldSlot;
            if (ruleResult.IsSwap)
            {
                // A swap moves the unit between OldSlot and the target slot, and both slots are
                // refreshed for the requested team when a redirect happened.
                team.UnitSwap(unit, beforeSlot, slot);
                if (showTeam != team)
                {
                    //引导队员位置发生变动
                    showTeam.SetLinkTeam(showTeam.LinkTeam);
                    player.AddExtraMessage((int)S2C.ExtraRefleshTeamUnit, showTeam.No, beforeSlot);
                    player.AddExtraMessage((int)S2C.ExtraRefleshTeamUnit, showTeam.No, slot);
                }
            }
            else
            {
                // For team 36 with a hero unit, the container resets by link for that team before
                // placing.
                if (showTeam.No == 36 && unit.Type == (int)UnitType.Hero)
                {
                    player.TeamContainer.ResetByLink(showTeam.No);
                }

                // When the requested team's LinkTeam reads 0 here while a different team had been
                // resolved, the unit goes onto the requested team itself.
                if ((showTeam != team) && (showTeam.LinkTeam == 0))
                {
                    team = showTeam;
                }
                team.UnitUp(slot, unit);
                if (showTeam != team)
                {
                    //引导队员位置发生变动
                    showTeam.SetLinkTeam(showTeam.LinkTeam);
                    player.AddExtraMessage((int) S2C.ExtraRefleshTeamUnit, showTeam.No, slot);
                }
            }

            //记录后备上阵任务
            if (UnitSlotConfigCategory.Instance.IsReinforcements(slot))
            {
                // Placing into a reinforcement slot adds task record 1121.
                player.Role.AddTaskRecord(1121, 1);
            }

            // 共鸣
            int unitLevel = player.GetHolyItemLevel(unit.UnitId);
            // Resonance is refreshed when the unit's holy item level is 40 or more, or when
            // resonance was involved before the move.
            if (unitLevel >= 40 | isBeforeResonance)
            {
                player.ResonanceInfo.RefreshHolyResonance(true);
            }

            // The role's max hero power is updated using the placed unit.
            player.Role.TrySetMaxHeroPower(unit);
            
            // 存储深空对战阵容
            player.TrySaveVoidClashTeams(showTeam.No);

            DData result = await ResponseUtil.SuccessTask();

            return result;
        }
    }
}

/*
 * Two commands take units off teams. CMD_TEAM_UNIT_DOWN removes one unit from one team. It
 * resolves a linked team, blocks removing the last guard outside reinforcement slots unless the
 * team allows it, checks void-clash rules, then refreshes holy resonance and saves lineups.
 * CMD_TEAM_UNIT_ALL_DOWN removes one unit from each team in a list, and optionally from home
 * guard. It applies similar per-team checks team by team.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_TEAM_UNIT_DOWN : RoleCommand
    {
        public override ushort GetMsgID() => 3002;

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

            // An absent "iid" defaults to 0, and a failed lookup reports Unit_NoFound.
            UnitEns unit = player.GetUnit(args.QueryLong("iid", 0));
            if (unit == null)
            {
                return ResponseUtil.CommonError("Unit_NoFound");
            }

            if (!unit.CanTakeOff())
            {
                return ResponseUtil.CommonError("Unit_Cant_TakeOff");
            }
            
            // The slot is read before removal so it can be reported in the refresh message
            // afterwards.
            int beforeSlot = team.GetSlot(unit.IID);

            //免疫判定
            bool isReinforcements = UnitSlotConfigCategory.Instance.IsReinforcements(beforeSlot);
            // Units in reinforcement slots skip the guard rule; e.g. a guard in a main slot when
            // GetGuardCount is 1 is blocked unless TeamConfig.CanAllGuardDown allows it for that
            // team number.
            if (!isReinforcements)
            {
                if (unit.IsGuard() && team.GetGuardCount() <= 1)
                {
                    bool isCanAllGuardDown = TeamConfig.CanAllGuardDown(team.No);
                    if (!isCanAllGuardDown)
                    {
                        return ResponseUtil.CommonError("Unit_GuardRequire");
                    }
                }
            }

            // CheckVoidClashRule(false) returns an error key or null, and a non-null key aborts
            // before any change.
            string hotFixRule = team.CheckVoidClashRule(false);
            if (hotFixRule != null)
            {
                return ResponseUtil.CommonError(hotFixRule);
            }
            
            team.UnitDown(unit);
            // When a redirect happened, the requested team's link is reapplied and its client is
            // told the old slot changed.
            if (showTeam != team)
            {
                showTeam.SetLinkTeam(showTeam.LinkTeam);
                player.AddExtraMessage((int)S2C.ExtraRefleshTeamUnit, showTeam.No, beforeSlot);
            }

            // Resonance is refreshed only when holy resonance is unlocked and the removed unit's
            // UnitId is a resonance holy item.
            if (player.IsUnlockResonanceHoly() && player.ResonanceInfo.CheckResonanceHolyItem(unit.UnitId))
            {
                player.ResonanceInfo.RefreshHolyResonance(true);
            }
            
            // 存储深空对战阵容
            player.TrySaveVoidClashTeams(showTeam.No);

            // Success is returned after the unit is removed, the resonance check has run and the
            // save has been requested.
            DData result = await ResponseUtil.SuccessTask();
            return result;
        }
    }

    // 一键下阵
    public class CMD_TEAM_UNIT_ALL_DOWN : RoleCommand
    {
        public override ushort GetMsgID() => 3015;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // The same unit is removed from every listed team, so it is looked up and checked for
            // take-off once.
            UnitEns unit = player.GetUnit(args.QueryLong("iid", 0));
            if (unit == null)
            {
                return ResponseUtil.CommonError("Unit_NoFound");
            }
            if (!unit.CanTakeOff())
            {
                return ResponseUtil.CommonError("Unit_Cant_TakeOff");
            }

            // Home guard removal happens before the list is validated, so it still applies when a
            // later check fails.
            bool isHome = args.QueryBoolean("h",false);
            if (isHome)
            {
                player.HomeGuardInfo.DownUnit(unit.IID);
            }
            
            // "list" holds team numbers, and a missing list fails with Data_Error.
            List<int> list = args.QueryIntList("list", false);
            if (list == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // Checks run team by team, so an error on a later team returns after earlier teams
            // have already been changed.
            for (int i = 0; i < list.Count; i++)
            {
                TeamEns team = player.GetTeam(list[i]);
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

                // This guard check uses the unit config's type and has no reinforcement-slot or
                // CanAllGuardDown exemption.
                if (unit.Config().UnitType == UnitType.Guard && team.GetGuardCount() <= 1)
                {
                    return ResponseUtil.CommonError("Unit_GuardRequire");
                }

                string hotFixRule = team.CheckVoidClashRule(false);
                if (hotFixRule != null)
                {
                    return ResponseUtil.CommonError(hotFixRule);
                }

                // The slot is read before removal for the refresh message sent to the requested
                // team's client.
                int beforeSlot = team.GetSlot(unit.IID);
                team.UnitDown(unit);

                if (showTeam != team)
                {
                    showTeam.SetLinkTeam(showTeam.LinkTeam);
                    player.AddExtraMessage((int)S2C.ExtraRefleshTeamUnit, showTeam.No, beforeSlot);
                }
            }

            // Here resonance is refreshed whenever resonance is unlocked, regardless of which unit
            // was removed.
            if (player.IsUnlockResonance())
            {
                player.ResonanceInfo.RefreshHolyResonance(true);
            }

            // 存储深空对战阵容
            bool isSaveVoidClash = false;
            // Any void-clash team type in the list triggers one save, keyed by the VoidClashGuard
            // team number.
            for (int i = 0; i < list.Count; i++)
            {
                TeamType type = TeamConfig.GetTeamType(list[i]);
                if (type== TeamType.VoidClashGuard || type == TeamType.VoidClashAttack ||
                    type == TeamType.VoidClashCounter)
                {
                    isSaveVoidClash = true;
                    break;
                }
            }

            if (isSaveVoidClash)
            {
                player.TrySaveVoidClashTeams(TeamConfig.GetTeam(TeamType.VoidClashGuard));
            }
            
            DData result = await ResponseUtil.SuccessTask();
            return result;
        }
    }
}

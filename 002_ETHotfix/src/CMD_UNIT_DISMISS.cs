/*
 * Dismisses a batch of units in return for coin, hero dust and experience. A first pass checks
 * every id and sums the rewards by quality from UnitDismissConfig without changing anything, so
 * one bad id rejects the whole batch. The command then refuses a batch that would take every
 * remaining normal Guard unit. Otherwise it strips the dismissed ids from team presets, removes
 * the units, writes back the changed presets and pays the totals. The response holds the exported
 * bonus and the count of changed presets.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    public class CMD_UNIT_DISMISS : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_UNIT_DISMISS; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            List<long> array = args.QueryLongList("List");
            if (array == null || array.Count == 0)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            int coinSum = 0;
            int dustSum = 0;
            int expSum = 0;
            int guardNum = 0;
            HashSet<long> usedList = new HashSet<long>();
            for (int i = 0; i < array.Count; i++)
            {
                long iid = array[i];
                // A duplicate id rejects the request, so no unit is counted twice.
                if (!usedList.Add(iid))
                {
                    return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
                }
                if (!player.ContainsUnit(iid))
                {
                    return ResponseUtil.CommonError(ErrorResponseTip.Unit_NoFound);
                }
                UnitEns unit = player.GetUnit(iid);
                // A contained id whose unit is null passes the checks and adds no reward.
                if (unit != null)
                {
                    if (unit.IsPartEx())
                    {
                        return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
                    }
                    if (!unit.IsNormal())
                    {
                        return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
                    }
                    if (unit.Config().UnitRace == UnitRace.SpiritRealm)
                    {
                        return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
                    }
                    // 稀有度
                    // 白【2】，绿【3】，蓝【4】，紫【5】，金【6】
                    UnitDismissConfig dismissConfig = UnitDismissConfigCategory.Instance.Get(2 + unit.Quality);
                    // The config id is 2 plus the quality, so quality 3 reads row 5. A missing row
                    // rejects the whole batch.
                    if (dismissConfig == null)
                    {
                        return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
                    }
                    coinSum += dismissConfig.DismissCoin;
                    dustSum += dismissConfig.HeroDust;
                    expSum += dismissConfig.UnitExp;
                    // guardNum counts the Guard units in the batch for the check below.
                    if (unit.Config().UnitType == UnitType.Guard)
                    {
                        guardNum++;
                    }
                }
            }
            // 是否是工会成员
            if (guardNum > 0)
            {
                // guardUnit counts every normal Guard unit the player owns, across all Guard unit
                // ids.
                int guardUnit = 0;
                var guardUnitIds = UnitConfigCategory.Instance.GetUnitIdList(UnitType.Guard);
                if (guardUnitIds != null)
                {
                    for (int i = 0; i < guardUnitIds.Count; i++)
                    {
                        var list = player.UnitContainer.GetUnitList(guardUnitIds[i]);
                        if (list != null)
                        {
                            for (int j = 0; j < list.Count; j++)
                            {
                                var guard = player.GetUnit(list[j]);
                                if (guard != null && guard.IsNormal())
                                {
                                    guardUnit++;
                                }
                            }
                        }
                    }
                }
                // Equal counts mean the batch holds all normal Guards. For example, owning 2 and
                // dismissing both is refused, while dismissing 1 of 2 passes.
                if (guardUnit == guardNum)
                {
                    return ResponseUtil.CommonError(ErrorResponseTip.Dismiss_Remain);
                }
            }

            // Preset changes are worked out before any unit is removed, because the callback below
            // still needs GetUnit to turn each dismissed id into its UnitId.
            Dictionary<TeamPresetEns, List<DData>> dirtyPresets = new Dictionary<TeamPresetEns, List<DData>>();
            foreach (TeamPresetEns teamPreset in player.Role.TeamPresets.Values)
            {
                // After validation, usedList holds exactly the batch ids.
                List<DData> teams = TeamPresetSnapshotService.RemoveUnitReferences(teamPreset.Teams, usedList, out bool changed,
                    iid => player.GetUnit(iid)?.UnitId ?? 0);
                if (changed)
                {
                    dirtyPresets.Add(teamPreset, teams);
                }
            }

            for (int i = 0; i < array.Count; i++)
            {
                long iid = array[i];
                UnitEns ens = player.GetUnit(iid);
                if (ens != null)
                {
                    // This removal leaves team presets alone; the presets are updated from
                    // dirtyPresets below.
                    player.Role.RemoveUnitWithoutTeamPreset(iid, "单位遣散", true, true);
                }
            }

            foreach (var kv in dirtyPresets)
            {
                // Written only after all the units are gone, and only for presets whose teams
                // changed.
                kv.Key.Teams = kv.Value;
                kv.Key.SchemaVersion = 2;
                kv.Key.Version++;
            }

            // The rewards are paid once, using the totals for the whole batch.
            player.GiveBonus((int)RewardType.TUNGCHIP, coinSum, "单位遣散");
            player.GiveBonus((int)RewardType.HERODUST, dustSum, "单位遣散");
            player.GiveBonus((int)RewardType.STORY_POINT, expSum, "单位遣散");
            // Runs after removal, since the dismissed units may have left the team empty.
            player.Role.TeamUpWhenEmpty();
            player.Role.ResonanceInfo.RefreshLevelLimit();
            DData resDB = new DData();
            resDB.Set("bonus", player.Role.ExportBonus());
            resDB.SetInt("presetChanged", dirtyPresets.Count);
            return resDB;
        }
    }
}

/*
 * Rolls a developed unit back down in quality. CheckUnit validates the unit and works out the fee
 * and whether holy items or awakening must also be undone. ProcessCommand charges the fee unless a
 * one-time free rollback applies, then rebirths the unit and undoes its holy item and awakening as
 * decided. It also empties resonance holy slots that hold the unit, rolls back its quality,
 * refreshes the team and resonance state, and returns the exported bonus.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    ///单位回退
    /// </summary>
    public class CMD_UNIT_ROLLBACK : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2030;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long iid = args.QueryLong("iid");
            if(iid == 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // CheckUnit returns null or an empty string on success, otherwise the error code.
            string errorCode = CheckUnit(player, iid, out int costItem, out int cost, out bool rollbackHoly, out bool rollbackAwaken);
            if (!string.IsNullOrEmpty(errorCode)) return ResponseUtil.CommonError(errorCode);

            UnitEns unit = player.GetUnit(iid);
            // Records 24 and 27 each grant one free rollback, for the Red2 to Red4 range and the
            // Gold to Gold4 range respectively. For example, a Red3 unit with record 24 unset is
            // rolled back free and record 24 is set. The next Red3 rollback falls through to the
            // else branch and is charged.
            bool quality4 = player.HasRecord(24);
            bool quality5 = player.HasRecord(27);
            if (!quality4 && unit.Quality.IsQualityGreaterOrEqual(Quality.Red2) && unit.Quality.IsQualitySmallerOrEqual(Quality.Red4))
            {
                player.SetRecord(24, true);
            }
            else if (!quality5 && unit.Quality.IsQualityGreaterOrEqual(Quality.Gold) && unit.Quality.IsQualitySmallerOrEqual(Quality.Gold4))
            {
                player.SetRecord(27, true);
            }
            else
            {
                if (!player.Role.CheckCost(costItem, cost)) return ResponseUtil.CommonError("NotEnough_Item");
                player.CostItem(costItem, cost, "单位回退", true);
            }

            // The unit reference fetched above is still used after rebirth for its UnitId.
            player.RebirthUnit(iid, false, true);
            if (rollbackHoly)
            {
                player.RollbackHolyItem(unit.UnitId, "单位回退");
            }
            // Scans 20 resonance slots. Each slot holding this unit id is emptied and given a
            // cooldown ending at Now plus 86400.
            if (player.ResonanceInfo != null && player.ResonanceInfo.CheckHolyItem(unit.UnitId))
            {
                int cout = 20;
                for (int index = 0; index < cout; ++index)
                {
                    int itemId = player.ResonanceInfo.GetHolyItem(index);
                    if (itemId == unit.UnitId)
                    {
                        player.ResonanceInfo.SetHolyItemSlot(index, 0);
                        player.Role.ResonanceInfo.SetSlotCool(2, index, DateMgr.Game.Now + 86400);
                    }
                }
            }
            if (rollbackAwaken)
            {
                player.RollbackAwaken(iid);
            }
            // The quality rollback can still fail after the steps above have run, and its error is
            // returned.
            string unitErrorCode = player.RollbackUnitQuality(iid, rollbackHoly, false);
            if(!string.IsNullOrEmpty(unitErrorCode))
            {
                return ResponseUtil.CommonError(unitErrorCode);
            }
            player.Role.TeamUpWhenEmpty();
            // The resonate level is refreshed only when this unit is a resonance unit, but the
            // level limit is refreshed in every case that reaches here.
            if (player.ResonanceInfo.CheckResonanceUnit(iid))
            {
                player.Role.RefreshResonateLevel(true);
            }
            player.Role.ResonanceInfo.RefreshLevelLimit();
            DData data = new DData();
            data.Set("bonus", player.Role.ExportBonus());
            return data;
        }

        /// <summary>
        /// Sets every out value to zero or false first, then returns the first failing check's
        /// code. On success it returns null with costItem and cost filled from the rollback config.
        /// </summary>
        private string CheckUnit(Player player, long iid, out int costItem, out int cost, out bool rollbackHoly, out bool rollbackAwaken)
        {
            cost = 0;
            costItem = 0;
            rollbackHoly = false;
            rollbackAwaken = false;
            if (!player.ContainsUnit(iid))
            {
                return "Unit_NoFound";
            }
            UnitEns unit = player.GetUnit(iid);
            if (unit == null)
            {
                return "Data_Error";
            }
            if (unit.IsPartEx())
            {
                return "Data_Error";
            }
            bool develop = unit.CanDevelop();
            if (!develop)
            {
                return "Data_Error";
            }
            // Qualities ranked below 41 cannot roll back. The branches test 5 before 41, so a
            // quality that passes both tests gets an awaken rollback and not a holy one.
            if (unit.Quality.IsQualitySmaller(41))
            {
                return "Data_Error";
            }
            UnitConfig unitConfig = unit.Config();
            if (unitConfig == null)
            {
                return "Data_Error";
            }
            int currentQuality = unit.Quality;
            if (unit.Quality.IsQualityGreaterOrEqual(5))
            {
                rollbackAwaken = true;
            }
            else if (unit.Quality.IsQualityGreaterOrEqual(41))
            {
                rollbackHoly = true;
            }
            else
            {
                return "Data_Error";
            }
            // Holy items are rolled back only when no other copy of the same UnitId ranks at or
            // above this unit's quality. For example, with two copies where the other is equal or
            // higher, have becomes true and rollbackHoly becomes false; a lone copy keeps true.
            if (rollbackHoly)
            {
                List<long> instanceList = player.GetUnitList(unit.UnitId);
                if(instanceList.Count <= 1)
                {
                    rollbackHoly = true;
                }
                else
                {
                    bool have = false;
                    for(int i =0; i < instanceList.Count; i++)
                    {
                        long now = instanceList[i];
                        if (now == iid) continue;
                        UnitEns tempUnit = player.GetUnit(now);
                        if (unit.Quality.IsQualitySmallerOrEqual(tempUnit.Quality))
                        {
                            have = true;
                            break;
                        }
                    }
                    rollbackHoly = !have;
                }
            }
            // The rollback config is keyed by the unit's config id and its quality before the
            // rollback.
            UnitRollbackConfig config = UnitRollbackConfigCategory.Instance.GetConfig(unitConfig.Id, currentQuality);
            if (config == null)
            {
                return "Data_Error";
            }
            costItem = config.CostItem;
            cost += config.RollbackCost;
            // Only the error is used here; the plan output is discarded.
            string error = player.CheckRollbackUnitQuality(iid, out PlayerExtension.UnitRollbackQualityPlan plan);
            if (!string.IsNullOrEmpty(error)) return error;
            return null;
        }
    }
}

/*
 * Raises one unit's quality. It consumes other units and items listed in slot-indexed material
 * data, plus item 1239 at the quality config's cost. Every check runs before any deduction: the
 * target, each material unit, each item entry, item ownership, CanQualityUp and the item 1239
 * balance. Only then are items taken, material units removed and AddUnitQuality applied.
 * Link-quality records are then updated for this unit and for the unit linking to it, a
 * spirit-realm-linked unit is refreshed, and unlocks may be triggered.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using DATA;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
  public class CMD_UNIT_QUALITY : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return RoleMsg.ID_UNIT_QUALITY;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var mat = args.QueryData("mat");
            // An empty material set is refused outright, so quality cannot rise without materials.
            if (mat == null || mat.Count<=0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            long iid = args.QueryLong("iid");
            if (!player.ContainsUnit(iid))
            {
                return ResponseUtil.CommonError("Unit_NoFound");
            }
            var unit = player.GetUnit(iid);

            if (unit.IsPartEx())
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (!unit.CanDevelop())
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (unit.IsMaxQuality())
            {
                return ResponseUtil.CommonError(TipKey.Unit_RiseQuality_MaxLevel);
            }
            UnitQualityConfig uc = UnitQualityConfigCategory.Instance.GetConfig(unit.Config().GetUnitForce(), unit.Quality);
            bool unlockResonanceMax = player.IsUnlockResonanceMax();
            // When resonance max is not unlocked and UpLimit has two entries, the player needs at
            // least UpLimit[1] units counted by GetHerosCountByLevel(UpLimit[0]). For example,
            // UpLimit [100, 5] needs a count of 5 or more.
            if (!unlockResonanceMax && uc.UpLimit.Length == 2)
            {
                if (uc.UpLimit[1] > player.UnitContainer.GetHerosCountByLevel(uc.UpLimit[0]))
                {
                    return ResponseUtil.CommonError("Data_Error");
                }
            }
            var usedMatDict = new Dictionary<int, int>();
            var usedMatList = new List<long>();

            // flag enables rollback-race tracking only for units of a dimming race at quality 3.
            // In that case, materials in slot 1 decide the recorded race.
            bool flag = SingleComponent<CollectionUtil>.Instance.IsDimmingRace(unit.Config().UnitRace) && unit.Quality == 3;
            int rollbackRecord = unit.RollbackRecord;
            // Slot i is read from the keys "{i}list" (unit iids) and "{i}dict" (item id to count),
            // for i from 0 to mat.Count - 1. For example, {"0list":[101,102],"1dict":{"7":2}} has
            // Count 2, so slot 0 gives two units and slot 1 gives two of item 7.
            for (int i = 0; i < mat.Count; i++)
            {
                var l = mat.QueryLongList($"{i}list", false);
                var d = mat.QueryData($"{i}dict");
                if (l != null)
                {
                    for (int k = 0; k < l.Count; k++)
                    {
                        // A material unit must not be the target, must not appear twice across all
                        // slots, and must be owned. Otherwise the whole request is refused.
                        if (l[k] == iid || usedMatList.Contains(l[k]) || !player.ContainsUnit(l[k]))
                        {
                            return ResponseUtil.CommonError("Data_Error");
                        }
                        UnitEns card = player.GetUnit(l[k]);
                        if (card != null && card.IsPartEx())
                        {
                            return ResponseUtil.CommonError("Data_Error");
                        }
                        usedMatList.Add(l[k]);
                        if (i == 1 && flag) // 第二个材料栏
                        {
                            // When several slot-1 materials are given, the last one processed sets
                            // rollbackRecord.
                            rollbackRecord = (int)card.Config().UnitRace;
                        }
                    }
                }

                if (d != null)
                {
                    foreach (var matDish in d)
                    {
                        // The key and the value must both parse as positive ints. Non-numeric
                        // keys, null values and counts of zero or less are refused.
                        if (!int.TryParse(matDish.Key, out var matId) || matId <= 0 || !int.TryParse(matDish.Value?.ToString(), out var matNum) || matNum <= 0)
                        {
                            return ResponseUtil.CommonError("Data_Error");
                        }
                        ItemConfig itemConfig = ItemConfigCategory.Instance.Get(matId);
                        if (itemConfig == null)
                        {
                            return ResponseUtil.CommonError("Data_Error");
                        }

                        if (usedMatDict.TryGetValue(matId, out int num))
                        {
                            // The same item may appear in several slots, and its counts are
                            // summed. The guard refuses a sum that would pass int.MaxValue, for
                            // example 2 added to int.MaxValue - 1.
                            if (matNum > int.MaxValue - num)
                            {
                                return ResponseUtil.CommonError("Data_Error");
                            }
                            else
                            {
                                usedMatDict[matId] = num + matNum;
                            }
                        }
                        else
                        {
                            usedMatDict.Add(matId, matNum);
                        }

                        if (i == 1 && flag)
                        {
                            rollbackRecord = (int)itemConfig.GetUnitQualityUpItemRace();
                        }
                    }
                }
            }

            // Ownership is checked against the summed totals, so an item split across slots must
            // be held in full.
            foreach (var item in usedMatDict)
            {
                if (player.GetItemNum(item.Key) < item.Value)
                {
                    return ResponseUtil.CommonError(TipKey.Unit_QualityUp_UnAvailable);
                }
            }

            // CanQualityUp returns null when the materials fit the unit's requirements. Any error
            // DData it returns is passed back to the client unchanged.
            DData checkDb = unit.CanQualityUp(mat);
            if (checkDb != null)
            {
                return checkDb;
            }

            int costHeroDust = uc.Cost;
            if (costHeroDust > 0 && player.GetItemNum(1239) < costHeroDust)
            {
                return ResponseUtil.CommonError(TipKey.NotEnough_HeroDust);
            }

            // The rollback race is written only here, after all checks, so a refused request
            // leaves RollbackRecord untouched.
            unit.RollbackRecord = rollbackRecord;
            player.CostItem(1239, costHeroDust, "单位升品");
            foreach (var item in usedMatDict)
            {
                player.CostItem(item.Key, item.Value, "单位升品");
            }

            for (int i = 0; i < usedMatList.Count; i++)
            {
                player.RemoveUnit(usedMatList[i], "单位升品");
            }
            // From here on, unit.Quality is read after AddUnitQuality has run, and the records
            // below use that value.
            player.Role.AddUnitQuality(unit);
            // Called after the material units have been removed.
            player.Role.TeamUpWhenEmpty();

            if (unit.Config().UnitType == UnitType.Guard)
            {
                var old = player.GetRecord(RoleRecordType.GUARD_LINK_QUALITY, unit.UnitId);

                if (old.IsQualitySmaller(unit.Quality))
                {
                    player.SetRecord(RoleRecordType.GUARD_LINK_QUALITY, unit.UnitId, unit.Quality);

                    player.Role.ResonanceInfo.RefreshLevelLimit();
                }
            }

            else if (unit.Config().UnitType == UnitType.Charger)
            {
                var old = player.GetRecord(RoleRecordType.CHARGER_LINK_QUALITY, unit.UnitId);

                if (old.IsQualitySmaller(unit.Quality))
                {
                    player.SetRecord(RoleRecordType.CHARGER_LINK_QUALITY, unit.UnitId, unit.Quality);

                    player.Role.ResonanceInfo.RefreshLevelLimit();
                }
            }
            // Linked is the unit whose Link points at this one. Its Guard or Charger record is
            // raised to this unit's quality, because the quality of the link target is what those
            // records track.
            var linkedUnit = player.GetUnit(unit.Linked);

            if (linkedUnit != null)
            {
                var linkedConfig = linkedUnit.Config();

                if (linkedConfig.UnitType == UnitType.Guard)
                {
                    var old = player.GetRecord(RoleRecordType.GUARD_LINK_QUALITY, linkedUnit.UnitId);

                    if (old.IsQualitySmaller(unit.Quality))
                    {
                        player.SetRecord(RoleRecordType.GUARD_LINK_QUALITY, linkedUnit.UnitId, unit.Quality);

                        player.Role.ResonanceInfo.RefreshLevelLimit();
                    }
                }

                else if (linkedConfig.UnitType == UnitType.Charger)
                {
                    var old = player.GetRecord(RoleRecordType.CHARGER_LINK_QUALITY, linkedUnit.UnitId);

                    if (old.IsQualitySmaller(unit.Quality))
                    {
                        player.SetRecord(RoleRecordType.CHARGER_LINK_QUALITY, linkedUnit.UnitId, unit.Quality);

                        player.Role.ResonanceInfo.RefreshLevelLimit();
                    }
                }
            }


            // A unit that is spirit-realm-linked to this one has its link data and growth
            // recomputed, so it reflects the new quality.
            var spiritRealmUnit = player.GetUnit(unit.SpiritRealmLinked);

            if (spiritRealmUnit != null)
            {
                spiritRealmUnit.RefreshSpiritRealmLink();
                spiritRealmUnit.RefreshGrow();
            }

            player.Role.AddWeeklyTaskProg(WeeklyTaskType.Unit_Develop, 1);

            player.HornHeroGrow(unit, unit.Quality);

            // Reaching max quality with a Demigod or Darkin race unlocks Puppet, and that unlock
            // is awaited before replying.
            if (unit.IsMaxQuality())
            {
                var raceType = unit.Config().UnitRace;
                if (raceType == UnitRace.Demigod || raceType == UnitRace.Darkin)
                {
                    if (!player.IsUnlock(UnlockType.Puppet))
                    {
                        await player.DoUnlock(UnlockType.Puppet);
                    }
                }
            }
            
            // Reaching quality 5 or above starts the SpiritUnit unlock with Coroutine, without
            // waiting for it to finish.
            if (!player.IsUnlock(UnlockType.SpiritUnit) && unit.Quality.IsQualityGreaterOrEqual(5))
            {
                player.DoUnlock(UnlockType.SpiritUnit).Coroutine();
            }
            
            
            player.Role.ResonanceInfo.RefreshLevelLimit();
            

            DData temp0 = new DData();
            temp0.Set("bonus", player.Role.ExportBonus());
            return temp0;
        }
    }

}

/*
 * Grants a unit to the player outside normal play. The unit id must exist in UnitConfig, and only
 * the "Tutorial" type is handled; any other type is refused. DoTutorial gives a unit only once per
 * unit id, and only for two fixed pairs of tutorial step and unit id. The Narcissus step also sets
 * the new hero's quality and level from the request.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public class CMD_UNIT_GET : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_UNIT_GET; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            string type = args.QueryString("type");
            int id = args.QueryInt("id");
            if(UnitConfigCategory.Instance.Get(id) == null)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            if(type == "Tutorial")
            {
                return await DoTutorial(player, args, id);
            }
            return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
        }

        private async ETTask<DData> DoTutorial(Player player, DData args, int unitId)
        {
            string tutorialType = args.QueryString("tutorialType");
            int ensType = args.QueryInt("ensType");
            // A Unit record for this id is set when the unit is granted below, so a second request
            // is refused.
            if(player.HasRecord(RecordType.Unit, unitId))
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            // && binds tighter than ||, so this reads as (DollyAfter and 14005) or (Narcissus and
            // 13009).
            if(tutorialType == "DollyAfter" && unitId == 14005 || tutorialType == "Narcissus" && unitId == 13009)
            {
                player.AddUnit(unitId, "指引", 1, 0, ensType);
                // Recorded right after the unit is added; the check above uses this record to
                // block repeats.
                player.SetRecord(RecordType.Unit, unitId, true);
                if(tutorialType == "Narcissus")
                {
                    List<long> unitList = player.GetUnitList(unitId);
                    if(unitList != null)
                    {
                        int quality = args.QueryInt("quality");
                        for (int i = 0; i < unitList.Count; i++)
                        {
                            var unit = player.GetUnit(unitList[i]);
                            // Only the first hero-type copy is changed, since the loop breaks
                            // after it.
                            if(unit != null && unit.Type == (int)UnitType.Hero)
                            {
                                // A quality of 0 or less keeps the unit's current quality.
                                if(quality > 0)
                                {
                                    // Heroes get the quality mapped through UnitHelper.GetQuality,
                                    // while other units take the raw value.
                                    if(unit.IsHero())
                                    {
                                        unit.Quality = SingleComponent<UnitHelper>.Instance.GetQuality(quality);
                                    }
                                    else
                                    {
                                        unit.Quality = quality;
                                    }
                                }
                                // The level is set from "lv" even when quality is left alone, and
                                // RefreshGrow runs after both changes.
                                unit.Level = args.QueryInt("lv");
                                unit.RefreshGrow();
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            return new DData();
        }
    }
}

/*
 * Trades several owned units for one unit of the requested id, once the UnitDisplace system is
 * unlocked. The ids must be unique and owned, and none may be PartEx; the target's race sets how
 * many are needed. Every unit first goes through RebirthUnit. Only when all of them succeed are
 * they removed and the target unit added, and the exported bonus is returned.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public class CMD_UNIT_DISPLACE : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_UNIT_DISPLACE; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlock(UnlockType.UnitDisplace))
            {
                return ResponseUtil.CommonError(string.Empty);
            }
            int toUnit = args.QueryInt("toUnit");
            List<long> array = args.QueryLongList("iid");
            if (array == null || array.Count == 0)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            UnitConfig toUnitIdConfig = UnitConfigCategory.Instance.Get(toUnit);
            if(toUnitIdConfig == null)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Unit_NoFound);
            }
            HashSet<long> usedList = new HashSet<long>();
            for (int i = 0; i < array.Count; i++)
            {
                if (!usedList.Add(array[i]))
                {
                    return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
                }
                if (!player.ContainsUnit(array[i]))
                {
                    return ResponseUtil.CommonError(ErrorResponseTip.Unit_NoFound);
                }
                UnitEns unit = player.GetUnit(array[i]);
                if (unit != null)
                {
                    if (unit.IsPartEx())
                    {
                        return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
                    }
                }
            }

            int count = 0;
            // Example: a Human target needs at least 2 units and a Demigod target 3. Races not
            // listed leave count at 0, so any non-empty list is enough.
            switch(toUnitIdConfig.UnitRace)
            {
                // 人类  恶魔  精灵  机械族
                case UnitRace.Human:
                case UnitRace.Demon:
                case UnitRace.Elf:
                case UnitRace.Machinery:
                    count = 2;
                    break;
                // 半神 兽人 灵界族
                case UnitRace.Demigod:
                case UnitRace.Darkin:
                case UnitRace.SpiritRealm:
                    count = 3;
                    break;
                default:
                    break;
            }

            // Sending more units than the minimum is accepted, and all of them are used up.
            if(count > array.Count)
            {
                return ResponseUtil.CommonError(string.Empty);
            }


            // 先走一遍，看是否能正常置换
            for (int i = 0; i < array.Count; i++)
            {
                // A non-empty string from RebirthUnit is an error key and stops the request before
                // any unit is removed.
                string error = player.RebirthUnit(array[i], true, true, true);
                if (!string.IsNullOrEmpty(error))
                {
                    return ResponseUtil.CommonError(error);
                }
            }

            // Units are removed only after every one of them passed the loop above.
            for (int i = 0; i < array.Count; i++)
            {
                player.RemoveUnit(array[i], "英雄置换");
            }

            // Exactly one target unit is added, however many units were given.
            player.AddUnit(toUnit, "英雄置换", 0, 0, 0);

            DData resDB = new DData();
            resDB.Set("bonus", player.Role.ExportBonus());
            return resDB;
        }
    }
}

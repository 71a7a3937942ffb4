/*
 * First step of a two-step hero swap. It validates the unit, charges item 1179, and randomly picks
 * a replacement unit id of the same race. The pick is stored together with the source guid in
 * profile keys p42 and p43, where CMD_UNIT_REPLACEMENT_SELECT later confirms or discards it. The
 * unit itself is not changed here.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    ///英雄置换
    /// </summary>
    public class CMD_UNIT_REPLACEMENT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2038;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            string guid = args.QueryString("guid");
            UnitEns unit = player.GetUnit(guid);
            if (unit == null) return ResponseUtil.CommonError("Unit_NoFound");
            if (unit.IsPartEx()) return ResponseUtil.CommonError("Data_Error");

            UnitConfig config = UnitConfigCategory.Instance.Get(unit.UnitId);
            if (config == null) return ResponseUtil.CommonError("Unit_NoFound");
            // When the unit's config quality is 3, the unit must still be at that quality.
            if (config.Quality == 3 && unit.Quality != config.Quality) return ResponseUtil.CommonError("Unit_NoFound");
            // Units of these three races cannot be swapped, and neither can units that are in a
            // team.
            if (config.UnitRace == UnitRace.Demigod || config.UnitRace == UnitRace.Darkin || config.UnitRace == UnitRace.SpiritRealm) return ResponseUtil.CommonError("Unit_NoFound");
            if (unit.IsInTeam()) return ResponseUtil.CommonError("Unit_NoFound");
            // The fee is 100 of item 1179 when the quality ranks above 2 and 20 otherwise.
            int itemNum = SingleComponent<CollectionUtil>.Instance.IsQualityGreater(unit.Quality, 2) ? 100 : 20;
            if (!player.CheckCost(1179, itemNum)) return ResponseUtil.CommonError("NotEnough_Item");
            player.CostItem(1179, itemNum, "英雄置换", true);

            Quality quality;
            ExQuality exQuality;
            // Quality 2 draws from purple units with no ex quality. Any other quality draws from
            // orange units, with the ex quality rolled from a weight table chosen by the config's
            // own ExQuality. Index 0 gives None, 1 gives SS and any other index gives SSS.
            if (unit.Quality == 2)
            {
                quality = Quality.Purple;
                exQuality = ExQuality.None;
            }
            else
            {
                int[] exQualityWeight;
                if (config.ExQuality == ExQuality.SSS)
                {
                    exQualityWeight = CommonConfig.ReplacementSSS;
                }
                else if (config.ExQuality == ExQuality.SS)
                {
                    exQualityWeight = CommonConfig.ReplacementSS;
                }
                else
                {
                    exQualityWeight = CommonConfig.ReplacementS;
                }
                int exQualityIndex = RandomX.I.Select(exQualityWeight);
                quality = Quality.Orange;
                if (exQualityIndex == 0)
                {
                    exQuality = ExQuality.None;
                }
                else if (exQualityIndex == 1)
                {
                    exQuality = ExQuality.SS;
                }
                else
                {
                    exQuality = ExQuality.SSS;
                }
            }

            List<int> newUnits = UnitConfigCategory.Instance.GetUnitIdListByExQuality(player, UnitType.Hero, config.UnitRace, quality, exQuality, true);
            // The unit's own id is removed so that the swap cannot return the same hero. The index
            // that Select returns then picks the new id from this list.
            newUnits.Remove(unit.UnitId);
            int newIndex = RandomX.I.Select(newUnits);

            // This overwrites any earlier pending swap. The response reads the chosen id back from
            // p43.
            player.Role.Profile.SetString("p42", guid);
            player.Role.Profile.SetInt("p43", newUnits[newIndex]);

            DData data = new DData();
            data.Set("unit", player.Role.Profile.GetInt("p43"));
            return data;
        }
    }
}

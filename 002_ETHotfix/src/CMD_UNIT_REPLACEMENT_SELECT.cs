/*
 * Second step of the hero swap. When p1 is false it clears the pending choice in p42 and p43. When
 * p1 is true it reads the stored guid and new unit id, checks them again, removes the old unit and
 * adds the new unit id at the old level. It then refreshes resonance if that feature is unlocked
 * and clears the pending keys. The response carries the old id, the new id and the level.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    ///英雄置换选择
    /// </summary>
    public class CMD_UNIT_REPLACEMENT_SELECT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2039;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            bool confirm = args.QueryBoolean("p1");
            if(!confirm)
            {
                player.Role.Profile.SetString("p42", string.Empty);
                player.Role.Profile.SetInt("p43", 0);
                return new DData();
            }
            string guid = player.Role.Profile.GetString("p42");
            int newUnit = player.Role.Profile.GetInt("p43");

            UnitEns unit = player.GetUnit(guid);
            if (unit == null) return ResponseUtil.CommonError("Unit_NoFound");
            if (unit.IsPartEx()) return ResponseUtil.CommonError("Data_Error");
            // The level is read now because the unit is removed before the new one is added.
            int level = unit.Level;
            UnitConfig nextConfig = UnitConfigCategory.Instance.Get(newUnit);
            if (nextConfig == null) return ResponseUtil.CommonError("Unit_NoFound");
            // The new unit's config quality must equal the old unit's current quality.
            if (unit.Quality != nextConfig.Quality) return ResponseUtil.CommonError("Unit_NoFound");
            if (unit.IsInTeam()) return ResponseUtil.CommonError("Unit_NoFound");

            DData result = new DData();
            result.Set("p1", unit.UnitId);
            result.Set("p2", newUnit);
            result.Set("level", level);

            // The guid string is converted with RadixHelper.UID to get the id that RemoveUnit
            // takes.
            player.Role.RemoveUnit(RadixHelper.UID(guid), "英雄置换", false, true);
            player.Role.AddUnit(newUnit, 1, "英雄置换", 1, 0, 0, false, level);

            if (player.IsUnlockResonance())
            {
                player.ResonanceInfo.TryRefreshResonateUnits();
            }
            // On success the pending choice is cleared the same way a cancel clears it.
            player.Role.Profile.SetString("p42", string.Empty);
            player.Role.Profile.SetInt("p43", 0);

            return result;
        }
    }
}

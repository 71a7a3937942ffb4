/*
 * Returns resonance breakthrough atlas data once max resonance is unlocked. The level limit is
 * refreshed first so that limit, effective and frozen reflect current state. The reply lists each
 * atlas unit and sums their bonus values.
 */
namespace ETHotfix
{
    using ETModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 共鸣突破图鉴信息
    /// </summary>
    public class CMD_RESONATE_BREAKTHROUGH_ATLAS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2113;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlockResonanceMax())
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            ResonanceInfo progress = player.Role.ResonanceInfo;
            progress.RefreshLevelLimit();

            var atlas = player.Role.UnitContainer.GetResonanceBreakAtlas();
            int bonus = 0;
            List<DData> unitList = new List<DData>(atlas.Count);
            foreach (var unit in atlas)
            {
                // Tuple items map to id, iid, star and bonus, and every unit's bonus is added to
                // the total.
                bonus += unit.Item4;
                unitList.Add(new DData()
                {
                    { "id", unit.Item1 },
                    { "iid", unit.Item2 },
                    { "star", unit.Item3 },
                    { "bonus", unit.Item4 },
                });
            }

            // frozen is the upgraded level above the limit when frozen, for example 400 - 380 =
            // 20, otherwise 0. ver XORs shifted fields: level 1, limit 2, bonus 3 and count 4 give
            // (1<<40)^(2<<20)^(3<<8)^4 = 1099513725700.
            DData result = new DData()
            {
                { "count", atlas.Count },
                { "bonus", bonus },
                { "init", 350 },
                { "limit", progress.UnitLimitLevel },
                { "max", 905 },
                { "upgraded", progress.UnitLevel }, // 突破等级
                { "effective", progress.GetEffectiveUnitLevel() }, // 有效等级
                { "frozen", progress.IsUnitLevelFrozen() ? (progress.UnitLevel - progress.UnitLimitLevel) : 0 }, // 冻结等级
                { "ver", ((long)progress.UnitLevel << 40) ^ ((long)progress.UnitLimitLevel << 20) ^ ((long)bonus << 8) ^ atlas.Count },
                { "units", unitList }
            };
            return result;
        }
    }
}

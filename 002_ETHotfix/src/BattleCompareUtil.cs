using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Scores of units for choosing targets (BattleSortHelper sorts lower scores first): each sort's
    /// own order in the high 32 bits, then the distance from the given position (nearest first, or
    /// farthest with isNear false). A unit no longer in the battle comes last.
    /// </summary>
    public static class BattleCompareUtil
    {
        private static uint Clamp(long value) => (uint)Math.Clamp(value, 0L, uint.MaxValue);

        /// <summary> the distance key: hundredths of the distance, reversed for the farthest first </summary>
        private static uint DistKey(SubUnit unit, Fix3 fromPos, bool isNear)
        {
            uint key = Clamp(((unit.Position - fromPos).magnitude2 * Fix64.hundred).int_value);
            return isNear ? key : uint.MaxValue - key;
        }

        private static ulong Score(BaseBattleField battleField, long id, Fix3 fromPos, bool isNear, Func<SubUnit, uint> order)
        {
            SubUnit unit = battleField.GetUnit(id, false);
            if (unit == null)
                return ulong.MaxValue;
            return ((ulong)order(unit) << 32) | DistKey(unit, fromPos, isNear);
        }

        private static uint High(long value) => uint.MaxValue - Clamp(value);

        /// <summary> the main skill's time left to its cooldown, in thousandths of a second </summary>
        private static long CooldownLeft(SubUnit unit)
        {
            SkillData skill = unit.SkillComponent?.MainSkill;
            if (skill == null || skill.IsDisposed)
                return int.MaxValue;
            return Fix64.Max(Fix64.zero, skill.CoolTime - skill.PassTime).MicroSec();
        }

        public static ulong NearSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => 0);

        /// <summary> by distance, then the lowest hp </summary>
        public static ulong NearLowHpSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear)
        {
            SubUnit unit = bf.GetUnit(id, false);
            if (unit == null)
                return ulong.MaxValue;
            return ((ulong)DistKey(unit, pos, isNear) << 32) | Clamp(unit.Hp);
        }

        public static ulong UnitAIFlyScoreSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => u.UnitData.IsAir ? 0u : 1u);
        public static ulong UnitBossScoreSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => u.IsBoss ? 0u : 1u);
        public static ulong Unit_AI_Castle(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => u.IsCastle ? 0u : 1u);
        public static ulong UnitAIMageSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => u.UnitData.UnitJob == UnitJob.Mage ? 0u : 1u);

        public static ulong UnitAILowHpScoreSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => Clamp(u.Hp));
        public static ulong UnitAIHighHpScoreSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => High(u.Hp));
        public static ulong UnitAIHighMaxHpScoreSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => High(u.MaxHp));
        public static ulong Unit_AI_LowMaxHp(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => Clamp(u.MaxHp));
        public static ulong Unit_AI_LowHpPercent(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => Clamp((u.HpPercent * 10000).int_value));

        /// <summary> the leaders first, each side lowest hp first </summary>
        public static ulong Unit_AI_LeaderLowHp(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) =>
            Score(bf, id, pos, isNear, u => (u.RefData.UnitType == UnitType.Leader ? 0u : 1u << 31) | Math.Min(Clamp(u.Hp), int.MaxValue));

        public static ulong UnitAIHighAtkScoreSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => High(Math.Max(u.UnitData.Atn, u.UnitData.Int)));
        public static ulong UnitAIHighDamageAttackScoreSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => UnitAIHighAtkScoreSort(bf, id, fromUnit, pos, isNear);
        public static ulong UnitAIHighPhysicsAtkScoreSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => High(u.UnitData.Atn));
        public static ulong UnitAIHighMagicAtkScoreSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => High(u.UnitData.Int));
        public static ulong UnitLowResSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => Clamp(u.UnitData.Res));

        /// <summary> the most damage done in this battle first </summary>
        public static ulong UnitAIHighDamageScoreSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) =>
            Score(bf, id, pos, isNear, u => High(bf.DamageCount?.GetSelectionDamage(u.Id, u.BattleCamp) ?? 0));

        /// <summary> the earliest dead first </summary>
        public static ulong Unit_AI_DieTime(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => Clamp(u.DieTime));

        public static ulong Unit_AI_LowFloor(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => Clamp(u.UnitData.Floor));
        public static ulong Unit_AI_HighFloor(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => High(u.UnitData.Floor));

        /// <summary> the main skill nearest its end of cooldown first (or, Far, the farthest) </summary>
        public static ulong UnitNearCompleteCooldownSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => Clamp(CooldownLeft(u)));
        public static ulong UnitFarCompleteCooldownSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) => Score(bf, id, pos, isNear, u => High(CooldownLeft(u)));

        /// <summary> the main skill with the shortest cooldown first </summary>
        public static ulong SmallSkillCDSort(BaseBattleField bf, long id, SubUnit fromUnit, Fix3 pos, bool isNear) =>
            Score(bf, id, pos, isNear, u =>
            {
                SkillData skill = u.SkillComponent?.MainSkill;
                return skill == null || skill.IsDisposed ? uint.MaxValue : Clamp(skill.CoolTime.MicroSec());
            });

        /// <summary> the units with the buff first </summary>
        public static ulong UnitContainBuffSort(BaseBattleField bf, long id, int buffId, SubUnit fromUnit, Fix3 pos) =>
            Score(bf, id, pos, true, u => u.BuffComponent != null && u.BuffComponent.ExistBuff((long)buffId) ? 0u : 1u);
    }
}

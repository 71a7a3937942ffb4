/*
 * Holds the fourteen condition numbers, 1 to 14 with no gaps, against which a conditional damage
 * bonus is tested.
 */
namespace ETHotfix
{
    /// <summary>
    /// The conditions of a conditional damage bonus (ComposeBattleAttr.ConditionType). Numbered in order from 1: a guess.
    /// </summary>
    public static class BuffConditionType
    {
        /// <summary>
        /// These are int constants, not an enum, so callers compare them straight against the
        /// stored int ConditionType with no cast.
        /// </summary>
        public const int ActiveBuff = 1;
        public const int ActiveBuffNum = 2;
        public const int ActiveMaxBuff = 3;
        public const int SkillRealDamageId = 4;
        public const int TargetAttrKeyValue = 5;
        public const int TargetAttrValue = 6;
        public const int TargetBattleUnitNum = 7;
        public const int TargetBattleUnitNumLess = 8;
        public const int TargetBattleUnitNumMore = 9;
        public const int TargetBattleUnitOdd = 10;
        public const int TargetBuffTypeList = 11;
        public const int TargetHasBuff = 12;
        public const int TargetHasDecValue = 13;
        public const int TargetHpLessPercent = 14;
    }
}

using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The record types of a role's records (RecordInfo, DailyRecordInfo, WeeklyRecordInfo) and
    /// the keys they are stored under: a type alone under "type", with a sub type under
    /// "type_subType". Status types keep one flag each (ARecordInfo.StatusFlags) and, with sub
    /// types, a bit per sub type under "s" + type.
    /// </summary>
    public static class RecordKey
    {
        // The numbers of the named types are guessed from the callers (the numbered calls use
        // 1001-1999 and 10000+; these are kept clear of the numbers used there).
        public const int BarLevel = 1700;
        public const int BattleLevelCache = 1701;
        public const int BeginGluttony = 1702;
        public const int BeginMind = 1703;
        public const int CloudPalace = 1704;
        public const int DarkBloodClear = 1705;
        public const int DiamondAdvLevel = 1706;
        public const int DiceMapGuid = 1707;
        public const int DiceMapGuid2 = 1708;
        public const int DiceMapMaxLevel = 1709;
        public const int DiceMapSteps = 1710;
        public const int DiceMapUpEvent = 1711;
        public const int EmblemTotal = 1712;
        public const int FinishTaskCondition = 1713;
        public const int GetEngramForge = 1714;
        public const int GodmasterColorGodmaster = 1715;
        public const int GodmasterHf = 1716;
        public const int GodmasterHfXCount = 1717;
        public const int GodmasterHyXCount = 1718;
        public const int GodmasterMaxLv = 1719;
        public const int GodmasterZdXCount = 1720;
        public const int HundredHaveSkill = 1721;
        public const int HundredNoSkill = 1722;
        public const int LODE_CHELLAGE_HIGH = 1723;
        public const int LODE_COLLECT_COUNT = 1724;
        public const int MaxClearDifficultyOfOneBoss = 1725;
        public const int MinLevel = 1726;
        public const int MonsterAtlasRewardGet = 1727;
        public const int MonsterAtlasSeen = 1728;
        public const int MonsterKilled = 1729;
        public const int OwnMaxEquip = 1730;
        public const int PictureActiveLv = 1731;
        public const int PictureNewBuildKeyLv = 1732;
        public const int PictureNewMonsterKeyLv = 1733;
        public const int Picture_ActiveAndUnlockCountByQuality = 1734;
        public const int Picture_ActiveArcherCountByQuality = 1735;
        public const int Picture_ActiveGuardianCountByQuality = 1736;
        public const int Picture_ActiveMageCountByQuality = 1737;
        public const int Picture_ActiveSummonerCountByQuality = 1738;
        public const int Picture_ActiveVanguardCountByQuality = 1739;
        public const int RecordComponentReachQuality = 1740;
        public const int RecordUnitReachQuality = 1741;
        public const int RefineHeroSpiritCallEngramForge = 1742;
        public const int TalentMax = 1743;
        public const int TypeAndPlusQualityPartUpgrade = 1744;
        public const int TypeAndPlusQualityUnitIterator = 1745;
        public const int TypeAndQualityComponentMaxLevel = 1746;
        public const int TypeAndQualityEquipTotal = 1747;
        public const int TypeCouponFrom1 = 1748;
        public const int TypeCouponFrom2 = 1749;
        public const int TypeCouponFrom3 = 1750;
        public const int TypeCustom = 1751;
        public const int TypeDailyActive = 1752;
        public const int TypeDailyTask = 1753;
        public const int TypeJobTowerLeftChallengeCnt = 1754;
        public const int TypeJobTowerTop10 = 1755;
        public const int TypeQualityFullStarUnitOwned = 1756;
        public const int TypeUnitMaxStrengthFateLevel = 1757;
        public const int TypeUnitMaxTalentLevel = 1758;
        public const int TypeWeekActive = 1759;
        public const int TypeWeekTask = 1760;

        /// <summary>
        /// The status types (flags instead of counters); no caller names one, so none is listed.
        /// </summary>
        private static readonly HashSet<int> s_StatusTypes = new HashSet<int>();

        private static readonly Dictionary<int, BitFlagValue> s_FlagValues = new Dictionary<int, BitFlagValue>();

        public static bool IsStatus(int type)
        {
            return s_StatusTypes.Contains(type);
        }

        public static string GetKey(int type)
        {
            return type.ToString();
        }

        public static string GetKey(int type, int subType)
        {
            return type + "_" + subType;
        }

        public static BitFlagValue GetFlagValue(int type)
        {
            if (!s_FlagValues.TryGetValue(type, out BitFlagValue value))
            {
                value = new BitFlagValue("s" + type, 1);
                s_FlagValues[type] = value;
            }
            return value;
        }
    }
}

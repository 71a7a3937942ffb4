using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 角色抽取子模块: the hero draw pools (by quality, and by race and quality) and the weighted picks over them.
    /// </summary>
    public class DrawHelper : SingleComponent<DrawHelper>
    {
        // PreDraw marks unit ids above this as preselected cards (PlayerExtension.TryDraw reads them so).
        private const int MaxQualityValue = 66;

        //<品质, 单位ID>: guards and chargers (slot 201 unlocked), guards only
        public Dictionary<int, List<int>> Configs { get; } = new Dictionary<int, List<int>>();
        public Dictionary<int, List<int>> GuardConfigs { get; } = new Dictionary<int, List<int>>();
        //<种族, <品质, 单位ID>>
        public Dictionary<int, Dictionary<int, List<int>>> RaceConfigs { get; } = new Dictionary<int, Dictionary<int, List<int>>>();
        public Dictionary<int, Dictionary<int, List<int>>> RaceGuardConfigs { get; } = new Dictionary<int, Dictionary<int, List<int>>>();

        // <品质, 权重>: one DrawUnitPropConfig row per quality (Id the quality, Prop its weight: columns guessed, no file shows them)
        private readonly Dictionary<int, int> m_QualityWeights = new Dictionary<int, int>();

        public void Awake()
        {
            Configs.Clear();
            GuardConfigs.Clear();
            RaceConfigs.Clear();
            RaceGuardConfigs.Clear();
            m_QualityWeights.Clear();
            // Heroes are drawn from green (a role's first normal draw, TryDraw's SpecialDraw) to gold; the range is the plainest reading of its callers.
            for (Quality quality = Quality.Green; quality <= Quality.Gold; quality++)
            {
                Configs[(int)quality] = UnitConfigCategory.Instance.GetUnitIdList(UnitType.Hero, quality);
                GuardConfigs[(int)quality] = new List<int>(UnitConfigCategory.Instance.GetUnitIdList(UnitType.Guard, quality));
            }
            foreach (var list in Configs.Values)
            {
                foreach (int unitId in list)
                {
                    UnitConfig config = UnitConfigCategory.Instance.Get(unitId);
                    int race = (int)config.UnitRace;
                    int quality = UnitConfigCategory.Instance.GetUnitQuality(unitId);
                    AddTo(RaceConfigs, race, quality, unitId);
                    if (UnitConfigCategory.Instance.GetUnitType(unitId) == UnitType.Guard)
                    {
                        AddTo(RaceGuardConfigs, race, quality, unitId);
                    }
                }
            }
            if (DrawUnitPropConfigCategory.Instance != null)
            {
                foreach (DrawUnitPropConfig config in DrawUnitPropConfigCategory.Instance.GetAll())
                {
                    m_QualityWeights[config.Id] = config.Prop;
                }
            }
        }

        private static void AddTo(Dictionary<int, Dictionary<int, List<int>>> configs, int race, int quality, int unitId)
        {
            if (!configs.TryGetValue(race, out var byQuality))
            {
                configs[race] = byQuality = new Dictionary<int, List<int>>();
            }
            if (!byQuality.TryGetValue(quality, out var ids))
            {
                byQuality[quality] = ids = new List<int>();
            }
            ids.Add(unitId);
        }

        /// <summary>
        /// The token a draw of the type spends (the items CMD_DRAW_RACE_START and CMD_FRIEND_DRAW spend); 0 for the others.
        /// </summary>
        private static int GetTokenItem(DrawType drawType)
        {
            switch (drawType)
            {
                case DrawType.Race:
                    return 1203;
                case DrawType.Friend:
                    return 1038;
            }
            return 0;
        }

        /// <summary>
        /// 晶核招募一次的晶核数（guessed: 100 for every race）
        /// </summary>
        public int GetRaceDrawAccuCost(int race)
        {
            return 100;
        }

        /// <summary>
        /// 晶核招募：该种族最高品质的英雄中随机一个，金色只在超级槽位解锁后出（否则最高橙色；guessed），0 为没有
        /// </summary>
        public int RaceDrawAccu(Player player, int race, bool isHyperUnlock, RandomX random)
        {
            if (!RaceConfigs.TryGetValue(race, out var byQuality))
            {
                return 0;
            }
            for (int quality = (int)(isHyperUnlock ? Quality.Gold : Quality.Orange); quality >= (int)Quality.Green; quality--)
            {
                if (byQuality.TryGetValue(quality, out var ids) && ids.Count > 0)
                {
                    return ids[random.Next(ids.Count)];
                }
            }
            return 0;
        }

        /// <summary>
        /// One token per draw: the plainest reading of CMD_DRAW_RACE_START, which spends count tokens for count draws.
        /// </summary>
        public int GetNeedToken(DrawType drawType, int num)
        {
            return num;
        }

        /// <summary>
        /// Null when the draw may run; else the error key. The counts allowed (1 or 10) are guessed from the callers.
        /// </summary>
        public string CheckDraw(Role role, int num, DrawType drawType)
        {
            if (num != 1 && num != 10)
            {
                return "Data_Error";
            }
            int item = GetTokenItem(drawType);
            if (item == 0)
            {
                return "Data_Error";
            }
            if (role.Items.GetItemNum(item) < GetNeedToken(drawType, num))
            {
                return "Item_NotEnough";
            }
            return null;
        }

        /// <summary>
        /// Rolls each slot's quality and marks the guarantees. A guarantee whose count reaches its guard fills the slot:
        /// the special card (a unit id), or an orange of the SSS/SS/Dimming pool (exDrawTypes); else the slot's quality is
        /// a weighted pick over the quality weights, capped at MaxQuality. The counters in param move on by one per slot and
        /// restart when their guarantee fires (the plainest reading of the DrawParam fields; no file shows the rule).
        /// </summary>
        public DrawResult PreDraw(ref DrawParam param, int[] resultArray, ExDrawType[] exDrawTypes, DrawType drawType, RandomX random)
        {
            DrawResult result = new DrawResult();
            random = random ?? RandomX.I;
            for (int i = 0; i < resultArray.Length; i++)
            {
                int idx = i + 1;
                exDrawTypes[i] = ExDrawType.None;
                if (param.SpecialCard > MaxQualityValue && param.SpecialGuard > 0 && ++param.SpecialTimes >= param.SpecialGuard)
                {
                    param.SpecialTimes = 0;
                    resultArray[i] = param.SpecialCard;
                    result.GuardSpecial = idx;
                    continue;
                }
                if (param.OrangeSSSGuard > 0 && ++param.OrangeSSSTimes >= param.OrangeSSSGuard)
                {
                    param.OrangeSSSTimes = 0;
                    exDrawTypes[i] = ExDrawType.SSS;
                    resultArray[i] = (int)Quality.Orange;
                    result.OrangeSSS = idx;
                    continue;
                }
                if (param.OrangeSSGuard > 0 && ++param.OrangeSSTimes >= param.OrangeSSGuard)
                {
                    param.OrangeSSTimes = 0;
                    exDrawTypes[i] = ExDrawType.SS;
                    resultArray[i] = (int)Quality.Orange;
                    result.OrangeSS = idx;
                    continue;
                }
                if (param.DimmingGuard > 0 && ++param.DimmingTimes >= param.DimmingGuard)
                {
                    param.DimmingTimes = 0;
                    exDrawTypes[i] = ExDrawType.Dimming;
                    resultArray[i] = (int)Quality.Orange;
                    result.Dimming = idx;
                    continue;
                }
                if (param.NormalGuard > 0 && ++param.NormalTimes >= param.NormalGuard)
                {
                    param.NormalTimes = 0;
                    resultArray[i] = (int)Quality.Orange;
                    result.GuardNormal = idx;
                    continue;
                }
                int quality = RollQuality(param.MaxQuality, random);
                if (quality.IsQualityGreaterOrEqual(Quality.Orange))
                {
                    param.NormalTimes = 0;
                }
                resultArray[i] = quality;
            }
            return result;
        }

        // MaxQuality counts from purple (3: purple, orange, gold), the plainest reading of DrawParam's default 3.
        private int RollQuality(int maxQuality, RandomX random)
        {
            int top = (int)Quality.Purple + maxQuality - 1;
            List<int> qualities = new List<int>();
            List<int> weights = new List<int>();
            foreach (var pair in m_QualityWeights)
            {
                if (pair.Key <= top && Configs.ContainsKey(pair.Key))
                {
                    qualities.Add(pair.Key);
                    weights.Add(pair.Value);
                }
            }
            int index = random.Select(weights);
            if (index >= 0)
            {
                return qualities[index];
            }
            return (int)Quality.Purple;
        }

        /// <summary>
        /// A weighted pick of one unit of pool; 0 when none is left. Units of another extra pool than exDrawType
        /// (All takes every one), disabled units and those DrawUnitPropConfigCategory excludes are left out.
        /// Each unit weighs its entry in weights (1 without), plus its extProps entry; a unit already seen testCount
        /// times in this batch weighs that many times less, and units in except are left out (guessed from the callers' names).
        /// </summary>
        public int Select(Player player, List<int> pool, Dictionary<int, int> testCount, Dictionary<int, int> weights, ExDrawType exDrawType, RandomX random = null, List<int> except = null, Dictionary<int, int> extProps = null)
        {
            if (pool == null || pool.Count == 0)
            {
                return 0;
            }
            random = random ?? RandomX.I;
            HashSet<int> exclude = DrawUnitPropConfigCategory.Instance?.GetExclude();
            List<int> ids = new List<int>();
            List<int> unitWeights = new List<int>();
            foreach (int unitId in pool)
            {
                if (exclude != null && exclude.Contains(unitId)) continue;
                if (except != null && except.Contains(unitId)) continue;
                if (!IsOfDrawType(unitId, exDrawType)) continue;
                if (UnitConfigCategory.Instance.IsUnitDisable(unitId, player)) continue;
                int weight = 1;
                if (weights != null && weights.TryGetValue(unitId, out int w)) weight = w;
                if (extProps != null && extProps.TryGetValue(unitId, out int ext)) weight += ext;
                if (testCount != null && testCount.TryGetValue(unitId, out int seen)) weight /= seen + 1;
                if (weight <= 0) continue;
                ids.Add(unitId);
                unitWeights.Add(weight);
            }
            if (ids.Count == 0)
            {
                return 0;
            }
            return ids[random.Select(unitWeights)];
        }

        private static bool IsOfDrawType(int unitId, ExDrawType exDrawType)
        {
            UnitConfig config = UnitConfigCategory.Instance.Get(unitId);
            switch (exDrawType)
            {
                case ExDrawType.All:
                    return true;
                case ExDrawType.SSS:
                    return config.ExQuality == ExQuality.SSS;
                case ExDrawType.SS:
                    return config.ExQuality == ExQuality.SS;
                case ExDrawType.Dimming:
                    return CollectionUtil.Instance.IsDimmingRace(config.UnitRace);
                default:
                    return config.ExQuality == ExQuality.None;
            }
        }

        /// <summary>
        /// One spin of the gold wheel. Each spin adds one luck; when luck reaches remainDrawTimes the guarantee gives the
        /// selected big reward (doesGenerateGuarantee). Otherwise one slot is drawn by Weight over the wheel's normal
        /// rewards and, when needBigReward (the last big reward came from the guarantee), the selected one too; a limited
        /// big reward is never given. Null when the wheel has no slot to draw (the plainest reading of the callers).
        /// </summary>
        public static ThemeWheelDrawConfig DrawThemeWheel(ThemeWheelDrawConfigCategory category, ThemeWheelDrawConfig selected, int remainDrawTimes, ref int luck, bool isLimited, out bool doesGenerateGuarantee, RandomX random, bool needBigReward)
        {
            doesGenerateGuarantee = false;
            random = random ?? RandomX.I;
            luck += 1;
            if (!isLimited && remainDrawTimes > 0 && luck >= remainDrawTimes)
            {
                doesGenerateGuarantee = true;
                return selected;
            }
            List<ThemeWheelDrawConfig> slots = category.GetNormalRewards(selected.Group, 0);
            if (!isLimited && needBigReward)
            {
                slots.Add(selected);
            }
            return random.Select(slots, slot => slot.Weight);
        }

        /// <summary>
        /// The index in configs of one training camp prize drawn by Weight, -1 when none can be drawn. prizeList is
        /// the caller's scratch list of the weights. A grand prize whose Guard the draws since the last grand prize
        /// (turnDraw) reach is given at once; while the grand prizes won (prizeNum) are ahead of the table's odds for
        /// the total draws, the grand prizes are left out (the plainest reading of the counters; no file shows the rule).
        /// </summary>
        public static int GetDynamicCastleTrainCampDrawIndex(List<CastleTrainCampDrawConfig> configs, List<int> prizeList, int totalWeight, int total, int prizeNum, int turnDraw)
        {
            int grandWeight = 0;
            for (int i = 0; i < configs.Count; i++)
            {
                CastleTrainCampDrawConfig config = configs[i];
                if (config.IsGrandPrize)
                {
                    if (config.Guard > 0 && turnDraw >= config.Guard)
                    {
                        return i;
                    }
                    grandWeight += config.Weight;
                }
            }
            // Ahead of the odds: prizeNum / total > grandWeight / totalWeight.
            bool ahead = (long)prizeNum * totalWeight > (long)total * grandWeight;
            prizeList.Clear();
            int sum = 0;
            foreach (CastleTrainCampDrawConfig config in configs)
            {
                int weight = config.IsGrandPrize && ahead ? 0 : config.Weight;
                prizeList.Add(weight);
                sum += weight;
            }
            if (sum <= 0)
            {
                return -1;
            }
            return RandomX.I.Select(prizeList, sum);
        }
    }
}

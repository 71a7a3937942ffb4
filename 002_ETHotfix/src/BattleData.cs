using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A unit's or a team's values for one battle: its attribute groups (bound from the unit or
    /// team), its learned skills and behaviours, the buffs it hands out, the conditional damage
    /// bonuses, the hp- and distance-line damage bonuses, counters, and free values by key
    /// ("Other": RealDamage, InAttack, Motion_Idle, ...).
    /// </summary>
    public class BattleData : Pool<BattleData>
    {
        /// <summary> the attribute group of a unit's config values, which a special value replaces </summary>
        private const long ConfigGroup = 30;

        private DData m_Other;
        private Dictionary<int, Fix64> m_LowHpSelfDamage;
        private Dictionary<int, Fix64> m_HighHpSelfDamage;
        private Dictionary<int, Fix64> m_LowHpDamage;
        private Dictionary<int, Fix64> m_HighHpDamage;
        private Dictionary<Fix64, Fix64> m_LowDistDamage;
        private Dictionary<Fix64, Fix64> m_HighDistDamage;
        private Dictionary<int, int> m_UnitNums;
        private Dictionary<long, int> m_VirtualHps;
        private Dictionary<int, int> m_SkillEffectTimes;

        /// <summary> the unit this data is of (null for a team's) </summary>
        public UnitData Unit { get; private set; }
        /// <summary> the unit's or team's attribute groups (BindAttribGroup) </summary>
        public AttrGroups Groups { get; private set; }
        /// <summary> learned skills: skill id to level; a level of 0 or less is not available </summary>
        public Dictionary<int, int> Skills;
        /// <summary> behaviour ids of the unit </summary>
        public List<string> Behaves;
        /// <summary> buffs handed to units by kind </summary>
        public BattleBuffData Buffs;
        /// <summary> conditional damage bonuses </summary>
        public List<ComposeBattleAttr> ComposeBattleAttrs;

        public int AtkNums;
        public int AtkCount;
        public int CantRelease;
        public int CantCooldown;
        public int Anger;
        public int Hatred;
        public int SummonNum;
        public int CastleSkillCount;
        public int Defy;
        public bool IsAtkUnit;
        public Fix64 OnceShieldAdd;
        public Fix64 OnceCastleSkill;
        public Fix64 CfgAtkSpeed;
        public Fix64 SpecialAtkSpeed;

        public static BattleData Create(bool isPool)
        {
            BattleData data = Take(isPool);
            data.m_Other = new DData();
            data.Skills = new Dictionary<int, int>();
            data.Behaves = new List<string>();
            data.Buffs = BattleBuffData.Create(isPool);
            data.ComposeBattleAttrs = new List<ComposeBattleAttr>();
            return data;
        }

        public static BattleData Create(UnitData unit, bool isPool)
        {
            BattleData data = Create(isPool);
            data.Unit = unit;
            return data;
        }

        public void BindAttribGroup(AttrGroups groups)
        {
            Groups = groups;
        }

        public override void Dispose()
        {
            Buffs?.Dispose();
            Buffs = null;
            m_Other = null;
            Skills = null;
            Behaves = null;
            ComposeBattleAttrs = null;
            m_LowHpSelfDamage = m_HighHpSelfDamage = m_LowHpDamage = m_HighHpDamage = null;
            m_LowDistDamage = m_HighDistDamage = null;
            m_UnitNums = null;
            m_VirtualHps = null;
            m_SkillEffectTimes = null;
            Unit = null;
            Groups = null;
            AtkNums = AtkCount = CantRelease = CantCooldown = Anger = Hatred = SummonNum = CastleSkillCount = Defy = 0;
            IsAtkUnit = false;
            OnceShieldAdd = OnceCastleSkill = CfgAtkSpeed = SpecialAtkSpeed = Fix64.zero;
            base.Dispose();
        }

        /// <summary>
        /// Counts one more effect of the skill; true once it has had maxTimes of them (the effect
        /// is then used up).
        /// </summary>
        public bool UpdateSkillEffectTimes(int skillId, int maxTimes)
        {
            m_SkillEffectTimes ??= new Dictionary<int, int>();
            m_SkillEffectTimes.TryGetValue(skillId, out int times);
            m_SkillEffectTimes[skillId] = ++times;
            return times >= maxTimes;
        }

        #region Other values

        public void SetOther(string key, object value) => m_Other[key] = value;
        public void SetBoolean(string key, bool value) => m_Other.SetBoolean(key, value);
        public void AddOther(string key, int value) => m_Other.AddInt(key, value);
        public void AddOther(string key, Fix64 value) => m_Other.AddFix64(key, value);
        public void RemoveOther(string key) => m_Other.Remove(key);
        public bool ExistKey(string key) => m_Other.ContainsKey(key);
        public T Query<T>(string key) => m_Other.Query<T>(key);
        public DData QueryData(string key) => m_Other.QueryData(key);
        public int QueryInt(string key, int defaultValue = 0) => m_Other.QueryInt(key, defaultValue);
        public long QueryLong(string key, long defaultValue = 0) => m_Other.QueryLong(key, defaultValue);
        public Fix64 QueryFix64(string key, Fix64 defaultValue = default) => m_Other.QueryFix64(key, defaultValue);
        public Fix3 QueryFix3(string key) => m_Other.QueryFix3(key);
        public bool QueryBoolean(string key, bool defaultValue = false) => m_Other.QueryBoolean(key, defaultValue);
        public string QueryString(string key, string defaultValue = null) => m_Other.QueryString(key, defaultValue);

        /// <summary>
        /// A damage type kept under key (RealDamageType) when it is a skill's (DamageType.TypeSkill
        /// and above), else 0; isLong keeps the whole stored number rather than its int part.
        /// </summary>
        public long QuerySkillId(string key, bool isLong = false)
        {
            long value = m_Other.QueryLong(key);
            if (value < DamageType.TypeSkill)
                return 0;
            return isLong ? value : (int)value;
        }

        #endregion

        #region Special attributes

        /// <summary>
        /// Replaces the config value of an attribute (its group 30 value) by value; AtkSpeed is
        /// also kept as SpecialAtkSpeed, which attack speed takes over the config's.
        /// </summary>
        public void SetSpecialAttr(string attr, Fix64 value, bool log = true)
        {
            if (attr == "AtkSpeed")
                SpecialAtkSpeed = value;
            Groups?.SetGroupValue(ConfigGroup, attr, value, true);
            if (log && GlobalConstant.PrintBattleLog)
                Log.Info($"[{Unit?.UnitId}] special {attr} = {value}");
        }

        /// <summary>
        /// The attribute's value in data, if data has it; a percent value (isPercent) is made a
        /// fraction.
        /// </summary>
        public void SetSpecialAttr(string attr, DData data, bool log, bool isPercent)
        {
            if (data == null || !data.ContainsKey(attr))
                return;
            Fix64 value = data.QueryFix64(attr);
            if (isPercent)
                value /= Fix64.hundred;
            SetSpecialAttr(attr, value, log);
        }

        #endregion

        #region Skills and behaviours

        /// <summary>
        /// Adds count to the skill's level (isAdd) or sets it to count.
        /// </summary>
        public void UpdateSkills(int skillId, int count, bool isAdd)
        {
            Skills.TryGetValue(skillId, out int level);
            Skills[skillId] = isAdd ? level + count : count;
        }

        /// <summary>
        /// A skill not listed is available; a listed one while its level is above 0.
        /// </summary>
        public bool IsSkillAvailable(int skillId)
        {
            return Skills == null || !Skills.TryGetValue(skillId, out int level) || level > 0;
        }

        /// <summary>
        /// Whether the skill has been capped for this battle (the boolean under "SkillMaxLimit_" and
        /// the id; the key is guessed, nothing in the first commit names it).
        /// </summary>
        public bool IsSkillMaxLimit(int skillId)
        {
            return m_Other.QueryBoolean("SkillMaxLimit_" + skillId);
        }

        public void UpdateBehave(string behaveId)
        {
            if (string.IsNullOrEmpty(behaveId) || Behaves.Contains(behaveId))
                return;
            Behaves.Add(behaveId);
        }

        #endregion

        #region Conditional damage bonuses

        public void UpdateComposeBattleAttr(long attribType, int mainType, int matchType, int targetType, int conditionType,
            int subId, string customKey, Fix64 value, Fix64 limit, Fix64 upper, bool isReset)
        {
            UpdateCompose(mainType, matchType, targetType, conditionType, subId, 0, customKey, value, limit, upper, isReset);
        }

        public void UpdateComposeBattleAttr2(long attribType, int mainType, int matchType, int targetType, int conditionType,
            long longSubId, Fix64 value, Fix64 limit, Fix64 upper, bool isReset)
        {
            UpdateCompose(mainType, matchType, targetType, conditionType, 0, longSubId, null, value, limit, upper, isReset);
        }

        /// <summary>
        /// One bonus per kind, unit/target match, condition and id: a reset sets its value, else the
        /// value is added; a positive upper caps the total.
        /// </summary>
        private void UpdateCompose(int mainType, int matchType, int targetType, int conditionType, int subId, long longSubId,
            string customKey, Fix64 value, Fix64 limit, Fix64 upper, bool isReset)
        {
            ComposeBattleAttr compose = null;
            foreach (ComposeBattleAttr item in ComposeBattleAttrs)
            {
                if (item.Type == mainType && item.UnitMatchType == matchType && item.TargetMatchType == targetType &&
                    item.ConditionType == conditionType && item.ComposeId == subId && item.LongComposeId == longSubId &&
                    item.ComposeKey == customKey)
                {
                    compose = item;
                    break;
                }
            }
            if (compose == null)
            {
                compose = new ComposeBattleAttr
                {
                    Type = mainType, UnitMatchType = matchType, TargetMatchType = targetType, ConditionType = conditionType,
                    ComposeId = subId, LongComposeId = longSubId, ComposeKey = customKey,
                };
                ComposeBattleAttrs.Add(compose);
            }
            compose.Limit = limit;
            compose.Value = isReset ? value : compose.Value + value;
            if (upper > Fix64.zero && compose.Value > upper)
                compose.Value = upper;
        }

        #endregion

        #region Hp and distance line bonuses

        private static void AddLine<K>(ref Dictionary<K, Fix64> lines, K line, Fix64 value)
        {
            lines ??= new Dictionary<K, Fix64>();
            lines.TryGetValue(line, out Fix64 old);
            lines[line] = old + value;
        }

        /// <summary> the sum of the bonuses whose line the value is at or below (below) or at or above </summary>
        private static Fix64 SumLines<K>(Dictionary<K, Fix64> lines, K value, bool below) where K : System.IComparable<K>
        {
            Fix64 sum = Fix64.zero;
            if (lines == null)
                return sum;
            foreach (var pair in lines)
            {
                int compare = value.CompareTo(pair.Key);
                if (below ? compare <= 0 : compare >= 0)
                    sum += pair.Value;
            }
            return sum;
        }

        public void UpdateLowHpSelfDamage(int line, Fix64 value) => AddLine(ref m_LowHpSelfDamage, line, value);
        public void UpdateHighHpSelfDamage(int line, Fix64 value) => AddLine(ref m_HighHpSelfDamage, line, value);
        public void UpdateLowHpDamage(int line, Fix64 value) => AddLine(ref m_LowHpDamage, line, value);
        public void UpdateHighHpDamage(int line, Fix64 value) => AddLine(ref m_HighHpDamage, line, value);
        public void UpdateLowDistDamane(Fix64 line, Fix64 value) => AddLine(ref m_LowDistDamage, line, value);
        public void UpdateHighDistDamane(Fix64 line, Fix64 value) => AddLine(ref m_HighDistDamage, line, value);

        public Fix64 GetLowHpSelfDamage(int hpPercent) => SumLines(m_LowHpSelfDamage, hpPercent, true);
        public Fix64 GetHighHpSelfDamage(int hpPercent) => SumLines(m_HighHpSelfDamage, hpPercent, false);
        public Fix64 GetLowHpDamage(int hpPercent) => SumLines(m_LowHpDamage, hpPercent, true);
        public Fix64 GetHighHpDamage(int hpPercent) => SumLines(m_HighHpDamage, hpPercent, false);
        public Fix64 GetLowDistDamage(Fix64 dist) => SumLines(m_LowDistDamage, dist, true);
        public Fix64 GetHighDistDamage(Fix64 dist) => SumLines(m_HighDistDamage, dist, false);

        #endregion

        #region Unit counts and virtual hp

        public int GetUnitNum(int unitId)
        {
            return m_UnitNums != null && m_UnitNums.TryGetValue(unitId, out int num) ? num : 0;
        }

        public void SetUnitNum(int unitId, int num)
        {
            m_UnitNums ??= new Dictionary<int, int>();
            m_UnitNums[unitId] = num;
        }

        public void AddUnitNum(int unitId, int add)
        {
            SetUnitNum(unitId, GetUnitNum(unitId) + add);
        }

        /// <summary>
        /// Adds to the virtual hp a buff gives (by buff id).
        /// </summary>
        public void UpdateVirtualHp(long buffId, int add)
        {
            m_VirtualHps ??= new Dictionary<long, int>();
            m_VirtualHps.TryGetValue(buffId, out int old);
            if (old + add == 0)
                m_VirtualHps.Remove(buffId);
            else
                m_VirtualHps[buffId] = old + add;
        }

        #endregion
    }
}

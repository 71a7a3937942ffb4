using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Applies attribute entries to battle data: a key with a GA_ method of BattleDataSystem runs
    /// it, an extended attribute (ExtAttrConfig) goes through GA_ExtAttr, any other attribute goes
    /// into the data's attribute groups; and hands out the buffs of a side (BattleBuffData) by kind.
    /// </summary>
    [HideInHierarchy]
    public partial class GlobalAttrHelper : SingleComponent<GlobalAttrHelper>
    {
        /// <summary> the sub kind of the heroes among the buffs by unit type (as UnitBuffComponent reads them) </summary>
        private const int HeroSub = 51;

        /// <summary> a key that is an attribute or has a GA_ method (else callers keep it as a plain value) </summary>
        public bool ExistKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                return false;
            return AttrConfigCategory.Instance.GetConfig(key) != null
                || ExtAttrConfigCategory.Instance.GetConfig(key) != null
                || BattleDataSystem.GetMethod(key) != null;
        }

        /// <summary> the attribute is kept as a plain value (not a percent) </summary>
        public bool GetAttrIsValue(string key)
        {
            return AttrConfigCategory.Instance.GetConfig(key)?.IsValue ?? false;
        }

        /// <summary> the attribute's configured number is used as it is (a plain value), not in hundredths </summary>
        public bool GetAttrIsInt(string key) => GetAttrIsValue(key);

        public void Invoke(BattleData data, string key, Fix64 value, long attribType)
        {
            AttribCfg cfg = AttribCfg.Create(attribType, key, value, true);
            Invoke(data, cfg);
            cfg.Dispose();
        }

        public void Invoke(BattleData data, string key, int subKey, Fix64 value, long attribType)
        {
            AttribCfg cfg = AttribCfg.Create(attribType, key, subKey, value, true);
            Invoke(data, cfg);
            cfg.Dispose();
        }

        public void Invoke(BattleData data, AttribCfg cfg)
        {
            if (data == null || cfg == null)
                return;
            ExecuteAttr method = BattleDataSystem.GetMethod(cfg.KeyStr);
            if (method != null)
            {
                method(data, cfg);
                return;
            }
            ExtAttrConfig extConfig = ExtAttrConfigCategory.Instance.GetConfig(cfg.KeyStr);
            if (extConfig != null)
            {
                BattleDataSystem.GA_ExtAttr(extConfig, data, cfg);
                return;
            }
            data.Groups?.RefreshGroup(cfg.KeyStr, cfg);
        }

        public void Invoke(AttrGroups groups, AttribCfg cfg)
        {
            groups?.RefreshGroup(cfg.KeyStr, cfg);
        }

        /// <summary>
        /// The side's base bonus: percent of its base Hp and attack (100: as they are) in the
        /// group attribType.
        /// </summary>
        public void BasePlus(BattleData data, Fix64 percent, long attribType)
        {
            Invoke(data, "HpPercent", percent - Fix64.hundred, attribType);
            Invoke(data, "AtkPercent", percent - Fix64.hundred, attribType);
        }

        /// <summary>
        /// A team's TeamPlus: a ratio of its base Hp and attack (1: as they are), in the base bonus group.
        /// </summary>
        public void BasePlus(BattleData data, Fix64 ratio)
        {
            BasePlus(data, ratio * Fix64.hundred, (long)MyPropCoefficient.Last);
        }

        /// <summary>
        /// How many times the condition's record (getValue) holds need, at most limit (0: no
        /// limit); 0 without a record to read.
        /// </summary>
        public int GetMultiply(GlobalAttrRequire require, int need, int limit, System.Func<GlobalAttrRequire, int> getValue = null)
        {
            int value = getValue?.Invoke(require) ?? 0;
            if (need <= 0 || value <= 0)
                return 0;
            int times = value / need;
            return limit > 0 ? System.Math.Min(times, limit) : times;
        }

        /// <summary> the buff of that id given to the units of the kind; value adds to its Value </summary>
        private BuffData AddBuff(BattleData data, AttrBuffType type, int sub, Fix64 value, int buffId)
        {
            BuffData buff = data?.Buffs?.RefreshBuff(type, sub, buffId);
            if (buff != null)
                buff.Value += value;
            return buff;
        }

        public void AddAllBuff(BattleData data, Fix64 value, bool isTemp, int buffId) => AddBuff(data, AttrBuffType.AllBuff, 0, value, buffId);
        public void AddHeroBuff(BattleData data, Fix64 value, bool isTemp, int buffId) => AddBuff(data, AttrBuffType.TypeBuff, HeroSub, value, buffId);
        public void AddCastleBuff(BattleData data, Fix64 value, bool isTemp, int buffId) => AddBuff(data, AttrBuffType.TypeBuff, (int)UnitType.Castle, value, buffId);
        public void AddLeaderBuff(BattleData data, Fix64 value, bool isTemp, int buffId) => AddBuff(data, AttrBuffType.TypeBuff, (int)UnitType.Leader, value, buffId);
        public void AddArmyBuff(BattleData data, Fix64 value, bool isTemp, int buffId) => AddBuff(data, AttrBuffType.TypeBuff, (int)UnitType.Army, value, buffId);
        public void AddEnemyCastleBuff(BattleData data, Fix64 value, bool isTemp, int buffId) => AddBuff(data, AttrBuffType.EnemyCastleBuff, 0, value, buffId);

        // The time and most-stacks buffs take their number unscaled (their callers do not multiply by 100).
        public void AddArmyTimeBuff(BattleData data, Fix64 value, bool isTemp, int buffId) => AddBuff(data, AttrBuffType.TypeBuff, (int)UnitType.Army, value, buffId);
        public void AddArmyMaxCountBuff(BattleData data, Fix64 value, bool isTemp, int buffId) => AddBuff(data, AttrBuffType.TypeBuff, (int)UnitType.Army, value, buffId);
        public void AddEnemyHeroTimeBuff(BattleData data, Fix64 value, bool isTemp, int buffId) => AddBuff(data, AttrBuffType.EnemyHeroBuff, 0, value, buffId);
    }
}

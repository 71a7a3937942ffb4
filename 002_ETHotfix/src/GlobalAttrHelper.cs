using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Applies attribute entries to battle data: a key with a GA_ method of BattleDataSystem runs
    /// it, an extended attribute (ExtAttrConfig) goes through GA_ExtAttr, any other attribute goes
    /// into the data's attribute groups; and hands out the buffs of a side (BattleBuffData) by kind.
    /// </summary>
    [HideInHierarchy]
    public class GlobalAttrHelper : SingleComponent<GlobalAttrHelper>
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

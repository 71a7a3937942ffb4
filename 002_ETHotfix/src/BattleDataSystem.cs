/*
 * Applies configured attributes to a BattleData through static handlers that are found by name.
 * Init stores this class's Type, and GetMethod then turns a key into the handler named GA_ plus
 * that key, wrapped as an ExecuteAttr delegate, so Init has to run first. Most handlers either
 * pass cfg.Value, with a fixed buff ID, to the GlobalAttrHelper singleton, or hand it, together
 * with cfg.SubKey, to a BattleData update call.
 */
using System;
using ETHotfix;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 将战斗属性影响应运用到战斗单位的方法
    /// </summary>
    public static class BattleDataSystem
    {
        /// <summary>
        /// Null until Init runs. GetMethod calls through it, so a lookup before Init throws a
        /// NullReferenceException.
        /// </summary>
        static Type s_Type;

        /// <summary>
        /// Here and in the other GlobalAttrHelper handlers except the time ones, cfg.Value is
        /// multiplied by 100, so a Value of 3 arrives as 300. GA_LeaderRecover reuses buff ID 16
        /// but sends it to AddLeaderBuff instead.
        /// </summary>
        static void GA_LadderRecover(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 16;
            SingleComponent<GlobalAttrHelper>.Instance.AddCastleBuff(data, cfg.Value * 100, cfg.IsTemp, BuffID);
        }

        static void GA_CritHurtDeep(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 1001;
            SingleComponent<GlobalAttrHelper>.Instance.AddAllBuff(data, cfg.Value * 100, cfg.IsTemp, BuffID);
        }

        static void GA_ArmyResistDec(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 3108;
            SingleComponent<GlobalAttrHelper>.Instance.AddArmyMaxCountBuff(data, cfg.Value * 100, cfg.IsTemp, BuffID);
        }

        static void GA_ArmyKillLow(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 3110;
            SingleComponent<GlobalAttrHelper>.Instance.AddArmyBuff(data, cfg.Value * 100, cfg.IsTemp, BuffID);
        }

        static void GA_ArmyAtkSlow(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 3111;
            // Time buffs pass cfg.Value unscaled, as GA_EnemySilence and GA_EnemyBlindness also
            // do, so a Value of 3 stays 3.
            SingleComponent<GlobalAttrHelper>.Instance.AddArmyTimeBuff(data, cfg.Value, cfg.IsTemp, BuffID);
        }

        static void GA_EnemyShieldDec(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 46;
            SingleComponent<GlobalAttrHelper>.Instance.AddEnemyCastleBuff(data, cfg.Value * 100, cfg.IsTemp, BuffID);
        }

        static void GA_EnemyCureDec(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 48;
            // Same call as GA_EnemyShieldDec; only the buff ID differs, 48 against 46.
            SingleComponent<GlobalAttrHelper>.Instance.AddEnemyCastleBuff(data, cfg.Value * 100, cfg.IsTemp, BuffID);
        }

        static void GA_LastPercent(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 66;
            SingleComponent<GlobalAttrHelper>.Instance.AddCastleBuff(data, cfg.Value * 100, cfg.IsTemp, BuffID);
        }

        static void GA_LadderSec5AtkPercent(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 3104;
            SingleComponent<GlobalAttrHelper>.Instance.AddHeroBuff(data, cfg.Value * 100, cfg.IsTemp, BuffID);
        }

        static void GA_EnemySilence(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 43;
            SingleComponent<GlobalAttrHelper>.Instance.AddEnemyHeroTimeBuff(data, cfg.Value, cfg.IsTemp, BuffID);
        }

        static void GA_EnemyBlindness(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 44;
            SingleComponent<GlobalAttrHelper>.Instance.AddEnemyHeroTimeBuff(data, cfg.Value, cfg.IsTemp, BuffID);
        }

        static void GA_LeaderRecover(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 16;
            SingleComponent<GlobalAttrHelper>.Instance.AddLeaderBuff(data, cfg.Value * 100, cfg.IsTemp, BuffID);
        }

        static void GA_ArmyLastDamge(BattleData data, AttribCfg cfg)
        {
            const int BuffID = 3106;
            SingleComponent<GlobalAttrHelper>.Instance.AddArmyBuff(data, cfg.Value * 100, cfg.IsTemp, BuffID);
        }

        static void GA_LowHpSelfDamage(BattleData data, AttribCfg cfg)
        {
            // The HP and distance handlers divide by 100 instead, so a Value of 30 reaches
            // BattleData as 0.3.
            data.UpdateLowHpSelfDamage(cfg.SubKey, cfg.Value / Fix64.hundred);
        }
        
        static void GA_HighHpSelfDamage(BattleData data, AttribCfg cfg)
        {
            data.UpdateHighHpSelfDamage(cfg.SubKey, cfg.Value / Fix64.hundred);
        }

        static void GA_LowHpDamage(BattleData data, AttribCfg cfg)
        {
            data.UpdateLowHpDamage(cfg.SubKey, cfg.Value / Fix64.hundred);
        }

        static void GA_HighHpDamage(BattleData data, AttribCfg cfg)
        {
            data.UpdateHighHpDamage(cfg.SubKey, cfg.Value / Fix64.hundred);
        }

        static void GA_LowDistDamage(BattleData data, AttribCfg cfg)
        {
            data.UpdateLowDistDamane(cfg.SubKey, cfg.Value / Fix64.hundred);
        }

        static void GA_HighDistDamage(BattleData data, AttribCfg cfg)
        {
            data.UpdateHighDistDamane(cfg.SubKey, cfg.Value / Fix64.hundred);
        }

        static void GA_UnitNum(BattleData data, AttribCfg cfg)
        {
            // Takes the int_value of cfg.Value with no scaling, so a Value of 2 passes 2.
            data.AddUnitNum(cfg.SubKey, cfg.Value.int_value);
        }

        public static void GA_ExtAttr(ExtAttrConfig attrCfg, BattleData data, AttribCfg cfg)
        {
            var category = AttrConfigCategory.Instance.Get(attrCfg.KeyStr);
            // Nothing is applied when AttrConfigCategory has no entry for attrCfg.KeyStr.
            if (category != null)
            {
                if (!category.IsValue)
                {
                    // For categories that are not IsValue, cfg.Value is divided by 100 in place,
                    // so 25 becomes 0.25. IsValue categories keep 25.
                    cfg.Value /= Fix64.hundred;
                }
                data.Groups.Refresh(cfg.AttribType, attrCfg.Key, cfg.Value);
            }
        }

        public static void Init()
        {
            // Type.GetType returns null when the name does not resolve, which leaves GetMethod
            // unusable.
            s_Type = Type.GetType("ETHotfix.BattleDataSystem");
        }

        public static ExecuteAttr GetMethod(string key)
        {
            // Example: the key UnitNum becomes GA_UnitNum.
            var methodKey = "GA_" + key;
            // The GA_ handlers other than GA_ExtAttr are private, so they are found only if
            // CommonUtil.MethodStaticFlag includes non-public static members.
            var method = s_Type.GetMethod(methodKey, CommonUtil.MethodStaticFlag);
            if (null != method)
            {
                // CreateDelegate throws, rather than returning null, when the method's parameters
                // don't fit ExecuteAttr.
                return Delegate.CreateDelegate(typeof(ExecuteAttr), method) as ExecuteAttr;
            }
            // A key with no GA_ method gives null, which callers must check before invoking.
            return null;
        }
    }
}

/*
 * A stateful trigger that fires its skill in response to the battle event named by the
 * BattleCheckType setting. Init reads the limits and the check type, then subscribes one handler,
 * or none if the type is empty. Each handler maps the event's units to a target and a source. It
 * runs PreCheck, which covers the shared checks, the per-interval use cap, site and target rules,
 * a low-HP gate and probability, and then calls TriggerSkill. It keeps per-instance counters and
 * HP accumulators, so IsInstant is false and GetObj returns a new instance. Trigger always returns
 * false, so the skill fires only through these events.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class BattleCheckTrigger : ATrigger
    {
        private SkillData m_SkillData;

        /// <summary>
        /// 触发次数
        /// </summary>
        private int m_Count;
        /// <summary>
        /// Use cap read from Config.TriggerValue. Zero or less means unlimited. Reaching the cap
        /// also sets Disable on the skill's release data.
        /// </summary>
        private int m_MaxCount;

        /// <summary>
        /// Event name from BattleCheckType. It picks the subscription, and for the generic
        /// BattleUnitCheck event it must equal the event's key.
        /// </summary>
        private string m_CheckType;
        
        private int m_SubType;          // 0普通 1分段低血
        private Fix64 m_SubTypeValue;   // 1分段低血:每消耗目标百分比血量触发

        /// <summary>
        /// 间隔时间
        /// </summary>
        private Fix64 m_Inteval;
        /// <summary>
        /// Index of the current interval window, floor(FixedTime / m_Inteval). m_Count resets when
        /// this index advances.
        /// </summary>
        private Fix64 m_IntevalTime;
        
        /// <summary>
        /// Positive HP changes carried over between events for subtype 1, keyed by unit id. The
        /// dictionary is created on first use.
        /// </summary>
        private Dictionary<long, Fix64> m_SubTypeRecords;
        
        public override bool IsInstant
        {
            get
            {
                return false;
            }
        }

        public override ATrigger GetObj()
        {
            return new BattleCheckTrigger();
        }

        public override void Init(SkillData data)
        {
            m_SkillData = data;
            m_Count = 0;
            m_MaxCount = data.Config.TriggerValue.int_value;
            m_CheckType = data.Other.QueryString("BattleCheckType");
            m_SubType = data.Other.QueryInt("BattleCheckSubType");
            m_SubTypeValue = data.Other.QueryFix64("BattleCheckSubTypeValue");

            // With no check type nothing is subscribed, so this instance never fires.
            if (string.IsNullOrEmpty(m_CheckType))
            {
                Log.Error($"{data.SkillID} 技能未配置检查时机点");
                return;
            }

            m_Inteval = data.Other.QueryFix64("BattleCheckInteval");
            // Example: an interval of 5 at FixedTime 12 gives window 2. The use count then holds
            // until FixedTime reaches 15.
            if (m_Inteval > Fix64.zero)
            {
                m_IntevalTime = Fix64.Floor(m_SkillData.BattleField.FrameTimer.FixedTime/m_Inteval);
            }
            
            // Most cases subscribe to the event named by the check type itself. Check_ChangeHp and
            // the two control cases map to events with other names. Any other type listens to the
            // generic BattleUnitCheck event and is filtered by key in the handler.
            switch (m_CheckType)
            {
                case "BattleCheckStartMainSkill":
                    data.Subscribe<SkillData>(m_CheckType, OnStartMainSkill, true);
                    break;
                case "BattleCheckStartShapeSkill":
                    data.Subscribe<SkillData>(m_CheckType, OnStartShapeSkill, true);
                    break;
                case "BattleCheckAfterSummon":
                    data.Subscribe<SkillData, SubUnit>(m_CheckType, OnAfterSummon, true);
                    break;
                case "BattleCheckBeforeHeroDie":
                    data.Subscribe<SubUnit, SubUnit>(m_CheckType, OnBeforeHeroDie, true);
                    break;
                case "Check_StartAttack":
                    data.Subscribe<SubUnit>(m_CheckType, OnStartNormalAttack, true);
                    break;
                case "Check_ChangeHp":
                    data.Subscribe<SubUnit, SubUnit, int, int>("BattleUnitHpChangeCheck", OnBattleUnitHpChangeCheck,
                        true);
                    break;
                case "Check_ResistControl":
                    data.Subscribe<long, int>("RefreshResistControl", OnRefreshResistControl,
                        true);
                    break;
                case "Check_HeroControlResisted":
                    data.Subscribe<long, int>("HeroControlResisted", OnHeroControlResisted,
                        true);
                    break;
                default:
                    data.Subscribe<SubUnit, SubUnit, string>("BattleUnitCheck", OnBattleUnitCheck, true);
                    break;
            }
        }

        public override void Dispose(SkillData data)
        {
            base.Dispose(data);
            m_SkillData = null;
            m_CheckType = null;
            
            m_SubTypeRecords?.Clear();
                m_SubTypeRecords = null;

        }

        /// <summary>
        /// Gate shared by every handler, applied in this order: BaseTrigger, interval roll-over,
        /// use cap, source site, target rules, low-HP limit, and probability. The use count rises
        /// only after all checks pass, so rejected events never use up the cap.
        /// </summary>
        bool PreCheck(SubUnit target, SubUnit from = null)
        {
            if (!BaseTrigger(m_SkillData))
            {
                return false;
            }
            if (m_Inteval>Fix64.zero)
            {
                var battleField = m_SkillData.BattleField;
                if (battleField?.FrameTimer != null)
                {
                    var inteval= Fix64.Floor(battleField.FrameTimer.FixedTime / m_Inteval);
                    // Entering a later window clears the use count, so the cap applies per window.
                    if (inteval > m_IntevalTime)
                    {
                        m_IntevalTime = inteval;
                        m_Count = 0;
                    }
                }
                
            }

            if (m_MaxCount > 0 && m_Count >= m_MaxCount)
            {
                return false;
            }

            if (!CheckFromUnit(m_SkillData, from))
            {
                return false;
            }

            if (!CheckToUnit(m_SkillData, target))
            {
                return false;
            }

            // CheckLowHpLimit is compared as limit / 100. A value of 30 lets the target pass only
            // while HpPercent is below 0.3. The target is non-null here because CheckToUnit
            // rejects null.
            Fix64 hpLimit = m_SkillData.Other.QueryFix64("CheckLowHpLimit");
            if (hpLimit > Fix64.zero)
            {
                if (target.HpPercent >= hpLimit / Fix64.hundred)
                {
                    return false;
                }
            }

            if (!CheckProp(m_SkillData))
            {
                return false;
            }

            if (m_MaxCount > 0)
            {
                m_Count++;
                if (m_Count >= m_MaxCount)
                {
                    m_SkillData.GetReleaseData().SetBoolean("Disable", true);
                }
            }
            return true;
        }

        /// <summary>
        /// Without a trigger unit the skill just locks the unit and releases at it. Otherwise it
        /// creates a release with a new id aimed at the unit. It records the triggering unit and
        /// any other unit under CheckTriggerId and CheckTargetId, stores the unit's position and
        /// deploys the release. Every handler below passes a trigger unit.
        /// </summary>
        void TriggerSkill(SubUnit unit, SubUnit triggerUnit = null, SubUnit otherUnit = null)
        {
            if (triggerUnit == null)
            {
                m_SkillData.Deployer.LockTarget(unit);
                m_SkillData.ReleaseSkill(unit.Position);
            }
            else
            {
                m_SkillData.ResetTime(0);
                long releaseID = m_SkillData.BattleField.IDGenerater.Get();
                DData releaseData = m_SkillData.Deployer.CreateReleaseData(releaseID, 0L, unit);
                releaseData.SetLong("CheckTriggerId", triggerUnit.Id);
                if (otherUnit != null)
                {
                    releaseData.SetLong("CheckTargetId", otherUnit.Id);
                }
                releaseData.Set("Position", unit.Position);
                m_SkillData.Deployer.DeploySkill(releaseID);
            }
        }

        /// <summary>
        /// The unit that started the skill is both the target and the trigger.
        /// </summary>
        void OnStartMainSkill(SkillData skillData)
        {
            SubUnit unit = skillData.Unit;
            if (!PreCheck(unit))
            {
                return;
            }
            TriggerSkill(unit, unit);
        }

        void OnStartShapeSkill(SkillData skillData)
        {
            SubUnit unit = skillData.Unit;
            if (!PreCheck(unit))
            {
                return;
            }
            TriggerSkill(unit, unit);
        }

        /// <summary>
        /// The summoner is the source for the site check and also the trigger. The summoned unit is
        /// the target.
        /// </summary>
        void OnAfterSummon(SkillData skillData, SubUnit unit)
        {
            if (!PreCheck(unit, skillData.Unit))
            {
                return;
            }
            TriggerSkill(unit, skillData.Unit);
        }

        /// <summary>
        /// The event's first argument becomes the source and trigger. The second becomes the
        /// target.
        /// </summary>
        void OnBeforeHeroDie(SubUnit fromUnit, SubUnit unit)
        {
            if (!PreCheck(unit, fromUnit))
            {
                return;
            }
            TriggerSkill(unit, fromUnit);
        }

        void OnStartNormalAttack(SubUnit unit)
        {
            if (!PreCheck(unit))
            {
                return;
            }
            TriggerSkill(unit, unit);
        }

        /// <summary>
        /// Ignores keys other than the configured one, and RevertCheckSource swaps the pair first.
        /// For the hit-type keys, toUnit is the trigger, and the target and source swap only when
        /// the skill targets enemies. For other keys, fromUnit is the trigger, and the swap happens
        /// when the skill does not target enemies. Example: key Check_Hited, IsEnemy true, A acting
        /// on B gives trigger B, target A, source B and other unit A.
        /// </summary>
        void OnBattleUnitCheck(SubUnit fromUnit, SubUnit toUnit, string key)
        {
            if (key != m_CheckType)
            {
                return;
            }

            bool isEnemy = m_SkillData.Config.IsEnemy;

            bool revert = m_SkillData.Other.QueryBoolean("RevertCheckSource");

            if (revert)
            {
                var temp = toUnit;
                toUnit = fromUnit;
                fromUnit = temp;
            }
            
            SubUnit triggerUnit = null;
            SubUnit otherUnit = null;
            if (key == "Check_Hited"||key == "Check_ShapeHited"||key=="Check_AnyHited"||key=="Check_AnySkillHited"||key=="Check_PreHeroSkillHited")
            {
                triggerUnit = toUnit;
                otherUnit = fromUnit;
                // 伤害 触发机制 应该 对调 找到对Unit也不对,被击不换人
                if (isEnemy)
                {
                    var temp = toUnit;
                    toUnit = fromUnit;
                    fromUnit = temp;
                }
            }
            else
            {
                triggerUnit = fromUnit;
                otherUnit = toUnit;
                if (!isEnemy)
                {
                    // 伤害 触发机制 应该 对调 找到对Unit也不对,被击不换人
                    var temp = toUnit;
                    toUnit = fromUnit;
                    fromUnit = temp;
                }
            }
            
            
            
            
            // The trigger unit chosen above must be on the skill owner's team. A null trigger unit
            // is rejected here too.
            if (!CheckTriggerUnitCamp(m_SkillData,triggerUnit))
            {
                return;
            }

            if (!PreCheck(toUnit, fromUnit))
            {
                return;
            }

            TriggerSkill(toUnit, triggerUnit,otherUnit);
        }

        /// <summary>
        /// The unit whose HP changed is the trigger. For an enemy-targeting skill, target and
        /// source swap. The subtype decides how many firings one change yields. Each firing re-runs
        /// PreCheck and stops at the first rejection, so the cap and probability apply to each
        /// firing.
        /// </summary>
        void OnBattleUnitHpChangeCheck(SubUnit fromUnit, SubUnit toUnit, int changeHp, int originChgHp)
        {
            bool isEnemy = m_SkillData.Config.IsEnemy;

            SubUnit triggerUnit = toUnit;
            SubUnit otherUnit = fromUnit;
            if (triggerUnit == null)
            {
                return;
            }

            if (isEnemy)
            {
                var temp = toUnit;
                toUnit = fromUnit;
                fromUnit = temp;
            }

            if (!CheckTriggerUnitCamp(m_SkillData,triggerUnit))
            {
                return;
            }
            int triggerCount = GetBattleCheckSubTypeTriggerCount(triggerUnit, changeHp, originChgHp);
            if (triggerCount <= 0)
            {
                return;
            }
            
            for (int i = 0; i < triggerCount; i++)
            {
                if (!PreCheck(toUnit, fromUnit))
                {
                    return;
                }
                TriggerSkill(toUnit, triggerUnit, otherUnit);
            }
        }

        /// <summary>
        /// Fires only for a positive count on a unit of the owner's team, which is both source and
        /// target.
        /// </summary>
        void OnRefreshResistControl(long unitId, int count)
        {
            if (count <= 0)
            {
                return;
            }
            SubUnit unit = m_SkillData?.BattleField?.GetUnit(unitId);
            if (unit == null)
            {
                return;
            }
            if (!CheckTriggerUnitCamp(m_SkillData,unit))
            {
                return;
            }
            if (!PreCheck(unit, unit))
            {
                return;
            }
            TriggerSkill(unit, unit);
        }

        /// <summary>
        /// A positive BattleCheckSubType restricts firing to that markerId. Zero or less accepts
        /// any marker.
        /// </summary>
        void OnHeroControlResisted(long unitId, int markerId)
        {
            if (m_SubType > 0 && m_SubType != markerId)
            {
                return;
            }
            SubUnit unit = m_SkillData?.BattleField?.GetUnit(unitId);
            if (unit == null)
            {
                return;
            }
            if (!CheckTriggerUnitCamp(m_SkillData,unit))
            {
                return;
            }
            if (!PreCheck(unit, unit))
            {
                return;
            }
            TriggerSkill(unit, unit);
        }

        /// <summary>
        /// Subtype 1 fires from the accumulated change. Every other value fires once for any
        /// nonzero change, of either sign.
        /// </summary>
        private int GetBattleCheckSubTypeTriggerCount(SubUnit unit, int changeHp, int originChgHp)
        {
            switch (m_SubType)
            {
                case 0:
                { // Check_ChangeHp
                    return changeHp != 0 ? 1 : 0;
                }
                case 1:
                { // 分段低血
                    return GetAccCostHpPercentTriggerCount(unit, changeHp);
                }
                default:
                { // Check_ChangeHp
                    return changeHp != 0 ? 1 : 0;
                }
            }
        }
        
        /// <summary>
        /// Adds positive changeHp per unit and fires once per full step of MaxHp * value / 100,
        /// keeping the remainder. Example: MaxHp 1000 and value 10 give steps of 100. Changes of 70
        /// then 150 first store 70, then reach 220, fire twice and keep 20. A missing or dead unit,
        /// MaxHp of zero or less, a change of zero or less, or a value of zero or less returns zero
        /// without touching the record.
        /// </summary>
        private int GetAccCostHpPercentTriggerCount(SubUnit unit, int changeHp)
        {
            if (unit == null || unit.IsDie ||  unit.MaxHp <= 0 || changeHp <= 0 ||  m_SubTypeValue <= Fix64.zero)
            {
                return 0;
            }

            if (m_SubTypeRecords == null)
            {
                m_SubTypeRecords = new Dictionary<long, Fix64>();
            }
            
            Fix64 acc;
            if(!m_SubTypeRecords.TryGetValue(unit.Id, out acc)){
                acc = Fix64.zero;
            }
            acc += changeHp;
            Fix64 eachTrigger = unit.MaxHp * m_SubTypeValue / Fix64.hundred;
            if (eachTrigger <= Fix64.zero)
            {
                m_SubTypeRecords[unit.Id] = acc;
                return 0;
            }

            int triggerCount = Fix64.Floor(acc / eachTrigger).int_value;
            if (triggerCount <= 0)
            {
                m_SubTypeRecords[unit.Id] = acc;
                return 0;
            }

            m_SubTypeRecords[unit.Id] = acc - triggerCount * eachTrigger;
            return triggerCount;
        }
        
        public override bool Trigger(SkillData data, bool isAuto)
        {
            return false;
        }
    }

}

/*
 * Base for skill triggers, which decide whether a skill may fire now. Trigger defaults to
 * BaseCheck. BaseCheck rejects a missing config or unit, a skill already releasing, a unit barred
 * from releasing, and most value-type skills. It then runs BaseTrigger's shared checks: battle
 * state, availability, cooldown, summon and trigger-area tests, and the common probability. Last,
 * it blocks when the unit is mid-attack or another skill is in progress. Triggers whose IsInstant
 * stays true return null from GetObj. Those that set it false must override GetObj, or the call
 * throws. The probability helpers keep guarantee counters in the unit's BattleData.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public abstract class ATrigger
    {
        public abstract void Init(SkillData data);
        public virtual bool IsInstant
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Null marks an instant trigger. A non-instant subclass that does not override this throws
        /// an exception naming its type.
        /// </summary>
        public virtual ATrigger GetObj()
        {
            if (IsInstant)
            {
                return null;
            }

            throw new Exception($"尝试获取未重写实例对象: {GetType()}");
        }

        public virtual void Dispose(SkillData data)
        {
        }
        
        public virtual bool Trigger(SkillData data,bool isAuto)
        {
            return BaseCheck(data, isAuto);
        }

        public bool BaseCheck(SkillData data,bool isAuto)
        {
            if (data.Config == null || data.Unit == null)
            {
                return false;
            }

            // A skill that is already releasing, or is marked relative, cannot start again from
            // here.
            if (data.IsRelease|| data.IsRelative)
            {
                return false;
            }

            // Any positive CantRelease count blocks release.
            if (data.Unit.UnitData.BattleData.CantRelease>0)
            {
                return false;
            }

            if (data.Unit.BuffComponent!=null&& data.Unit.BuffComponent.UnableSkill)
            {
                return false;
            }
            //数值技能 一定会被放出
            if (data.Config.SkillReleaseType >= SkillReleaseType.Value && data.Config.SkillReleaseType !=SkillReleaseType.ShapeSkill)
            {
                // Release types at or above Value, other than ShapeSkill, fail here unless the
                // type is 120 or higher. Those return true before the later checks run.
                if (data.Config.SkillReleaseType >= (SkillReleaseType)120)
                {
                    // 触发型引导技
                    return true;
                }
                return false;
            }
            
            if (!BaseTrigger(data,isAuto))
            {
                return false;
            }
            
            // && binds tighter than ||. The check blocks when auto-triggering while InAttack is
            // set. Whatever isAuto is, it also blocks an active, attack-animated or exclusive
            // skill while the skill component already has a skill in progress.
            if (isAuto&& data.Unit.BattleData.QueryBoolean("InAttack") || ((data.Config.SkillReleaseType == SkillReleaseType.Active || data.Config.AttackAnim > 0 || data.Config.Other.QueryBoolean("IsExclusive")) && data.SkillComponent.InSkillCount > 0))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 公共技能检查
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isAuto"></param>
        /// <returns></returns>
        public bool BaseTrigger(SkillData data,bool isAuto=true)
        {
            // A drill battlefield may veto the skill first. On other battlefields the cast yields
            // null and this check is skipped.
            HeroDrillBattleField drillBattleField = data.BattleField as HeroDrillBattleField;
            if (drillBattleField != null && !drillBattleField.CanReleasePresentationSkill(data))
            {
                return false;
            }

            if (data.Config == null || data.Unit == null || data.SkillComponent == null || data.BattleField == null || data.BattleField.IsOver)
            {
                return false;
            }
            
            // A null BattleData counts as unavailable here, but as not limited in the max-limit
            // check below.
            var available= data.Unit.BattleData?.IsSkillAvailable(data.SkillID)??false;
            if (!available)
            {
                return false;
            }
            
            bool isSkillMaxLimit = data.Unit.BattleData?.IsSkillMaxLimit(data.SkillID)??false;
            if (isSkillMaxLimit)
            {
                return false;
            }

            // A skill with a cooldown cannot trigger again while its release is still running. A
            // ReleaseHoldCount above zero blocks any skill.
            if (data.Config.CoolTime > 0 && data.IsRelease)
            {
                return false;
            }
            if (data.ReleaseHoldCount > 0)
            {
                return false;
            }
            
            //CD 检查
            if (data.CDPercent < Fix64.one)
            {
                return false;    
            }
            if (!data.CheckSummon())
            {
                return false;
            }

            if (isAuto)
            {
                // Applies only to automatic triggers. A positive TriggerArea is used as is. A
                // negative one falls back to the unit's attack range plus 3, so a range of 5 gives
                // 8. Zero skips the check.
                if (data.Config.TriggerArea != Fix64.zero)
                {
                    if (!data.CheckTriggerArea(data.Config.TriggerArea > 0 ? data.Config.TriggerArea : data.Unit.UnitData.AtkArea + 3))
                    {
                        return false;
                    }
                }
            }
            
            if (!CheckCommonProp(data))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 触发器概率检查
        /// </summary>
        public bool CheckProp(SkillData data)
        {
            // PropGuaranteed sets after how many attempts a hit is forced. Zero turns the
            // guarantee counter off.
            int guaranteed = data.Other.QueryInt("PropGuaranteed");
            bool result = CheckPropEx(data, "Prop", guaranteed);
            return result;
        }
        
        /// <summary>
        /// 通用触发器概率检查
        /// </summary>
        public bool CheckCommonProp(SkillData data)
        {
            int guaranteed = data.Other.QueryInt("CommonPropGuaranteed");
            bool result = CheckPropEx(data, "CommonProp", guaranteed);
            return result;
        }

        /// <summary>
        /// Reads the chance from data.Other under the given key. It returns false when the
        /// battlefield or its BattleInfo is missing, even if the chance is zero. A chance of zero
        /// or less passes. Otherwise it draws from FightRandom and passes when the draw is below
        /// the chance. With guaranteed N, a per-skill counter in the unit's BattleData counts
        /// attempts. The Nth attempt forces the draw to zero, and any pass resets the counter.
        /// Example: with guaranteed 3, two misses store 1 and then 2, and the third attempt
        /// succeeds and stores 0.
        /// </summary>
        private bool CheckPropEx(SkillData data, string type, int guaranteed)
        {
            Fix64 prop = data.Other.QueryFix64(type);
            if (data.BattleField?.BattleInfo == null)
            {
                return false;
            }

            if (prop > 0)
            {
                int count = 0;
                bool force = false;
                string key = string.Empty;
                if (guaranteed > 0)
                {
                    key = $"{type}_{data.SkillID}";
                    count = data.Unit?.BattleData?.QueryInt(key) ?? 0;
                    count++;
                    if (count >= guaranteed)
                    {
                        force = true;
                    }
                }
                Fix64 next;
                if (force)
                {
                    next = Fix64.zero;
                }
                else
                {
                    next = data.BattleField.BattleInfo.FightRandom.Next(Fix64.hundred, 10000);
                }
                bool ret = next < prop;
                if (ret)
                {
                    count = 0;
                }
                if (guaranteed > 0 && !string.IsNullOrEmpty(key))
                {
                    data.Unit?.BattleData?.SetOther(key, count);
                }
                if (!ret)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 触发单位阵营检查
        /// </summary>
        public bool CheckTriggerUnitCamp(SkillData data, SubUnit sourceUnit)
        {
            if (sourceUnit == null)
            {
                return false;
            }
            // True only when the source unit shares the skill owner's TeamData.
            bool check = sourceUnit.TeamData == data.Unit.TeamData;
            return check;
        }
        /// <summary>
        /// 来源单位检查
        /// </summary>
        public bool CheckFromUnit(SkillData data, SubUnit unit)
        {
            if (data == null)
            {
                return false;
            }
            // The BattleCheckSite value from the skill's extra data, cast to SkillSite, decides
            // whether the owner and the source unit pass the site test.
            int site = data.Other.QueryInt("BattleCheckSite");
            if (!SingleComponent<SkillHelper>.Instance.IsSatisfySite(data.Unit, (SkillSite)site, unit))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 目标单位检查 逻辑
        /// </summary>
        public bool CheckToUnit(SkillData data, SubUnit unit)
        {
            if (unit == null || data == null)
            {
                return false;
            }

            // The target must match the skill's camp, then its configured site, and then, when
            // SkillRequire is set, the source-skill requirement.
            if (!data.CheckCamp(unit.TeamData))
            {
                return false;
            }

            if (!SingleComponent<SkillHelper>.Instance.IsSatisfySite(data.Unit,data.Config.SkillSite,unit))
            {
                return false;
            }
            //来源技能目标
            if (data.Config.SkillRequire > 0 && !SingleComponent<SkillHelper>.Instance.IsSatisfyRequire(data, unit))
            {
                return false;
            }

            return true;
        }
    }
}

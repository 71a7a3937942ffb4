/*
 * Battle logic for one fighter. As attacker it decides crits (GetIsCrit) and builds an outgoing
 * damage number (GetDamage). As target it takes that number through Damage and DamageEx: dodge
 * checks in DoDamage1; modifiers, sharing, reflection and caps in DoDamage2; the life deduction in
 * DoDamage3; statistics, life steal and return damage in AfterDamage; and finally Dying and Dead.
 * Buff scripts exchange values with this pipeline through BattleData slots such as "RealDamage"
 * and "RealDamageType", which are written before a trigger runs and read back after it. Init must
 * run on every spawn or relive before anything else, since it binds UnitData, Id, camps and
 * selection holds that almost every other member reads. Several getters (MaxHp, BattleCamp, Level,
 * Quality) refresh a cached field only while the unit is alive or has data, so after death they
 * keep returning the last live value.
 */
#region
using System;
using ETModel;
#endregion

namespace ETHotfix
{
    [HideInHierarchy]
    public class SubUnit:BaseUnit
    {
        /// <summary>
        /// Counter that IsHatredFull compares against BattleData.Hatred; Init resets it to 0 on
        /// every spawn and relive.
        /// </summary>
        public int HatredCount = 0;
        /// <summary>
        /// Holds the amount LifeComponent actually removed on the latest hit. DamageEx and
        /// DamageSelf write it before OnDamageAction runs, so listeners can read it.
        /// </summary>
        public int LastDamage = 0;
        
        /// <summary>
        /// DamageEx calls this with this unit after each landed hit. Init sets it back to null, so
        /// a subscriber must attach again after a relive.
        /// </summary>
        public Action<SubUnit> OnDamageAction = null;

        /// <summary>
        /// Cache behind Level; the getter refreshes it from UnitData when data is present and
        /// otherwise returns the last stored value.
        /// </summary>
        private int m_Level = 0;
        /// <summary>
        /// Cache behind Quality, refreshed the same way as m_Level.
        /// </summary>
        private int m_Quality = 0;
        /// <summary>
        /// Init sets this back to 0 on spawn and on relive.
        /// </summary>
        public long DieTime;  //死亡时间
        /// <summary>
        /// Set to 0 by a fresh Init and raised by one on each relive Init. PlayAppearAnim plays the
        /// entry animation only while it is 0, so a revived unit skips it.
        /// </summary>
        public int DieCount;
        /// <summary>
        /// Ids of summons this unit created. The first AddSummonId creates it with capacity 4. It
        /// is pruned of dead or missing units whenever it is added to or read, and ClearSummonIds
        /// disposes it on a fresh Init and on dispose.
        /// </summary>
        private LongArray m_SummonIds;
        /// <summary>
        /// Cached predicate for pruning m_SummonIds, built once by GetLiveSummonFilter so repeated
        /// pruning reuses one delegate.
        /// </summary>
        private Func<long, bool> m_LiveSummonFilter;

        /// <summary>
        /// Read by the crit, damage, dodge and state code; most special cases in this class are
        /// driven by the buff types and buff values it holds.
        /// </summary>
        public UnitBuffComponent BuffComponent;

        /// <summary>
        /// Supplies the main skill for GetAttackPercent and for the cooldown refresh in
        /// AfterDamage. Its InSkillCount blocks attacking and moving while a skill runs.
        /// </summary>
        public UnitSkillComponent SkillComponent = null;

        /// <summary>
        /// Hidden while the entry animation plays and shown again in that animation's completion
        /// callback.
        /// </summary>
        public UnitBarComponent BarComponent = null;

        /// <summary>
        /// Holds current HP and shield. Hp falls back to MaxHp when this is null, Damage refuses
        /// hits when it is null, and DoDamage3 deducts through it.
        /// </summary>
        public UnitLifeComponent LifeComponent = null;
        public AttackComponent AtkComponent = null;              //攻击组件

        /// <summary>
        /// IsHitBack blocks attacks, and a MoveSpeed of zero or less makes SetUnitState refuse the
        /// Run state.
        /// </summary>
        public UnitMoveComponent MoveComponent = null;

        /// <summary>
        /// When false, IsDie reports true and CantSelectedCount counts one extra hold; Init sets it
        /// to true.
        /// </summary>
        public bool Enable;

        //受击范围
        protected Fix3 m_HitedOffset;

        /// <summary>
        /// Counter of unselectable holds behind CantSelectedCount. Init zeroes it, AddCanSelect and
        /// ReleaseCanSelect move it, and any positive total makes CantSelected true.
        /// </summary>
        private int m_CantCount = 0;

        /// <summary>
        /// Pooled reference counter. While its RefCount is above 0, InCustomAI is true and
        /// CantAttack reports true. RefreshCustomeAI owns its creation and disposal.
        /// </summary>
        private RefCounter m_CustomAI;       //自定义AI

        /// <summary>
        /// Last known camp. BattleCamp refreshes it from UnitData only while the unit is alive, so
        /// a dead unit keeps the camp it died in.
        /// </summary>
        private BattleCamp m_BattleCamp;                //当前阵营

        /// <summary>
        /// Raw relive flag; InRelive reports it only while the unit is also dead.
        /// </summary>
        private bool m_InRelive = false;                //是否在复活状态

        /// <summary>
        /// Raw death flag; IsDie combines it with Enable.
        /// </summary>
        private bool m_IsDie = false;      //是否死亡

        /// <summary>
        /// Snapshot of UnitData.Hp. MaxHp refreshes it only while alive, so HpPercent after death
        /// still divides by the last live maximum.
        /// </summary>
        private int m_MaxHp = 0;

        #region GetIsCrit-暴击计算

    /// <summary>
    /// Decides whether this unit's hit on targetId crits. Only normal attacks (by IsNormalAtk) and
    /// damage types at or above TypeSkill can crit; other types return false at once, and every
    /// other exit goes through OnEndCrit. Normal attacks check blockers first, then the guaranteed
    /// crits in order (SureCrit buffs, OnceSureCrit, the count in buff value 400, buff value 12
    /// against target HP), then roll against GetCritValue. Skills crit only when a buff or the
    /// skill config enables rolling, or on the last shot of a LastSameTargetCrit skill.
    /// </summary>
    public bool GetIsCrit(long targetId, long damageType)
    {
        // A skill release whose config marks it as a normal attack also takes the normal-attack
        // branch below.
        bool isNorAtk = IsNormalAtk(damageType);

        bool isOnceCrit = damageType >= DamageType.TypeSkill;

        // Types below TypeSkill that are not normal attacks end here, and so skip the compensation
        // reset in OnEndCrit.
        if (!isNorAtk && !isOnceCrit)
        {
            return false;
        }

        Fix64 rV;

        bool isCrit = false;

        //----不暴击条件------

        var target = BattleField.GetUnit(targetId);

        // A missing target still passes through OnEndCrit, with isCrit false.
        if (target == null || target.UnitData == null)
        {
            return OnEndCrit(isCrit, damageType, target);
        }

        // Target buff value 631 steers both branches. A negative value blocks normal-attack crits,
        // a positive one blocks skill crits, and zero together with a ResistCrit buff blocks both.
        Fix64 realCrit = target.UnitData.GetBuffValue(631);

        if (realCrit == Fix64.zero && target.BuffComponent.ExistBuff(BuffType.ResistCrit))
        {
            return OnEndCrit(isCrit, damageType, target);
        }

        // IsHero covers guards and chargers; such attackers cannot crit a target whose
        // "NoHeroCrit" attribute is positive.
        if (IsHero && target.UnitAttr.Get("NoHeroCrit") > 0)
        {
            return OnEndCrit(isCrit, damageType, target);
        }

        //---------
        if (isNorAtk)
        {
            if (realCrit < Fix64.zero)
            {
                return OnEndCrit(isCrit, damageType, target);
            }

            if (BuffComponent.ExistBuff(BuffType.NoCrit))
            {
                return OnEndCrit(isCrit, damageType, target);
            }

            // Each live SureCrit buff can force a crit. A LowHpLine of zero or less forces it at
            // once; otherwise the target's HP percent must be at or below the line and its unit
            // type must match the buff's.
            var sureBuffs = BuffComponent.GetBuffList(BuffType.SureCrit);

            if (sureBuffs != null)
            {
                for (int i = 0; i < sureBuffs.Count; i++)
                {
                    var buff = BuffComponent.GetBuff(sureBuffs[i]);

                    if (buff == null || buff.IsDisposed)
                        continue;

                    Fix64 lowHpLine = buff.Other.QueryFix64("LowHpLine");

                    if (lowHpLine <= Fix64.zero)
                        return OnEndCrit(true, damageType, target);

                    // HP on a 0..100 scale. E.g. Hp 300 of MaxHp 1000 gives 30, which passes a
                    // LowHpLine of 30 because the test is at-or-below.
                    Fix64 hpP = ((Fix64)target.Hp) / target.MaxHp * 100;

                    if (hpP <= lowHpLine)
                    {
                        // A buff of type Hero accepts hero, guard or charger targets; any other
                        // buff type needs the target's type to be the same.
                        if (buff.UnitType == UnitType.Hero)
                        {
                            if (target.UnitType == UnitType.Hero || target.UnitType == UnitType.Guard || target.UnitType == UnitType.Charger)
                                return OnEndCrit(true, damageType, target);
                        }
                        else
                        {
                            if (buff.UnitType == target.UnitType)
                                return OnEndCrit(true, damageType, target);
                        }
                    }
                }
            }

            // A positive result from UseBuff on OnceSureCrit forces this crit.
            bool isOnceCritB = BuffComponent.UseBuff(BuffType.OnceSureCrit, true) > Fix64.zero;

            if (isOnceCritB)
            {
                isCrit = true;

                return OnEndCrit(isCrit, damageType, target);
            }

            // Buff value 400 is a count of guaranteed crits. Each normal attack made while it is
            // positive crits and stores the count minus one: e.g. 3 gives three crits, leaving 2,
            // then 1, then 0.
            int TimesBuffType = 400;

            var timesValue = UnitData.GetBuffValue(TimesBuffType);
            int times = timesValue.int_value;

            if (times > 0)
            {
                times -= 1;
                this.BattleUnitData.UpdateBuff(TimesBuffType, times);

                isCrit = true;
                return OnEndCrit(isCrit, damageType, target);
            }

            // Buff value 12 forces a crit when its float value exceeds the target's HpPercent, a
            // 0..1 fraction. E.g. 0.3 crits against a target at 0.25.
            Fix64 crit2Damage = this.UnitData.GetBuffValue(12);

            if (crit2Damage > 0 && (Fix64)crit2Damage.flt_value > target.HpPercent)
            {
                isCrit = true;
                return OnEndCrit(isCrit, damageType, target);
            }

            Fix64 finalValue = GetCritValue(target);

            // Only a positive crit value gets a roll; the crit lands when the
            // Random.Next(Fix64.one, 10000) result is below finalValue.
            if (finalValue > 0)
            {
                rV = Random.Next(Fix64.one, 10000);
                isCrit = rV < finalValue;
            }
        }
        else
        {
            // Skill damage branch: a positive target buff value 631 rules out skill crits.
            if (realCrit > Fix64.zero)
                return OnEndCrit(isCrit, damageType, target);

            // Skills with no release data (UnAvailableSkill) do not crit here and fall through to
            // the final OnEndCrit.
            if (!BattleField.UnAvailableSkill(damageType))
            {
                var skillData = BattleField.SkillRelease.Get(damageType);

                var skill = skillData.Query<SkillData>("SkillData");

                var skillCrit = skill.Other.QueryFix64("SelfSkillCrit");

                var canSkillCrit = skill.Other.QueryBoolean("SkillCanCrit", false);

                var mainSkillCanCrit = BuffComponent.GetBuff(BuffType.MainSkillCanCrit);

                // A skill may roll for crit in three cases: the attacker has a MainSkillCanCrit
                // buff and this is the main skill, the skill sets SkillCanCrit, or SelfSkillCrit
                // is positive.
                if ((mainSkillCanCrit != null && skill.IsMainSkill) || canSkillCrit || skillCrit > Fix64.zero)
                {
                    // SelfSkillCrit is on a 100 scale and is added as a fraction to the skill crit
                    // value, e.g. 15 adds 0.15.
                    Fix64 skillFinalV = GetCritValue(target, true) + skillCrit / Fix64.hundred;

                    if (skillFinalV > 0)
                    {
                        rV = Random.Next(Fix64.one, 10000);

                        isCrit = rV < skillFinalV;
                    }

                    return OnEndCrit(isCrit, damageType, target);
                }
                else
                {
                    // Skills flagged LastSameTargetCrit crit on the invocation whose InvokeIndex
                    // equals the config ShootCount, e.g. the third shot of a three-shot skill,
                    // unless the release data sets NoSameTarget.
                    var isCount = skill.Other.QueryBoolean("LastSameTargetCrit", false);

                    if (isCount && !skillData.QueryBoolean("NoSameTarget", false))
                    {
                        int curCount = skillData.QueryInt("InvokeIndex", 0);

                        if (curCount == skill.Config.ShootCount)
                        {
                            isCrit = true;

                            return OnEndCrit(isCrit, damageType, target);
                        }
                    }
                }
            }
        }

        return OnEndCrit(isCrit, damageType, target);
    }

    /// <summary>
    /// Builds the crit value that the roll is compared with. The base is attacker Crit plus target
    /// buff 396 minus target CritResist, plus buff 351 minus target buff 411. Only this base is
    /// floored at 0; the later terms go on top. E.g. Crit 0.2 with CritResist 0.3 floors to 0 and
    /// still gains buff 636 on a normal attack. isSkill swaps buff 636 for the "SkillCrit"
    /// attribute.
    /// </summary>
    private Fix64 GetCritValue(SubUnit target, bool isSkill = false)
    {
        Fix64 critPercen = UnitData.Crit + target.UnitData.GetBuffValue(396) - target.UnitData.CritResist;

        /*-----------必暴类---------*/
        critPercen += UnitData.GetBuffValue(351) - target.UnitData.GetBuffValue(411);

        critPercen = Fix64.Max(0, critPercen);

        if (!isSkill)
        {
            critPercen += UnitData.GetBuffValue(636);
        }

        critPercen += this.UnitData.GetCustomBuffValue(target, 5);

        // Attacker buff 419 counts only against targets whose buff value 625 is positive.
        if (target.UnitData.GetBuffValue(625) > 0)
        {
            critPercen += UnitData.GetBuffValue(419);
        }

        if (target.UnitData.GetBuffValue(8) > 0)
        {
            critPercen += target.UnitData.GetBuffValue(8);
        }

        if (isSkill)
        {
            critPercen += UnitAttr.Get("SkillCrit");
        }

        return critPercen;
    }

    /// <summary>
    /// Returns isCrit unchanged. When the attacker carries CritCompensate buffs and a normal attack
    /// crits, it zeroes buff value 636 and resets each of those buffs' counters; 636 is the extra
    /// normal-attack crit value that GetCritValue adds. Skill crits leave all of this as it is.
    /// </summary>
    private bool OnEndCrit(bool isCrit, long damageType, SubUnit target)
    {
        // 获取所有补偿buff的列表
        var compensateBuffs = this.BuffComponent?.GetBuffList(BuffType.CritCompensate);
        if (compensateBuffs != null && compensateBuffs.Count > 0)
        {
            if (isCrit) // 攻击暴击
            {
                var isNorAtk = IsNormalAtk(damageType);
                if (isNorAtk)
                {
                    // 设置当前列表的计数为0
                    this.BattleUnitData.UpdateBuff(636, Fix64.zero, true, false);

                    // 重置所有补偿buff的进度
                    for (int i = 0; i < compensateBuffs.Count; i++)
                    {
                        this.BuffComponent?.GetBuff(compensateBuffs[i])?.RefCounter.Reset();
                    }

                    if (GlobalConstant.PrintBattleLog)
                    {
                        // 增加日志输出
                        BattleField.BattleInfo.AddLog($"[CritCompensate] 暴击重置补偿", IsEnemy);
                    }
                }
            }
        }

        return isCrit;
    }
    #endregion

        #region GetDamage-伤害计算
    /// <summary>
    /// Shorthand for GetDamage with an attack percent of 1.
    /// </summary>
    public int GetDamageEx(long targetId, bool isCrit = false, long damageType = DamageType.TypeNormal, int calType = 0)
    {
        return GetDamage(targetId, Fix64.one, isCrit, damageType, calType);
    }

    /// <summary>
    /// Builds this unit's outgoing damage against targetId; the caller then passes it to the
    /// target's Damage. Order: defence-adjusted attack, × crit multiplier, × max(MinDamagePercent,
    /// 1 + additions − reductions), + flat append damage, × max(0, 1 − attacker decrease), × the
    /// GetDamagePercent product, × attack percent, then GetFinalDamage. E.g. attack 1000 with crit
    /// 1.5 gives 1500; +0.3/−0.1 gives 1800; append 50 gives 1850; decrease 0.1 gives 1665; percent
    /// 1.2 gives 1998.
    /// </summary>
    public int GetDamage(long targetId, Fix64 attackPercent, bool isCrit = false, long damageType = DamageType.TypeNormal, int calType = 0, Fix64 calValue = default)
    {
        var target = BattleField?.GetUnit(targetId);

        // A dead or missing target, or an attack percent of zero, yields no damage before any buff
        // is read or spent.
        if (target == null || target.IsDie || attackPercent == Fix64.zero)
        {
            return 0;
        }

        if (target.Invincible)
        {
            return 0;
        }

        Fix64 calAttack = GetFinalAttack(target, damageType, calType, calValue);

        Fix64 finalAttack = calAttack;

        Fix64 critAddition = Fix64.zero;

        if (isCrit)
        {
            // The crit multiplier replaces 1 rather than adding to it, so 1.5 means 150 percent of
            // the pre-crit attack.
            critAddition = GetCritAddition(target);

            finalAttack = calAttack * critAddition;
        }

        // Disposed unit data on either side logs an error and yields 0.
        if (this.UnitData.IsDisposed || target.UnitData.IsDisposed)
        {
            Log.Error($"[{this.UnitId}] 单位已经被释放");
            return 0;
        }

        Fix64 damagePercent = GetDamagePercentAddition(target, damageType);

        Fix64 damageReduce = GetDamageReduce(target, damageType);

        // Increases and reductions are netted first. Even a reduction larger than all increases
        // leaves a multiplier of at least CommonConfig.MinDamagePercent.
        Fix64 finalDamagePercent = Fix64.Max(CommonConfig.MinDamagePercent, 1 + damagePercent - damageReduce);

        finalAttack *= finalDamagePercent;

        //附加伤害
        Fix64 append = GetAppendDamage(target, calAttack, isCrit, damageType);

        finalAttack += append;

        // GetDamageDec may spend a DamageDecCount buff charge, so it runs once per computed hit. A
        // decrease of 1 or more zeroes the damage.
        Fix64 finalDamageDecPercent = Fix64.Max(Fix64.zero, 1 - GetDamageDec(target, damageType));

        finalAttack *= finalDamageDecPercent;

        Fix64 finalDP = GetDamagePercent(target, damageType);

        finalAttack *= finalDP;

        //技能附加攻击力伤害百分比
        Fix64 skill = attackPercent;

        // GetAttackPercent can raise the skill coefficient; the result multiplies after all other
        // factors.
        attackPercent = GetAttackPercent(target, attackPercent, damageType);

        finalAttack *= attackPercent;

        finalAttack = GetFinalDamage(finalAttack, target, damageType);

        // Damage above int.MaxValue is clamped before truncating to int.
        if (finalAttack > int.MaxValue)
        {
            return int.MaxValue;
        }
        return finalAttack.int_value;
    }

    /// <summary>
    /// Picks how much of the attack passes the target's defence. calType 1 with no calValue (the
    /// Fix64 default) uses raw attack with no defence. calType 1 with a calValue passes that value
    /// on as a multiplier on effective defence. Any other calType applies full defence. Normal
    /// attacks are then scaled by the "BaseAtk" attribute when it is positive, e.g. 1.5 turns 800
    /// into 1200.
    /// </summary>
    private Fix64 GetFinalAttack(SubUnit target, long damageType, int calType, Fix64 calValue)
    {
        Fix64 calAttack;

        if (calType == 1)
        {
            // A calValue of zero counts as not given, since it equals the default.
            if (calValue == default)
            {
                calAttack = GetRealAttack(UnitData.AtkType);
            }
            else
            {
                calAttack = GetCalAttack(UnitData.AtkType, target, damageType, calValue);
            }
        }
        else
        {
            calAttack = GetCalAttack(UnitData.AtkType, target, damageType);
        }
        bool isNorAtk = IsNormalAtk(damageType);
        if (isNorAtk)
        {
            Fix64 curAtk = UnitData.UnitAttr.Get("BaseAtk");

            if (curAtk > Fix64.zero)
            {
                calAttack *= curAtk;
            }
        }

        return calAttack;
    }

    /// <summary>
    /// Attack after crit and death bonuses. The Crit2Atk result is a percent: e.g. Crit 0.35 with
    /// DamagePercent 5 gives floor(7) = 7, times Value 2 gives 14, so +14 percent. Buff 337 then
    /// adds its value once per dead unit on this unit's real side: e.g. 0.05 with 4 deaths adds 20
    /// percent of the already raised attack.
    /// </summary>
    public Fix64 GetRealAttack(AtkType atkType)
    {

        Fix64 baseAttack = Fix64.New(UnitData.GetAttack(atkType));

        Fix64 critAddValue = BuffComponent.GetBuffResult(BuffType.Crit2Atk, (critBuff) =>
        {
            Fix64 addValue = Fix64.Floor(UnitData.Crit * 100 / critBuff.DamagePercent).int_value * critBuff.Value;

            return addValue;
        });

        if (critAddValue > Fix64.zero)
        {
            Fix64 critAdd = baseAttack * (critAddValue / Fix64.hundred);

            baseAttack += critAdd;
        }

        Fix64 deathAdd = UnitData.GetBuffValue(337);

        if (deathAdd > Fix64.zero)
        {
            // GetDieNum takes IsEnemy, so the deaths counted are on this unit's real side,
            // whatever its current camp.
            int deathNum = BattleField.BattleInfo.GetDieNum(IsEnemy);

            if (deathNum > 0)
            {
                Fix64 deathAddValue = baseAttack * (deathAdd * deathNum);

                baseAttack += deathAddValue;
            }
        }

        return baseAttack;
    }

    /// <summary>
    /// Attack left after the target's defence. Penetration sums the normal or skill through value,
    /// GetDefendThrough, the physical custom value and the floor-3 bonus. One minus that total,
    /// floored at 0 and optionally scaled, multiplies defence to give E. The ratio 5E / (5E + 4.5A)
    /// is clamped to [0, 0.9], so at least a tenth of attack remains. E.g. A 1000 and E 900 give
    /// 0.5, returning 500; halving E to 450 gives 1/3, returning about 667.
    /// </summary>
    private Fix64 GetCalAttack(AtkType atkType, SubUnit target, long damageType = DamageType.TypeConstantNormal, Fix64 finalDefPercent = default)
    {
        var baseAttack = GetRealAttack(atkType);

        bool isNorAtk = IsNormalAtk(damageType);

        Fix64 throughAtk = Fix64.zero;

        if (isNorAtk)
        {
            throughAtk = UnitData.GetNormalDefendThrough(atkType);
        }
        else
        {
            throughAtk = UnitData.UnitAttr.Get("SkillDefendThrough");
        }

        Fix64 throughDef = UnitData.GetDefendThrough(atkType);

        if (atkType == AtkType.Physics)
        {
            throughDef += UnitData.GetCustomBuffValue(target, 1);
        }

        // 如果目标在3层，则防御穿透增加，撕裂护甲
        if (target.UnitData.Floor == 3)
        {
            // 防御穿透增加
            throughDef += UnitData.UnitAttr.Get("Floor3TargeDefendThrough");

        }


        // Penetrations add up, e.g. 0.3 + 0.2 leaves half of the defence. At a total of 1 or more
        // the defence is ignored.
        Fix64 tempDV = 1 - throughDef - throughAtk;

        tempDV = Fix64.Max(tempDV, Fix64.zero);

        if (finalDefPercent != default)
        {
            tempDV *= finalDefPercent;
        }

        // 获取目标防御力
        Fix64 defend = (Fix64)target.UnitData.GetDefend(atkType);

        // 计算有效防御力
        Fix64 effectDefend = Fix64.Max(Fix64.zero, defend * tempDV);

        // 计算最终伤害，5:4.5加权平均，短期内调整参数可以更好保证伤害效果
        Fix64 damageRatio = effectDefend * 5f / (effectDefend * 5f + baseAttack * 4.5f);

        // 确保damageRatio在[0, 0.9]的范围内
        damageRatio = Fix64.Clamp(damageRatio, Fix64.zero, 90f / Fix64.hundred);

        // 计算损失百分比
        Fix64 lostRatio = baseAttack * (Fix64.one - damageRatio);

        return lostRatio;
    }

    /// <summary>
    /// Crit multiplier on the attack. It is CritDamage, minus the target's CritedDamageDec (and
    /// LadderCritedDamageDec for ladder hits on castles), plus target buff value 7. No floor is
    /// applied; e.g. 1.8 − 0.3 + 0 gives 1.5.
    /// </summary>
    public Fix64 GetCritAddition(SubUnit target)
    {
        Fix64 critDamage = Fix64.one;

        critDamage = UnitData.CritDamage;

        if (UnitData.InLadderBattle && target.UnitData.IsCastle)
        {
            critDamage -= target.UnitData.LadderCritedDamageDec;
        }

        critDamage -= target.UnitData.CritedDamageDec;

        critDamage += target.UnitData.GetBuffValue(7);

        return critDamage;
    }

    /// <summary>
    /// Sums every additive damage increase of this unit against target; GetDamage turns the sum
    /// into 1 + sum − reductions. It covers race, site, HP, distance, restraint, mode, type and
    /// buff terms. It also runs CalRealDamage buffs: "RealDamage" is zeroed and "RealDamageType"
    /// set first, the trigger adds its bonus into "RealDamage", and the slot is read back. The
    /// reset must stay before the trigger, or a value left from an earlier hit would be counted
    /// again.
    /// </summary>
    private Fix64 GetDamagePercentAddition(SubUnit target, long damageType)
    {
        // 初始伤害增加百分比
        Fix64 initialIncreasePercent = UnitData.DamagePercent + UnitData.GetRaceDamage((int)target.UnitData.Race);

        if (target.UnitData.IsMonster)
        {
            initialIncreasePercent += UnitData.GetSiteDamage(target.UnitData.Site);
        }
        // 自身血量增减伤害
        int myHpP = (HpPercent * 100).int_value;
        initialIncreasePercent += UnitData.GetLowHpSelfDamage(myHpP);
        initialIncreasePercent += UnitData.GetHighHpSelfDamage(myHpP);

        // 目标血量增减伤害
        myHpP = (target.HpPercent * 100).int_value;
        initialIncreasePercent += UnitData.GetLowHpDamage(myHpP);
        initialIncreasePercent += UnitData.GetHighHpDamage(myHpP);

        // 目标距离增减伤害
        Fix64 dist = (target.Position - Position).magnitude2;

        initialIncreasePercent += UnitData.GetLowDistDamage(dist);
        initialIncreasePercent += UnitData.GetHighDistDamage(dist);

        // 伤害数据更新
        this.BattleData.SetOther("RealDamage", Fix64.zero);
        this.BattleData.SetOther("RealDamageType", damageType);

        // 执行buff与伤害类型符合的事件，如青苗祭，伤害+速度
        SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, Id, target.Id, MethodTriggerType.CalRealDamage);

        initialIncreasePercent += this.BattleData.QueryFix64("RealDamage");


        // 计算克制加成
        if (UnitRestrainConfigCategory.Instance.IsRestrain(UnitData.Race, target.UnitData.Race))
        {
            initialIncreasePercent += 0.2f; // 克制的基础伤害加成为20%

            // Only in restraint matchups, the attacker's RestrainDamage adds and the target's
            // BeRestrainDamageDec subtracts.
            initialIncreasePercent += UnitData.RestrainDamage;

            initialIncreasePercent -= target.UnitData.BeRestrainDamageDec;
        }

        if (this.BattleType == BattleType.Ladder)
        {
            initialIncreasePercent += UnitData.LadderDamage;
        }

        initialIncreasePercent += this.UnitData.GetCustomBuffValue(this, 7);

        // 获取 单位 与 目标单位 之间增减益 的伤害加成
        initialIncreasePercent += UnitData.GetDamageByTarget(target);

        // 目标每个异常状态增加伤害
        Fix64 reduceDamagePerAbnormal = (Fix64)UnitData.AbnormalNumDamage;

        // Scaled by the number of abnormal states: e.g. 0.05 per state with 3 states adds 0.15.
        if (reduceDamagePerAbnormal > 0 && target.BuffComponent.InAbnormal)
        {
            initialIncreasePercent += reduceDamagePerAbnormal * target.BuffComponent.InAbnormalNum;
        }

        //近战或远程伤害增减
        if (target.UnitData.IsClose)
        {
            initialIncreasePercent += UnitData.UnitAttr.Get("AtkCloseDamage");
        }
        else
        {
            initialIncreasePercent += UnitData.UnitAttr.Get("AtkRangeDamage");
        }


        //普攻、技能系数
        if (UnitData.AtkType == AtkType.Physics)
        {
            initialIncreasePercent += target.UnitData.AtnHurt;
        }
        else
        {
            initialIncreasePercent += target.UnitData.IntHurt;
        }


        /*---------特殊增益-----------*/
        //标记增伤
        Fix64 markV = target.UnitData.GetBuffValue(11);

        if (markV > 0)
        {
            initialIncreasePercent += markV;

            initialIncreasePercent += UnitData.GetBuffValue(417);
        }

        if (target.BuffComponent.ExistBuff(BuffType.Pester))
        {
            initialIncreasePercent += UnitData.GetBuffValue(418);
        }

        initialIncreasePercent += target.UnitAttr.Get("Hurt") + target.UnitData.GetBuffValue(343);

        //单位目标兵种增伤

        initialIncreasePercent += UnitData.Ability.GetAbilityValue(AbilityTag.UnitDamageClamp, AttrType.GetEnumType(target.UnitType));

        initialIncreasePercent += UnitData.Ability.GetAbilityValue(AbilityTag.UnitDamageClamp, AttrType.GetEnumType(target.UnitData.Race));

        initialIncreasePercent += UnitData.Ability.GetAbilityValue(AbilityTag.UnitDamageClamp, AttrType.GetEnumType((UnitFloor)target.UnitData.Floor));

        //召唤生物增伤
        if (target.UnitData.IsSummon && target.UnitData.MasterID > 0)
        {
            // Damage to a summon is reduced by its living master's buff value 512.
            SubUnit master = BattleField.GetUnit(target.UnitData.MasterID, true);

            if (master != null && !master.IsDie)
            {
                Fix64 masterV = master.UnitData.GetBuffValue(512);

                if (masterV > 0)
                {
                    initialIncreasePercent -= masterV;
                }
            }
        }

        //弓箭手攻击时增伤
        if (this.UnitData.UnitJob == UnitJob.Archer)
        {
            initialIncreasePercent += target.UnitData.GetBuffValue(516);
        }

        if (BattleField.IsPvP)
        {
            initialIncreasePercent += UnitData.CastlerDamage;
        }

        //城堡增伤
        if (target.UnitData.IsCastle)
        {
            // Wall castles take TowerDamage; other castles add half of their own buff value 443.
            // The castle, charger and armour bonuses below are exclusive.
            if (target.UnitData.Race == UnitRace.Wall)
            {
                initialIncreasePercent += UnitData.TowerDamage;
            }
            else
            {
                initialIncreasePercent += target.UnitData.GetBuffValue(443) / 2;
            }
        }
        //将领增伤
        else if (target.UnitData.IsCharger)
        {
            initialIncreasePercent += UnitData.GetBuffValue(422);
        }
        //铜甲增伤
        else if (target.UnitData.IsArmor)
        {
            initialIncreasePercent += UnitAttr.Get("AtkArmorDamage");
        }
        //-----------------------

        if (IsNormalAtk(damageType))
        {
            //暴击保存的float
            Fix64 critAddValue = BuffComponent.GetBuffResult(BuffType.Crit2ExtDamage, (critBuff) =>
            {
                Fix64 addValue = Fix64.Floor(UnitData.Crit * 100 / critBuff.DamagePercent).int_value * (critBuff.Value / Fix64.hundred);

                return addValue;
            });

            if (critAddValue > Fix64.zero)
            {
                initialIncreasePercent += critAddValue;
            }

            // AfterDamage stores the last normal-attack target in LastAttackIID, so repeated
            // normal hits on the same target gain SameTargetDamage.
            if (UnitData.LastAttackIID == target.Id)
            {
                // 获取连击加成
                initialIncreasePercent += UnitData.SameTargetDamage;
            }

            initialIncreasePercent += target.UnitData.AtkHurt;
        }
        else if (damageType >= DamageType.TypeSkill)
        {
            initialIncreasePercent += target.UnitAttr.Get("SkillHurt");
        }

        if (target.IsBoss)
        {
            // Boss targets add BossDamage plus the full target buff 443, on top of any castle half
            // above.
            initialIncreasePercent += UnitData.BossDamage + target.UnitData.GetBuffValue(443);
        }

        if (BattleField.IsRealPvp)
        {
            initialIncreasePercent += UnitData.PlayerDamage;
        }

        if (target.UnitData.Race == UnitRace.AbyssTotems)
        {
            initialIncreasePercent += UnitData.AbyssTotemsDamage;
        }

        if (target.UnitData.IsSummon)
        {
            initialIncreasePercent += UnitData.GetBuffValue(442);
        }
        if (this.UnitData.IsSummon)
        {
            initialIncreasePercent += target.UnitData.GetBuffValue(440);
        }

        if (target.UnitType == UnitType.Monster)
        {
            initialIncreasePercent += UnitData.ToMonsterDamage;
        }

        return initialIncreasePercent;
    }

    /// <summary>
    /// Flat damage, added after the percent multipliers in GetDamage. It includes attack ×
    /// DamageAppend, the monster and site values, the ladder and castle values, the Crit2Damage
    /// share of target max HP, and buff 503. attack here is the pre-crit value from GetFinalAttack.
    /// </summary>
    private Fix64 GetAppendDamage(SubUnit target, Fix64 attack, bool isCrit, long damageType)
    {
        Fix64 damage = Fix64.zero;

        //附加伤害百分比
        Fix64 damageAppend = UnitData.DamageAppend;

        damage += attack * damageAppend;

        if (target.UnitData.IsMonster)
        {
            damage += UnitData.MonsterDamageValue;

            damage += UnitData.GetSiteDamageValue(target.UnitData.Site);
        }

        if (this.BattleType == BattleType.Ladder)
        {
            damage += UnitData.LadderDamageValue;
        }

        if (target.TeamData.IsCastle)
        {
            damage += UnitData.PlayerDamageValue;
        }

        BuffData critBuff = BuffComponent.GetBuff(BuffType.Crit2Damage);

        if (critBuff != null)
        {
            // Percent of target max HP: (Value + floor(Crit × 100 / Area) × DamagePercent) / 100.
            // E.g. Value 1, Crit 0.3, Area 10 and DamagePercent 0.5 give (1 + 1.5) / 100 = 0.025,
            // so 250 against 10000 HP.
            Fix64 critAdd = (critBuff.Value + Fix64.Floor(UnitData.Crit * 100 / critBuff.Area).int_value * critBuff.DamagePercent) / 100;

            Fix64 limitPercent = critBuff.Other.QueryFix64("DamageLimit");

            Fix64 limitV = Fix64.zero;

            Fix64 value = critAdd * target.MaxHp;

            // A positive DamageLimit caps the value at that percent of attack; e.g. 200 with
            // attack 100 caps the 250 above at 200.
            if (limitPercent > Fix64.zero)
            {
                limitV = attack * limitPercent / Fix64.hundred;

                if (value > limitV)
                {
                    value = limitV;
                }
            }
            damage += value;

            if (GlobalConstant.PrintBattleLog)
            {
                BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}]暴击转最大血量伤害比例: {critAdd.Format(4)} * {target.MaxHp} = {(critAdd * target.MaxHp).int_value}  (伤害上限:{limitV} = {attack} * {(limitPercent / Fix64.hundred)})", IsEnemy);
            }
        }

        //减防加伤

        int redDefBC = 400;

        // Buff value 400, the guaranteed-crit count that GetIsCrit spends, also gates the flat
        // bonus in buff value 503 here.
        if (UnitData.GetBuffValue(redDefBC) > 0)
        {
            damage += UnitData.GetBuffValue(503);
        }

        return damage;
    }

    /// <summary>
    /// Sums the target's percent reductions against this attacker; GetDamage subtracts the sum
    /// inside the MinDamagePercent floor. Terms depend on attack kind; on whether this is a hero,
    /// boss, monster, lord or summon; on melee or ranged and physical or magical; on real PvP; and
    /// on the attacker's site.
    /// </summary>
    private Fix64 GetDamageReduce(SubUnit target, long damageType)
    {
        Fix64 reducePercent = Fix64.zero;

        bool isNorAtk = IsNormalAtk(damageType);

        // 作用于目标增加减免伤害的比例
        reducePercent += target.UnitData.GetJobDamageDec(this.UnitData);

        reducePercent += target.UnitData.DamageReduce;

        reducePercent += target.UnitData.GetCustomBuffValue(target, 9);

        if (target.BattleUnitData?.Shield != null && target.BattleUnitData.Shield.TotalRemainShield > 0)
        {
            reducePercent += target.UnitAttr.Get("ExistShieldDamageReduce");
        }

        if (isNorAtk)
        {
            reducePercent += target.UnitData.AtkDamageReduce; // 减免的普攻伤害
        }
        else if (damageType >= DamageType.TypeSkill || damageType == DamageType.TypeDamage)
        {
            reducePercent += target.UnitData.SkillDamageReduce; // 减免的技能伤害
            reducePercent += target.UnitData.GetBuffValue(620);
        }

        if (!IsHero)
        {
            reducePercent += target.UnitAttr.Get("NoHeroDamageReduce");

            if (isNorAtk)
            {
                reducePercent += target.UnitAttr.Get("NoHeroAtkDamageReduce");
            }
        }

        //--全能卡-----
        if (IsBoss)
        {
            reducePercent += target.UnitData.BossDamageDec;
        }
        else if (UnitData.IsMonster)
        {
            reducePercent += target.UnitData.MonsterDamageDec;
        }
        //------------

        if (IsLord)
        {
            reducePercent += target.UnitData.LordDamageDec;
        }

        if (target.UnitData.IsCastle)
        {
            reducePercent += target.UnitData.GetBuffValue(510);
        }

        if (this.UnitData.IsSummon)
        {
            reducePercent += target.UnitData.GetBuffValue(427);
        }

        //近战或远程伤害增减
        if (UnitData.IsClose)
        {
            reducePercent += target.UnitData.UnitAttr.Get("AtkCloseReduce");
        }
        else
        {
            reducePercent += target.UnitData.UnitAttr.Get("AtkRangeReduce");
        }

        //普攻、技能系数
        if (UnitData.AtkType == AtkType.Physics)
        {
            reducePercent += target.UnitData.AtnReduce;
        }
        else
        {
            reducePercent += target.UnitData.IntReduce;
        }

        if (BattleField.IsRealPvp)
        {
            reducePercent += target.UnitData.PlayerDamageDec;
        }

        //对地对空增伤
        if (UnitData.IsMonster)
        {
            if (UnitData.Site == 1)
            {
                reducePercent += target.UnitData.UnitAttr.Get("ToLandDamageReduce");
            }
            else if (UnitData.Site == 2)
            {
                reducePercent += target.UnitData.UnitAttr.Get("ToAirDamageReduce");
            }
        }

        return reducePercent;
    }

    /// <summary>
    /// Attacker-side decrease, which GetDamage applies as max(0, 1 − result). Buff value 323 adds
    /// while positive, and each such call spends one DamageDecCount charge. Normal attacks add
    /// NormalDamageDec.
    /// </summary>
    private Fix64 GetDamageDec(SubUnit target, long damageType)
    {
        Fix64 damageDec = UnitData.DamageDec;

        damageDec += UnitData.GetAbilityValue(target, AbilityTag.DamageDec);

        Fix64 damageDecCount = UnitData.GetBuffValue(323);

        if (damageDecCount > 0)
        {
            damageDec += damageDecCount;

            BuffComponent?.CostBuffCount(BuffType.DamageDecCount, 1);
        }

        if (IsNormalAtk(damageType))
        {
            damageDec += UnitData.NormalDamageDec;
        }

        return damageDec;
    }

    /// <summary>
    /// Multiplicative factors, starting at 1. Normal attacks multiply HarmRatio, 1 + NormalDamage,
    /// the one-time OnceDamage and OnceArmorDamage boosts (each removed when used) and the boss
    /// melee-on-castle factor. All hits then take the target's custom values 6 and 10, the
    /// FinalDamageEx factor, and FinalDamage.
    /// </summary>
    private Fix64 GetDamagePercent(SubUnit target, long damageType)
    {
        Fix64 damagePercent = Fix64.one;

        if (IsNormalAtk(damageType))
        {
            // 战斗谐波，所有伤害增加
            damagePercent *= this.UnitData.RefData.HarmRatio;

            damagePercent *= Fix64.one + UnitData.NormalDamage;

            int onceDamageBC = (int)BuffType.OnceDamage;

            Fix64 onceV = UnitData.GetBuffValue(onceDamageBC);

            if (onceV > 0)
            {
                damagePercent *= Fix64.one + onceV;

                BuffComponent?.RemoveBuffByType(BuffType.OnceDamage);
            }

            if (target.IsArmor)
            {
                int onceArmorBC = (int)BuffType.OnceArmorDamage;

                Fix64 onceArmor = UnitData.GetBuffValue(onceArmorBC);

                if (onceArmor > 0)
                {
                    damagePercent *= Fix64.one + onceArmor;

                    BuffComponent?.RemoveBuffByType(BuffType.OnceArmorDamage);
                }
            }

            // 如果单位是boss，近战攻击，目标是城堡（墙）
            if (target.IsCastleTarget && UnitData.IsBoss && RefData.IsClose)
            {
                if (CommonConfig.CloseBoss2Castle > Fix64.zero)
                {
                    damagePercent *= CommonConfig.CloseBoss2Castle;
                }
            }

        }

        //最后增伤
        Fix64 percentEx = Fix64.one + UnitData.UnitAttr.Get("FinalDamageEx");

        if (target?.UnitData != null)
        {
            damagePercent *= Fix64.one - target.UnitData.GetCustomBuffValue(this, 6);

            damagePercent *= Fix64.one + target.UnitData.GetCustomBuffValue(this, 10);

            // E.g. FinalDamageEx 0.2 and the target's FinalDamageReduceEx 0.5 give 0.7; the floor
            // below stops it going under MinDamagePercent.
            percentEx -= target.UnitAttr.Get("FinalDamageReduceEx");
        }

        if (percentEx <= CommonConfig.MinDamagePercent)
        {
            percentEx = CommonConfig.MinDamagePercent;
        }

        damagePercent *= percentEx;


        // A FinalDamage of zero counts as unset and leaves the product alone instead of zeroing
        // it.
        if (UnitData.FinalDamage != Fix64.zero)
        {
            damagePercent *= UnitData.FinalDamage;
        }

        return damagePercent;
    }

    /// <summary>
    /// For non-normal skill damage, buff value 562 is added to the coefficient when the main
    /// skill's NormalCount is a multiple of 3, including 0. E.g. 1.2 + 0.3 gives 1.5.
    /// </summary>
    private Fix64 GetAttackPercent(SubUnit target, Fix64 attackPercent, long damageType)
    {
        int BC = 562;

        if (!IsNormalAtk(damageType))
        {
            if (damageType >= DamageType.TypeSkill)
            {
                if (UnitData.GetBuffValue(BC) > 0 && SkillComponent.MainSkill.NormalCount % 3 == 0)
                {
                    attackPercent += UnitData.GetBuffValue(BC);
                }
            }
        }

        return attackPercent;
    }

    /// <summary>
    /// Last pass on the damage value. Each DamageDecByMaxHp buff on the target is walked from the
    /// end of the list; it cuts damage by Value percent when damage is above (IsUp) or below a
    /// threshold of DamagePercent percent of max HP. Later buffs see damage already cut by earlier
    /// ones. In Explore battles, player-side attackers then get a floor that is a share of target
    /// max HP rising with Level.
    /// </summary>
    private Fix64 GetFinalDamage(Fix64 damage, SubUnit target, long damageType)
    {
        var initV = damage;

        var timeBuffs = target.BuffComponent?.GetBuffList(BuffType.DamageDecByMaxHp);
        if (timeBuffs != null)
        {
            for (int i = timeBuffs.Count - 1; i >= 0; i--)
            {
                var temp = target.BuffComponent?.GetBuff(timeBuffs[i]);
                if (temp != null)
                {
                    bool isUp = temp.Other.QueryBoolean("IsUp", false);
                    // E.g. MaxHp 10000 with DamagePercent 10 gives a threshold of 1000; an IsUp
                    // buff with Value 40 cuts a 3000 hit to 1800.
                    Fix64 maxHp = target.MaxHp * temp.DamagePercent / Fix64.hundred;

                    bool isTrue;
                    if (isUp)
                    {
                        isTrue = damage > maxHp;
                    }
                    else
                    {
                        isTrue = damage < maxHp;
                    }

                    if (isTrue)
                    {
                        damage *= Fix64.Max(Fix64.zero, (Fix64.one - temp.Value / Fix64.hundred));
                    }
                }
            }
        }

        if (this.BattleType == BattleType.Explore && !IsEnemy)
        {
            // Level enters as Level / 300 capped at 4, so from Level 1200 on the factor stays at
            // DECIMAL_DOT_1 × 6.
            Fix64 dV = (Fix64)Fix64.DECIMAL_DOT_1 * (2 + Fix64.Min(Fix64.New(Level) / 300, 4));

            Fix64 exV = (Fix64)target.MaxHp * dV;

            if (damage < exV)
            {
                damage = exV;
            }
        }

        return damage;
    }
    #endregion

        #region 其它

        /// <summary>
        /// Melee hit helper. A guard target redirects the attack to the guard's team: up to three
        /// floors are scanned, or columns for area attacks when the unit config has SputColumnAI.
        /// Each selectable unit found is hit through DoMeleeAttackEx. Scanning stops at atkCount
        /// hits (0 or less means no limit) or, for area attacks, after the first layer with a hit.
        /// The guard branch returns atkCount, not the number of hits; the plain branch returns 1.
        /// </summary>
        public int DoMeleeAttack(SubUnit defer, Fix64 atkPercent, int atkCount = 1, bool isArea = false)
        {
            int ret = 0;

            if (defer == null)
            {
                return ret;
            }

            if (defer.IsGuard)
            {
                TeamData targetTeamData = defer.TeamData;

                // 1. 查找我方每一层的战场单位
                var ignoreAI = !isArea || !RefData.Other.ContainsKey("SputColumnAI");

                int m = ignoreAI ? 3 : 3;//目标有列数时改3

                var floors = ignoreAI ? RefData.FloorAI : RefData.Other.QueryIntArray("SputColumnAI");
                // 2. 依次轮询每一层有没有存活单位，如果有则攻击列表中的单位
                for (int i = 0; i < m; i++)
                {
                    // When the configured order has fewer than three entries, the layers are taken
                    // as 1, 2, 3.
                    int floor = floors.Length >= m ? floors[i] : i + 1;

                    LongArray longs = ignoreAI ? targetTeamData.GetBattleFloorUnits(floor) : targetTeamData.GetBattleColumnUnits(floor);//目标用列数时采用此函数

                    if (longs != null)
                    {
                        int length = longs.Length;

                        for (int j = 0; j < length; j++)
                        {
                            var target = BattleField.GetUnit(longs[j]);

                            if (target != null && !target.CantSelected)
                            {
                                DoMeleeAttackEx(target, atkPercent);

                                ret++;

                                if (atkCount > 0 && ret >= atkCount)
                                {
                                    break;
                                }
                            }
                        }

                        // The array returned by the team lookup is disposed here after the scan.
                        longs.Dispose();
                    }

                    // && binds before ||, so this stops on reaching atkCount, or, for area
                    // attacks, once any unit was hit.
                    if (atkCount > 0 && ret >= atkCount || (isArea && ret > 0))
                    {
                        break;
                    }
                }

                return atkCount;
            }

            DoMeleeAttackEx(defer, atkPercent);

            ret++;

            return ret;
        }

        /// <summary>
        /// Sends one normal attack through FightComponent.Attack, with attack percent atkPercent
        /// and this unit's AtkAttr.
        /// </summary>
        public void DoMeleeAttackEx(SubUnit defer, Fix64 atkPercent)
        {
            // 攻击未死亡的兵
            BattleField.FightComponent.Attack(Id, defer.Id, atkPercent, true, DamageType.TypeNormal, this.UnitData.AtkAttr);
        }

        //检测是否可攻击友方或敌方
        public bool CheckCampEnable(SubUnit target)
        {
            // Allowed targets are units of the enemy camp or of this exact team; a same-camp unit
            // of another team, or one with no team data, is not.
            if (target?.TeamData == null)
            {
                return false;
            }

            //敌方
            if (target.BattleCamp == this.EnemyCamp)
            {
                return true;
            }
            //友方
            if (target.TeamData == this.TeamData)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Point beside this unit's castle. Its x is shifted by the castle's body width for place
        /// 1, head width for 2, middle width for 3, and by nothing for other values. Returns the
        /// zero vector when there is no castle.
        /// </summary>
        public Fix3 GetCastlePos(int place = 1)
        {
            Fix3 newPos = Fix3.zero;

            var castle = this.Castle;
            if (castle != null)
            {
                Fix64 width = Fix64.zero;
                switch (place)
                {
                    //身体长度
                    case 1:
                        width = this.Castle.UnitData.DisplayCfg.BodyWidth;
                        break;
                    //腰部长度
                    case 3:
                        width = this.Castle.UnitData.DisplayCfg.MiddleWidth;
                        break;
                    //头部长度
                    case 2:
                        width = this.Castle.UnitData.DisplayCfg.HeadWidth;
                        break;
                }

                newPos = castle.Position;
                newPos.x += width;
            }

            return newPos;
        }

        #endregion

        public Fix64 FullBodyWidth
        {
            // Castles use their display body width, component units have no width, and others add
            // GlobalConstant.DefaultBody to their configured body width.
            get
            {
                if (IsCastle)
                {
                    return Castle.UnitData.DisplayCfg.BodyWidth;
                }

                if (RefData.IsComponent)
                {
                    return Fix64.zero;
                }

                return RefData.BodyWidth + GlobalConstant.DefaultBody;
            }
        }

        public bool InAir
        {
            // Castle units use Floor, and anything above 1 counts as air, so the middle floor
            // counts too. Others compare y with MiddleStartY, so InAir also includes the middle
            // band.
            get
            {
                if (UnitData != null && UnitData.IsCastleUnit)
                {
                    return UnitData.Floor > 1;
                }

                return Position.y >= BattleField.BattleInfo.MiddleStartY;
            }
        }

        public  bool InMiddle
        {
            // Middle band only: floor 2 for castle units, or from MiddleStartY up to but not
            // including HighStartY for others.
            get
            {
                if (UnitData != null && UnitData.IsCastleUnit)
                {
                    return UnitData.Floor == 2;
                }

                return Position.y >= BattleField.BattleInfo.MiddleStartY && Position.y < BattleField.BattleInfo.HighStartY;
            }
        }

        public bool InLand
        {
            // Ground band: floor 1 for castle units, or below MiddleStartY for others.
            get
            {
                if (UnitData != null && UnitData.IsCastleUnit)
                {
                    return UnitData.Floor == 1;
                }

                return Position.y < BattleField.BattleInfo.MiddleStartY;
            }
        }

        //直接获取战场边框
        public Fix64 GetMapLimit(bool isLeft = true, bool isBattleField = true, bool extraWidth = false)
        {
            // Besides returning the limit, this copies BattleInfo.TempWidth (left behind by
            // GetBattleLimit) into DisplayCfg.CurWidth. GetCalDist reads CurWidth right after
            // calling this, so the call must come first.
            var Param = BattleField.GetBattleLimit(isLeft, isBattleField, Position.y, FullBodyWidth, extraWidth);

            this.UnitData.DisplayCfg.CurWidth = BattleField.BattleInfo.TempWidth;

            return Param;
        }

        /// <summary>
        /// Distance used for range checks. Melee units whose target is a castle, or a guard that
        /// has a castle, measure the x distance to that castle minus the side width from
        /// GetMapLimit; e.g. castle x 20, self x 14 and CurWidth 2 give 4. All other cases use
        /// magnitude2 of the position difference. atkArea is not changed.
        /// </summary>
        public Fix64 GetCalDist(SubUnit target, ref Fix64 atkArea)
        {
            Fix64 dist = Fix64.zero;

            bool isPos = true;

            if (this.UnitData.IsClose)
            {
                if (target.IsCastle || (target.IsGuard && target.Castle != null))
                {
                    dist = Fix64.Abs(target.Castle.Position.x - this.Position.x);

                    this.GetMapLimit(!target.IsRight, true, this.UnitData.Site == 1);

                    var curLimitX = this.UnitData.DisplayCfg.CurWidth;

                    if (curLimitX != Fix64.zero)
                    {
                        dist -= Fix64.Abs(curLimitX);
                    }

                    isPos = false;
                }
            }

            if (isPos)
            {
                dist = (target.Position - Position).magnitude2;
            }

            return dist;
        }

        public bool CheckTrigger(Fix3 pos)
        {
            // Point test with no extra margin.
            return CheckTrigger(pos, Fix64.zero);
        }

        public Fix3 GetComparePos()
        {
            // Guards in columns 1 to 3 compare from a fixed x of (2.5 + column) × −Forward, e.g.
            // column 2 facing +1 gives −4.5. y stays as is, and other units keep their real
            // position.
            if (!IsGuard || UnitData == null)
            {
                return this.Position;
            }

            var mPos = this.Position;

            int column = UnitData.Column;

            if (column >= 1 && column <= 3)
            {
                mPos.x = (Fix64)((2.5 + column) * -this.Forward);
            }

            return mPos;
        }

        public bool CheckTrigger(Fix3 pos, Fix64 offset)
        {
            // Box test around the unit. x is measured from Position plus CenterOffset.x, with half
            // width inverse_1_2 + BodyWidth + offset. y runs from 0.1 below the feet to
            // HeadOffset.y + offset above.
            Fix3 selfPos = this.Position;
            selfPos.x += this.CenterOffset.x;

            var delta = pos - selfPos;

            return Fix64.Abs(delta.x) <= Fix64.inverse_1_2 + this.RefData.BodyWidth + offset && delta.y >= -0.1f && delta.y <= this.HeadOffset.y + offset;
        }
        //判断X方向是否被技能打到
        public bool CheckTriggerX(Fix3 pos, Fix64 offset)
        {
            // Same horizontal band as CheckTrigger, without the vertical limits.
            Fix3 selfPos = this.Position;
            selfPos.x += this.CenterOffset.x;

            var delta = pos - selfPos;

            return Fix64.Abs(delta.x) <= Fix64.inverse_1_2 + this.RefData.BodyWidth + offset;
        }

        //目标在技能前方的矩形区域
        public bool CheckForward(Fix3 pos, Fix64 area, int forward)
        {
            // pos must lie on the side the forward value points to; for forward < 0 the unit's x
            // must be at or below pos.x. Castle units then test pos.x against the castle span:
            // castle size plus area on one side, area plus the battle-limit width on the other,
            // depending on the castle's side. Other units use FixHelper.IsForwardArea.
            bool rV = forward < 0 ? this.Position.x <= pos.x : this.Position.x >= pos.x;

            if (!rV)
            {
                return false;
            }

            //城堡
            bool result;

            if (this.IsCastleTarget || this.IsCastle)
            {
                var d = this.Castle;

                var cacP = d.Position;

                // Called only for the TempWidth it leaves in BattleInfo; the return value is not
                // used.
                d.BattleField.GetBattleLimit((forward < 0) ? true : false, true, pos.y, Fix64.zero, true);
                var castleV = d.BattleField.BattleInfo.TempWidth;

                Fix64 left, right;

                if (d.IsRight)
                {
                    left = cacP.x + -area + castleV;

                    right = cacP.x + MapComponent.CastleSize + area;
                }
                else
                {
                    left = cacP.x - MapComponent.CastleSize - area;

                    right = cacP.x + area + castleV;
                }

                result = pos.x <= right && pos.x >= left;
            }
            else
            {
                result = FixHelper.IsForwardArea(pos.x, this.Position.x, area, forward > 0 ? true : false);
            }

            return result;
        }


        public bool CheckTriggerY(Fix3 pos, Fix64 offset)
        {
            // With zero offset, the point must lie between 0.1 below the feet and the head height.
            // Otherwise the band pos.y ± |offset| only has to overlap that range: e.g. feet 0,
            // head 2, pos.y 2.5 and offset 0.6 give 1.9..3.1, which overlaps.
            Fix64 minV = this.Position.y - 0.1f;

            Fix64 maxV = this.Position.y + this.HeadOffset.y;

            if (offset == Fix64.zero)
            {
                return pos.y >= minV && pos.y <= maxV;
            }

            if (offset < 0)
            {
                offset = -offset;
            }

            Fix64 boundA = pos.y - offset;

            Fix64 boundB = pos.y + offset;

            return boundA <= maxV && boundB >= minV;
        }

        //根据 碰撞线段 与 碰撞单位 的有交集则触发
        public bool CheckTriggerLine(Fix3 startPos, Fix3 endPos, bool noCheckCastle = false)
        {
            // Segment test with no extra margin.
            return CheckTriggerLine(startPos, endPos, Fix64.zero, noCheckCastle);
        }

        public bool CheckTriggerLine(Fix3 startPos, Fix3 endPos, Fix64 offset, bool noCheckCastle = false)
        {
            // Horizontal overlap between the segment's x extent and the unit's span, or the castle
            // span for castle units unless noCheckCastle is set. The span is hit when it covers
            // the whole segment or when one of its edges falls inside the segment. A point-like
            // segment counts only when covered.
            bool isIn = false;

            Fix64 left, right;

            Fix64 start_x = startPos.x;

            Fix64 end_x = endPos.x;

            // Endpoints are swapped so start_x is the smaller one, which the tests below rely on.
            if (start_x > end_x)
            {
                Fix64 temp = end_x;
                end_x = start_x;
                start_x = temp;
            }

            if (!noCheckCastle && (this.IsCastle || this.IsCastleTarget))
            {
                var castle = this.Castle;

                var cacP = castle.Position;

                // GetBattleLimit is called for the TempWidth it writes to BattleInfo, which widens
                // the castle span on one side.
                castle.BattleField.GetBattleLimit(!IsRight, true, startPos.y, Fix64.zero, true);

                var castleV = castle.BattleField.BattleInfo.TempWidth;

                if (castle.IsRight)
                {
                    left = cacP.x - offset + castleV;

                    right = cacP.x + MapComponent.CastleSize + offset;
                }
                else
                {
                    left = cacP.x - MapComponent.CastleSize - offset;

                    right = cacP.x + offset + castleV;
                }
            }
            else
            {
                var widthOffset = Fix64.inverse_1_2 + this.RefData.BodyWidth + offset;

                left = Position.x - widthOffset;

                right = Position.x + widthOffset;
            }

            isIn = left <= start_x && right >= end_x;

            if (!isIn)
            {
                if (start_x != end_x)
                {
                    isIn = (left >= start_x && left <= end_x) || (right >= start_x && right <= end_x);
                }
            }

            return isIn;
        }

        /// <summary>
        /// 线条与矩形的交集
        /// </summary>
        public bool CheckTriggerLineRect(Fix3 startPos, Fix3 endPos, Fix64 offset)
        {
            // Castle units fall back to the x-only line test. Others test the segment against the
            // rectangle at CenterPos with half width inverse_1_2 + BodyWidth + offset and half
            // height HeadOffset.y × inverse_1_2.
            bool isIn = false;

            if (this.IsCastle || this.IsCastleTarget)
            {
                isIn = CheckTriggerLine(startPos, endPos, offset, false);
            }
            else
            {
                isIn = FixHelper.IsLineIntersectRectangle(startPos, endPos, CenterPos, Fix64.inverse_1_2 + RefData.BodyWidth + offset, HeadOffset.y * Fix64.inverse_1_2);

            }
            return isIn;
        }

        public bool CheckInArea(Fix3 pos, Fix64 radius)
        {
            // Circle-versus-box test. The offset from the body centre is clamped into the box
            // (half width FullBodyWidth, half height HeadOffset.y × inverse_1_2) to find the box
            // point closest to pos, and that distance is compared with radius. A pos inside the
            // box gives 0 and passes.
            Fix3 cntPos = CenterPos;

            Fix3 end = pos - cntPos;

            Fix64 wd = Fix64.Abs(FullBodyWidth);

            Fix64 ht = HeadOffset.y * Fix64.inverse_1_2;

            end.x = Fix64.Clamp(end.x, -wd, wd);

            end.y = Fix64.Clamp(end.y, -ht, ht);

            end += cntPos;

            return (pos - end).magnitude2 <= radius;
        }

        public bool CheckInAreaPoint(Fix3 pos, Fix64 radius)
        {
            // Distance from Position only, ignoring body size.
            return (pos - this.Position).magnitude2 <= radius;
        }

        public bool CheckInOvalPoint(Fix3 pos, Fix64 radius)
        {
            // Ellipse test around Position, with semi-axis radius along x and 0.4 × radius along
            // y, and a point must be strictly inside. E.g. radius 5 with offsets 3 and 1 gives
            // 9/25 + 1/4 = 0.61, inside.
            Fix64 rD = this.Position.x - pos.x;
            Fix64 zD = this.Position.y - pos.y;

            Fix64 rD2 = radius;
            Fix64 zD2 = radius * 0.4f;

            Fix64 distance = rD * rD / rD2 / rD2 + zD * zD / zD2 / zD2;

            return distance < 1;

        }

        public bool CheckInForwardSector(Fix3 pos, Fix64 radius, int forward)
        {
            // Same closest-point test as CheckInArea, applied only when pos is on the forward side
            // of the centre and not above it.
            Fix3 cntPos = CenterPos;

            bool rV = forward < 0 ? cntPos.x <= pos.x : cntPos.x >= pos.x;

            if (!rV)
            {
                return false;
            }

            if (cntPos.y < pos.y)
            {
                return false;
            }

            Fix3 end = pos - cntPos;

            Fix64 wd = Fix64.Abs(FullBodyWidth);

            Fix64 ht = HeadOffset.y * Fix64.inverse_1_2;

            end.x = Fix64.Clamp(end.x, -wd, wd);

            end.y = Fix64.Clamp(end.y, -ht, ht);

            end += cntPos;

            return (pos - end).magnitude2 <= radius;
        }

        public bool CheckInRect(Fix3 pos, Fix64 swidth, Fix64 sheight)
        {
            // Overlap of the rectangle pos ± (swidth, sheight) with the unit's body box around
            // CenterPos.
            Fix3 cntPos = CenterPos;

            Fix64 wd = Fix64.Abs(FullBodyWidth);

            Fix64 ht = HeadOffset.y * Fix64.inverse_1_2;

            bool isOver = MathUtil.IsOverlapping(pos.x - swidth, pos.y - sheight, pos.x + swidth, pos.y + sheight, cntPos.x - wd, cntPos.y - ht, cntPos.x + wd, cntPos.y + ht);

            return isOver;

        }
        public bool CheckObliqueLine2XLeft(Fix3 pos, Fix64 area)
        {
            // Distance from the centre to the line through pos with slope −2, i.e. −2x − y +
            // (2·pos.x + pos.y) = 0; 2.24 approximates √5, the length of that line's normal.
            // Passes when the distance minus the body half width is within area.
            Fix3 cntPos = CenterPos;

            Fix64 wd = Fix64.Abs(FullBodyWidth);

            Fix64 sheight = Fix64.New(2) * pos.x + pos.y;

            Fix64 dis = Fix64.Abs(Fix64.New(-2) * cntPos.x + Fix64.New(-1) * cntPos.y + sheight) / Fix64.New(2.24);

            return dis - wd <= area;

        }
        public bool CheckObliqueLine2XRight(Fix3 pos, Fix64 area)
        {
            // Mirror of the left version, using the line through pos with slope +2.
            Fix3 cntPos = CenterPos;

            Fix64 wd = Fix64.Abs(FullBodyWidth);

            Fix64 sheight = Fix64.New(-2) * pos.x + pos.y;

            Fix64 dis = Fix64.Abs(Fix64.New(2) * cntPos.x + Fix64.New(-1) * cntPos.y + sheight) / Fix64.New(2.24);

            return dis - wd <= area;

        }

        /// <summary>
        /// Looks up the clip length by this unit's ModelId, so it depends on LoadGameObject having
        /// set ModelId.
        /// </summary>
        public float GetAnimTime(string anim)
        {
            return SingleComponent<SpineDataComponent>.Instance.GetAnimTime(ModelId, anim);
        }

        /// <summary>
        /// Playback speed for an attack clip. The interval is SpecialAtkSpeed when positive, else
        /// CfgAtkSpeed, and a missing clip length becomes inverse_1_5. A clip shorter than interval
        /// − 0.2 plays at interval / AtkSpeed. A longer clip is first sped up to fit into interval
        /// − 0.2 (at least 0.1) and then also scaled by interval / AtkSpeed. E.g. interval 1,
        /// AtkSpeed 1 and clip 1.2 give 1.2 / 0.8 = 1.5. The result stays at or above
        /// DECIMAL_DOT_3.
        /// </summary>
        public Fix64 GetAtkMotionSpeed(string motion)
        {
            Fix64 speed = Fix64.one;

            Fix64 cfgAtkSpeed = this.UnitData.BattleData.SpecialAtkSpeed > 0 ? this.UnitData.BattleData.SpecialAtkSpeed : this.UnitData.BattleData.CfgAtkSpeed;

            Fix64 animTime = (Fix64)GetAnimTime(motion);

            if (animTime <= Fix64.zero)
            {
                animTime = Fix64.inverse_1_5;
            }

            if (animTime < cfgAtkSpeed - 0.2f)
            {
                speed = cfgAtkSpeed / this.UnitData.AtkSpeed;
            }
            else
            {
                speed = animTime / Fix64.Max(0.1f, cfgAtkSpeed - 0.2f) * (cfgAtkSpeed / this.UnitData.AtkSpeed);
            }

            if (speed < Fix64.DECIMAL_DOT_3)
            {
                speed = Fix64.DECIMAL_DOT_3;
            }

            return speed;
        }

        public Fix64 GetBaseAttr(string attrType)
        {
            // "Atk" resolves to "Int" for magical attackers and to "Atn" otherwise; other names
            // pass through.
            if (attrType == "Atk")
            {
                if (UnitData.AtkType == AtkType.Magical)
                {
                    attrType = "Int";
                }
                else
                {
                    attrType = "Atn";
                }
            }

            var value = UnitData.UnitAttr.GetBaseValue(attrType);

            return value;
        }

        public void PlayAppearAnim()
        {
            // Entry animation, played only on the first life and skipped when the battle sets
            // NoAppear or the unit has no Motion_AppearX. While it plays, the unit holds one
            // custom AI count (so CantAttack is true), one unselectable hold and a hidden bar. The
            // completion callback releases exactly those, so both sides must stay paired.
            if (DieCount == 0)
            {
                if (BattleField.BattleInfo.Other.QueryBoolean("NoAppear", false))
                {
                    return;
                }

                // 进场动画 
                string motion = RefData.Other.QueryString("Motion_AppearX");

                if (!string.IsNullOrEmpty(motion))
                {
                    RefreshCustomeAI(true, 1);

                    this.AddCanSelect();
                    this.BarComponent.ShowBar(false);

                    SpineBone.Play(motion, 1, () =>
                    {
                        this.SetUnitState(UnitState.Idle);
                        this.BarComponent.ShowBar(true);
                        this.ReleaseCanSelect();
                        this.RefreshCustomeAI(false, 1);
                    });
                }
            }
        }

        public void ShowGo(bool isShow)
        {
        }

        public string GetName()
        {
            // Display name lookup by UnitId.
            return SingleComponent<UnitHelper>.Instance.GetUnitTopName(UnitId);
        }

        #region 获取属性

    //是否城堡
    public bool IsCastle { get; private set; }

    /// <summary>
    /// Guards and armour, set in Init; IsCastleUnit also counts castles.
    /// </summary>
    public bool IsCastleTarget { get; private set; }

    /// <summary>
    /// Makes SetUnitState take its animation keys from CastleComponent.
    /// </summary>
    public bool IsNormalCastle { get; private set; }

    public bool IsCastleUnit
    {
        get
        {
            return IsCastle || IsCastleTarget;
        }
    }
    /// <summary>
    /// Returns the last cached level when UnitData is null.
    /// </summary>
    public int Level
    {
        get
        {
            if (UnitData != null)
            {
                //更新当前目标的等级，以便服务器打印日志用
                m_Level = UnitData.Level;
            }
            return m_Level;
        }
    }

    public int Quality
    {
        get
        {
            if (UnitData != null)
            {
                m_Quality = UnitData.Quality;
            }

            return m_Quality;
        }
    }

    public bool IsSummon { get; private set; } // 是否召唤物

    public long MasterID { get; private set; } // 如果是召唤物，召唤者ID 

    public SpineBoneComponent SpineBone
    {
        get
        {
            // Null when LoadGameObject found no usable model.
            if (!ExistModel)
            {
                return null;
            }
            return Logic?.GetComponent<SpineBoneComponent>();
        }
    }

    /// <summary>
    /// Set by LoadGameObject; false for hidden models, empty or non-numeric model ids, and the
    /// Prefab race.
    /// </summary>
    public bool ExistModel { get; private set; } // 是否存在模型

    /// <summary> the unit's model (UnitData.Model), set when its game object is loaded </summary>
    public string ModelId { get; private set; }

        // 是否主公
        public bool IsLord
    {
        get
        {
            // True only while this unit's castle is alive and is not a wall; GetDamageReduce uses
            // it for lord-specific reduction.
            var lord = Castle;

            if (lord != null && !lord.IsDie && lord.UnitData.Race != UnitRace.Wall)
            {
                return true;
            }

            return false;
        }
    }
    // 是否BOSS
    public bool IsBoss
    {
        get
        {
            return UnitData.IsBoss;
        }
    }

    public UnitType UnitType { get; private set; } // 单位类型

    // 所属队伍数据
    public TeamData TeamData
    {
        get
        {
            // Falls back to the battle field's first team of this unit's camp when UnitData has no
            // team.
            var temp = this.UnitData?.TeamData;

            if (temp == null)
            {
                temp = BattleField?.GetFirstTeamByUnit(BattleCamp, this);
            }

            return temp;
        }
    }

    // 敌方队伍数据
    public TeamData EnemyTeamData
    {
        get
        {
            return BattleField?.GetFirstTeamByUnit(EnemyCamp, this);
        }
    }

    public BattleTeamData BattleTeamData
    {
        get
        {
            // Null when the team is not a BattleTeamData.
            return this.TeamData as BattleTeamData;
        }
    }
    // 所属城堡
    public SubUnit Castle
    {
        get
        {
            // A castle is its own castle; other units use their team's castle, or null.
            if (IsCastle)
            {
                return this;
            }
            return TeamData?.Castle?.SubUnit;
        }
    }

    // 敌方城堡
    public SubUnit EnemyCastle
    {
        get
        {
            return EnemyTeamData?.Castle?.SubUnit;
        }
    }

    public SubUnit GetCastle(bool isEnemy)
    {
        if (!isEnemy)
        {
            return this.Castle;
        }

        return this.EnemyCastle;
    }

    public Fix3 HitedOffset
    {
        get
        {
            // The configured x offset is mirrored by Forward, e.g. 0.5 becomes −0.5 for a unit
            // facing −1.
            Fix3 offset = m_HitedOffset;
            offset.x *= Forward;
            return offset;
        }
    }

    public Fix3 HitedPos
    {
        get
        {
            return Position + HitedOffset;
        }
    }

    // 是否英雄
    public bool IsHero
    {
        get
        {
            // Only guards and chargers count as heroes here, not UnitType.Hero, which GetIsCrit
            // checks separately.
            return UnitType == UnitType.Guard || UnitType == UnitType.Charger;
        }
    }

    // 是否护卫
    public bool IsGuard
    {
        get
        {
            return UnitType == UnitType.Guard;
        }
    }

    // 是否将领
    public bool IsCharger
    {
        get
        {
            return UnitType == UnitType.Charger;
        }
    }

    // 是否铜甲
    public bool IsArmor
    {
        get
        {
            return UnitType == UnitType.Armor;
        }
    }
    // 是否禁止攻击 城堡 英雄（传奇 普通） 机器人  用在初始化时刚开始攻击时的判断
    public bool CantAttack
    {
        get
        {
            // Any one of three causes blocks attacking: the data forbids it, a hero-drill rule
            // sets DisableAttack, or a custom AI hold is active.
            if (!UnitData.CanAttack)
            {
                return true;
            }

            var heroDrillBattle = BattleField as HeroDrillBattleField;

            if (heroDrillBattle != null)
            {
                var data = heroDrillBattle.GetPresentationRule(this);

                bool ex = data?.QueryBoolean("DisableAttack", false) ?? false;

                if (ex)
                {
                    return true;
                }
            }

            if (InCustomAI)
            {
                return true;
            }

            return false;
        }
    }

    public bool IsUnAbleAttack
    {
        get
        {
            // Any state other than Idle or Run blocks attacking.
            if (UnitState != UnitState.Idle && UnitState != UnitState.Run)
            {
                return true;
            }

            if (SkillComponent != null && SkillComponent.InSkillCount > 0)
            {
                return true;
            }

            if (MoveComponent != null && MoveComponent.IsHitBack)
            {
                return true;
            }

            // This getter has a side effect: when a buff forbids attacking and the unit is not
            // underground, the unit is set to Idle.
            if (BuffComponent != null && BuffComponent.UnableAtk)
            {
                if (!InGround)
                {
                    SetUnitState(UnitState.Idle);
                }

                return true;
            }

            return false;
        }
    }


    public bool IsUnAbleMove
    {
        get
        {
            // A running skill or an UnableMove buff blocks movement; the buff case also forces
            // Idle unless the unit is underground.
            if (SkillComponent != null && SkillComponent.InSkillCount > 0)
            {
                return true;
            }

            if (BuffComponent != null && BuffComponent.UnableMove)
            {
                if (!InGround)
                {
                    SetUnitState(UnitState.Idle);
                }

                return true;
            }

            return false;
        }
    }

    //是否可以选择
    public int CantSelectedCount
    {
        // Holds = 1 when Enable is false, plus m_CantCount when UnitAttr is set. The setter stores
        // straight into m_CantCount, so AddCanSelect and ReleaseCanSelect start from the getter's
        // value. While Enable is true and UnitAttr is set, they move the count by exactly their
        // argument.
        get
        {
            int count = 0;

            if (!Enable)
            {
                count++;
            }

            if (UnitAttr != null)
            {
                count += m_CantCount;
            }

            return count;
        }
        private set
        {
            m_CantCount = value;
        }
    }

    public bool CantSelected
    {
        get
        {
            // Dead units and units with any hold cannot be selected, and Damage refuses hits on
            // them.
            return IsDie || CantSelectedCount > 0;
        }
    }

    //是否钻地
    public bool InGround
    {
        get
        {
            // True only when the unit has a UnitGroundComponent that reports it is underground.
            var go = Logic?.GetComponent<UnitGroundComponent>();

            return go != null && go.InGround;
        }
    }

    //是否无敌 
    public bool Invincible
    {
        get
        {
            // Based on buffs only; DoDamage1 checks UnitData.IsInvincible separately.
            bool v = false;

            if (BuffComponent != null)
            {
                v = BuffComponent.Invincible;
            }

            return v;
        }
    }

    // 是否处于存活状态
    public bool KeepAlive
    {
        get
        {
            return (this.BuffComponent != null && this.BuffComponent.KeepAlive);
        }
    }



    public bool InCustomAI
    {
        get
        {
            // True while at least one RefreshCustomeAI add is still outstanding.
            return m_CustomAI != null && m_CustomAI.RefCount > 0;
        }
    }
    public Fix64 LeftLimit
    {
        get
        {
            // Extra width applies to melee units on site 1. Like GetMapLimit, reading this also
            // updates DisplayCfg.CurWidth.
            return this.GetMapLimit(true, false, (RefData.IsClose && UnitData.Site == 1));
        }
    }

    public Fix64 RightLimit
    {
        get
        {
            return this.GetMapLimit(false, false, (RefData.IsClose && UnitData.Site == 1));
        }
    }

    //真实阵营
    public BattleCamp RealCamp { get; private set; }

    //自身阵营
    public BattleCamp BattleCamp
    {
        get
        {
            // Refreshed from UnitData while alive, so a mutiny changes it. RealCamp keeps the camp
            // set at Init, and DamageCount treats a difference between the two as a mutinied
            // source.
            if (!IsDie)
            {
                m_BattleCamp = UnitData.BattleCamp;
            }

            return m_BattleCamp;
        }
    }

    public BattleCamp EnemyCamp
    {
        get
        {
            // Any camp other than Player maps to Player.
            if (this.BattleCamp == BattleCamp.Player)
            {
                return BattleCamp.Enemy;
            }

            return BattleCamp.Player;
        }
    }

    public BattleCamp GetBattleCamp(bool isEnemy)
    {
        if (!isEnemy)
        {
            return this.BattleCamp;
        }

        return EnemyCamp;
    }

    public BattleCamp GetRealBattleCamp(bool isEnemy)
    {
        // Uses the spawn camp, not the current one.
        BattleCamp result = RealCamp;

        if (isEnemy)
        {
            result = RealCamp.EnemyCamp();
        }
        else
        {
            result = RealCamp;
        }

        return result;
    }

    public bool IsEnemy
    {
        get
        {
            // Based on RealCamp, so a mutinied unit still reports its original side; IsEnemyNow
            // follows the current camp.
            return RealCamp == BattleCamp.Enemy;
        }
    }

    public bool IsEnemyNow
    {
        get
        {
            return this.BattleCamp == BattleCamp.Enemy;
        }
    }

    /// <summary>
    /// Both are set from the team's side in Init.
    /// </summary>
    public bool IsRight { get; set; }

    public bool IsRightNow { get; set; }

    //是否处于复活状态
    public bool InRelive
    {
        get
        {
            // True only while the relive flag is set and the unit is dead.
            return this.m_InRelive && IsDie;
        }

        set
        {
            this.m_InRelive = value;
        }
    }
    //是否死亡 - 该值是给外部使用的。逻辑层中Hp为0，但是为了延迟死亡效果，以及阻挡敌人移动，表现上并没有真的移除显示。所以逻辑层不能用此值做判断
    public bool IsDie
    {
        get
        {
            return m_IsDie || !Enable;
        }

        set
        { 
            // Setting true during battle publishes "UnitAliveState" with false. Setting false
            // publishes nothing here; revival is announced by the UnitAlive message in Init.
            this.m_IsDie = value;

            if (BattleField.InBattle)
            {
                if (this.m_IsDie)
                {
                    BattleField.MsgManager.Publish<long, bool>("UnitAliveState", Id, !this.m_IsDie);
                }
            }
        }
    }

    //当前血量
    public int Hp
    {
        get
        {
            // 0 when dead, and MaxHp when there is no life component.
            if (IsDie)
            {
                return 0;
            }

            if (LifeComponent == null)
            {
                return MaxHp;
            }

            return LifeComponent.CurHp;
        }
    }

    public int MaxHp
    {
        get
        {
            if (!IsDie)
            {
                m_MaxHp = UnitData.Hp;
            }

            return m_MaxHp;
        }
    }

    public Fix64 HpPercent
    {
        get
        {
            // A 0..1 fraction, e.g. 250 of 1000 gives 0.25. Returns 0 when max HP is 0 or less.
            int maxHp = MaxHp;
            if (maxHp <= 0)
            {
                return Fix64.zero;
            }

            Fix64 hpPercent = Fix64.New(Hp) / maxHp;

            return hpPercent;
        }
    }
    #endregion

        #region 函数
        /// <summary>
        /// For limited-life summons in battle, raises the team's SummonNum (Dead lowers it again).
        /// With SummonShareEach, it also listens for damage shares from sibling summons.
        /// </summary>
        protected virtual void RegisterMsg()
        {
            if (UnitData.IsSummon && UnitData.ExistLiveTime && BattleField.InBattle && UnitData.TeamData != null)
            {
                this.TeamData.BattleData.SummonNum += 1;

                if (UnitData.Ability.CheckAbility(AbilityTag.SummonShareEach))
                {
                    this.Subscribe<int, long, long>(BattleMsg.SummonShareEach, OnSummonShareEach);
                }
            }
        }

        private void OnSummonShareEach(int damage, long id, long fromUnitId)
        {
            // Shares arrive as damage type 101, which DoDamage2 leaves out of its own sharing
            // step, so a share is not shared again.
            OnDamage(damage, id, fromUnitId, 101);
        }

        private void OnDamage(int damage, long id, long fromUnitId, long damageType = DamageType.TypeNormal)
        {
            // Dropped when this unit is dead, or when the relaying unit id is missing, dead or
            // this unit itself. Otherwise the hit goes through Damage in the name of fromUnitId,
            // the original attacker.
            if (IsDie)
            {
                return;
            }

            SubUnit fromUnit = BattleField.GetUnit(id);

            if (fromUnit == null || fromUnit.IsDie || fromUnit == this)
            {
                return;
            }

            Damage(damage, false, fromUnitId, damageType);
        }

        public virtual void Awake(UnitData data, Fix3 worldPos)
        {
            // Init runs first. Outside BattleType.None, message registration and the per-frame
            // update follow; OnDisposed removes the update again.
            Init(data, worldPos, false);

            if (BattleType != BattleType.None)
            {
                RegisterMsg();
                BattleField.FrameTimer.BattleFrameUpdate += OnBattleUpdate;
            }
        }

        /// <summary>
        /// Binds this unit to data and resets per-life state, on spawn and on relive (isRelive).
        /// Order matters: Id, BattleData, camp, type and flags are set before OnAwake and
        /// registration, the object is loaded before the buff and bar components are added, and the
        /// alive messages go out near the end. A fresh spawn resets DieCount and drops tracked
        /// summons; a relive raises DieCount and clears DelayRelive.
        /// </summary>
        public void Init(UnitData data, Fix3 worldPos, bool isRelive)
        {
            data.SubUnit = this;
            UnitData = data;
            // The unit goes by its data's id: the battle looks units up by it (a slot's data, the damage count).
            this.Id = data.Id;

            this.BattleData = UnitData.BattleData;

            BattleType = data.TeamData.BattleType;

            this.IsRight = this.IsRightNow = data.TeamData.IsRightSide;

            UnitId = UnitData.UnitId;

            this.UnitType = RefData.UnitType;

            Position = worldPos;

            UnitState = UnitState.Idle;

            // Assigning false makes the IsDie setter publish nothing.
            this.IsDie = false;
            // A unit set on the field (new or relived) takes part until it is cleared.
            this.Enable = true;
            this.InRelive = false;
            HatredCount = 0;

            DieTime = 0;

            // Resets all unselectable holds before this method adds its own further down.
            CantSelectedCount = 0;

            OnDamageAction = null;

            // Seeds the HP snapshot that MaxHp keeps after death.
            this.m_MaxHp = UnitData.Hp;

            if (isRelive)
            {
                DieCount++;

                BattleData?.SetBoolean("DelayRelive", false);
            }
            else
            {
                DieCount = 0;

                ClearSummonIds();
            }

            // −1 disposes any custom AI counter, whatever its count.
            RefreshCustomeAI(false, -1);

            IsCastle = UnitType == UnitType.Castle;

            IsCastleTarget = (UnitType == UnitType.Guard || UnitType == UnitType.Armor);

            IsNormalCastle = UnitData.IsNormalCastle;

            // Both the fixed and the current camp restart from the data's real camp, undoing any
            // mutiny.
            RealCamp = this.m_BattleCamp = UnitData.RealCamp;

            UnitAttr = UnitData.UnitAttr;

            m_Level = UnitData.Level;

            m_Quality = UnitData.Quality;

            IsSummon = UnitData.IsSummon;

            MasterID = UnitData.MasterID;

            // 客户端要替换，服务器不需要
            if (Logic != null)
            {
                if (BattleField.IsLogic) this.RemoveComponent<ServerLogicUnit>();

                Logic = null;
            }

            OnAwake();

            BattleField.BattleUnit.AddBattleUnit(this);

            // Each Init adds one unselectable hold, a second one for races from BossF03 on, and a
            // third when BattleData carries InitCantSelect. That flag is removed so it applies
            // only once.
            this.AddCanSelect();

            if (RefData.UnitRace >= UnitRace.BossF03)
            {
                this.AddCanSelect();
            }

            if (BattleData?.QueryBoolean("InitCantSelect") ?? false)
            {
                BattleData.RemoveOther("InitCantSelect");

                this.AddCanSelect();
            }

            LoadGameObject(SpawnType.Unit);

            // Logic was cleared above, so the buff and bar components are added after the object
            // load.
            Logic.AddComponent<UnitBuffComponent>();

            Logic.AddComponent<UnitBarComponent>();

            // 单位初始化完成
            BattleField.MsgManager.Publish<long>(BattleMsg.AfterUnitInit, Id);

            // Summoned bosses do not announce AfterLoadBoss.
            if (IsBoss && !IsSummon)
            {
                BattleField.MsgManager.Publish<long>(BattleMsg.AfterLoadBoss, Id);
            }

            BattleField.MsgManager.Publish<long, bool>(BattleMsg.UnitAlive, Id, true);
            // 要放在单位显示后处理
            if (BattleField.InBattle)
            {
                PlayAppearAnim();
            }
        }


        public virtual void OnBattleUpdate()
        {
            OnBattleUpdateCore();
        }

        private void OnBattleUpdateCore()
        {
            // Dead units do nothing. Outside battle, once it is over, non-castles return to Idle.
            if (IsDie)
            {
                return;
            }

            if (!BattleField.InBattle)
            {
                if (BattleField.IsOver && !IsCastle)
                {
                    this.SetUnitState(UnitState.Idle);
                }

                return;
            }

            LogicUpdate();
        }

        /// <summary>
        /// Per-frame battle hook. After BattleInfo.OnUnitUpdate, it ends a mutiny whose time is set
        /// when the unit is dead, the time has passed, or its real side has no units left, by
        /// calling SetMutinyUnit(Id, Fix64._one, 0). Exceptions are logged and swallowed, so the
        /// frame update goes on for the other handlers.
        /// </summary>
        private void LogicUpdate()
        {
            try
            {
                BattleField.BattleInfo.OnUnitUpdate(this);
                //挑拨离间解决后条件(死亡、战斗结束、敌人存活)都不通过则恢复策反计时，不触发此buff效果
                //即挑拨离间没有解除前一直更新计时、挑拨离间解除后或条件不通过则开始倒计时
                Fix64 m_time = BattleField.BattleUnit.GetMutinyTime(this.Id);

                if (m_time > 0)
                {
                    if (this.IsDie || BattleField.FrameTimer.FixedTime >= m_time || BattleField.BattleInfo.GetAllNum(this.IsEnemy) <= 0)
                    {
                        BattleField.BattleUnit.SetMutinyUnit(this.Id, Fix64._one, 0);
                    }
                }

            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
            }
        }

        public override void LoadGameObject(SpawnType spawnType)
        {
            // A model exists only for a Unit spawn with a non-hidden, non-empty, numeric model id
            // outside the Prefab race. Otherwise the spawn type becomes Battle and no model is
            // tracked.
            ModelId = UnitData.Model;

            ExistModel = !RefData.HideModel && !string.IsNullOrEmpty(ModelId);

            if (ExistModel)
            {
                int id;

                if ((RefData.UnitRace == UnitRace.Prefab) || (!int.TryParse(ModelId, out id)))
                {
                    spawnType = SpawnType.Battle;
                }

                ExistModel = ExistModel && spawnType == SpawnType.Unit;
            }

            // Facing follows the team's castle direction; SetFlipX below may override it when
            // there is no model.
            FlipX = BattleField.GetCastleDirect(TeamData) < 0;

            base.LoadGameObject(spawnType);

            if (UnitData != null)
            {
                LocalScale = Fix3.one * RefData.Scale;
            }
            else
            {
                LocalScale = Fix3.one;
            }

            // The offsets depend on LocalScale, so they are recomputed after the scale is set.
            RefreshUnitPos();

            if (ExistModel)
            {
                Logic.AddComponent<SpineBoneComponent>();
            }
            else
            {
                SetFlipX(FlipX);
            }
        }

        public void RefreshModel()
        {
        }

        protected override void OnRefreshBefore()
        {
        }

        /// <summary>
        /// Recomputes the centre, head and hit offsets. Castles read them from castle config keyed
        /// by CastleModel and 47 plus the slot step, with the head at 1.8 times the centre. Others
        /// take the RefData offsets and raise them by topV = (HpOffset + 1) × 0.8 / scale: the
        /// centre by half of it, the head by all of it plus 0.1, or plus 0.2 with ExistGuide. E.g.
        /// HpOffset 0.5 at scale 1 gives topV 1.2, so +0.6 and +1.3.
        /// </summary>
        public void RefreshUnitPos()
        {
            if (UnitData == null || BattleField == null)
            {
                return;
            }

            bool isCalc = true;

            if (this.IsCastle)
            {
                var step = SingleComponent<SlotHelper>.Instance.GetSlotStep(UnitData.Level, this.UnitData.UnitId);

                var cfg = SingleComponent<CastleHelper>.Instance.GetCastleConfig(UnitData.CastleModel, 47 + step);

                if (cfg != null)
                {
                    this.m_CenterOffset = Fix3.New(Fix64.zero, cfg.Offset.y);

                    this.m_HeadOffset = this.m_CenterOffset * 1.8f;

                    isCalc = false;
                }
            }

            if (isCalc)
            {
                m_HeadOffset = RefData.HeadOffset;

                m_CenterOffset = RefData.CenterOffset;

                Fix64 topV = (RefData.HpOffset + 1) * 0.8f / LocalScale.x;

                this.m_CenterOffset += Fix3.up * (0.5f * topV);

                this.m_HeadOffset += Fix3.up * (topV + (RefData.Other.QueryBoolean("ExistGuide", false) ? 0.2f : 0.1f));
            }

            //切入点
            this.m_HitedOffset = RefData.HitedOffset;
            // Units without a configured hit offset are struck at their centre.
            if (this.m_HitedOffset == Fix3.zero)
                this.m_HitedOffset = this.m_CenterOffset;
        }

        public virtual void OnInited()
        {
        }

        protected virtual void OnPreStateChange(UnitState unitState)
        {
        }

        /// <summary>
        /// Reference-counts custom AI holds. Adding takes a pooled counter when none exists and
        /// retains logicActive. Removing with a positive value releases that many. The counter is
        /// disposed when its count reaches 0 or when logicActive is negative, so −1 clears every
        /// hold at once.
        /// </summary>
        public void RefreshCustomeAI(bool isAdd = true, int logicActive = 1)
        {
            if (isAdd)
            {
                if (m_CustomAI == null)
                {
                    m_CustomAI = Pool<RefCounter>.Take();
                }

                m_CustomAI.Retain(logicActive);
            }
            else
            {
                if (m_CustomAI != null)
                {
                    if (logicActive > 0)
                    {
                        m_CustomAI.Release(logicActive);
                    }

                    if (logicActive < 0 || m_CustomAI.RefCount <= 0)
                    {
                        m_CustomAI.Dispose();
                        m_CustomAI = null;
                    }
                }
            }
        }

        /// <summary>
        /// Reports HP lost by enemy-side units to the battle's team HP. Against battles count only
        /// heroes, boss-damage battles only the boss, and kinds from 100 up only castles. Units
        /// with NoRecordDamage return early, which also skips the armour message; in every other
        /// case armour units announce a refresh.
        /// </summary>
        public void SendCostHp(int cost)
        {
            if (IsEnemy)
            {
                bool isRecord = true;

                if (RefData.Other.QueryBoolean("NoRecordDamage", false))
                    return;

                if (BattleField.BattleKind == BattleKind.Against)
                {
                    if (!RefData.IsHero)
                    {
                        isRecord = false;
                    }
                }
                else if (BattleField.IsBossDamage)
                {
                    if (BattleField.Boss != this)
                    {
                        isRecord = false;
                    }
                }
                else if ((int)BattleField.BattleKind >= 100 && !IsCastle)//关卡本
                {
                    isRecord = false;
                }

                if (isRecord)
                {
                    BattleField.RefreshTeamHp(TeamData, cost);
                }
            }

            if (IsArmor)
            {
                BattleField.MsgManager.Publish<long>(BattleMsg.RefreshArmor, Id);
            }
        }

        /// <summary>
        /// Runs once per death; a disposed or already dead unit returns at once. Order: mark dead;
        /// store the killer id; lower the summon count; let the master's skill refresh its summons;
        /// recheck skills; invoke and clear OnDead; force a LogicUpdate so the mutiny check sees
        /// the death; fire Dead buffs and the alive and die messages; notify the master; clear camp
        /// attributes; end any mutiny; zero the cooldown and release blocks; remove the unit from
        /// the battle without disposing it.
        /// </summary>
        public virtual void Dead(long fromId = 0)
        {
            if (IsDisposed || this.IsDie)
            {
                return;
            }

            IsDie = true;

            this.InRelive = false;

            BattleData.SetOther("DieSourceId", fromId);

            if (BattleField.InBattle && UnitData.IsSummon && UnitData.ExistLiveTime)
            {
                UnitData.TeamData.BattleData.SummonNum -= 1;
            }

            if (UnitData.IsSummon && UnitData.MasterID > 0 && UnitData.MasterSkill > 0)
            {
                var master = BattleField.GetUnit(UnitData.MasterID);

                if (master != null && master.SkillComponent != null)
                {
                    var data = master.SkillComponent.GetSkillData(UnitData.MasterSkill);

                    data?.RefreshSummon();
                }
            }

            if (!InCustomAI)
            {
                SkillComponent.CheckSkills(false);
            }

            if (IsArmor)
            {
                BattleField.MsgManager.Publish<long>(BattleMsg.RefreshArmor, Id);
            }

            OnDead?.Invoke();

            // OnDead fires once; a later death needs a new handler.
            OnDead = null;

            // 强制死亡触发处理
            LogicUpdate();

            SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, this.Id, fromId, MethodTriggerType.Dead);

            BattleField.MsgManager.Publish<long, bool>(BattleMsg.UnitAlive, this.Id, false);

            if (IsSummon)
            {
                var heroUnit = BattleField.BattleUnit.Get(MasterID, false);

                if (heroUnit != null && !heroUnit.IsDie)
                {
                    SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, MasterID, this.Id, MethodTriggerType.SummonDie);
                }
            }

            BattleField.MsgManager.Publish<long>(BattleMsg.UnitDie, Id);

            BattleField.ClearCampAttrGroup(BattleCamp, Id);

            BattleField.ClearCampAttrGroup(EnemyCamp, Id);

            BattleField.BattleUnit.SetMutinyUnit(Id, Fix64._one, 0);

            this.BattleData.CantCooldown = 0;

            this.BattleData.CantRelease = 0;

            BattleField.BattleUnit.RemoveBattleUnit(Id, false);
        }

        public override void PreDispose()
        {
            // The visual model, skills and buffs are cleared before the base dispose runs.
            Logic.ClearModel();

            SkillComponent?.PreDispose();

            BuffComponent?.ClearBuffs();

            base.PreDispose();
        }

        protected override void OnDisposed()
        {
            // Unhooks the frame update added in Awake, so a disposed unit gets no more ticks.
            BattleField.FrameTimer.BattleFrameUpdate -= OnBattleUpdate;

            base.OnDisposed();

            RefreshCustomeAI(false, -1);

            m_HitedOffset = Fix3.zero;

            ClearSummonIds();
        }

        /// <summary>
        /// Adds a summon id once; an existing list is pruned of dead units first.
        /// </summary>
        public void AddSummonId(long id)
        {
            if (m_SummonIds == null)
            {
                m_SummonIds = LongArray.Create(4);
            }
            else
            {
                m_SummonIds.Filter(GetLiveSummonFilter());
            }

            if (!m_SummonIds.Contains(id))
            {
                m_SummonIds.Add(id);
            }
        }

        public LongArray GetLiveSummonIds()
        {
            // Returns this unit's own array, pruned in place and possibly null. ClearSummonIds
            // disposes it, so callers should not keep a reference past that.
            m_SummonIds?.Filter(GetLiveSummonFilter());

            return m_SummonIds;
        }

        private Func<long, bool> GetLiveSummonFilter()
        {
            if (m_LiveSummonFilter == null)
            {
                // A summon counts as live when the field still finds it, it is not disposed or
                // dead, and it has data.
                m_LiveSummonFilter = (id) =>
                {
                    var unit = BattleField?.GetUnit(id, false);

                    return unit != null && !unit.IsDisposed && !unit.IsDie && unit.UnitData != null;
                };
            }

            return m_LiveSummonFilter;
        }

        private void ClearSummonIds()
        {
            if (m_SummonIds != null)
            {
                m_SummonIds.Dispose();
                m_SummonIds = null;
            }
        }

        public virtual void Clear(bool isDispose)
        {
            // Removes the unit without death handling: IsDie is set, but no Dead triggers,
            // messages or counters run.
            if (IsDisposed)
            {
                return;
            }
            IsDie = true;

            BattleField.BattleUnit.RemoveBattleUnit(Id, isDispose);
        }

        // 某种处理方式强制杀死单位，如将领血量清零后杀死主公等
        public int ForceDead(long fromId = 0, long damageType = 0)
        {
            // Kills without a hit. A summon killed by its own master loses the killer id. The HP
            // plus shield removed goes to SendCostHp and to DamageCount as "force_dead" analytics.
            // If TryRefillOnForceDead handles the unit, Dead is skipped. Either way the removed
            // amount is returned, or 0 for an already dead unit.
            int kill = 0;

            if (!IsDie)
            {
                if (fromId > 0 && UnitData != null && UnitData.IsSummon && UnitData.MasterID > 0)
                {
                    var master = BattleField.GetUnit(UnitData.MasterID);

                    long realKillId = master == null ? 0 : master.Id;

                    if (realKillId == fromId)
                    {
                        fromId = 0;
                    }
                }

                var life = LifeComponent;

                if (life != null)
                {
                    kill = life.CurHp + life.CurShield;

                    SendCostHp(kill);

                    var fromSource = fromId > 0 ? BattleField.GetUnit(fromId) : null;

                    var analytics = BattleField.BattleInfo.Analytics?.Begin(
                        fromSource,
                        this,
                        damageType);

                    if (analytics != null)
                    {
                        analytics.sourceCategory = "force_dead";
                    }

                    DamageCount(
                        fromSource,
                        kill,
                        0,
                        GetSkillKind(damageType),
                        analytics);
                }

                if (BattleField.TryRefillOnForceDead(this))
                {
                    return kill;
                }

                Dead(fromId);
            }

            return kill;
        }

        /// <summary>
        /// A non-zero UnitData.Direct wins, and a negative value flips. Otherwise immobile bosses
        /// and castles flip when on the enemy side, and any other unit uses the argument.
        /// </summary>
        public void SetFlipX(bool isFlipX)
        {
            // 优先使用旧版
            if (UnitData.Direct != 0)
            {
                isFlipX = UnitData.Direct < 0;
            }
            else if ((!UnitData.IsCanMoveUnit && IsBoss) || UnitData.IsCastle)
            {
                isFlipX = IsEnemy;
            }

            FlipX = isFlipX;
        }

        /// <summary>
        /// Changes state and plays its animation, returning the clip name or empty. Run is refused
        /// (empty) when the unit cannot move, and a dead unit accepts only Die. Re-entering Die, or
        /// a state whose enum value is below 3, skips OnPreStateChange and OnStateChanged; any
        /// other change runs both. A custom BattleData motion overrides the default clip, and
        /// normal castles use CastleComponent keys.
        /// </summary>
        public string SetUnitState(UnitState unitState, Action action = null, bool isSendAnim = true, float motionSpeed = 1)
        {
            if (unitState == UnitState.Run)
            {
                if (MoveComponent != null && MoveComponent.MoveSpeed <= 0 || BuffComponent != null && BuffComponent.UnableMove) return string.Empty;
            }

            // Any pending animation callback runs before the state changes.
            SpineBone?.InvokeAnimAction();

            if (IsDie && unitState != UnitState.Die) return string.Empty;

            string motionStr = string.Empty;

            bool isOver = true;

            if (UnitState == unitState)
            {
                if ((int)UnitState < 3 || UnitState == UnitState.Die)
                {
                    isOver = false;
                }
            }

            if (isOver)
            {
                OnPreStateChange(unitState);
            }

            UnitState = unitState;

            if (isSendAnim)
            {
                if ((int)UnitState > 2)
                {
                    // States with an enum value above 2 bring the unit out of the ground and out
                    // of stealth.
                    this.Logic.GetComponent<UnitGroundComponent>()?.ExitGround();
                    this.Logic.GetComponent<UnitStealthComponent>()?.ExitStealth();
                }

                //不管什么状态，有自定义动作，用自定义，将领被压时Idle没有动画，补上修复均为取自定义动作
                string customStr = string.Empty;

                bool isNeedLoop = false;

                switch (this.UnitState)
                {
                    case UnitState.Idle:
                        if (this.IsNormalCastle)
                        {
                            motionStr = this.Logic.GetComponent<CastleComponent>()?.AnimKey;
                        }
                        else
                        {
                            motionStr = "Idle";

                            customStr = this.UnitData.BattleData.QueryString("Motion_Idle");
                        }

                        isNeedLoop = true;
                        break;

                    case UnitState.Run:
                        if (this.IsNormalCastle)
                        {
                            motionStr = this.Logic.GetComponent<CastleComponent>()?.MoveAnimKey;
                        }
                        else
                        {
                            motionStr = "Move";

                            customStr = this.UnitData.BattleData.QueryString("Motion_Move");
                        }

                        isNeedLoop = true;
                        break;

                    case UnitState.Attack:
                        if (this.IsNormalCastle)
                        {
                            motionStr = this.Logic.GetComponent<CastleComponent>()?.AtkAnimKey;
                        }
                        else
                        {
                            int StaticSkillAtkNum = this.UnitData.BattleData.QueryInt("Motion_SkillAtkNum");

                            // Attack clips are picked at random from the first N skill-attack or
                            // attack clips when N fits the list size; otherwise "Attack" is used.
                            if (StaticSkillAtkNum > 0 && StaticSkillAtkNum <= SpineDataComponent.SkillAtkAnimTypes.Count)
                            {
                                motionStr = SpineDataComponent.SkillAtkAnimTypes[Random.Next(StaticSkillAtkNum)];
                            }
                            else if (this.RefData.AtkAnimCount > 0 && this.RefData.AtkAnimCount <= SpineDataComponent.AtkAnimTypes.Count)
                            {
                                motionStr = SpineDataComponent.AtkAnimTypes[Random.Next(this.RefData.AtkAnimCount)];
                            }
                            else
                            {
                                motionStr = "Attack";
                            }

                            customStr = this.UnitData.BattleData.QueryString("Motion_Attack");
                        }

                        break;

                    case UnitState.Skill:
                        if (this.IsNormalCastle)
                        {
                            motionStr = this.Logic.GetComponent<CastleComponent>()?.AnimKey + "_Skill";
                        }
                        else
                        {
                            motionStr = "Skill";
                        }

                        customStr = this.UnitData.BattleData.QueryString("Motion_Skill");

                        break;

                    case UnitState.Die:
                        if (this.IsNormalCastle)
                        {
                            motionStr = this.Logic.GetComponent<CastleComponent>()?.AnimKey + "_Broken";
                        }
                        else if (!this.BattleData.QueryBoolean("DeadDisplay"))
                        {
                            motionStr = "Die";

                            customStr = this.UnitData.BattleData.QueryString("Motion_Die");
                        }

                        break;
                }

                if (!string.IsNullOrEmpty(customStr))
                {
                    motionStr = customStr;
                }

                // When no clip name results, action is not invoked at all; when there is no Spine
                // component, it is invoked at once.
                if (!string.IsNullOrEmpty(motionStr))
                {
                    if (SpineBone != null)
                    {
                        SpineBone.Play(motionStr, motionSpeed, action, isNeedLoop, UnitState.Die == this.UnitState);
                    }
                    else
                    {
                        action?.Invoke();
                    }
                }
            }

            if (isOver)
            {
                OnStateChanged();
            }

            return motionStr;
        }

        protected virtual void OnStateChanged()
        {
        }

        //判断仇恨是否集满
        public bool IsHatredFull()
        {
            // Chargers are never full while their team has no castle targets on the field;
            // otherwise the unit is full once HatredCount reaches BattleData.Hatred.
            if (RefData.UnitType == UnitType.Charger && !TeamData.ExistBattleCastleTargets())
            {
                return false;
            }

            return BattleData.Hatred <= HatredCount;
        }

        public bool IsNormalAtk(long damageType)
        {
            // TypeNormal counts as a normal attack. A skill release id above TypeSkill counts when
            // its config is a NormalAtk release or sets NormalAtk.
            bool isNorAtk = damageType == DamageType.TypeNormal;

            if (damageType > DamageType.TypeSkill && !BattleField.UnAvailableSkill(damageType))
            {
                var skillData = BattleField.SkillRelease.Get(damageType);

                var skillableData = skillData.Query<UnitSkillConfig>("Config");

                isNorAtk = skillableData.SkillReleaseType == SkillReleaseType.NormalAtk || skillableData.Other.QueryBoolean("NormalAtk", false);
            }

            return isNorAtk;
        }


        public int GetSkillKind(long damageType)
        {
            // Returns 52 for TypeNormal, the configured kind for a valid release id, else 0.
            bool isNorAtk = damageType == DamageType.TypeNormal;

            int skillKind = 0;

            if (damageType > DamageType.TypeSkill && !BattleField.UnAvailableSkill(damageType))
            {
                var skillData = BattleField.SkillRelease.Get(damageType);

                var skillableData = skillData.Query<UnitSkillConfig>("Config");

                skillKind = UnitSkillConfigCategory.Instance.GetSkillKind(skillableData.Id);
            }

            if (isNorAtk)
            {
                skillKind = 52;
            }

            return skillKind;
        }

        public bool IsMainSkill(long damageType)
        {
            // True for active and main-passive skill releases only.
            bool isSkill = false;

            if (damageType > DamageType.TypeSkill && !BattleField.UnAvailableSkill(damageType))
            {
                var skillData = BattleField.SkillRelease.Get(damageType);

                var skillableData = skillData.Query<UnitSkillConfig>("Config");

                isSkill = skillableData.SkillReleaseType == SkillReleaseType.Active || skillableData.SkillReleaseType == SkillReleaseType.MainPassive;
            }

            return isSkill;
        }


        /// <summary>
        /// Entry point for hits from other units. It returns 0 before DamageEx runs for
        /// non-positive damage, unselectable targets (dead units included), a missing life
        /// component or zero HP, and TypeSputQiBuDongMing hits on monsters from NLand up.
        /// </summary>
        public int Damage(int damage, bool isCrit = false, long fromUnitId = 0, long damageType = DamageType.TypeNormal, int attr = 0, BuffData sourceBuff = null, long analyticsReleaseId = 0)
        {
            if (damage <= 0)
            {
                return 0;
            }

            if (this.CantSelected)
            {
                return 0;
            }

            if (this.LifeComponent == null || LifeComponent.CurHp <= 0)
            {
                return 0;
            }

            if (damageType == DamageType.TypeSputQiBuDongMing)
            {
                if ((int)RefData.MonsterType >= (int)MonsterType.NLand)
                {
                    return 0;
                }
            }

            return DamageEx(damage, isCrit, fromUnitId, damageType, attr, sourceBuff, analyticsReleaseId);
        }
        
        // 扣除血量（返回扣减的血量）
        public int DamageEx(int damage, bool isCrit = false, long fromUnitId = 0, long damageType = DamageType.TypeNormal, int attr = 0, BuffData sourceBuff = null, long analyticsReleaseId = 0)
        {
            // Damage pipeline; returns the HP removed. In Explore battles, player castle targets
            // and chargers take nothing, and hits from this unit itself go to DamageSelf. Normal
            // attacks fire Attack buffs before dodge, so those fire even on a miss. Then come
            // dodge, modifiers, life deduction, bookkeeping in AfterDamage, Dying, and the hit
            // messages and triggers.
            if (IsDie || UnitData == null)
            {
                return 0;
            }

            if (BattleType == BattleType.Explore && !IsEnemy)
            {
                if (UnitData.IsCastleTarget || UnitData.IsCharger)
                {
                    return 0;
                }
            }

            if (fromUnitId == Id)
            {
                return DamageSelf(damage, isCrit, damageType);
            }

            bool isNormalAtk = IsNormalAtk(damageType);

            if (isNormalAtk)
            {
                SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, fromUnitId, Id, MethodTriggerType.Attack, damage);
            }

            var fromUnit = BattleField.GetUnit(fromUnitId);

            if (fromUnit == null)
            {
                if (this.BattleType != BattleType.Explore)
                {
                    Log.Error("damage fromunit is null!");
                }

                return 0;
            }

            // DoDamage1 returns 0 or the damage unchanged, so here it only decides miss or hit.
            int resDamage = DoDamage1(fromUnit, damage, damageType, attr);

            if (resDamage == 0) return 0;
            // ================= 伤害的实际计算，使用计算结果的伤害

            damage = DoDamage2(fromUnit, damage, damageType, fromUnitId, isCrit, attr);

            if (damage == 0)
            {
                return 0;
            }

            var skillKind = GetSkillKind(damageType);

            // A real release id in analyticsReleaseId keys the analytics event; otherwise
            // damageType does.
            var analytics = BattleField.BattleInfo.Analytics?.Begin(
                fromUnit,
                this,
                analyticsReleaseId > DamageType.TypeSkill
                    ? analyticsReleaseId
                    : damageType,
                sourceBuff);

            if (analytics != null)
            {
                analytics.isCrit = isCrit;
            }

            int finalDamage = DoDamage3(fromUnit, damage, attr, isCrit, damageType, analytics);
            //记录最后一次受击的伤害
            LastDamage = finalDamage;

            if (OnDamageAction != null)
            {
                OnDamageAction.Invoke(this);
            }
            
            //伤害统计
            AfterDamage(
                fromUnit,
                damage,
                finalDamage,
                damageType,
                isCrit,
                attr,
                0,
                analytics);

            Dying(damage, isCrit, fromUnit, attr);

            // If BattleField is null at this point, the triggers below are skipped.
            if (BattleField == null)
            {
                return finalDamage;
            }

            // Normal hits fire Hit for the attacker and, only if this unit survived, Hited for it.
            if (isNormalAtk)
            {
                BattleField.MsgManager.Publish<SubUnit, SubUnit, string>(BattleMsg.BattleUnitCheck, fromUnit, this, BattleCheckType.CK_Hit);

                SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, fromUnitId, Id, MethodTriggerType.Hit, finalDamage, damageType);

                if (!IsDie)
                {
                    BattleField.MsgManager.Publish<SubUnit, SubUnit, string>(BattleMsg.BattleUnitCheck, fromUnit, this, BattleCheckType.CK_Hited);

                    SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, Id, fromUnitId, MethodTriggerType.Hited, finalDamage, damageType);
                }
            }
            else if (IsMainSkill(damageType))
            {
                SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, fromUnitId, Id, MethodTriggerType.SkillHit, finalDamage, damageType);

                BattleField.MsgManager.Publish<SubUnit, SubUnit, string>(BattleMsg.BattleUnitCheck, fromUnit, this, BattleCheckType.CK_AnySkillHited);
            }

            if (DamageType.NoResilient(damageType))
            {
                if (skillKind == (int)SkillKind.ShapeToShape)
                {
                    BattleField.MsgManager.Publish<SubUnit, SubUnit, string>(BattleMsg.BattleUnitCheck, fromUnit, this, BattleCheckType.CK_ShapeHited);
                }

                BattleField.MsgManager.Publish<SubUnit, SubUnit, string>(BattleMsg.BattleUnitCheck, fromUnit, this, BattleCheckType.CK_AnyHited);

                SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, Id, fromUnitId, MethodTriggerType.AnyHited, finalDamage, damageType);
            }

            // Damage triggers need skill or normal damage that removed HP. MainHited also needs
            // this unit alive, and the physical or magic trigger follows the attacker's attack
            // type.
            if ((damageType >= DamageType.TypeSkill || isNormalAtk) && finalDamage > 0)
            {
                BattleField.MsgManager.Publish<SubUnit, SubUnit, string>(BattleMsg.BattleUnitCheck, fromUnit, this, BattleCheckType.CK_Damage);

                SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, fromUnitId, Id, MethodTriggerType.Damage, finalDamage, damageType);

                if (!IsDie)
                {
                    SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, Id, fromUnitId, MethodTriggerType.MainHited, finalDamage, damageType);
                }

                if (fromUnit.UnitData.AtkType == AtkType.Physics)
                {
                    SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, fromUnitId, Id, MethodTriggerType.DamagePhysics, finalDamage, damageType);
                }
                else if (fromUnit.UnitData.AtkType == AtkType.Magical)
                {
                    SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, fromUnitId, Id, MethodTriggerType.DamageMagic, finalDamage, damageType);
                }
            }

            return finalDamage;
        }

        // 优先使用技能释放id聚合，缺失时回退到buff来源技能，避免同一伤害被拆成多条浮字
        private static long GetFloatTextMergeKey(long damageType, BuffData sourceBuff, long analyticsReleaseId)
        {
            // E.g. a hit whose damage type and analytics id are not release ids, but whose
            // sourceBuff came from release R, merges under R.
            if (damageType > DamageType.TypeSkill)
            {
                return damageType;
            }

            if (analyticsReleaseId > DamageType.TypeSkill)
            {
                return analyticsReleaseId;
            }

            if (sourceBuff != null && sourceBuff.FromSkillRelease > DamageType.TypeSkill)
            {
                return sourceBuff.FromSkillRelease;
            }

            return damageType;
        }

        /// <summary>
        /// Self-inflicted damage skips dodge, modifiers, AfterDamage bookkeeping and all hit
        /// triggers; only life deduction and Dying run, with this unit as the source.
        /// </summary>
        public int DamageSelf(int damage, bool isCrit = false, long damageType = DamageType.TypeNormal)
        {
            var fromUnit = this;

            var finalDamage = DoDamage3(fromUnit, damage, 0, isCrit, damageType);
            //记录最后一次受击的伤害
            LastDamage = finalDamage;
            
            Dying(damage, isCrit, fromUnit);

            return finalDamage;
        }

        //主动显示技能
        private int DoDamageCheck(SubUnit fromUnit, int damage, long damageType, string checkType)
        {
            // Active mode publishes the check message instead of firing buffs.
            return DoDamageTriggerEx(fromUnit, damage, damageType, checkType, MethodTriggerType.Active);
        }

        private int DoDamageBuff(SubUnit fromUnit, int damage, long damageType, MethodTriggerType triggerType)
        {
            return DoDamageTriggerEx(fromUnit, damage, damageType, null, triggerType);
        }

        //触发技能主动事件 和 被动buff触发
        private int DoDamageTriggerEx(SubUnit fromUnit, int damage, long damageType, string checkType, MethodTriggerType triggerType)
        {
            // Lets hero scripts rewrite incoming damage. The damage is written into "RealDamage"
            // (with "RealDamageType"), the trigger runs, and the slot is read back and truncated;
            // e.g. 500 becomes 300 if a handler stores 300. Non-heroes get their damage back
            // unchanged.
            if (!this.RefData.IsHero)
            {
                return damage;
            }

            BattleData.SetOther("RealDamage", Fix64.New(damage));

            BattleData.SetOther("RealDamageType", damageType);

            if (triggerType != MethodTriggerType.Active)
            {
                //被动技能检测
                SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, Id, fromUnit.Id, triggerType, damage);
            }
            else
            {
                //主动技能检测
                BattleField.MsgManager.Publish<SubUnit, SubUnit, string>(BattleMsg.BattleUnitCheck, fromUnit, this, checkType);
            }

            damage = BattleData.QueryFix64("RealDamage").int_value;

            return damage;
        }

        // 伤害前处理血
        private int DoDamage1(SubUnit fromUnit, int damage, long damageType, int attr)
        {
            // Dodge and immunity gate; returns 0 to cancel or the damage unchanged. Order:
            // disposed, dead or data-invincible; castle hit sound; buff invincibility; a disarmed
            // normal attacker; then dodge, which types 500–999 and a NoDodge buff skip entirely.
            // Every dodge fires Dodge buffs.
            if (IsDisposed || IsDie || UnitData.IsInvincible)
            {
                return 0;
            }
            bool isNormalAtk = IsNormalAtk(damageType);

            if (UnitData.IsCastle && isNormalAtk)
            {
                // The sound plays before the buff invincibility check, so it also plays for hits
                // that then do nothing.
                SingleComponent<AudioComponent>.Instance.PlaySound(1006, BattleField.BattleId);
            }

            if (Invincible)
            {
                return 0;
            }

            // 对方丧失攻击时，不处理
            if (isNormalAtk && fromUnit != null && fromUnit.BuffComponent != null && fromUnit.BuffComponent.UnableHit)
            {
                return 0;
            }

            // 闪避计算(被动技能用的伤害)
            int job = 0;

            if (fromUnit != null && fromUnit.UnitData != null)
            {
                job = (int)fromUnit.UnitData.UnitJob;
            }

            // 动能拦截buff， 防闪避
            if ((damageType >= 500 && damageType < 1000) || BuffComponent.ExistBuff(BuffType.NoDodge))
            {
                return damage;
            }

            Fix64 dodgePercent;

            if ((damageType >= DamageType.TypeSkill || isNormalAtk) && fromUnit != null && fromUnit.UnitData != null)
            {
                Fix64 hitValue = fromUnit.UnitData.HitValue;

                if (UnitData.IsMonster)
                {
                    hitValue += fromUnit.UnitData.GetSiteHitValue(UnitData.Site);//友方对地 对空的命中值
                }

                Fix64 dodgeValue = UnitData.DodgeValue;

                if (fromUnit.UnitData.IsMonster)
                {
                    dodgeValue += UnitData.GetSiteDodgeValue(fromUnit.UnitData.Site);//敌方对地 对空的闪避值
                }

                // Hit chance: e.g. hit value 300, Hit 0.1, dodge value 700 and Dodge 0 give 800 ×
                // 1.1 / 1200 ≈ 0.73. The clamp keeps it in [0.55, 1], and a roll above it misses.
                Fix64 finalHit = (hitValue + 500)
                    * (Fix64.one + fromUnit.UnitData.Hit) / (
                        (dodgeValue + 500)
                        * (Fix64.one + UnitData.Dodge));

                Fix64 hitPercent = Fix64.Clamp(finalHit, Fix64.New(0.55f), Fix64.one);

                if (Random.Next(Fix64.one, 10000) > hitPercent)
                {
                    if (GlobalConstant.PrintBattleLog)
                    {
                        BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(UnitId)} 闪避 (命中率|{(hitPercent * 100).Format()}%)", IsEnemy);
                    }

                    BuffComponent?.ReleaseBuff(MethodTriggerType.Dodge, fromUnit, damage);

                    return 0;
                }

                // Hits from non-heroes, or from heroes in another slot, can also be dodged through
                // buff value 685.
                if (!fromUnit.IsHero || fromUnit.UnitData.Slot != this.UnitData.Slot)
                {
                    int IC = 685;//pvp 非对位闪避
                    Fix64 value = UnitData.GetBuffValue(IC);

                    if (Random.Next(Fix64.one, 10000) < value)
                    {
                        if (GlobalConstant.PrintBattleLog)
                        {
                            BattleField.BattleInfo.AddLog($"{GetName()} 闪避非对位槽位-{fromUnit.UnitData.Slot}单位 (闪避率|{value * 100}%)", IsEnemy);
                        }

                        BuffComponent?.ReleaseBuff(MethodTriggerType.Dodge, fromUnit, damage);

                        return 0;
                    }
                }

            }

            if (isNormalAtk)
            {
                int BC = 620;

                // Buff value 620 dodges every normal attack; the same value also adds skill damage
                // reduction in GetDamageReduce.
                if (UnitData.GetBuffValue(BC) > 0)
                {
                    if (GlobalConstant.PrintBattleLog)
                    {
                        BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(UnitId)} 影流身法闪避普攻", IsEnemy);
                    }

                    BuffComponent?.ReleaseBuff(MethodTriggerType.Dodge, fromUnit, damage);

                    return 0;
                }

                // Ranged normal attacks meet buff value 373 first. Then come the job-based dodge,
                // the DodgeAtk attribute and the physical or magical dodge, each with its own
                // roll.
                if (fromUnit != null && !fromUnit.UnitData.IsClose)
                {
                    int BC0 = 373;

                    dodgePercent = UnitData.GetBuffValue(BC0); // 被攻击时远程伤害闪避百分比

                    if (dodgePercent > 0 && Random.Next(Fix64.one, 10000) < dodgePercent)
                    {
                        if (GlobalConstant.PrintBattleLog)
                        {
                            BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(UnitId)} 闪避远程伤害 ({(dodgePercent * 100).Format()}%)", IsEnemy);
                        }

                        BuffComponent?.ReleaseBuff(MethodTriggerType.Dodge, fromUnit, damage);

                        return 0;
                    }
                }

                dodgePercent = UnitData.GetDodge(job);

                if (dodgePercent > 0 && Random.Next(Fix64.one, 10000) < dodgePercent)
                {
                    if (GlobalConstant.PrintBattleLog)
                    {
                        //闪避
                        BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(UnitId)} 闪避 ({(dodgePercent * 100).Format()}%) -> [{(UnitJob)job}]", IsEnemy);
                    }

                    BuffComponent?.ReleaseBuff(MethodTriggerType.Dodge, fromUnit, damage);

                    return 0;
                }

                dodgePercent = UnitAttr.Get("DodgeAtk");

                if (dodgePercent > 0 && Random.Next(Fix64.one, 10000) < dodgePercent)
                {
                    if (GlobalConstant.PrintBattleLog)
                    {
                        BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(UnitId)} 闪避普攻伤害 ({(dodgePercent * 100).Format()}%)]", IsEnemy);
                    }

                    BuffComponent?.ReleaseBuff(MethodTriggerType.Dodge, fromUnit, damage);

                    return 0;
                }

                if (fromUnit == null)
                {
                    dodgePercent = Fix64.zero;
                }
                else if (fromUnit.UnitData.AtkType == AtkType.Physics)
                {
                    dodgePercent = UnitAttr.Get("DodgePhysics");
                }
                else
                {
                    dodgePercent = UnitAttr.Get("DodgeMagic");
                }

                if (dodgePercent > 0 && Random.Next(Fix64.one, 10000) < dodgePercent)
                {
                    if (GlobalConstant.PrintBattleLog)
                    {
                        BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(UnitId)} 闪避{fromUnit.UnitData.AtkType}普攻伤害 ({(dodgePercent * 100).Format()}%)]", IsEnemy);
                    }

                    BuffComponent?.ReleaseBuff(MethodTriggerType.Dodge, fromUnit, damage);

                    return 0;
                }
            }

            // Lucky dodge works for any damage type but has a cooldown. It rolls only after
            // LastFixValue, and a success pushes LastFixValue to now plus "Inteval".
            var luckyDodgeBuff = BuffComponent.GetBuff(BuffType.LuckyDodge);
            if (luckyDodgeBuff != null && luckyDodgeBuff.LastFixValue < BattleField.FrameTimer.FixedTime)
            {
                // Value is on a 100 scale, e.g. 30 gives 0.3.
                dodgePercent = luckyDodgeBuff.Value / Fix64.hundred;

                if (dodgePercent > 0 && Random.Next(Fix64.one, 10000) < dodgePercent)
                {
                    if (GlobalConstant.PrintBattleLog)
                    {
                        BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(UnitId)} 幸运闪避 ({(dodgePercent * 100).Format()}%)", IsEnemy);
                    }

                    luckyDodgeBuff.LastFixValue = BattleField.FrameTimer.FixedTime + luckyDodgeBuff.Other.QueryFix64("Inteval");

                    BuffComponent?.ReleaseBuff(MethodTriggerType.Dodge, fromUnit, damage);

                    return 0;
                }
            }
            return damage;
        }

        // 伤害前的特殊处理
        private int DoDamage2(SubUnit fromUnit, int damage, long damageType, long fromUnitId, bool isCrit, int attr)
        {
            // Modifiers applied after a hit lands, in this order: skill multiplier and sharing,
            // PreHited buffs, custom cut, block, damage transfer, low-HP execute or summon
            // sharing, shield steal, reflection, then the caps. Types TypeSputQiBuDongMing and 998
            // skip all of them.
            if (damageType == DamageType.TypeSputQiBuDongMing || damageType == 998)
            {
                return damage;
            }

            bool isNormalAtk = IsNormalAtk(damageType);

            // 技能伤害系数
            if (!isNormalAtk && damageType >= DamageType.TypeSkill)
            {
                //效果有效系数

                Fix64 totalPercent = UnitData.FinalSkillHurt;

                // Skill damage is scaled by FinalSkillHurt and truncated, e.g. 1000 × 0.8 gives
                // 800.
                damage = (damage * totalPercent).int_value;

                if (RefData.IsHero)
                {
                    damage = DoDamageCheck(fromUnit, damage, damageType, BattleCheckType.CK_PreHeroSkillHited);
                }

                damage = DoSkillShareDamage(damage, fromUnitId);
            }
            if (DamageType.NoResilient(damageType))
            {
                //调整伤害前

                damage = DoDamageBuff(fromUnit, damage, damageType, MethodTriggerType.PreHited);
            }

            BattleData.SetOther("RealDamageType", damageType);

            var fixV = UnitData.GetCustomBuffValue(this, 8);

            // Custom value 8 at 1 or more cancels the hit; between 0 and 1 it cuts that share.
            if (fixV >= Fix64.one)
            {
                damage = 0;
            }
            else if (fixV > Fix64.zero)
            {
                damage = (damage * (Fix64.one - fixV)).int_value;
            }

            //被攻击时的格挡概率

            Fix64 blockRe = UnitData.Block - fromUnit.UnitData.BreakBlock;

            if (blockRe > 0 && Random.Next(Fix64.one, 10000) < blockRe)
            {
                // E.g. attribute BlockReduce 0 and CommonConfig.BlockReduce 50 divide by 1.5, so
                // 1000 becomes 666.
                damage = (damage / (1 + UnitAttr.Get("BlockReduce") + CommonConfig.BlockReduce / Fix64.hundred)).int_value;
            }

            // 伤害转移 当自身有伤害转移buff时
            var shiftBuff = BuffComponent?.GetBuff(BuffType.ShiftDamage);

            // Damage transfer to the unit that gave this buff. It is skipped when that unit is
            // dead, when the hit is itself a transfer (TypeComputeDamage4), or when the type fails
            // DamageType.NoResilient. When the giver carries the same buff from this unit, the
            // pair is logged as a loop instead.
            if (shiftBuff != null && !shiftBuff.FromUnit.IsDie && DamageType.TypeComputeDamage4 != damageType && DamageType.NoResilient(damageType))
            {
                var fromShiftBuff = shiftBuff.FromUnit.BuffComponent?.GetBuff(BuffType.ShiftDamage);

                if (fromShiftBuff == null || fromShiftBuff.FromUnit != this)
                {
                    // 真正尝试转移伤害
                    if (shiftBuff.FromUnit == this)
                    {
                        Log.Error($"[{this.BattleField?.BattleType}-{this.BattleField?.BattleInfo?.Seed}-{SingleComponent<UnitHelper>.Instance.GetUnitTopName(UnitId)}]转移buff 给自身加了");
                    }
                    else
                    {
                        // DamagePercent percent is moved, limited by the giver's ShiftDamage
                        // ability pool for this buff id, which is drawn down. E.g. 1000 at 30
                        // percent is 300; a pool of 200 moves 200 and empties it, leaving 800
                        // here. When nothing can be moved, the buff is disposed.
                        var tV = damage * shiftBuff.DamagePercent / Fix64.hundred;

                        int curShiftV = tV.int_value;

                        Fix64 abV = shiftBuff.FromUnit.UnitData.Ability.GetAbilityValue(AbilityTag.ShiftDamage, (int)shiftBuff.Id);

                        if (abV < curShiftV)
                        {
                            if (abV <= Fix64.zero)
                            {
                                curShiftV = 0;
                            }
                            else
                            {
                                curShiftV = abV.int_value;

                                shiftBuff.FromUnit.UnitData.Ability.SetAbility(AbilityTag.ShiftDamage, (int)shiftBuff.Id, 0);
                            }
                        }
                        else
                        {
                            shiftBuff.FromUnit.UnitData.Ability.SetAbility(AbilityTag.ShiftDamage, (int)shiftBuff.Id, abV - curShiftV);
                        }

                        if (curShiftV > 0)
                        {
                            shiftBuff.FromUnit.OnDamage(curShiftV, Id, fromUnitId, DamageType.TypeComputeDamage4);

                            damage -= curShiftV;

                        }
                        else
                        {
                            shiftBuff.Dispose();
                        }

                        if (damage < 0)
                        {
                            damage = 0;
                        }

                        if (GlobalConstant.PrintBattleLog && fromUnit != null && fromUnit.UnitData != null)
                        {
                            //增加日志输出
                            BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(fromUnit.RefData.Id)} -> {SingleComponent<UnitHelper>.Instance.GetUnitFullName(this.RefData.Id)} 伤害转移: "
                                + $"(实际伤害 {damage}) 转移伤害 {curShiftV} 转移比例 {shiftBuff.DamagePercent.Format()}%)", IsEnemy);
                        }
                    }
                }
                else
                {
                    Log.Error($"[{this.BattleField?.BattleType}-{this.BattleField?.BattleInfo?.Seed}-{SingleComponent<UnitHelper>.Instance.GetUnitTopName(UnitId)}{SingleComponent<UnitHelper>.Instance.GetUnitTopName(fromShiftBuff.FromUnit.UnitId)}]循环转移伤害");
                }
            }

            if (fromUnit != null && !fromUnit.IsDie)
            {
                if (UnitData.IsMonster)
                {
                    // Non-boss monsters at or below the attacker's KillLowMonster fraction take
                    // 999999999, which the caps further down can still reduce.
                    if (!IsBoss && HpPercent <= fromUnit.UnitData.KillLowMonster)
                    {
                        damage = 999999999;
                    }
                }
            }
            else
            {
                // Reached when the attacker is dead. Summons with SummonShareEach spread part of
                // the hit across their team's summons. The share is damage × ability value; this
                // unit keeps damage − share + share / count and publishes share / count for the
                // others. E.g. 900 with ability 1 and 3 summons: this unit keeps 300 and each
                // other summon is sent 300.
                if (damage > 0 && damageType != 101 && DamageType.NoResilient(damageType))
                {
                    int summonNum = UnitData.TeamData.BattleData.SummonNum;

                    if (summonNum > 0 && UnitData.IsSummon)
                    {
                        if (summonNum > 1)
                        {
                            if (UnitData.Ability.CheckAbility(AbilityTag.SummonShareEach))
                            {
                                //召唤物均匀分担伤害
                                Fix64 tV = damage * UnitData.Ability.GetAbilityValue(AbilityTag.SummonShareEach);

                                int realDamageV = tV.int_value;

                                int tempV = (int)(realDamageV * 1f / summonNum);

                                damage = damage - realDamageV + tempV;

                                BattleField.MsgManager.Publish<int, long, long>(BattleMsg.SummonShareEach, tempV, Id, fromUnitId);
                            }
                        }
                    }
                }
            }



            if (fromUnit != null && !fromUnit.IsDie)
            {
                //触发完才能吸
                UnitData.Shield.StealShields(this, fromUnit);

                var stealShield = Fix64.zero;

                // The attacker's OnceShieldAdd grows by its buff value 622 on normal attacks, or
                // by 437 on skills.
                if (isNormalAtk)
                {
                    stealShield += fromUnit.UnitData.GetBuffValue(622);
                }
                else if (damageType >= DamageType.TypeSkill)
                {
                    stealShield += fromUnit.UnitData.GetBuffValue(437);
                }


                if (stealShield > 0)
                {
                    fromUnit.UnitData.BattleData.OnceShieldAdd += stealShield;
                }
            }

            if (fromUnit != null && !fromUnit.IsDie && DamageType.NoResilient(damageType))
            {
                var reflexBuff = fromUnit.BuffComponent?.GetBuff(BuffType.ReflexCurtain);

                // Reflection applies when the attacker carries a ReflexCurtain placed by this unit
                // and this unit has none from the attacker, which keeps two curtains from bouncing
                // damage between them.
                if (reflexBuff != null && reflexBuff.FromUnit != null && reflexBuff.FromUnit == this)
                {
                    var myReflexBuff = BuffComponent?.GetBuff(BuffType.ReflexCurtain);

                    if (myReflexBuff == null || myReflexBuff.FromUnit == null || myReflexBuff.FromUnit != fromUnit)
                    {
                        //过滤海盗王技能
                        bool ret = true;

                        if (damageType >= DamageType.TypeSkill)
                        {
                            if (BattleField.UnAvailableSkill(damageType))
                            {
                                ret = false;
                            }
                            else
                            {
                                var sD = BattleField.SkillRelease.Get(damageType);

                                var sCf = sD.Query<UnitSkillConfig>("Config");

                                if (sCf == null || sCf.MainID == 1600401)
                                {
                                    ret = false;
                                }
                            }
                        }

                        if (ret)
                        {
                            // The attacker takes damage × its buff value 445; for a guard
                            // attacker, its team's bottom unit takes it instead. This unit keeps
                            // damage × (1 − DamagePercent / 100). E.g. 1000 with 0.3 and 40
                            // reflects 300 and keeps 600.
                            var reDamageP = fromUnit.UnitData.GetBuffValue(445);

                            var truDamage = (damage * reDamageP).int_value;

                            var trueUnit = fromUnit;

                            //针对卫士分担
                            if (trueUnit.IsGuard)
                            {
                                var bottom = trueUnit.TeamData.GetBattleBottom();

                                if (bottom != null)
                                {
                                    trueUnit = bottom;
                                }
                            }

                            trueUnit.Damage(truDamage, isCrit, Id, damageType);

                            BattleField.MsgManager.Publish<SubUnit, SubUnit, string>(BattleMsg.BattleUnitCheck, this, trueUnit, "ReflexCurtain");

                            var trueDamage = (damage * (Fix64.one - reflexBuff.DamagePercent / Fix64.hundred)).int_value;

                            if (GlobalConstant.PrintBattleLog)
                            {
                                BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(fromUnit.UnitId)}]幕布反射: {truDamage} = {reDamageP.Format()} * {damage}" 
                                    + $"\n 伤害减免后实际伤害: {trueDamage} = (1 - {(reflexBuff.DamagePercent / Fix64.hundred).Format()}) * {damage}", IsEnemy);
                            }

                            damage = trueDamage;
                        }
                    }
                }
            }

            // 技能伤害血量上限
            if (!isNormalAtk && damageType >= DamageType.TypeSkill)
            {
                Fix64 maxHurtSkillP = UnitData.MaxSkillHurtHpPercent;

                // The caps apply only for fractions strictly between 0 and 1; e.g. 0.2 of 10000 HP
                // limits a skill hit to 2000.
                if (maxHurtSkillP > Fix64.zero && maxHurtSkillP < Fix64.one)
                {
                    Fix64 limitSkillV = MaxHp * maxHurtSkillP;

                    var finalMaxSkillV = limitSkillV.int_value;

                    if (damage > finalMaxSkillV)
                    {
                        damage = finalMaxSkillV;
                    }
                }
            }

            // 受击伤害血量上限
            Fix64 maxHurtP = UnitData.MaxHurtHpPercent;

            if (maxHurtP > Fix64.zero && maxHurtP < Fix64.one)
            {
                Fix64 limitV = MaxHp * maxHurtP;

                var finalMaxV = limitV.int_value;

                if (damage > finalMaxV)
                {
                    damage = finalMaxV;
                }
            }

            // 护盾时，伤害上限
            Fix64 shieldMaxP = UnitData.ShieldMaxHurtFromAtkPercent;

            // While this unit has shield and the attacker is alive, a hit is capped at the
            // attacker's BaseAttack × ShieldMaxHurtFromAtkPercent.
            if (fromUnit != null && !fromUnit.IsDie && LifeComponent.CurShield > 0 && shieldMaxP > Fix64.zero)
            {
                Fix64 limitV = fromUnit.UnitData.BaseAttack * shieldMaxP;

                var finalMaxV = limitV.int_value;

                if (damage > finalMaxV)
                {
                    damage = finalMaxV;
                }
            }

            // 受击基础攻击力上限
            Fix64 maxBaseAtkPer = UnitData.GetBuffValue(54);

            // Buff value 54 caps a hit at this unit's own BaseAttack × that value.
            if (maxBaseAtkPer > Fix64.zero)
            {
                Fix64 limitV = UnitData.BaseAttack * maxBaseAtkPer;

                var finalMaxV = limitV.int_value;

                if (damage > finalMaxV)
                {
                    damage = finalMaxV;
                }
            }

            return damage;
        }

        /// <summary>
        /// Lets the giver of this SkillShareDamage buff take part of a skill hit; returns the part
        /// this unit keeps. Percents are on a 100 scale: ShareSingle (default DamagePercent) and
        /// SelfSingle (default 100 minus the share). They switch to the Multi keys when more than
        /// one hero on the team holds the same buff from the same giver. E.g. 1000 with share 40,
        /// self 60 and receiver scale 50 sends 200 and keeps 600; the two parts need not add up to
        /// the original.
        /// </summary>
        private int DoSkillShareDamage(int damage, long fromUnitId)
        {
            if (damage <= 0)
            {
                return damage;
            }

            var shareBuff = BuffComponent?.GetBuff(BuffType.SkillShareDamage);

            if (shareBuff == null)
            {
                return damage;
            }

            var shareUnit = shareBuff.FromUnit;

            //排除已死亡的分担者，避免技能伤害被分担回去
            if (shareUnit == null || shareUnit == this || shareUnit.IsDie || shareUnit.UnitData == null)
            {
                return damage;
            }

            Fix64 now = (Fix64)BattleField.FrameTimer.FixedTime;

            string cdKey = $"SkillShareCD_{shareBuff.Id}";

            Fix64 triggerInteval = shareBuff.Other.QueryFix64("TriggerInteval");

            if (triggerInteval == Fix64.zero && shareBuff.Config.TriggerInteval > Fix64.zero)
            {
                triggerInteval = shareBuff.Config.TriggerInteval;
            }

            Fix64 nextTriggerTime = shareUnit.BattleData.QueryFix64(cdKey);

            // A share is skipped only while the stored next time lies ahead of now by no more than
            // one interval.
            if (triggerInteval > Fix64.zero && now < nextTriggerTime && nextTriggerTime - now <= triggerInteval)
            {
                return damage;
            }

            int sameReceiverCount = 0;

            var teamHeros = this.TeamData?.GetBattleHeros(false);

            if (teamHeros != null)
            {
                for (int i = 0; i < teamHeros.Count; i++)
                {
                    var teamHero = BattleField.GetUnit(teamHeros[i], false);

                    if (teamHero == null || teamHero == shareUnit || teamHero.IsDie)
                    {
                        continue;
                    }

                    var teamHeroShareBuff = teamHero.BuffComponent?.GetBuff(shareBuff.Id);

                    if (teamHeroShareBuff != null && teamHeroShareBuff.FromUnit == shareUnit)
                    {
                        sameReceiverCount++;
                    }
                }

                teamHeros.Dispose();
            }

            Fix64 shareSingle = shareBuff.Other.ContainsKey("ShareSingle")
                ? shareBuff.Other.QueryFix64("ShareSingle")
                : shareBuff.DamagePercent;

            Fix64 selfSingle = shareBuff.Other.ContainsKey("SelfSingle")
                ? shareBuff.Other.QueryFix64("SelfSingle")
                : Fix64.hundred - shareSingle;

            if (sameReceiverCount > 1)
            {
                if (shareBuff.Other.ContainsKey("ShareMulti"))
                {
                    shareSingle = shareBuff.Other.QueryFix64("ShareMulti");
                }

                selfSingle = shareBuff.Other.ContainsKey("SelfMulti")
                    ? shareBuff.Other.QueryFix64("SelfMulti")
                    : Fix64.hundred - shareSingle;
            }

            if (shareSingle <= Fix64.zero)
            {
                return damage;
            }

            Fix64 receiverScale = GetSkillShareDamageScale(shareBuff, shareUnit);

            int sharedDamage = (damage * shareSingle / Fix64.hundred).int_value;
            int actualSharedDamage = (sharedDamage * receiverScale / Fix64.hundred).int_value;
            int remainedDamage = (damage * selfSingle / Fix64.hundred).int_value;

            if (remainedDamage < 0)
            {
                remainedDamage = 0;
            }

            // The cooldown starts whenever a share is computed, even if the scaled part rounds
            // down to 0.
            if (triggerInteval > Fix64.zero)
            {
                shareUnit.BattleData.SetOther(cdKey, now + triggerInteval);
            }

            if (actualSharedDamage > 0)
            {
                shareUnit.OnDamage(actualSharedDamage, Id, fromUnitId, DamageType.TypeComputeDamage4);
            }

            if (GlobalConstant.PrintBattleLog)
            {
                // 增加日志输出
                BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(RefData.Id)} 技能伤害代为承受 -> {SingleComponent<UnitHelper>.Instance.GetUnitFullName(shareUnit.RefData.Id)}: "
                    + $"原伤害 {damage} 自身承受 {remainedDamage}({selfSingle.Format()}%) 代为承受 {actualSharedDamage}({shareSingle.Format()}% x {receiverScale.Format()}%) 持有者 {sameReceiverCount}", IsEnemy);
            }

            return remainedDamage;
        }

        /// <summary>
        /// Percent of its share that the giver takes: 100 unless ShareScale is set. When LowHpLine
        /// is set, ShareScale applies only while the giver's HP is strictly below that line.
        /// </summary>
        private static Fix64 GetSkillShareDamageScale(BuffData shareBuff, SubUnit receiver)
        {
            if (shareBuff.Other.ContainsKey("LowHpLine"))
            {
                if (receiver.LifeComponent == null || !SkillHelper.IsStrictlyBelowHpPercent(receiver.LifeComponent.HpPercent, shareBuff.Other.QueryFix64("LowHpLine")))
                {
                    return Fix64.hundred;
                }
            }

            if (!shareBuff.Other.ContainsKey("ShareScale"))
            {
                return Fix64.hundred;
            }

            return shareBuff.Other.QueryFix64("ShareScale");
        }

        /// <summary>
        /// Deducts through LifeComponent.DoDamage and returns the amount it reports; the battle log
        /// labels the hit by type.
        /// </summary>
        private int DoDamage3(SubUnit fromUnit, int damage, int attr, bool isCrit, long damageType, BattleAnalyticsEvent analytics = null)
        {
            int realDamage = 0;

            LifeComponent.DoDamage(damage, out realDamage, false, fromUnit, damageType, isCrit, analytics);

            if (GlobalConstant.PrintBattleLog)
            {
                string str = IsNormalAtk(damageType) ? "普攻 | " : damageType switch
                {
                    1 => "其它 | ",
                    11 => "溅射 | ",
                    50 => "Buff | ",
                    100 => "反弹 | ",
                    101 => "分担 | ",
                    102 => "转移 | ",
                    998 => "真伤 | ",
                    _ => "技能 | ",
                };

                BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(fromUnit.RefData.Id)} -> " +
                   $"[{str}{((UnitAttr)attr)}-{damageType}] {SingleComponent<UnitHelper>.Instance.GetUnitFullName(RefData.Id)} " +
                   $"[{damage}] {(isCrit ? "暴击" : "")}, 伤害{realDamage}, " +
                   $"血量{Hp}/{MaxHp}", IsEnemy ? 2 : 1);

                //增加日志输出
                BattleField.BattleInfo.AddLog($"\n{"<color=#4B4A46FF>"}[{fromUnit.Id} -> {Id}]</color>", IsEnemy ? 2 : 1, logShow: true);
            }

            return realDamage;
        }

        /// <summary>
        /// Bookkeeping after HP loss: damage statistics, crit triggers, life steal, resilient
        /// return damage, normal-attack and skill follow-ups, and a random extra hit. damage is the
        /// amount before LifeComponent and resDamage the amount it removed. Statistics, life steal
        /// and skill return damage use resDamage; normal-attack return damage uses damage.
        /// </summary>
        private void AfterDamage(
            SubUnit fromUnit,
            int damage,
            int resDamage,
            long damageType,
            bool isCrit,
            int attr,
            int random = 0,
            BattleAnalyticsEvent analytics = null)
        {
            if (fromUnit == null || fromUnit.UnitData == null)
            {
                return;
            }

            if (fromUnit.UnitData.IsRealLand)
            {
                SingleComponent<BuffHelper>.Instance.ClearBuff(BattleField, this.Id, CommonConfig.RB_GroundAtked);
            }

            bool isNormalAtk = IsNormalAtk(damageType);

            DamageCount(
                fromUnit,
                resDamage,
                0,
                GetSkillKind(damageType),
                analytics);

            long trueId = fromUnit.Id;

            var castle = fromUnit.Castle;

            if (isCrit)
            {
                Fix64 criSizeV = fromUnit.UnitData.GetBuffValue(400); // 4次暴击必须效果

                int criSize = criSizeV.int_value;

                // The CritCount buffs are removed once the guaranteed-crit count in buff value 400
                // is spent.
                if (criSize <= 0)
                {
                    // 移除暴击的buff
                    fromUnit.BuffComponent?.RemoveBuffByType(BuffType.CritCount);
                }

                BattleField.MsgManager.Publish<SubUnit, SubUnit, int>(BattleMsg.Crit, fromUnit, this, damage);

                SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, trueId, Id, MethodTriggerType.Crit, resDamage);

                if (castle != null)
                {
                    castle.BuffComponent?.ReleaseBuff(MethodTriggerType.Crit, this, resDamage);
                }

                // Crited buffs fire on this unit only when CritedTriggerContract allows it for
                // this result.
                if (CritedTriggerContract.ShouldDispatch(isCrit, resDamage))
                {
                    BuffComponent?.ReleaseBuff(MethodTriggerType.Crited, fromUnit, resDamage);
                }
            }
            else
            {
                SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, trueId, Id, MethodTriggerType.NoCrit, resDamage);
            }

            // 生命偷取
            Fix64 stealPercent = fromUnit.UnitData.LifeSteal;

            var ltBuff = fromUnit.BuffComponent?.GetBuff(BuffType.LifeStealHola);

            if (ltBuff != null && ltBuff.FromUnit != null && !ltBuff.FromUnit.IsDie)
            {
                var dis = ltBuff.FromUnit.Position - Position;

                // The LifeStealHola bonus, buff value 348, counts only when the buff's giver is
                // alive and within the buff's Area of this unit.
                if (dis.magnitude2 <= ltBuff.Area)
                {
                    stealPercent += fromUnit.UnitData.GetBuffValue(348);
                }
            }

            if (stealPercent > Fix64.zero)
            {
                // E.g. 0.15 × 800 removed heals 120, with the percent capped at
                // CommonConfig.MaxLifeSteal.
                stealPercent = Fix64.Min(stealPercent, CommonConfig.MaxLifeSteal);

                Fix64 curV = stealPercent * resDamage;

                int value = curV.int_value;

                int skillkind = GetSkillKind(damageType);


                int realV = fromUnit.LifeComponent?.DoCure(
                    value,
                    fromUnit,
                    "Steal",
                    false,
                    skillkind,
                    damageType,
                    null,
                    analytics) ?? 0;

                if (GlobalConstant.PrintBattleLog)
                {
                    BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(fromUnit.RefData.Id)} 生命偷取 [{stealPercent.ToPercent()}]: [{value}] 实际|{realV}", IsEnemy);
                }
            }

            Fix64 resilient = Fix64.zero;

            // Resilient return damage builds up only for damage types where NoResilient holds.
            if (DamageType.NoResilient(damageType))
            {
                resilient = UnitData.Resilient;

                Fix64 extShield = UnitData.GetBuffValue(464); // 护盾附加抗性

                if (LifeComponent.CurShield > 0 && extShield > Fix64.zero)
                {
                    resilient += extShield;
                }

                if (isNormalAtk)
                {
                    if (fromUnit.UnitData.AtkType == AtkType.Physics)
                    {
                        resilient += UnitData.GetBuffValue(471); // 物理普防
                    }
                    else
                    {
                        resilient += UnitData.GetBuffValue(472); // 法术普防
                    }

                    resilient += UnitData.GetBuffValue(473); // 普防
                }

                // 召唤物抗性
                if (fromUnit.UnitData.IsSummon)
                {
                    resilient += UnitData.GetBuffValue(362);
                }
            }

            // 关于普攻、技能的特殊处理
            if (isNormalAtk)
            {
                var randRate = fromUnit.UnitData.Ability.GetAbilityValue(AbilityTag.HitSlow);

                var rand = randRate.int_value;

                if (rand > 0 && Random.Next(Fix64.one, 10000) < rand)
                {
                    SingleComponent<BuffHelper>.Instance.AddBuff(SingleComponent<BuffHelper>.Instance.HitSlow, this, fromUnit, false);
                }

                // Feeds SameTargetDamage in GetDamagePercentAddition on the next normal hit.
                fromUnit.UnitData.LastAttackIID = Id;

                // 连击次数刷新技能

                if (fromUnit.UnitData.AtkRefreshCD > 0)
                {
                    var skillComp = fromUnit.SkillComponent;

                    if (skillComp != null && skillComp.ExistActive)
                    {
                        var skill = skillComp.MainSkill;

                        if (skill.CDPercent < 1)
                        {
                            // A roll below AtkRefreshCD resets the main skill when its cooldown is
                            // not yet complete.
                            if (Random.Next(Fix64.one, 10000) < fromUnit.UnitData.AtkRefreshCD)
                            {
                                skill.ResetTime(skill.CoolTime.flt_value);
                            }
                        }
                    }
                }

                // 飞溅方法，针对普攻
                if (fromUnit.UnitData.HitSputDamage > 0)
                {
                    DoHitSput(fromUnit);
                }

                DoResilientDamage(resilient, fromUnit, damage, isCrit);
            }
            else if (damageType >= DamageType.TypeSkill)
            {
                BattleField.MsgManager.Publish<SubUnit, SubUnit, long>(BattleMsg.SkillHited, fromUnit, this, damageType);

                fromUnit.SkillComponent?.OnTriggerSkill(RefTriggerType.SkillDamage, damageType, this, (data) =>
                {
                    data.SetInt("CauseSkillDamage", resDamage);
                });
                DoResilientDamage(resilient, fromUnit, resDamage, isCrit);
            }

            // 普攻或溅射时的附加伤害
            if (isNormalAtk || damageType == 11)
            {
                // Normal and splash (type 11) hits add a TypeDamage hit of buff value 626; Damage
                // ignores it when that value is 0 or less.
                Fix64 randDamageValue = fromUnit.UnitData.GetBuffValue(626);

                Damage(randDamageValue.int_value, false, fromUnit.Id, DamageType.TypeDamage);
            }
        }

        // 形状兵飞溅伤害
        private void DoHitSput(SubUnit fromUnit)
        {
            // 获得友方单位
            LongArray targetIds = BattleField.BattleUnit.GetUnitBySkillSite(fromUnit.UnitData.EnemyCamp, fromUnit.UnitData.SkillSite, fromUnit);

            // Splash after a normal hit on this unit, dealt by fromUnit to units of its enemy camp
            // within range, up to HitSputCount targets (all of them when 0). Guards are skipped
            // while their team has a bottom unit. When this unit is a guard, hits go to the
            // castle-sorted team list instead, and later guards are skipped. Each splash hit rolls
            // crit and uses HitSputDamage as its attack percent.
            SubUnit thisUnit = fromUnit;

            int hitSputCount = fromUnit.UnitAttr.GetInt("HitSputCount");

            if (hitSputCount == 0)
            {
                hitSputCount = targetIds.Length;
            }

            Fix64 totalArea = Fix64.Max(fromUnit.UnitData.HitSputArea, fromUnit.UnitData.AtkArea);

            bool isOver = false;

            for (int i = 0; i < targetIds.Length; i++)
            {
                var target = BattleField.GetUnit(targetIds[i]);

                if (target == null)
                {
                    continue;
                }

                if (target.IsGuard && target.TeamData.ExistBattleBottom())
                {
                    continue;
                }

                if (isOver && target.IsGuard && target.Castle != null)
                {
                    continue;
                }

                // This unit itself is kept only when it is a guard. Other targets must be alive,
                // selectable, in front of a melee attacker, and within body width + 0.3 + area.
                if (target == this)
                {
                    if (!target.IsGuard)
                    {
                        continue;
                    }
                }
                else
                {
                    if (target.IsDie || target.CantSelected)
                    {
                        continue;
                    }

                    if (fromUnit.UnitData.IsClose)
                    {
                        bool rV = fromUnit.Forward < 0 ? target.Position.x <= fromUnit.Position.x : target.Position.x >= fromUnit.Position.x;

                        if (!rV)
                        {
                            continue;
                        }
                    }

                    Fix64 secWidth = target.RefData.BodyWidth + 0.3f;

                    Fix64 calDist = thisUnit.GetCalDist(target, ref secWidth);

                    if (calDist > secWidth + totalArea)
                    {
                        continue;
                    }
                }

                if (IsGuard)
                {
                    isOver = true;

                    var targetIds1 = LongArray.Create(6);

                    SingleComponent<SkillHelper>.Instance.GetCastleSort(targetIds1, fromUnit, this.TeamData.TeamList, null, null, 99);

                    for (int j = 0; j < targetIds1.Count; j++)
                    {
                        var target1 = BattleField.GetUnit(targetIds1[j]);

                        if (target1 != null && target1 != this && !target1.CantSelected)
                        {
                            bool isCrit1 = thisUnit.GetIsCrit(target1.Id, DamageType.TypeConstantNormal);

                            target1.Damage(thisUnit.GetDamage(target1.Id, thisUnit.UnitData.HitSputDamage, isCrit1, DamageType.TypeConstantNormal), isCrit1, thisUnit.Id, DamageType.TypeConstantNormal);

                            hitSputCount -= 1;

                            if (hitSputCount <= 0)
                            {
                                break;
                            }
                        }
                    }

                    targetIds1.Dispose();
                }
                else
                {
                    bool isCrit = thisUnit.GetIsCrit(target.Id, DamageType.TypeConstantNormal);

                    target.Damage(thisUnit.GetDamage(target.Id, thisUnit.UnitData.HitSputDamage, isCrit, DamageType.TypeConstantNormal), isCrit, thisUnit.Id, DamageType.TypeConstantNormal);

                    hitSputCount -= 1;
                }

                if (hitSputCount <= 0)
                {
                    break;
                }
            }

            targetIds.Dispose();

            targetIds = null;
        }

        // 执行反伤计算
        private void DoResilientDamage(Fix64 resilient, SubUnit fromUnit, int resDamage, bool isCrit)
        {
            // Returns resDamage × resilient, truncated, to the attacker as type 100; e.g. 1000 ×
            // 0.2 gives 200. When the attacker is a guard, the hit goes to its team's bottom unit
            // if there is one.
            if (resilient > Fix64.zero)
            {
                SubUnit trueUnit = fromUnit;

                // 针对卫士分担
                if (trueUnit.IsGuard)
                {
                    var bottom = trueUnit.TeamData.GetBattleBottom();

                    if (bottom != null)
                    {
                        trueUnit = bottom;
                    }
                }

                trueUnit.Damage((resDamage * resilient).int_value, isCrit, Id, 100);
            }
        }

        /// <summary>
        /// Adds one unselectable hold; each call needs a matching ReleaseCanSelect.
        /// </summary>
        public void AddCanSelect()
        {
            CantSelectedCount += 1;
        }

        /// <summary>
        /// The default −1 removes one hold. The count is not clamped, so releases must match adds.
        /// </summary>
        public void ReleaseCanSelect(int count = -1)
        {
            CantSelectedCount += count;
        }

        /// <summary>
        /// Acts only when the unit is alive by IsDie but its HP is at or below 0. Dying buffs and
        /// OnDying may restore HP, so HP is checked again after each. If it is still 0, the
        /// killer's KillSputDamage splashes units within distance 2, Kill triggers fire on the
        /// killer and on this unit's own castle, and Dead runs with the killer's id.
        /// </summary>
        public virtual void Dying(int damage, bool isCrit = false, SubUnit fromUnit = null, int attr = 0)
        {
            if (IsDie)
            {
                return;
            }

            var life = LifeComponent;

            if (life != null && life.CurHp <= 0)
            {
                // 血量为0时，触发特殊处理
                BuffComponent?.ReleaseBuff(MethodTriggerType.Dying, fromUnit, damage);

                if (life.CurHp <= 0)
                {
                    OnDying?.Invoke();
                }

                if (life.CurHp <= 0)
                {
                    // 形状兵死亡飞溅

                    if (fromUnit != null && fromUnit.UnitData != null && fromUnit.UnitAttr.Get("KillSputDamage") > 0)
                    {
                        LongArray targets = BattleField.BattleUnit.GetUnitBySkillSite(fromUnit.UnitData.EnemyCamp, fromUnit.UnitData.SkillSite, fromUnit);

                        SubUnit tempFrom = fromUnit;

                        for (int y = 0; y < targets.Length; y++)
                        {
                            var temp = BattleField.GetUnit(targets[y]);

                            if (temp != null && !temp.IsDie && temp != this && !temp.CantSelected)
                            {
                                //友方护卫特殊处理

                                if (temp.IsGuard)
                                {
                                    if (temp.TeamData.ExistBattleBottom())
                                    {
                                        continue;
                                    }
                                }

                                Fix64 distance = (temp.Position - this.Position).magnitude2;

                                if (fromUnit.UnitAttr.Get("KillSputDamage") > 0 && distance <= 2)
                                {
                                    isCrit = tempFrom.GetIsCrit(temp.Id, DamageType.TypeConstantNormal);

                                    int damg = temp.Damage(tempFrom.GetDamage(temp.Id, tempFrom.UnitAttr.Get("KillSputDamage"), isCrit, DamageType.TypeConstantNormal), isCrit, tempFrom.Id, 11);
                                }
                            }
                        }

                        targets.Dispose();

                        targets = null;
                    }

                    if (fromUnit != null)
                    {
                        BattleField.MsgManager.Publish<SubUnit, SubUnit, string>(BattleMsg.BattleUnitCheck, fromUnit, this, BattleCheckType.CK_Kill);

                        fromUnit.BuffComponent?.ReleaseBuff(MethodTriggerType.Kill, this, damage);
                    }

                    var heroCastle = Castle;

                    if (heroCastle != null)
                    {
                        heroCastle.BuffComponent?.ReleaseBuff(MethodTriggerType.Kill, this, damage);
                    }

                    Dead(fromUnit?.Id ?? 0);
                }
            }
        }

        /// <summary>
        /// Records damage (type 0), damage taken (type 1, no analytics) or healing (type 2). The
        /// source is credited to its root: a mutiny source's UnitId, a summon's master (UnitId if a
        /// monster, else Id), a monster's UnitId, a part's parent, or its own Id. Excluded are zero
        /// values, missing sources, non-damage types while logging is off, self damage,
        /// NoRecordDamage targets and unresolved owners. A zero heal with logging on still commits.
        /// </summary>
        public void DamageCount(
            SubUnit fromUnit,
            int value,
            int type,
            int skillKind = 0,
            BattleAnalyticsEvent analytics = null,
            long sourceReleaseId = -1,
            BuffData sourceBuff = null,
            string analyticsCureType = null)
        {
            var analyticsManager = type == 1 ? null : BattleField.BattleInfo.Analytics;

            if (analyticsManager != null && analytics == null)
            {
                analytics = analyticsManager.Begin(fromUnit, this, sourceReleaseId, sourceBuff);
            }

            if (analytics != null)
            {
                analytics.eventType = type == 2 ? "heal" : "damage";
                analytics.skillKind = skillKind;
                if (analyticsCureType != null)
                {
                    analytics.cureType = analyticsCureType;
                }
            }

            if ((fromUnit?.UnitData == null) || (value <= 0) || (!BattleField.EnableLog && (type != 0)))
            {
                bool commitHeal = (value == 0) && (type == 2) && (fromUnit?.UnitData != null) && BattleField.EnableLog && !RefData.Other.QueryBoolean("NoRecordDamage", false);

                if (commitHeal)
                {
                    if (analyticsManager != null)
                    {
                        analyticsManager.Commit(
                            analytics,
                            fromUnit,
                            fromUnit.GetDamageCountSourceId(),
                            0,
                            type);
                        return;
                    }
                }
                else
                {
                    analyticsManager?.Exclude(
                        analytics,
                        value <= 0 ? "zero_effect" : "missing_source_or_disabled");
                }

                return;
            }

            if ((fromUnit == this) && (type == 0))
            {
                analyticsManager?.Exclude(
                    analytics,
                    "self_damage");

                return;
            }

            // 不显示目标损失血量统计
            if (RefData.Other.QueryBoolean("NoRecordDamage", false))
            {
                analyticsManager?.Exclude(
                    analytics,
                    "target_no_record_damage");

                return;
            }

            var rootUnitId = fromUnit.Id;

            // 伤害来源策反id
            if (fromUnit.UnitData.BattleCamp != fromUnit.UnitData.RealCamp)
            {
                var temp = BattleField.GetUnit(fromUnit.UnitData.MutinyID);

                if (temp != null && temp.UnitData.IsMonster)
                {
                    rootUnitId = temp.UnitId;
                }
                else
                {
                    rootUnitId = temp?.UnitId ?? 0;
                }

                // Mutinied sources also add the value to MutinyDamage.
                fromUnit.UnitData.MutinyDamage += value;
            }
            // 伤害是召唤物的属性值
            else if (fromUnit.UnitData.IsSummon && fromUnit.UnitData.MasterID > 0)
            {
                var temp = BattleField.GetUnit(fromUnit.UnitData.MasterID);
                // 召唤物对应的是怪物
                if (temp != null && temp.UnitData.IsMonster)
                {
                    rootUnitId = temp.UnitId;
                }
                else
                {
                    rootUnitId = temp == null ? 0 : temp.Id;
                }
            }
            else if (fromUnit.UnitData.IsMonster)
            {
                rootUnitId = fromUnit.UnitData.UnitId;
            }
            else if (fromUnit is PartUnit)
            {
                var pUnit = fromUnit as PartUnit;

                if (pUnit.ParentID > 0)
                {
                    rootUnitId = pUnit.ParentID;
                }
            }

            if (rootUnitId > 0)
            {
                analyticsManager?.Commit(
                    analytics,
                    fromUnit,
                    rootUnitId,
                    value,
                    type);

                // 全局消息
                BattleField.MsgManager.Publish<long, long, int, int>(BattleMsg.DamageCount, Id, rootUnitId, value, type);

                // 目标受到的伤害
                if (type == 0)
                {
                    // Each credited damage also records a type 1 entry on this unit as damage it
                    // took.
                    DamageCount(this, value, 1, skillKind);
                }
            }
            else
            {
                analyticsManager?.Exclude(
                    analytics,
                    "unresolved_owner");
            }
        }

        /// <summary>
        /// Same root rule as DamageCount, used for the zero-heal commit: mutiny source, master,
        /// monster UnitId, part parent, or its own Id. Returns 0 when there is no data.
        /// </summary>
        public long GetDamageCountSourceId()
        {
            if (UnitData == null)
            {
                return 0;
            }

            if (UnitData.BattleCamp != UnitData.RealCamp)
            {
                return BattleField.GetUnit(UnitData.MutinyID, false)?.UnitId ?? 0;
            }

            if (UnitData.IsSummon && UnitData.MasterID > 0)
            {
                var master = BattleField.GetUnit(UnitData.MasterID, false);

                return master?.UnitData.IsMonster == true
                    ? master.UnitId
                    : master?.Id ?? 0;
            }

            if (UnitData.IsMonster)
            {
                return UnitId;
            }

            return this is PartUnit part && part.ParentID > 0
                ? part.ParentID
                : Id;
        }

        public void ShowEarly(int hpP, int skillP, bool isEnemy)
        {
        }

        #endregion
    }
}

/*
 * Runs a unit's normal attack on the battle frame tick. Each BattleFrameUpdate advances the
 * PassTime timer, asks the field's FightComponent for a target and checks range; once PassTime
 * reaches AtkSpeed it resets the timer and calls DoAttack. DoAttack fires triggers and buffs,
 * applies the interrupt, extra-attack and one-shot skill flags stored in BattleData, then builds a
 * bout action picked by attack type and runs it at once or after the attack animation delay.
 * Multi-target variants walk FightComponent's fight-info list and release it after their loop.
 * PassTime, WaitAttack, m_BeforeAtk and m_TargetId carry state between ticks and attacks.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [HideInHierarchy]
    public partial class AttackComponent : BattleComponent
    {
        /// <summary>
        /// 经过的时间（p）
        /// </summary>
        public Fix64 PassTime;
        /// <summary>
        /// Ready once PassTime has reached AtkSpeed; both are in the same units. For example, with
        /// AtkSpeed 1.0 and a timer reset to zero, five ticks of 0.2 are needed.
        /// </summary>
        public bool CanAttack { get { return PassTime >= AtkSpeed; } }
        /// <summary>
        /// Read from UnitData on every access, so a change to attack speed takes effect on the next
        /// check without any refresh call.
        /// </summary>
        private Fix64 AtkSpeed { get { return m_Unit.UnitData.AtkSpeed; } }
        /// <summary>
        /// Also read live from UnitData; CanAttackTarget, DoMeleeAttack and the ranged and magic
        /// paths all measure against this value.
        /// </summary>
        private Fix64 AtkArea { get { return m_Unit.UnitData.AtkArea; } }
        /// <summary>
        /// When this is true at the same time as CanAttack, the tick skips retargeting and the
        /// range check and attacks the enemy id FightComponent currently holds. It is cleared on
        /// every attack.
        /// </summary>
        public bool WaitAttack;
        private SubUnit m_Unit;
        /// <summary>
        /// Holds the length of the Attack animation. UpdateAtkAnimTime falls back to one when the
        /// clip reports no positive length.
        /// </summary>
        private Fix64 m_AtkAnimTime;
        /// <summary>
        /// Enemy id read from FightComponent just before an attack. DoAttack's triggers and buffs
        /// and CheckDirection use it, and it is reset to 0 on dispose.
        /// </summary>
        private long m_TargetId;
        public long TargetId { get { return m_TargetId; } }
        /// <summary>
        /// Guards the BeforeAtkReady trigger so it fires once per ready period. It is cleared after
        /// an attack and when no enemy id is found.
        /// </summary>
        private bool m_BeforeAtk;

        /// <summary>
        /// Starting PassTime at one lets a unit with AtkSpeed up to 1.2 be ready on its first tick,
        /// because the tick adds 0.2 before checking.
        /// </summary>
        protected override void OnAwake()
        {
            // The parent's Unit is cast to SubUnit, and the component registers itself on it as
            // AtkComponent so other code can reach this attack state.
            m_Unit = GetParent<BasicUnit>().Unit as SubUnit;
            m_Unit.AtkComponent = this;
            UpdateAtkAnimTime();
            PassTime = Fix64._one;
            WaitAttack = false;
            m_BeforeAtk = false;
            // For the Plunder battle type no tick handler is attached, so this component's attack
            // loop never runs on its own there.
            if (m_Unit.BattleType != Battle.EBattleType.Plunder)
            {
                m_Unit.BattleField.FrameTimer.BattleFrameUpdate += OnBattleUpdate;
            }
        }

        /// <summary>
        /// The unsubscribe uses the same battle-type test as OnAwake, so the handler is removed
        /// exactly when it was added.
        /// </summary>
        protected override void OnDisposed()
        {
            if (m_Unit.BattleType != Battle.EBattleType.Plunder)
            {
                m_Unit.BattleField.FrameTimer.BattleFrameUpdate -= OnBattleUpdate;
            }
            base.OnDisposed();
            // Clears the back reference before dropping m_Unit. Delayed callbacks already
            // scheduled test m_Unit for null and bail out.
            m_Unit.AtkComponent = null;
            m_Unit = null;
            m_TargetId = 0;
        }

        private void OnBattleUpdate()
        {
            OnBattleUpdateCore();
        }

        /// <summary>
        /// The order is: field and unit checks, then the timer advance, then the checks that still
        /// let the timer run, then targeting and range, then the attack. Moving the timer step
        /// below the later returns would stop units from charging while they are blocked.
        /// </summary>
        private void OnBattleUpdateCore()
        {
            // Outside battle, the timer does not advance at all.
            if (!m_Unit.BattleField.InBattle)
            {
                return;
            }

            // A disposed UnitData or CantAttack also freezes the timer, unlike IsUnAbleAttack
            // below.
            if (m_Unit.UnitData.IsDisposed || m_Unit.CantAttack)
            {
                return;
            }

            // A negative timer is snapped to two ticks short of ready, with no advance on this
            // tick. For example, AtkSpeed 1.5 gives 1.1, then 1.3, then 1.5, which is ready.
            if (PassTime < Fix64.zero)
            {
                PassTime = AtkSpeed - 0.4f;
            }
            else
            {
                // The timer moves in fixed 0.2 steps and keeps growing past AtkSpeed until an
                // attack sets it back to zero.
                PassTime += 0.2f;
            }

            // The timer has already advanced here, so a unit that IsUnAbleAttack keeps charging
            // and can attack as soon as the flag clears.
            if (m_Unit.IsUnAbleAttack)
            {
                return;
            }

            // Castle units skip targeting entirely until the timer is ready. Other units go on to
            // target and face their enemy on every tick.
            if (m_Unit.UnitData.IsCastleUnit && !CanAttack)
            {
                return;
            }

            // Movable units whose position plus FullBodyWidth lies outside the battle field do not
            // target or attack.
            if (m_Unit.UnitData.IsCanMoveUnit && m_Unit.BattleField.OutBattleField(m_Unit.Position, m_Unit.FullBodyWidth))
            {
                return;
            }

            // Only the combination of ready and WaitAttack bypasses the target lookup and range
            // check below.
            bool canKeep = CanAttack && WaitAttack;
            if (!canKeep)
            {
                // BeforeAtkReady is given the unit stored by the previous attack, not the one
                // about to be chosen. The id may be 0 before the first attack.
                if (!m_BeforeAtk && CanAttack)
                {
                    m_BeforeAtk = true;
                    m_Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.BeforeAtkReady, BattleField.GetUnit(m_TargetId));
                }

                SubUnit target = null;
                // The target is refreshed before it is read. An id of 0 or less means no enemy,
                // which resets m_BeforeAtk so the ready trigger can fire again once an enemy
                // appears.
                BattleField.FightComponent.UpdateSelfTarget(m_Unit);
                long targetId = BattleField.FightComponent.GetEnemyUnitId(m_Unit.Id);
                if (targetId > 0)
                {
                    target = BattleField.GetUnit(targetId);
                    canKeep = CanAttackTarget(target);
                }
                else
                {
                    m_BeforeAtk = false;
                }

                // Without a valid target in range the tick ends here. With one, execution falls
                // through even when the timer is not ready, so the unit still turns to face it.
                if (!canKeep)
                {
                    return;
                }
            }

            // The id is read again rather than reusing targetId, so the WaitAttack path, which
            // skipped the lookup, also stores a current target.
            m_TargetId = BattleField.FightComponent.GetEnemyUnitId(m_Unit.Id);
            CheckDirection();
            if (CanAttack)
            {
                WaitAttack = false;
                m_BeforeAtk = false;
                // If the unit is already in the Attack state, the flags are cleared but PassTime
                // is not reset, so CanAttack stays true and the attack is retried on the next
                // tick.
                BattleField.FightComponent.UpdateCurAttack(m_Unit);
                if (m_Unit.UnitState == UnitState.Attack)
                {
                    return;
                }
                PassTime = Fix64.zero;
                DoAttack();
            }
        }

        /// <summary>
        /// Checks only the horizontal distance against a range built from AtkArea, castle bonuses
        /// and the target's body width, plus a vertical limit for close units.
        /// </summary>
        private bool CanAttackTarget(SubUnit target)
        {
            if (target == null || target.IsDie || target.CantSelected)
            {
                return false;
            }

            // A castle unit on a field with IgnoreDistance can hit any selectable, living target,
            // whatever its position.
            bool ignore = m_Unit.UnitData.IsCastleUnit && BattleField.IgnoreDistance;
            if (ignore)
            {
                return true;
            }

            // A target flagged IsCastleTarget is measured through its Castle when it has one, so
            // range and castle bonuses apply to the castle instead.
            if (target.UnitData.IsCastleTarget)
            {
                var castle = target.Castle;
                if (castle != null)
                {
                    target = castle;
                }
            }

            Fix64 px = m_Unit.Position.x;
            Fix64 ex = target.Position.x;
            Fix64 atkArea = AtkArea;

            if (target.IsCastle)
            {
                // Against a castle, close units add the absolute value of their current display
                // width to the range; a zero width adds nothing.
                if (m_Unit.RefData.IsClose)
                {
                    m_Unit.GetMapLimit(!target.IsRight, true, m_Unit.UnitData.Site == 1);
                    Fix64 width = m_Unit.UnitData.DisplayCfg.CurWidth;
                    if (width != Fix64.zero)
                    {
                        atkArea += Fix64.Abs(width);
                    }
                }
                else
                {
                    // Other units get 3 extra range when their x lies within DECIMAL_DOT_2 of the
                    // map limit returned for that side.
                    Fix64 limitX = m_Unit.GetMapLimit(!target.IsRight, true, false);
                    if (Fix64.Abs(px - limitX) <= Fix64.DECIMAL_DOT_2)
                    {
                        atkArea += 3;
                    }
                }
            }

            // The target's body width widens the range. For example, AtkArea 2 and BodyWidth 0.5
            // give a hit when the x gap is at most 2.5.
            if (target.RefData.BodyWidth > 0)
            {
                atkArea += target.RefData.BodyWidth;
            }

            if (Fix64.Abs(ex - px) <= atkArea)
            {
                // Even inside the x range, a close unit fails against a non-castle target whose y
                // differs from its own by more than CloseYOffset.
                if (m_Unit.UnitData.IsClose && !target.IsCastle && Fix64.Abs(target.Position.y - m_Unit.Position.y) > GlobalConstant.CloseYOffset)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called from the tick when ready, and again through FrameTimer.Delay for extra attacks,
        /// so each call reads the current unit state.
        /// </summary>
        private void DoAttack()
        {
            if (m_Unit.IsDie)
            {
                return;
            }

            // The attack is counted before the death and interrupt checks, so attacks stopped
            // below still add to AtkNums.
            m_Unit.UnitData.BattleData.AtkNums++;
            m_Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.BeforeAttack, BattleField.GetUnit(m_TargetId));
            m_Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.AtkAndSkill, BattleField.GetUnit(m_TargetId));
            SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, m_Unit.Id, m_TargetId, MethodTriggerType.BeforeAttack);
            SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, m_Unit.Id, m_TargetId, MethodTriggerType.AtkAndSkill);
            // The triggers, buffs and this message can kill the unit or set InterruptAttack, which
            // is why both are checked again right after.
            BattleField?.MsgManager.Publish("Check_StartAttack", m_Unit);
            if (m_Unit.IsDie)
            {
                return;
            }

            // InterruptAttack is one-shot: it is consumed here and cancels just this attack.
            if (m_Unit.UnitData.InterruptAttack)
            {
                m_Unit.UnitData.InterruptAttack = false;
                return;
            }

            // ExtAtkCount is reset to 0 before the extra calls are scheduled, so those nested
            // DoAttack calls do not schedule the same extras again. For example, a count of 3
            // schedules calls at 200, 400 and 600 Delay units.
            int extCount = m_Unit.BattleData.QueryInt("ExtAtkCount");
            if (extCount > 0)
            {
                m_Unit.BattleData.SetOther("ExtAtkCount", 0);
                for (int i = 0; i < extCount; i++)
                {
                    m_Unit.BattleField.FrameTimer.Delay((i + 1) * 200, DoAttack);
                }
            }

            // IsArmy units only switch to the Attack state here. No bout action runs and InAttack
            // is not set.
            if (m_Unit.UnitData.IsArmy)
            {
                //马匹
                m_Unit.SetUnitState(UnitState.Attack, null, true);
                return;
            }

            // targetId is copied now for the ranged, magic, chain and bounce actions. The melee
            // lambda reads m_TargetId when it runs, so a delayed melee bout uses whatever id is
            // stored at that moment.
            Action boutAction = null;
            long targetId = m_TargetId;
            int atkType = m_Unit.UnitData.UnitAtkType;
            // InAttack stays true until the completion step appended below clears it.
            m_Unit.BattleData.SetBoolean("InAttack", true);
            // OnceAtkSkill overrides the attack type for a counted run of attacks. For example, a
            // count of 3 is stored as 2, then 1, and the keys are removed on the third attack; a
            // count of 1 or less means a single use.
            int onceAtkSkill = m_Unit.BattleData.QueryInt("OnceAtkSkill");
            if (onceAtkSkill > 0)
            {
                atkType = onceAtkSkill;
                int onceAtkSkillCount = m_Unit.BattleData.QueryInt("OnceAtkSkillCount");
                if (onceAtkSkillCount > 1)
                {
                    m_Unit.BattleData.SetOther("OnceAtkSkillCount", onceAtkSkillCount - 1);
                }
                else
                {
                    m_Unit.BattleData.RemoveOther("OnceAtkSkill");
                    m_Unit.BattleData.RemoveOther("OnceAtkSkillCount");
                }
            }

            // Types 1 to 5 map to the built-in attack styles and 9 to the main skill. Any other
            // value is treated as a skill id.
            switch (atkType)
            {
                case 1:
                    boutAction = () => { DoMeleeAttack(m_TargetId); };
                    break;
                case 2:
                    boutAction = () => { DoRangedAttack(targetId); };
                    break;
                case 3:
                    boutAction = () => { DoMagicAttack(targetId); };
                    break;
                case 4:
                    boutAction = () => { DoChainLightning(targetId); };
                    break;
                case 5:
                    boutAction = () => { ShootBounce(targetId); };
                    break;
                case 9:
                    boutAction = () =>
                    {
                        // Runs the main skill only when the unit has one; otherwise the bout does
                        // nothing but the completion step.
                        if (m_Unit?.SkillComponent?.ExistMain == true)
                        {
                            m_Unit.SkillComponent.MainSkill.ReleaseSkill();
                        }
                    };
                    break;
                default:
                    boutAction = () =>
                    {
                        // Looks up a skill by the type value; when no skill matches, nothing is
                        // released.
                        SkillData skillData = m_Unit?.SkillComponent.GetSkillData(atkType);
                        if (skillData != null)
                        {
                            skillData.ReleaseSkill();
                        }
                    };
                    break;
            }

            // Appended to the multicast delegate so it runs after the type-specific action. The
            // null check covers a bout that runs after the component has been disposed.
            boutAction += () =>
            {
                if (m_Unit == null)
                {
                    return;
                }

                m_Unit.BattleData?.SetBoolean("InAttack", false);
                m_Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.OnAttack, BattleField.GetUnit(m_TargetId));
            };
            // Units flagged SkillAtk run the bout immediately, with no animation state change and
            // no delay.
            if (m_Unit.RefData.Other.QueryBoolean("SkillAtk"))
            {
                boutAction();
                boutAction = null;
                return;
            }

            // The motion speed scales both the animation passed to SetUnitState and the delay
            // before the bout runs.
            Fix64 speed = m_Unit.GetAtkMotionSpeed("Attack");
            bool playAtkSound = m_Unit.RefData.AtkSound != 0;
            // The fall effect depends on the data attack type 1, not on a OnceAtkSkill override,
            // and needs a FallMagic name.
            bool isPlayFallEffect = m_Unit.UnitData.UnitAtkType == 1 && !string.IsNullOrEmpty(m_Unit.RefData.FallMagic);
            // The position is captured now so the fall effect spawns where the attack began, even
            // if the unit moves before the callback.
            Fix3 unitPos = m_Unit.Position;

            // The callback reads the boutAction variable itself, not a copy. Both paths below set
            // it to null after invoking or scheduling it, so the callback invokes it only if it
            // runs before that point; afterwards it just plays the fall effect and returns to
            // Idle.
            m_Unit.SetUnitState(UnitState.Attack, () =>
            {
                if (isPlayFallEffect)
                {
                    isPlayFallEffect = false;
                    Fix3 fallPos = unitPos + FixHelper.GetRealOffset(m_Unit.UnitData.ArrowOffset, m_Unit.Forward);
                    EffectFactory.Create(m_Unit.RefData.FallMagic, fallPos, m_Unit.BattleField);
                }

                if (m_Unit == null)
                {
                    return;
                }

                if (!m_Unit.IsDie)
                {
                    boutAction?.Invoke();
                    m_Unit.SetUnitState(UnitState.Idle);
                }
            }, true, speed.flt_value);
            // With no attack animation time, the bout runs right away.
            if (m_Unit.RefData.AtkAnimTime <= 0)
            {
                boutAction.Invoke();
                boutAction = null;
                return;
            }

            // The delay is AtkAnimTime divided by the motion speed. For example, 0.6 at speed 1.5
            // passes 0.4 to MicroSec. A local copy is scheduled so that nulling boutAction does
            // not affect the delayed call.
            if (m_Unit.RefData.AtkAnimTime > 0)
            {
                //执行攻击
                CheckDirection();
                Action action = boutAction;
                boutAction = null;
                m_Unit.BattleField.FrameTimer.Delay(FixHelper.MicroSec(m_Unit.RefData.AtkAnimTime / speed), action);
            }
        }

        /// <summary>
        /// Hits the target directly, or, when the target is gone or the unit has several attacks or
        /// splash, sweeps the fight-info list for units in front within reach.
        /// </summary>
        private void DoMeleeAttack(long targetId)
        {
            if (m_Unit != null && !m_Unit.IsDie)
            {
                SubUnit target = BattleField.GetUnit(targetId);
                if ((target == null || target.CantSelected) || m_Unit.UnitData.AtkCount > 1 || m_Unit.UnitData.SputArea > 0)
                {
                    int atkCount = m_Unit.UnitData.AtkCount;
                    bool bounce = atkCount > 1;
                    bool existArea = m_Unit.UnitData.SputArea > 0;
                    // Reach uses the larger of SputArea and AtkArea. Damage is SputDamage, with a
                    // zero value treated as full damage of one.
                    Fix64 area = Fix64.Max(m_Unit.UnitData.SputArea, m_Unit.UnitData.AtkArea);
                    Fix64 damage = m_Unit.UnitData.SputDamage;
                    if (damage == Fix64.zero)
                    {
                        damage = Fix64.one;
                    }

                    // A bitmask with one bit per CampNo, from Pow2. Against guards that belong to
                    // a castle, only the first one in reach per camp is hit; for example, CampNo 2
                    // sets bit value 4.
                    int setCount = 0;
                    var hashSet = BattleField.FightComponent.GetFightInfos(m_Unit.Id);
                    for (int i = 0; i < hashSet.Count; i++)
                    {
                        long tempUnitId = hashSet[i];
                        if (m_Unit.IsDie)
                        {
                            break;
                        }

                        SubUnit unit = BattleField.GetUnit(tempUnitId);
                        if (unit != null && !unit.CantSelected)
                        {
                            // Keeps only units on the side the attacker faces: x at or left of it
                            // when Forward is negative, x at or right of it otherwise.
                            bool match = m_Unit.Forward < 0 ? unit.Position.x <= m_Unit.Position.x : unit.Position.x >= m_Unit.Position.x;
                            if (match)
                            {
                                //攻击城堡时只能攻击其中一侧的文官
                                bool isGuardCastle = unit.IsGuard && unit.Castle != null;
                                if (isGuardCastle)
                                {
                                    if (unit.TeamData.ExistBattleBottom())
                                    {
                                        continue;
                                    }

                                    int sets = setCount & MathUtil.Pow2(unit.TeamData.CampNo);
                                    if (sets > 0)
                                    {
                                        continue;
                                    }
                                }

                                //防止丢失目标，矫正一下体积
                                Fix64 scope = unit.RefData.BodyWidth + 0.3f;
                                if (existArea)
                                {
                                    scope += area;
                                    if (m_Unit.UnitData.IsClose)
                                    {
                                        scope += m_Unit.RefData.BodyWidth;
                                    }
                                }
                                else
                                {
                                    scope += AtkArea;
                                }

                                // scope is passed by ref, so GetCalDist can adjust it before the
                                // comparison below.
                                Fix64 dist = m_Unit.GetCalDist(unit, ref scope);
                                if (dist <= scope)
                                {
                                    if (isGuardCastle)
                                    {
                                        setCount |= MathUtil.Pow2(unit.TeamData.CampNo);
                                    }

                                    // Splash without multiple attacks passes 0 as the count;
                                    // otherwise the remaining count is passed. When bouncing, the
                                    // hits the call reports are subtracted and the loop ends at
                                    // zero.
                                    int count = m_Unit.DoMeleeAttack(unit, damage, existArea && !bounce ? 0 : atkCount, existArea);
                                    if (bounce)
                                    {
                                        atkCount -= count;
                                        if (atkCount <= 0)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Releases the fight-info list taken above once the sweep ends, including when
                    // it ends early through break.
                    BattleField.FightComponent.ReleaseFightInfos(m_Unit.Id);
                }
                else
                {
                    // A single valid target takes one hit at full damage, with no splash.
                    m_Unit.DoMeleeAttack(target, Fix64.one, 1, false);
                }
            }
        }

        /// <summary>
        /// Builds one volley action and fires it once, or AtkWave times when waves are configured.
        /// </summary>
        private void DoRangedAttack(long targetId)
        {
            if (m_Unit != null && !m_Unit.IsDie)
            {
                long unitId = m_Unit.Id;
                SubUnit atkTarget = BattleField.GetUnit(targetId);
                // The volley may run later through Repeat, so it checks the attacker again each
                // time it fires.
                Action action = () =>
                {
                    if (m_Unit == null || m_Unit.IsDie)
                    {
                        return;
                    }

                    int atkCount = m_Unit.UnitData.AtkCount;
                    // With one attack per volley, a single bullet goes to the captured target and
                    // the Shoot buff is released.
                    if (atkCount <= 1)
                    {
                        BulletFactory.ShootBullet(m_Unit, atkTarget);
                        SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, unitId, targetId, MethodTriggerType.Shoot);
                        return;
                    }

                    int count = atkCount;
                    // The main target takes the first bullet when it is still selectable.
                    if (atkTarget != null && !atkTarget.CantSelected)
                    {
                        BulletFactory.ShootBullet(m_Unit, atkTarget);
                        SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, unitId, targetId, MethodTriggerType.Shoot);
                        --count;
                    }

                    // The remaining bullets go to enemies from GetUnitBySkillSite, sorted nearest
                    // first by NearSort around GetComparePos. The list is disposed after the loop.
                    ArrayX<long> temp = BattleField.BattleUnit.GetUnitBySkillSite(m_Unit.UnitData.EnemyCamp, m_Unit.UnitData.SkillSite, m_Unit);
                    Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> searchEx = BattleCompareUtil.NearSort;
                    temp.SortQ(BattleField, searchEx, m_Unit, m_Unit.GetComparePos(), true);
                    for (int i = 0; i < temp.Count; i++)
                    {
                        if (m_Unit.IsDie)
                        {
                            break;
                        }

                        SubUnit other = BattleField.GetUnit(temp[i]);
                        if (other != atkTarget && other != null && !other.CantSelected)
                        {
                            if (other.IsGuard && other.TeamData.ExistBattleBottom())
                            {
                                continue;
                            }

                            Fix64 cAtkArea = AtkArea;
                            if (m_Unit.UnitData.IsCastleUnit && other.IsCastleUnit)
                            {
                                cAtkArea += GlobalConstant.CastleAtkArea;
                            }

                            // Range is checked only while no bullet has been fired yet in this
                            // volley. For example, with AtkCount 3 and a valid main target, the
                            // two nearest other candidates are shot whatever their distance.
                            // Without a main target, the first candidate must be in range.
                            if (count != atkCount || FixHelper.GetArea(other.Position, m_Unit.Position) < cAtkArea || (m_Unit.IsCastleUnit && m_Unit.BattleField.IgnoreDistance))
                            {
                                // The extra argument is true only for the first bullet of the
                                // volley.
                                BulletFactory.ShootBullet(m_Unit, other, count == atkCount);
                                SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, unitId, targetId, MethodTriggerType.Shoot);
                                --count;
                                if (count <= 0)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    temp.Dispose();
                };

                // With AtkWaveTime of 0 or less, all waves fire at once. Otherwise
                // FrameTimer.Repeat fires AtkWave volleys spaced by MicroSec(AtkWaveTime).
                if (m_Unit.UnitData.AtkWave > 1)
                {
                    if (m_Unit.UnitData.AtkWaveTime <= 0)
                    {
                        for (int i = 0; i < m_Unit.UnitData.AtkWave; i++)
                        {
                            action();
                        }
                    }
                    else
                    {
                        m_Unit.BattleField.FrameTimer.Repeat(0, FixHelper.MicroSec(m_Unit.UnitData.AtkWaveTime), m_Unit.UnitData.AtkWave, action);
                    }
                }
                else
                {
                    action();
                }
            }
        }

        /// <summary>
        /// Deals magic damage through FightComponent.Attack, optionally after ArrowHitTime. The hit
        /// offset's z is zeroed so the effect is placed in the ground plane.
        /// </summary>
        private void DoMagicAttack(long targetId)
        {
            if (m_Unit != null && !m_Unit.IsDie)
            {
                long unitId = m_Unit.Id;
                Fix3 offset = Fix3.zero;
                offset += FixHelper.GetRealOffset(m_Unit.UnitData.ArrowOffset, m_Unit.Forward);
                offset.z = Fix64.zero;
                // The sweep path runs when the target is gone, the unit has several attacks, or it
                // has splash. Otherwise one target takes full damage.
                if (BattleField.GetUnit(targetId) == null || m_Unit.UnitData.AtkCount > 1 || m_Unit.UnitData.SputArea > 0)
                {
                    int existCount = m_Unit.UnitData.AtkCount;
                    if (BattleField.GetUnit(targetId) == null)
                    {
                        // With the target gone, FindEnemy is called first so that GetEnemyUnit
                        // below can supply a splash center.
                        BattleField.FightComponent.FindEnemy(m_Unit);
                    }

                    SubUnit firstEnemy = BattleField.FightComponent.GetEnemyUnit(unitId);
                    SubUnit firstEnemyUnit = firstEnemy != null ? BattleField.GetUnit(firstEnemy.Id) : null;
                    var hashSet = BattleField.FightComponent.GetFightInfos(unitId);
                    for (int i = 0; i < hashSet.Count; i++)
                    {
                        if (m_Unit.IsDie)
                        {
                            break;
                        }

                        SubUnit unit = BattleField.GetUnit(hashSet[i]);
                        if (unit != null && !unit.IsDie && !unit.CantSelected)
                        {
                            //攻击城堡时只能攻击其中一侧的文官
                            if (unit.IsGuard && unit.TeamData.ExistBattleBottom())
                            {
                                continue;
                            }

                            long hitId = unit.Id;
                            // Splash hits every listed unit whose magnitude2 from the center is at
                            // most SputArea, each for SputDamage. existCount is not decremented
                            // here, so AtkCount does not cap splash hits.
                            if (m_Unit.UnitData.SputArea > 0)
                            {
                                if (firstEnemyUnit == null)
                                {
                                    // Without a found enemy, the first valid unit in the list
                                    // becomes the splash center.
                                    firstEnemyUnit = unit;
                                }

                                Fix3 result = unit.Position - firstEnemyUnit.Position;
                                if (result.magnitude2 <= m_Unit.UnitData.SputArea)
                                {
                                    // A positive ArrowHitTime delays the damage, and the delayed
                                    // call re-checks that the attacker still lives.
                                    if (m_Unit.RefData.ArrowHitTime > 0)
                                    {
                                        m_Unit.BattleField.FrameTimer.Delay(FixHelper.MicroSec(m_Unit.RefData.ArrowHitTime), () =>
                                        {
                                            if (m_Unit != null && !m_Unit.IsDie)
                                            {
                                                BattleField.FightComponent.Attack(unitId, hitId, m_Unit.UnitData.SputDamage, true, 0, m_Unit.UnitData.AtkAttr);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        BattleField.FightComponent.Attack(unitId, hitId, m_Unit.UnitData.SputDamage, true, 0, m_Unit.UnitData.AtkAttr);
                                    }
                                }

                                // The arrow effect is spawned once, on the splash center unit.
                                if (firstEnemyUnit == unit)
                                {
                                    EffectFactory.Create(m_Unit.UnitData.ArrowPrefab, unit.Position + offset, m_Unit.BattleField);
                                }
                            }
                            else
                            {
                                // Without splash, up to AtkCount units within range, with the
                                // castle bonus when both are castle units, each take full damage.
                                Fix64 cAtkArea = AtkArea;
                                if (m_Unit.UnitData.IsCastleUnit && unit.IsCastleUnit)
                                {
                                    cAtkArea += GlobalConstant.CastleAtkArea;
                                }

                                if ((FixHelper.GetArea(unit.Position, m_Unit.Position) <= cAtkArea) || (m_Unit.UnitData.IsCastleUnit && m_Unit.BattleField.IgnoreDistance))
                                {
                                    if (m_Unit.RefData.ArrowHitTime > 0)
                                    {
                                        m_Unit.BattleField.FrameTimer.Delay(FixHelper.MicroSec(m_Unit.RefData.ArrowHitTime), () =>
                                        {
                                            if (m_Unit != null && !m_Unit.IsDie)
                                            {
                                                BattleField.FightComponent.Attack(unitId, hitId, Fix64.one, true, 0, m_Unit.UnitData.AtkAttr);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        BattleField.FightComponent.Attack(unitId, hitId, Fix64.one, true, 0, m_Unit.UnitData.AtkAttr);
                                    }

                                    existCount--;
                                    if (existCount <= 0)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    BattleField.FightComponent.ReleaseFightInfos(unitId);
                }
                else
                {
                    // The single-target hit uses targetId, with the same optional ArrowHitTime
                    // delay.
                    SubUnit target = BattleField.GetUnit(targetId);
                    if (m_Unit.RefData.ArrowHitTime > 0)
                    {
                        m_Unit.BattleField.FrameTimer.Delay(FixHelper.MicroSec(m_Unit.RefData.ArrowHitTime), () =>
                        {
                            if (m_Unit != null && !m_Unit.IsDie)
                            {
                                BattleField.FightComponent.Attack(unitId, targetId, Fix64.one, true, 0, m_Unit.UnitData.AtkAttr);
                            }
                        });
                    }
                    else
                    {
                        BattleField.FightComponent.Attack(unitId, targetId, Fix64.one, true, 0, m_Unit.UnitData.AtkAttr);
                    }
                }
            }
        }

        /// <summary>
        /// With a live target and at most one attack, a single chain starts from it. Otherwise
        /// chains start from up to AtkCount units in range in the fight-info list, each running on
        /// its own.
        /// </summary>
        private void DoChainLightning(long targetId)
        {
            if (m_Unit != null)
            {
                long unitId = m_Unit.Id;
                if (BattleField.GetUnit(targetId) != null && m_Unit.UnitData.AtkCount <= 1)
                {
                    DoChainLightningEx(targetId).Coroutine();
                }
                else
                {
                    int existCount = m_Unit.UnitData.AtkCount;
                    var hashSet = BattleField.FightComponent.GetFightInfos(unitId);
                    for (int i = 0; i < hashSet.Count; i++)
                    {
                        if (m_Unit.IsDie)
                        {
                            break;
                        }

                        SubUnit unit = BattleField.GetUnit(hashSet[i]);
                        if (unit != null && !unit.IsDie && !unit.CantSelected)
                        {
                            //攻击城堡时只能攻击其中一侧的文官
                            if (unit.IsGuard && unit.TeamData.ExistBattleBottom())
                            {
                                continue;
                            }

                            if ((FixHelper.GetArea(unit.Position, m_Unit.Position) <= AtkArea) || (m_Unit.IsCastleUnit && m_Unit.BattleField.IgnoreDistance))
                            {
                                DoChainLightningEx(unit.Id).Coroutine();
                                existCount--;
                                if (existCount <= 0)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    BattleField.FightComponent.ReleaseFightInfos(unitId);
                }
            }
        }

        /// <summary>
        /// Same selection as DoChainLightning, but each chosen unit starts a DoShootBounce
        /// projectile.
        /// </summary>
        private void ShootBounce(long targetId)
        {
            if (m_Unit != null)
            {
                long unitId = m_Unit.Id;
                if (BattleField.GetUnit(targetId) != null && m_Unit.UnitData.AtkCount <= 1)
                {
                    DoShootBounce(targetId).Coroutine();
                }
                else
                {
                    int existCount = m_Unit.UnitData.AtkCount;
                    var hashSet = BattleField.FightComponent.GetFightInfos(unitId);
                    for (int i = 0; i < hashSet.Count; i++)
                    {
                        if (m_Unit.IsDie)
                        {
                            break;
                        }

                        SubUnit unit = BattleField.GetUnit(hashSet[i]);
                        if (unit != null && !unit.IsDie && !unit.CantSelected)
                        {
                            //攻击城堡时只能攻击其中一侧的文官
                            if (unit.IsGuard && unit.TeamData.ExistBattleBottom())
                            {
                                continue;
                            }

                            if ((FixHelper.GetArea(unit.Position, m_Unit.Position) <= AtkArea) || (m_Unit.IsCastleUnit && m_Unit.BattleField.IgnoreDistance))
                            {
                                DoShootBounce(unit.Id).Coroutine();
                                existCount--;
                                if (existCount <= 0)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    BattleField.FightComponent.ReleaseFightInfos(unitId);
                }
            }
        }

        /// <summary>
        /// Waits the projectile's flight time, hits the target, then bounces up to Catapult times
        /// to nearby listed units. Each hop flies at 0.2 of ArrowSpeed and scales damage by one
        /// minus CatapultDec; for example, with 0.3 the damage goes 1, 0.7, 0.49.
        /// </summary>
        private async ETVoid DoShootBounce(long targetId)
        {
            SubUnit baseUnit = BattleField.GetUnit(targetId);
            if (baseUnit != null && !baseUnit.IsDie)
            {
                Fix64 atkPercent = Fix64.one;
                Fix64 catapultDec = 1 - m_Unit.UnitAttr.Get("CatapultDec");
                Fix3 firstUnitPos = m_Unit.CenterPos;
                firstUnitPos += FixHelper.GetRealOffset(m_Unit.UnitData.ArrowOffset, m_Unit.Forward);
                SubUnit target;
                Fix64 shootTime = BulletFactory.GetShootTime(m_Unit.RefData.MoveType, firstUnitPos, baseUnit.HitedPos, m_Unit.RefData.ArrowSpeed);
                // A false result from WaitAsync ends the whole sequence, including all bounces.
                if (!await BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(shootTime)))
                {
                    return;
                }

                // The component or battle may have ended during the wait, so both are checked
                // again after each await.
                if (IsDisposed || !BattleField.InBattle)
                {
                    return;
                }

                if (m_Unit != null && !m_Unit.IsDie)
                {
                    BattleField.FightComponent.Attack(m_Unit.Id, targetId, atkPercent, true, 0, m_Unit.UnitData.AtkAttr);
                    SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, m_Unit.Id, targetId, MethodTriggerType.Shoot);
                }

                target = baseUnit;
                // Read through null-conditionals because m_Unit can be cleared while awaiting; a
                // null unit gives 0 bounces.
                int count = m_Unit?.UnitData?.Catapult ?? 0;
                if (count > 0)
                {
                    if (m_Unit == null || m_Unit.IsDie)
                    {
                        return;
                    }

                    long unitId = m_Unit.Id;
                    var hashSet = BattleField.FightComponent.GetFightInfos(unitId);
                    for (int i = 0; i < hashSet.Count; i++)
                    {
                        if (m_Unit == null || m_Unit.IsDie)
                        {
                            break;
                        }
                        
                        SubUnit unit = BattleField.GetUnit(hashSet[i]);
                        // The base unit is excluded, and the list is walked forward once, so no
                        // unit is bounced to twice.
                        if (unit != null && !unit.IsDie && unit != baseUnit && !unit.CantSelected)
                        {
                            //攻击城堡时只能攻击其中一侧的文官
                            if (unit.IsGuard && unit.TeamData.ExistBattleBottom())
                            {
                                continue;
                            }

                            // Each hop's range is measured from the previous target's CenterPos, a
                            // magnitude2 of at most 1.5.
                            Fix64 mag = (unit.Position - target.CenterPos).magnitude2;
                            if (mag <= Fix64.New(1.5))
                            {
                                long targetID = unit.Id;
                                shootTime = BulletFactory.GetShootTime(m_Unit.RefData.MoveType, target.HitedPos, unit.HitedPos, m_Unit.RefData.ArrowSpeed * 0.2f);
                                if (!await BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(shootTime)))
                                {
                                    return;
                                }

                                if (IsDisposed || !BattleField.InBattle)
                                {
                                    return;
                                }

                                if (m_Unit != null && !m_Unit.IsDie)
                                {
                                    atkPercent *= catapultDec;
                                    // The extra true argument is passed only for bounce hits, not
                                    // for the first hit.
                                    BattleField.FightComponent.Attack(unitId, targetID, atkPercent, true, 0, m_Unit.UnitData.AtkAttr, true);
                                    SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, unitId, targetID, MethodTriggerType.Shoot);
                                }

                                target = unit;
                                if (--count <= 0)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    BattleField.FightComponent.ReleaseFightInfos(unitId);
                }
            }
        }

        /// <summary>
        /// Schedules the first strike after ChainLightningTime, then looks for jumps every half of
        /// that time; each jump's strike is scheduled a full ChainLightningTime later. Exceptions
        /// are caught and logged rather than propagated.
        /// </summary>
        private async ETVoid DoChainLightningEx(long targetId)
        {
            try
            {
                SubUnit baseUnit = BattleField.GetUnit(targetId);
                if (baseUnit != null && !baseUnit.IsDie)
                {
                    Fix64 atkPercent = Fix64.one;
                    Fix64 catapultDec = 1 - m_Unit.UnitAttr.Get("CatapultDec");
                    Fix64 lightTime = GlobalConstant.ChainLightningTime;
                    Fix3 firstUnitPos = m_Unit.CenterPos;
                    firstUnitPos += FixHelper.GetRealOffset(m_Unit.UnitData.ArrowOffset, m_Unit.Forward);
                    // atkPercent is captured by the delayed callbacks, so the reduction follows
                    // the order the strikes actually run in, not the order they were scheduled.
                    m_Unit.BattleField.FrameTimer.Delay(FixHelper.MicroSec(lightTime), () =>
                    {
                        if (m_Unit != null && !m_Unit.IsDie)
                        {
                            BattleField.FightComponent.Attack(m_Unit.Id, targetId, atkPercent, true, 0, m_Unit.UnitData.AtkAttr);
                            atkPercent *= catapultDec;
                        }
                    });
                    var lastUnitPos = baseUnit.CenterPos;
                    // Catapult counts the first strike. For example, 3 gives the first strike plus
                    // two jumps, and 1 or less gives only the first strike.
                    int count = m_Unit.UnitData.Catapult;
                    if (count > 1)
                    {
                        count--;
                        Fix64 subTime = lightTime / 2;
                        if (!await BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(subTime)))
                        {
                            return;
                        }

                        if (IsDisposed || !BattleField.InBattle)
                        {
                            return;
                        }

                        if (m_Unit == null || m_Unit.IsDie)
                        {
                            return;
                        }

                        long unitId = m_Unit.Id;
                        var hashSet = BattleField.FightComponent.GetFightInfos(unitId);
                        for (int i = 0; i < hashSet.Count; i++)
                        {
                            if (m_Unit == null || m_Unit.IsDie)
                            {
                                break;
                            }

                            SubUnit unit = BattleField.GetUnit(hashSet[i]);
                            if (unit != null && !unit.IsDie && unit != baseUnit && !unit.CantSelected)
                            {
                                //攻击城堡时只能攻击其中一侧的文官
                                if (unit.IsGuard && unit.TeamData.ExistBattleBottom())
                                {
                                    continue;
                                }
                                
                                Fix64 mag = (unit.Position - lastUnitPos).magnitude2;
                                // A jump reaches listed units within magnitude2 1 of the last
                                // struck unit's CenterPos, and that unit becomes the next origin.
                                if (mag <= 1)
                                {
                                    long targetID = unit.Id;
                                    m_Unit.BattleField.FrameTimer.Delay(FixHelper.MicroSec(lightTime), () =>
                                    {
                                        if (m_Unit != null && !m_Unit.IsDie)
                                        {
                                            BattleField.FightComponent.Attack(m_Unit.Id, targetID, atkPercent, true, 0, m_Unit.UnitData.AtkAttr);
                                            atkPercent *= catapultDec;
                                        }
                                    });
                                    lastUnitPos = unit.CenterPos;
                                    // The wait comes after the count check, so no extra wait
                                    // happens after the final jump.
                                    if (--count <= 0)
                                    {
                                        break;
                                    }

                                    if (!await BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(subTime)))
                                    {
                                        return;
                                    }

                                    if (IsDisposed || !BattleField.InBattle)
                                    {
                                        return;
                                    }
                                }
                            }
                        }

                        BattleField.FightComponent.ReleaseFightInfos(unitId);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Component and army units keep their orientation. Others flip to face left when the
        /// stored target's x is less than their own.
        /// </summary>
        private void CheckDirection()
        {
            if (m_Unit.UnitData.IsComponent || m_Unit.UnitData.IsArmy)
            {
                return;
            }

            SubUnit target = BattleField.GetUnit(m_TargetId);
            if (target != null)
            {
                m_Unit.SetFlipX(target.Position.x < m_Unit.Position.x);
            }
        }

        /// <summary>
        /// Army units skip this, leaving m_AtkAnimTime at its default.
        /// </summary>
        private void UpdateAtkAnimTime()
        {
            if (m_Unit.UnitType == UnitType.Army)
            {
                return;
            }

            float animTime = m_Unit.GetAnimTime("Attack");
            if (animTime > 0)
            {
                m_AtkAnimTime = (Fix64)animTime;
            }
            else
            {
                m_AtkAnimTime = Fix64.one;
            }
        }

        /// <summary>
        /// Advances the timer by a fraction of AtkSpeed and caps it at AtkSpeed. For example,
        /// AtkSpeed 2, PassTime 1.8 and per 0.25 give 2.3, capped to 2. A negative per lowers it,
        /// and below zero the next tick snaps it to AtkSpeed - 0.4.
        /// </summary>
        public void SetPassTimeBySpeed(float per)
        {
            PassTime += AtkSpeed * per;
            if (GlobalConstant.PrintBattleLog)
            {
                BattleField?.BattleInfo?.AddLog($"设置普攻经过时间：{AtkSpeed * per}，现在经过：{PassTime}秒，总共需要{AtkSpeed}秒", m_Unit.IsEnemy);
            }

            if (PassTime >= AtkSpeed)
            {
                PassTime = AtkSpeed;
            }
        }

        /// <summary>
        /// Makes CanAttack true immediately; the next eligible tick still adds 0.2 before checking.
        /// </summary>
        public void RefreshPassTime()
        {
            PassTime = AtkSpeed;
        }
    }
}

/*
 * Tracks the shields a unit holds from shield buffs, keyed by buff id. For each buff it keeps the
 * amount granted and the amount still remaining, plus running sums of both and a list of ids in
 * the order they were first seen. Buffs add or top up shields through UpdateShields and the Fill
 * methods. CostShield passes incoming damage through an optional multiplier, then through the
 * castle's shields, then through this unit's own shields in id order, and on real hits it disposes
 * buffs whose shield runs out. StealShields, DirectReduceShieldsByPercent, ClearShields and
 * RemoveShield take shield away by other routes. Changes publish RefreshShield only when an owner
 * unit is set.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class UnitShieldData : Pool<UnitShieldData>
    {
        /// <summary>
        /// A running sum of granted shield. The cost, steal, reduce and clear paths set it back to
        /// 0 whenever the remaining total reaches 0.
        /// </summary>
        private int m_TotalShield;
        private int m_TotalRemainShield;
        /// <summary>
        /// The owner unit. It is used only to publish RefreshShield, fire the ShieldChange trigger
        /// and release buffs, and every use checks it for null except the publish in ClearShields.
        /// </summary>
        private UnitData m_UnitData;

        public int TotalShield
        {
            get { return m_TotalShield; }
            set { m_TotalShield = value; }
        }

        public int TotalRemainShield
        {
            get { return m_TotalRemainShield; }
            set { m_TotalRemainShield = value; }
        }

        // shield buffId
        private Dictionary<long, int> Shields;
        /// <summary>
        /// Holds the shield still left per buff id, while Shields holds the granted amount.
        /// FillShield raises the granted amount whenever the remaining amount would exceed it.
        /// </summary>
        private Dictionary<long, int> RemainShields;
        /// <summary>
        /// Buff ids in the order they first entered RemainShields. Nothing removes an id before
        /// Dispose, so used-up ids stay in the list and the loops skip them. This order decides
        /// which shield absorbs damage first.
        /// </summary>
        private LongArray ShieldIds;

        private static UnitShieldData Create()
        {
            UnitShieldData comppent = Take();
            return comppent;
        }

        public static UnitShieldData Create(UnitData unitData)
        {
            UnitShieldData comppent = Create();
            comppent.m_UnitData = unitData;
            return comppent;
        }

        /// <summary>
        /// Returns both dictionaries to Pools, disposes the id list and zeroes both sums, so a
        /// pooled instance reused later starts with no shields.
        /// </summary>
        public override void Dispose()
        {
            m_UnitData = null;
            if (Shields != null)
            {
                Pools.Release(Shields);
                Shields = null;
            }
            if (RemainShields != null)
            {
                Pools.Release(RemainShields);
                RemainShields = null;
            }

            ShieldIds?.Dispose();
            ShieldIds = null;
            m_TotalShield = 0;
            m_TotalRemainShield = 0;
            base.Dispose();
        }

        /// <summary>
        /// Creates storage lazily and registers the buff id the first time it appears. It then adds
        /// the value to the granted amount and the granted sum. For example, a new buff given 100
        /// ends with granted 100 and remaining 100, and both sums rise by 100.
        /// </summary>
        public void UpdateShields(long buffId, int value)
        {
            if (Shields == null)
            {
                Shields = Pools.GetDict<long, int>();
            }
            if (RemainShields == null)
            {
                RemainShields = Pools.GetDict<long, int>();
            }
            if (ShieldIds == null)
            {
                ShieldIds = LongArray.Create();
            }
            if (!Shields.ContainsKey(buffId))
            {
                Shields[buffId] = 0;
            }
            if (!RemainShields.ContainsKey(buffId))
            {
                RemainShields[buffId] = 0;
                ShieldIds.Add(buffId);
            }

            int curValue = Shields[buffId];
            if (value < 0 && value < curValue)
            {
                value = curValue;
            }

            Shields[buffId] += value;
            TotalShield += value;

            // Only a positive value raises the remaining amount; a zero or negative value can only
            // lower it, through the branch below.
            if (value > 0)
            {
                RemainShields[buffId] += value;
                TotalRemainShield += value;
            }
            else if (RemainShields[buffId] > Shields[buffId])
            {
                // When the granted amount drops below what remains, the remaining amount is cut
                // down to match. Subtracting the old value and then adding the new one moves
                // TotalRemainShield by exactly the difference.
                TotalRemainShield -= RemainShields[buffId];
                RemainShields[buffId] = Shields[buffId];
                TotalRemainShield += RemainShields[buffId];
            }

            if (m_UnitData != null) //数据模拟时没有单位对象
            {
                m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
            }
        }

        /// <summary>
        /// 计算扣除护盾后的血伤
        /// </summary>
        /// <param name="damage">真实伤害</param>
        /// <param name="isReal">countDamage模拟调用不立即扣除护盾</param>
        /// <returns></returns>
        public int CostShield(int damage, SubUnit unit, SubUnit fromUnit, bool isReal = true, long damageType = 0, bool isCrit = false)
        {
            // Damage of zero or less returns unchanged before OnceShieldAdd is reset, so that
            // one-hit bonus survives such calls.
            if (damage <= 0)
            {
                return damage;
            }

            // A castle target with no shield of its own still enters the shield path when its
            // castle has shield remaining.
            bool hasShield = RemainShields != null && RemainShields.Count > 0;
            SubUnit castle = unit.Castle;
            if (!hasShield && unit.IsCastleTarget)
            {
                hasShield = castle != null && castle.UnitData.Shield.RemainShields != null && castle.UnitData.Shield.RemainShields.Count > 0;
            }
            if (hasShield)
            {
                int oldDamage = damage;
                // This is a snapshot of this unit's own remaining shield, taken before any shield
                // is consumed; the scale-back step below divides by it.
                int totalRemainShield = TotalRemainShield;
                Fix64 targetShieldDamage = Fix64.zero;
                // The attacker adds its AtkShieldDamage and OnceShieldAdd to the shield damage
                // bonus. A magic attacker also adds the target's ShieldMagicHurt attribute.
                if (fromUnit != null && fromUnit.UnitData != null)
                {
                    targetShieldDamage += fromUnit.UnitData.AtkShieldDamage + fromUnit.UnitData.BattleData.OnceShieldAdd;
                    if (fromUnit.UnitData.AtkType == AtkType.Magic)
                    {
                        targetShieldDamage += unit.UnitData.UnitAttr.Get("ShieldMagicHurt");
                    }
                }
                // Damage types at or above this threshold add the ShieldDamage value from the
                // skill release data, provided the battle field does not mark that skill
                // unavailable.
                if (damageType >= 9999999L && !unit.BattleField.UnAvailableSkill(damageType))
                {
                    DData auraDd = unit.BattleField.SkillRelease.Get(damageType);
                    Fix64 auralValue = auraDd.QueryFix64("ShieldDamage");
                    targetShieldDamage += auralValue;
                }
                Fix64 myShieldDamageReduce = unit.UnitData.ShieldDamageReduce;
                bool commitShield = targetShieldDamage > Fix64.zero || myShieldDamageReduce > Fix64.zero;
                if (commitShield)
                {
                    // The multiplier is 1 plus the bonus minus this unit's reduction, and it is
                    // applied only when either one is positive. For example, 100 damage with a
                    // bonus of 0.5 and no reduction becomes 150 against shields.
                    damage = (damage * (1 + targetShieldDamage - myShieldDamageReduce)).int_value;
                }

                // The castle's shields absorb first. The hit unit is passed as the target so that
                // floor and column checks use its position, and whatever is left then goes to this
                // unit's own shields.
                if (unit.IsCastleTarget && castle != null && damage > 0)
                {
                    damage = castle.UnitData.Shield.CostRemainShields(damage, castle, unit, fromUnit, isReal, isCrit);
                }
                damage = CostRemainShields(damage, unit, unit, fromUnit, isReal, isCrit);
                if (damage > 0 & commitShield)
                {
                    // Converts the leftover back to the unmultiplied scale as oldDamage × leftover
                    // ÷ (snapshot + leftover), computed in long. For example, 100 becomes 150, own
                    // shields of 100 absorb 100, and the leftover 50 gives 100 × 50 ÷ 150 = 33.
                    damage = MathUtil.Long2Int((long)oldDamage * damage / (totalRemainShield + damage));
                }
            }

            // The attacker's one-hit bonus is cleared only after a real hit from a living
            // attacker, so simulated calls leave it in place.
            if (isReal && fromUnit != null && !fromUnit.IsDie)
            {
                fromUnit.UnitData.BattleData.OnceShieldAdd = Fix64.zero;
            }
            return damage;
        }

        /// <summary>
        /// unit is the shield owner whose buffs are looked up, and targetUnit is the unit actually
        /// hit, which supplies the floor and column. With isReal false the leftover is computed but
        /// no shield, sum or buff changes.
        /// </summary>
        private int CostRemainShields(int damage, SubUnit unit, SubUnit targetUnit, SubUnit fromUnit, bool isReal = true, bool isCrit = false)
        {
            if (RemainShields != null && RemainShields.Count > 0 && damage > 0)
            {
                bool needRefreshShield = false;

                bool commonShield = true;
                bool magicShield = true;
                int atkRow = 1;
                // With no attacker data the defaults are commonShield true, magicShield true and
                // atkRow 1, so sky, high, magic and physics shields all skip the hit.
                if (fromUnit != null && fromUnit.UnitData != null)
                {
                    commonShield = fromUnit.UnitData.Site != 2;
                    magicShield = fromUnit.UnitData.AtkType != AtkType.Magic;
                    atkRow = fromUnit.UnitData.Floor;
                }

                int targetFloor = 1;
                int targetColumn = 1;
                if (targetUnit?.UnitData != null)
                {
                    targetFloor = targetUnit.UnitData.Floor;
                    targetColumn = targetUnit.UnitData.Column;
                }

                if (ShieldIds != null)
                {
                    for (int i = 0; i < ShieldIds.Count; i++)
                    {
                        long id = ShieldIds[i];
                        if (damage <= 0)
                        {
                            break;
                        }
                        if (RemainShields.ContainsKey(id) && RemainShields[id] > 0)
                        {
                            var shieldBuff = unit.BuffComponent?.GetBuff(id);
                            if (shieldBuff != null && !shieldBuff.IsDisposed)
                            {
                                var buffType = shieldBuff.Config.BuffType;
                                // Sky and high shields absorb only hits from attackers whose Site
                                // is 2.
                                if ((buffType == BuffType.SkyShield || buffType == BuffType.HighShield) && commonShield)
                                {
                                    continue;
                                }
                                // Magic and physics shields absorb only hits from attackers whose
                                // AtkType is Magic.
                                if ((buffType == BuffType.MagicShield || buffType == BuffType.PhysicsShield) && magicShield)
                                {
                                    continue;
                                }
                                if (buffType == BuffType.CritShield && !isCrit)
                                {
                                    continue;
                                }
                                if (buffType == BuffType.Floor1Shield && targetFloor != 1)
                                {
                                    continue;
                                }
                                if (buffType == BuffType.Floor2Shield && targetFloor != 2)
                                {
                                    continue;
                                }
                                if (buffType == BuffType.Floor3Shield && targetFloor != 3)
                                {
                                    continue;
                                }
                                // High shields also ignore attackers standing on floor 1.
                                if (buffType == BuffType.HighShield && atkRow == 1)
                                {
                                    continue;
                                }
                                // A generic floor shield takes its floor and column from the
                                // buff's Other data. A column of 0 or less matches any column.
                                if (buffType == BuffType.FloorShield)
                                {
                                    //获取当前护盾buff配置指定的层级
                                    int shieldIndex = shieldBuff.Other.QueryInt("TargetFloor");
                                    if (targetFloor != shieldIndex)
                                    {
                                        continue;
                                    }
                                    int shieldColumn = shieldBuff.Other.QueryInt("TargetColumn");
                                    if (shieldColumn > 0 && shieldColumn != targetColumn)
                                    {
                                        continue;
                                    }
                                }

                                needRefreshShield = true;
                                // A shield larger than the damage absorbs all of it. Otherwise the
                                // shield is used up and the loop moves on with the rest. For
                                // example, shields of 30 then 50 against 60 damage leave the first
                                // at 0 and the second at 20. A shield exactly equal to the damage
                                // is used up and its buff disposed.
                                if (RemainShields[id] > damage)
                                {
                                    if (isReal)
                                    {
                                        RemainShields[id] -= damage;
                                        TotalRemainShield -= damage;
                                    }
                                    damage = 0;
                                    break;
                                }
                                damage -= RemainShields[id];
                                if (isReal)
                                {
                                    TotalRemainShield -= RemainShields[id];
                                    RemainShields[id] = 0;
                                    shieldBuff.Dispose();
                                }

                            }
                        }
                    }
                }
                // Publishing happens only on real hits where at least one shield matched the
                // filters.
                if (isReal)
                {
                    if (TotalRemainShield == 0)
                    {
                        TotalShield = 0;
                    }
                    if (needRefreshShield && m_UnitData != null)
                    {
                        m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
                    }
                }
            }
            return damage;
        }

        /// <summary>
        /// An attacker with a positive ShieldSteal takes that fraction of each of this unit's
        /// remaining shields; a negative value counts as 0. The cooldown is kept in the attacker's
        /// BattleData under StealShieldInteval and compared with the battle's FixedTime.
        /// </summary>
        public void StealShields(SubUnit unit, SubUnit fromUnit)
        {
            if (fromUnit == null || unit == null || fromUnit.IsDie)
            {
                return;
            }
            Fix64 shieldSteal = Fix64.Max(Fix64.zero, fromUnit.UnitData.ShieldSteal);
            if (shieldSteal > Fix64.zero && RemainShields != null && RemainShields.Count > 0)
            {
                Fix64 stealShieldInteval = fromUnit.BattleData.QueryFix64("StealShieldInteval");
                if (stealShieldInteval > fromUnit.BattleField.FrameTimer.FixedTime)
                {
                    return;
                }

                bool needRefreshShield = false;
                int stealSum = 0;
                if (ShieldIds != null)
                {
                    for (int i = 0; i < ShieldIds.Count; i++)
                    {
                        long id = ShieldIds[i];
                        if (RemainShields.ContainsKey(id) && RemainShields[id] > 0)
                        {
                            var shieldBuff = unit.BuffComponent.GetBuff(id);
                            if (shieldBuff != null)
                            {
                                // For example, a remaining shield of 200 with a steal of 0.1 gives
                                // 20. The amount deducted is capped at what the shield still
                                // holds.
                                int steal = (RemainShields[id] * shieldSteal).int_value;
                                if (steal > 0)
                                {
                                    int oldSteal = steal;
                                    if (oldSteal > RemainShields[id])
                                    {
                                        oldSteal = RemainShields[id];
                                    }
                                    RemainShields[id] -= oldSteal;
                                    TotalRemainShield -= oldSteal;
                                    needRefreshShield = true;
                                    stealSum += steal;

                                    if (shieldBuff.Config.BuffType == BuffType.MagicShield ||
                                        shieldBuff.Config.BuffType == BuffType.PhysicsShield)
                                    {
                                        var buiDef = BuffData.Create(shieldBuff.Config, null);
                                        buiDef.Id = fromUnit.BattleField.IDGenerater.Get();
                                        buiDef.Value = steal;
                                        buiDef.DamagePercent = Fix64._one;
                                        SingleComponent<BuffHelper>.Instance.AddBuff(shieldBuff, fromUnit, fromUnit);
                                        buiDef.Dispose();
                                    }
                                    else
                                    {
                                        // For other shield types the attacker receives a generic
                                        // shield buff worth the stolen amount, with the same
                                        // LastTime as the source buff.
                                        BuffData buff = SingleComponent<BuffHelper>.Instance.GetShield();
                                        buff.Id = fromUnit.BattleField.IDGenerater.Get();
                                        buff.Value = steal;
                                        buff.LastTime = shieldBuff.LastTime;
                                        SingleComponent<BuffHelper>.Instance.AddBuff(buff, fromUnit, fromUnit);
                                    }

                                    // A shield drained to zero loses its buff here, the same way a
                                    // used-up shield does in CostRemainShields.
                                    if (RemainShields[id] == 0)
                                    {
                                        shieldBuff.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }

                // The cooldown starts only when something was actually stolen; the next steal is
                // allowed at FixedTime plus CommonConfig.StealShieldCd.
                if (needRefreshShield)
                {
                    if (!fromUnit.IsDie)
                    {
                        fromUnit.BattleData.SetOther(
                            "StealShieldInteval", fromUnit.BattleField.FrameTimer.FixedTime + CommonConfig.StealShieldCd);
                    }
                    if (TotalRemainShield == 0)
                    {
                        TotalShield = 0;
                    }
                    if (m_UnitData != null) //数据模拟时没有单位对象
                    {
                        m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the given fraction of every remaining shield whose buff is still live, and
        /// returns the total removed. For example, a remaining shield of 200 at 0.25 loses 50.
        /// Granted amounts are left as they are, and a share whose int_value is 0 or less is
        /// skipped.
        /// </summary>
        public int DirectReduceShieldsByPercent(Fix64 percent, SubUnit unit)
        {
            if (percent <= Fix64.zero || RemainShields == null || RemainShields.Count <= 0 || ShieldIds == null)
            {
                return 0;
            }

            int drainedHp = 0;
            bool needRefresh = false;
            for (int i = 0; i < ShieldIds.Count; ++i)
            {
                long id = ShieldIds[i];
                if (!RemainShields.ContainsKey(id) || RemainShields[id] <= 0)
                {
                    continue;
                }
                var shieldBuff = unit.BuffComponent?.GetBuff(id);
                if (shieldBuff == null || shieldBuff.IsDisposed)
                {
                    continue;
                }

                int remainShield = RemainShields[id];
                int reducedHp = (Fix64.New(remainShield) * percent).int_value;
                if (reducedHp <= 0)
                {
                    continue;
                }
                if (reducedHp > remainShield)
                {
                    reducedHp = remainShield;
                }

                needRefresh = true;
                RemainShields[id] -= reducedHp;
                TotalRemainShield -= reducedHp;
                drainedHp += reducedHp;
                if (RemainShields[id] <= 0)
                {
                    shieldBuff.Dispose();
                }
            }

            if (TotalRemainShield == 0)
            {
                TotalShield = 0;
            }
            if (needRefresh && m_UnitData != null)
            {
                m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
            }
            return drainedHp;
        }

        /// <summary>
        /// Empties every remaining shield and disposes its buff when the unit has a buff component.
        /// Granted amounts in Shields stay unchanged.
        /// </summary>
        public void ClearShields(SubUnit unit)
        {
            if (RemainShields != null && RemainShields.Count > 0)
            {
                bool needRefreshShield = false;
                if (ShieldIds != null)
                {
                    for (int i = 0; i < ShieldIds.Count; i++)
                    {
                        long id = ShieldIds[i];
                        if (RemainShields.ContainsKey(id) && RemainShields[id] > 0)
                        {
                            needRefreshShield = true;
                            TotalRemainShield -= RemainShields[id];
                            RemainShields[id] = 0;
                            if (unit != null && unit.BuffComponent != null)
                            {
                                var shieldBuff = unit.BuffComponent.GetBuff(id);
                                shieldBuff?.Dispose();
                            }
                        }
                    }
                }
                if (TotalRemainShield == 0)
                {
                    TotalShield = 0;
                }
                if (needRefreshShield && unit.Id > 0)
                {
                    m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
                }
            }
        }

        /// <summary>
        /// Returns the shield left for the buff, or 0 for an unknown id; GetTotalShield returns the
        /// granted amount instead.
        /// </summary>
        public int GetShield(long buffId)
        {
            if (RemainShields != null && RemainShields.ContainsKey(buffId))
            {
                return RemainShields[buffId];
            }
            return 0;
        }

        public int GetTotalShield(long buffId)
        {
            if (Shields != null && Shields.ContainsKey(buffId))
            {
                return Shields[buffId];
            }
            return 0;
        }

        /// <summary>
        /// Refills a buff's remaining shield to its granted amount and returns what was added. For
        /// example, granted 300 with 120 remaining adds 180. An unknown id returns 0 and changes
        /// nothing.
        /// </summary>
        public int FillAllShield(long buffId, SubUnit unit)
        {
            int fillValue = 0;
            if (RemainShields != null && RemainShields.ContainsKey(buffId))
            {
                int curShield = GetShield(buffId);
                int totalShield = GetTotalShield(buffId);
                fillValue = totalShield - curShield;
                RemainShields[buffId] = totalShield;
                TotalRemainShield += fillValue;
                if (m_UnitData != null) //数据模拟时没有单位对象
                {
                    m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);

                    if (GlobalConstant.PrintBattleLog)
                    {
                        unit.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(unit.UnitId)}]补充护盾: {fillValue} = [总:{totalShield}] - [剩余:{curShield}]]", unit.IsEnemy);
                    }
                }
            }
            return fillValue;
        }

        /// <summary>
        /// Tops up an existing shield to the target value without adding past it. For example, a
        /// target of 500 on 300 adds 200, and on 600 adds 0. A buff not yet tracked is registered
        /// through UpdateShields with the full value.
        /// </summary>
        public int FillTargetShield(long buffId, int value)
        {
            int targetValue = value;
            if (RemainShields != null && RemainShields.TryGetValue(buffId, out int curShield))
            {
                //目标值大于当前值，执行补充护盾，目标值小于等于当前值，不补充
                //属于共享，不重复加到护盾的层数上，已有较大护盾的层则不重复累计
                targetValue = value - curShield;
                if (targetValue > 0)
                {
                    FillShield(buffId, targetValue);
                }
                else
                {
                    targetValue = 0;
                }
            }
            else //非叠加型，不存在则直接赋值
            {
                UpdateShields(buffId, targetValue);
            }
            return targetValue;
        }

        /// <summary>
        /// For a tracked buff, every positive value is added in full on each call. A zero or
        /// negative value adds nothing and returns 0. An untracked buff goes through UpdateShields
        /// with the value as given.
        /// </summary>
        public int FillFixShield(long buffId, int value)
        {
            int fixValue = value;
            if (RemainShields != null && RemainShields.TryGetValue(buffId, out _))
            {
                //属于叠加，每层都重复加到护盾的层数上
                if (fixValue > 0)
                {
                    FillShield(buffId, fixValue);
                }
                else
                {
                    fixValue = 0;
                }
            }
            else //非叠加型，不存在则直接赋值
            {
                UpdateShields(buffId, fixValue);
            }
            return fixValue;
        }

        /// <summary>
        /// Adds to the remaining shield and raises the granted amount if the remaining amount now
        /// exceeds it. For example, granted 100 with 80 remaining plus 50 gives 130 for both, and
        /// TotalShield rises by 30.
        /// </summary>
        public void FillShield(long buffId, int value)
        {
            if (RemainShields != null && RemainShields.ContainsKey(buffId))
            {
                RemainShields[buffId] += value;
                TotalRemainShield += value;
                if (Shields != null && Shields.ContainsKey(buffId))
                {
                    int fillValue = RemainShields[buffId] - Shields[buffId];
                    if (fillValue > 0)
                    {
                        TotalShield += fillValue;
                        Shields[buffId] = RemainShields[buffId];
                    }
                }
                if (m_UnitData != null) //数据模拟时没有单位对象
                {
                    m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
                }
            }
        }

        /// <summary>
        /// Zeroes both the granted and the remaining amount for the buff and returns the remaining
        /// amount from before removal. For example, granted 300 with 120 left returns 120 and
        /// reports CostShield as 180. The trigger and buff release run even when the id is unknown.
        /// </summary>
        public int RemoveShield(long buffId)
        {
            int buffShield = 0;
            int curShield = 0;
            if (Shields != null && Shields.ContainsKey(buffId))
            {
                buffShield = Shields[buffId];
                TotalShield -= buffShield;
                Shields[buffId] = 0;
            }
            if (RemainShields != null && RemainShields.ContainsKey(buffId))
            {
                curShield = RemainShields[buffId];
                RemainShields[buffId] = 0;
                TotalRemainShield -= curShield;
                if (m_UnitData != null) //数据模拟时没有单位对象
                {
                    m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
                }
            }
            // Taking the larger of the two keeps the reported CostShield from going negative.
            if (buffShield < curShield)
            {
                buffShield = curShield;
            }
            //鹭梓 -> 玄穹 破盾触发血伤反弹
            var def = new DData("RemoveShieldBuffId", buffId, "RemainShield", curShield, "CostShield", buffShield - curShield);
            m_UnitData?.SubUnit?.SkillComponent?.OnTriggerSkill(RefTriggerType.ShieldChange, null, def);
            //移除护盾类buff
            if (m_UnitData != null)
            {
                SingleComponent<BuffHelper>.Instance.ReleaseBuff(
                        m_UnitData.BattleField, m_UnitData.Id, 0, MethodTriggerType.RemoveShield);
            }

            return curShield;
        }
        /// <summary>
        /// 是否存在普通护盾（不包括速度盾、命中盾、大招盾等）
        /// </summary>
        public bool ExistCommonShield(SubUnit unit)
        {
            // Returns true as soon as it finds a shield with something left whose live buff has an
            // empty Effect and is not marked SpecialShieldBuff. Buffs that cannot be found are
            // skipped.
            if (ShieldIds != null)
            {
                for (int i = 0; i < ShieldIds.Count; i++)
                {
                    long id = ShieldIds[i];

                    if (RemainShields != null && RemainShields.ContainsKey(id) && RemainShields[id] > 0)
                    {

                        var shieldBuff = unit.BuffComponent.GetBuff(id);
                        if (shieldBuff != null && string.IsNullOrEmpty(shieldBuff.Effect) && !shieldBuff.SpecialShieldBuff)
                        {                            
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}

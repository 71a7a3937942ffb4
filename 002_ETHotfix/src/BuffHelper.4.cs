/*
 * Buff effect handlers on the partial BuffHelper. Each handler takes a BuffData and an isAdd flag,
 * and most of them act only when isAdd is true. Tuning comes from the buff: Value, DamagePercent,
 * Config fields, and keyed entries read through Other such as "LowHpLine", "TriggerHps" and
 * "Buff". LastIntValue and LastFixValue carry state from one call to the next: a fired flag, the
 * lowest HP line already crossed, the current layer count, or a frame timestamp. Several handlers
 * hand off to AddBuff, AddBuffLayer, UpdateShield and TriggerSkill on the same class. Some dispose
 * buffData once their one-shot effect has fired.
 */
using ETModel;
namespace ETHotfix
{
    public partial class BuffHelper : SingleComponent<BuffHelper>
    {
        /// <summary>
        /// 击退边缘
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void HitBackEdge(BuffData buffData, bool isAdd)
        {
            // Fires only on add, and the next check returns unless the owner's HpPercent, a 0..1
            // fraction, is at or below Value/100. For example, Value 30 lets it through only at
            // 30% HP or lower.
            if (buffData.Unit != null && isAdd)
            {
                UnitLifeComponent lifeComponent = buffData.Unit.LifeComponent;
                // 血量判定
                if (buffData.Unit.BuffComponent == null || lifeComponent.HpPercent > (buffData.Value.flt_value/100f))
                {
                    return;
                }
                // The effect is shown on the owner before any enemy is pushed, and only once the
                // HP gate has passed.
                buffData.Unit.BuffComponent?.ShowEffect(true, buffData);
                // Collects every enemy-camp unit id across all skill sites, measured from the buff
                // owner. The returned array is disposed after the loop.
                var units = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.EnemyCamp, SkillSite.All, buffData.Unit);
                // 遍历单位
                for (int i = 0; i < units.Length; i++)
                {
                    SubUnit unit = buffData.BattleField.GetUnit(units[i]);
                    // Skips ids that no longer resolve, dead units, units that cannot move and
                    // units with ResistHitBack. The remaining enemies are each pushed along the
                    // owner's Forward.
                    if (unit == null || unit.IsDie || !unit.UnitData.IsCanMoveUnit ||unit.UnitData.ResistHitBack)
                    {
                        continue;
                    }
                    // Passes the fixed 9999 argument and the owner's forward direction. The source
                    // id falls back to 0 when FromUnit is null.
                    unit.MoveComponent?.PlayHitBack(9999, buffData.Unit.Forward, buffData.FromUnit?.Id??0);
                }
                // The id array and then buffData itself are disposed right after the push, so this
                // effect belongs to the add that passed the HP gate.
                units.Dispose();
                buffData.Dispose();
            }
        }

        /// <summary>
        /// 添加真实伤害
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void RealDamage(BuffData buffData, bool isAdd)
        {
            // Needs a living owner to take the damage and a TargetUnit whose attack sets the
            // amount. It does nothing on removal.
            if (!isAdd || buffData.Unit == null || buffData.Unit.IsDie || buffData.TargetUnit == null)
            {
                return;
            }
            // Damage is TargetUnit attack times DamagePercent/100, truncated toward zero. For
            // example, attack 800 with DamagePercent 25 gives 200.
            int damage = (int)(buffData.TargetUnit.UnitData.Attack * (buffData.DamagePercent.flt_value/100f));
            if (GlobalConstant.PrintBattleLog)
            {
                buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} 受到真实伤害 {buffData.TargetUnit.UnitData.Attack} * {buffData.DamagePercent.flt_value / 100f} = {damage}", buffData.Unit.IsEnemy);
            }
            // The damage lands on the buff owner and is credited to TargetUnit. It uses the same
            // false, 50, 0 arguments as the other damage calls in this file.
            buffData.Unit.Damage(damage, false, buffData.TargetUnit.Id, 50, 0, buffData);
        }

        /// <summary>
        /// 击退
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void HitBack(BuffData buffData, bool isAdd)
        {
            // Units flagged ResistHitBack are never knocked back, and neither are dead ones.
            // Removal is ignored.
            if (!isAdd || buffData.Unit == null || buffData.Unit.IsDie || buffData.Unit.UnitData.ResistHitBack)
            {
                return;
            }
            UnitMoveComponent moveComponent = buffData.Unit.MoveComponent;
            // PlayHitBack reports whether a knockback actually started. The buff's audio plays
            // only in that case, and the source id is 0 when FromUnit is null.
            if (moveComponent != null)
            {
                // 播放击飞动画
                if (moveComponent.PlayHitBack(buffData.FromUnit?.Id ?? 0))
                {
                    buffData.PlayAudio();
                }
            }
        }

        /// <summary>
        /// 释放主技能
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void ReleaseMain(BuffData buffData, bool isAdd)
        {
            // Only a living owner on add can cast. If SkillComponent or MainSkill is missing,
            // nothing happens.
            if (!isAdd || buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }
            // The main skill is released at the position it reports itself, not at any unit taken
            // from the buff.
            SkillData skillData = buffData.Unit.SkillComponent?.MainSkill;
            if (skillData != null)
            {
                // 释放主技能
                skillData.ReleaseSkill(skillData.GetPosition());
            }
        }

        /// <summary>
        /// 检测首次血量降低
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void FirstHpDown(BuffData buffData, bool isAdd)
        {
            // SonBuffData is the buff that gets applied. Without it, or without a living owner,
            // there is nothing to do.
            if(!isAdd || buffData.SonBuffData == null || buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }
            // LowHpLine is a percentage from 0 to 100. A missing or non-positive value disables
            // the handler.
            Fix64 lowHpLine = buffData.Other.QueryFix64("LowHpLine");
            if (lowHpLine <= 0)
            {
                return;
            }
            // LastIntValue is a fired flag. Once it becomes 1, every later call returns here, so
            // the son buff is added at most once per buff.
            if (buffData.LastIntValue > 0)
            {
                return;
            }
            SubUnit unit = buffData.Unit;
            // 血量比例计算
            Fix64 proportion = Fix64.New( unit.Hp ) / unit.MaxHp * 100;

            // proportion is Hp/MaxHp*100. With Hp 300, MaxHp 1000 and LowHpLine 30, proportion is
            // 30, which passes because the test is inclusive.
            if (proportion <= lowHpLine)
            {
                // The flag is set before the BuffComponent check. A unit without a buff component
                // therefore never gets another chance to fire.
                buffData.LastIntValue = 1;
                if (GlobalConstant.PrintBattleLog)
                {
                    buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}] 首次血量降低到[{lowHpLine.Format()}%]: 当前比例{proportion.Format()}%, 添加Buff", buffData.Unit.IsEnemy);
                }
                UnitBuffComponent buffComponent = unit.BuffComponent;
                if (buffComponent != null)
                {
                   // Applies SonBuffData to the owner, with the owner also as the second argument,
                   // and then disposes this watcher buff.
                   AddBuff(buffData.SonBuffData, unit, unit);
                   buffData.Dispose();
                }
            }
        }

        /// <summary>
        /// 首次血量降低释放技能
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void FirstHpDownSkill(BuffData buffData, bool isAdd)
        {
            if (!isAdd || buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }
            // TriggerHps holds HP percentages. Each one can trigger the skill once, as HP falls
            // below successively lower lines.
            Fix64[] triggerHps = buffData.Other.QueryFix64Array("TriggerHps");
            if (triggerHps == null || triggerHps.Length == 0)
            {
                return;
            }
            SubUnit unit = buffData.Unit;
            // 血量比例计算
            Fix64 proportion = Fix64.New(unit.Hp) / unit.MaxHp * 100;
            
            // LastFixValue holds the lowest line already fired. Zero means none yet, so 101 is
            // used, which sits above any percentage up to 100.
            Fix64 lastHp = buffData.LastFixValue > Fix64.zero ? buffData.LastFixValue : Fix64.New(101);
            // Nothing happens unless HP is now strictly below the last fired line. Healing back up
            // never re-arms lines that have already fired.
            if (proportion >= lastHp)
            {
                return;
            }

            bool success = false;
            bool last = false;

            // 遍历血量区间
            for (int index = 0; index < triggerHps.Length; index++)
            {
                Fix64 hpLine = triggerHps[index];
                // lastHp only ever decreases, so the loop ends on the smallest line that is at or
                // above the current proportion and below the previous lastHp, whatever the array
                // order. For [75,50,25] at proportion 40, it goes 75 then 50 and stops at 50. One
                // call releases the skill once, even when it crosses two lines.
                if (proportion <= hpLine && hpLine < lastHp)
                {
                    success = true;
                    lastHp = hpLine;
                    // last is true exactly when the chosen line is the final array element. With a
                    // descending array, that means the lowest line has been reached.
                    if (index == triggerHps.Length - 1)
                    {
                        last = true;
                    }
                }
            }
            if (success)
            {
                // Recording the chosen line stops the higher lines, already passed, from
                // triggering again on later calls.
                buffData.LastFixValue = lastHp;
                // TriggerSkill receives the same buffData and isAdd. The log reports
                // Value.int_value as the skill that was released.
                TriggerSkill(buffData, isAdd);
                if (GlobalConstant.PrintBattleLog)
                {
                    buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}] 首次血量降低到[{lastHp.Format()}%]: 当前比例{proportion.Format()}%, 释放技能{buffData.Value.int_value}", buffData.Unit.IsEnemy);
                }
                if (last)
                {
                    // After the final line fires, buffData is disposed, so no further thresholds
                    // remain to watch.
                    buffData.Dispose();
                }
            }
        }

        /// <summary>
        /// 自身血量降低添加buff
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void SelfHpDownBuff(BuffData buffData, bool isAdd)
        {
            // Unlike FirstHpDown, this handler does not skip a dead owner. It needs only
            // SonBuffData and a unit.
            if (!isAdd || buffData.SonBuffData == null || buffData.Unit == null)
            {
                return;
            }
            Fix64 lowHpLine = buffData.Other.QueryFix64("LowHpLine");
            if (lowHpLine <= 0)
            {
                return;
            }
            SubUnit unit = buffData.Unit;
            UnitLifeComponent lifeComponent = unit.LifeComponent;
            // CostHp is used as the numerator over MaxHp. MaxHp must be positive to avoid dividing
            // by zero, and a negative CostHp is ignored.
            if (lifeComponent != null && lifeComponent.CostHp >=0 && lifeComponent.MaxHp>0)
            {
                int costHp = lifeComponent.CostHp;
                // proportion is a 0..1 fraction of MaxHp, computed in float before being wrapped
                // in Fix64.
                Fix64 proportion = Fix64.New(costHp * 1.0f/ lifeComponent.MaxHp);

                // The layer count is floor(proportion / (LowHpLine/100)). For example, CostHp 450,
                // MaxHp 1000 and LowHpLine 20 give 0.45/0.2 = 2.25, which is 2 layers.
                int lastLayer = Fix64.Floor(proportion / (lowHpLine/100)).int_value;
                // LastIntValue caches the last layer count applied. AddBuffLayer is called only
                // when the count changes, up or down.
                if(buffData.LastIntValue == lastLayer)
                {
                    return;
                }

                // str is a log suffix handed to AddBuffLayer. It stays empty when battle logging
                // is off.
                string str = string.Empty;
                if (GlobalConstant.PrintBattleLog)
                {
                    str += $" 血量降低界限[{lowHpLine.Format()}%]: 当前比例{(proportion*100).Format()}%";
                }
                // AddBuffLayer gets the target layer count itself, not a difference. The cache is
                // updated only after it has been called.
                AddBuffLayer(buffData.Unit, buffData, lastLayer, str);
                buffData.LastIntValue = lastLayer;
            }
        }

        /// <summary>
        /// 召唤使血量降低添加buff
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void SummonerHpDownBuff(BuffData buffData, bool isAdd)
        {
            if (!isAdd || buffData.SonBuffData == null)
            {
                return;
            }
            Fix64 lowHpLine = buffData.Other.QueryFix64("LowHpLine");
            if (lowHpLine <= 0)
            {
                return;
            }
            // Only summoned units can use this handler. A MasterID of 0 means the unit has no
            // summoner, and the HP read below is the master's.
            if (buffData.Unit == null || buffData.Unit.IsDie || buffData.Unit.UnitData.MasterID == 0)
            {
                return;
            }
            // The master is resolved by id from the battlefield. If it can no longer be found, the
            // layers are left as they are.
            SubUnit master= buffData.BattleField.GetUnit(buffData.Unit.UnitData.MasterID);
            if(master == null)
            {
                return;
            }

            // proportion is the master's lost HP fraction, 1 - HpPercent. A master at 0.35 HP with
            // LowHpLine 25 gives 0.65/0.25 = 2.6, which is 2 layers.
            Fix64 proportion = 1 - master.HpPercent;
            int layer = Fix64.Floor(proportion / (lowHpLine / 100)).int_value;
            if (buffData.LastIntValue == layer)
            {
                return;
            }

            string str = string.Empty;
            if (GlobalConstant.PrintBattleLog)
            {
                str += $" 召唤使血量降低界限[{lowHpLine.Format()}%]: 当前比例{(proportion*100).Format()}%";
            }
            // The layers go on the summoned unit, not on the master. LastIntValue again prevents
            // calls that would change nothing.
            AddBuffLayer(buffData.Unit, buffData, layer, str);
            buffData.LastIntValue = layer;
        }

        /// <summary>
        /// 自身血量界限添加buff
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void SelfHpBoundBuff(BuffData buffData, bool isAdd)
        {
            // Runs on both add and removal. On removal canIn stays false, so a son buff that was
            // applied gets taken back.
            if (buffData.SonBuffData == null || buffData.Unit == null)
            {
                return;
            }
            Fix64 lowHpLine = buffData.Other.QueryFix64("LowHpLine");
            if (lowHpLine <= 0)
            {
                return;
            }
            SubUnit unit = buffData.Unit;
            UnitLifeComponent lifeComponent = unit.LifeComponent;
            if (lifeComponent != null)
            {
                // proportion here is on a 0..100 scale, to match LowHpLine.
                Fix64 proportion = lifeComponent.HpPercent * 100;
                bool canIn = false;
                if (isAdd)
                {
                    // Config.Attr picks the comparison. 0 means above the line, 9 means exactly on
                    // it, 8 means at or above, 7 means at or below, and any other value means
                    // strictly below.
                    if(buffData.Config.Attr == 0)
                    {
                        canIn= proportion > lowHpLine;
                    }
                    else if (buffData.Config.Attr == 9)
                    {
                        canIn = proportion == lowHpLine;
                    }
                    else if (buffData.Config.Attr == 8)
                    {
                        canIn = proportion >= lowHpLine;
                    }
                    else if (buffData.Config.Attr == 7)
                    {
                        canIn = proportion <= lowHpLine;
                    }
                    else
                    {
                        canIn = proportion < lowHpLine;
                    }
                }
                if (canIn)
                {
                    // LastIntValue records whether the son buff is currently applied. It is added
                    // only on the transition into the range, not on every call while inside it.
                    if(buffData.LastIntValue <= 0)
                    {
                        // If CheckTrigger rejects the activation, the method returns without
                        // setting the flag. A later call while still in range can therefore try
                        // again.
                        if (!buffData.CheckTrigger(MethodTriggerType.Active, false))
                        {
                            return;
                        }
                        // For a TriggerSkill son, the owner's BattleData flag TriggerSkillAdd is
                        // set to true before the add. The exit branch sets it to false and adds
                        // the same son again.
                        if(buffData.SonBuffData.Config.BuffType == BuffType.TriggerSkill)
                        {
                            buffData.Unit.BattleData.SetBoolean("TriggerSkillAdd", true);
                        }
                        if (GlobalConstant.PrintBattleLog)
                        {
                            buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}] 血量满足[{lowHpLine.Format()}%]"
                                                                    + $": 当前比例{proportion.Format()}%, 添加Buff", buffData.Unit.IsEnemy);
                        }
                        AddBuff(buffData.SonBuffData, buffData.Unit, buffData.Unit);
                        buffData.LastIntValue = 1;
                    }
                }
                else
                {
                    // On leaving the range, a non-TriggerSkill son is removed only if the buff
                    // component still holds it. The log line is written only when something was
                    // actually added or removed.
                    if(buffData.LastIntValue > 0)
                    {
                        bool can = false;
                        if (buffData.SonBuffData.Config.BuffType == BuffType.TriggerSkill)
                        {
                            buffData.Unit.BattleData.SetBoolean("TriggerSkillAdd", false);
                            AddBuff(buffData.SonBuffData, buffData.Unit, buffData.Unit);
                            can = true;
                        }
                        else
                        {
                            if(unit.BuffComponent != null)
                            {
                                if (unit.BuffComponent.ExistBuff(buffData.SonBuffData.Id))
                                {
                                    unit.BuffComponent.RemoveBuff(buffData.SonBuffData.Id);
                                    can = true;
                                }
                            }
                        }
                        if(can && GlobalConstant.PrintBattleLog)
                        {
                            buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}] 血量不满足[{lowHpLine.Format()}%]"
                                                                    + $": 当前比例{proportion.Format()}, 移除Buff", buffData.Unit.IsEnemy);
                        } 
                        // The flag is cleared in every exit case, so re-entering the range can add
                        // the son buff again.
                        buffData.LastIntValue = 0;
                    }
                }
            }
        }

        /// <summary>
        /// 召唤使血量界限添加buff
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void SummonerHpBoundBuff(BuffData buffData, bool isAdd)
        {
            // Mirrors SelfHpBoundBuff but watches the master's HP. It also runs on both add and
            // removal.
            if (buffData.SonBuffData == null || buffData.Unit == null)
            {
                return;
            }
            Fix64 lowHpLine = buffData.Other.QueryFix64("LowHpLine");
            if (lowHpLine <= 0)
            {
                return;
            }
            SubUnit unit = buffData.Unit;
            UnitBuffComponent buffComponent = unit.BuffComponent;
            if (unit.IsDie || buffData.Unit.UnitData.MasterID == 0)
            {
                return;
            }
            SubUnit master = buffData.BattleField.GetUnit(buffData.Unit.UnitData.MasterID);
            if (master == null)
            {
                return;
            }
            UnitLifeComponent lifeComponent = master.LifeComponent;
            // Both the master's life component and the summoned unit's own buff component must
            // exist, or the call changes nothing.
            if (lifeComponent != null && buffComponent != null)
            {
                Fix64 proportion = lifeComponent.HpPercent * 100;
                bool canIn = false;
                if (isAdd)
                {
                    // There are only three comparisons here. Attr 0 means above the line, 9 means
                    // exactly on it, and anything else means strictly below. Attr values 7 and 8
                    // fall into the strictly-below case.
                    if (buffData.Config.Attr == 0)
                    {
                        canIn = proportion > lowHpLine;
                    }
                    else if (buffData.Config.Attr == 9)
                    {
                        canIn = proportion == lowHpLine;
                    }
                    else
                    {
                        canIn = proportion < lowHpLine;
                    }
                }
                if (canIn)
                {
                    if(buffData.LastIntValue <= 0)
                    {
                        // The son buff goes on the summoned unit. The log is written under the
                        // master's name and camp.
                        AddBuff(buffData.SonBuffData, buffData.Unit, buffData.Unit);
                        buffData.LastIntValue = 1;
                        if (GlobalConstant.PrintBattleLog)
                        {
                            master.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(master.UnitId)}] 血量满足[{lowHpLine.Format()}%]"
                                                                       + $": 当前比例{proportion.Format()}%, 添加Buff", master.IsEnemy);
                        }
                    }
                }
                else
                {
                    if (buffData.LastIntValue > 0)
                    {
                        if (buffComponent.ExistBuff(buffData.SonBuffData.Id))
                        {
                            buffComponent.RemoveBuff(buffData.SonBuffData.Id);
                            if (GlobalConstant.PrintBattleLog)
                            {
                                master.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(master.UnitId)}] 血量不满足[{lowHpLine.Format()}%]"
                                                               + $": 当前比例{proportion.Format()}, 移除Buff", master.IsEnemy);
                            }
                        }
                        // The flag is cleared even when the son buff had already gone, which keeps
                        // the add/remove cycle consistent.
                        buffData.LastIntValue = 0;
                    }
                }
            }
        }

        /// <summary>
        /// 时空回流
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void TimeBack(BuffData buffData, bool isAdd)
        {
            // Fires on add, and only once the owner's HpPercent is at or below Value/100.
            if (buffData.Unit != null && isAdd)
            {
                UnitLifeComponent lifeComponent = buffData.Unit.LifeComponent;
                // 血量判定
                if (lifeComponent == null || lifeComponent.HpPercent > (buffData.Value.flt_value/100f))
                {
                    return;
                }
                // LastIntValue makes this a one-time effect. The flag is set before the heal
                // amount is computed.
                if(buffData.LastIntValue > 0)
                {
                    return;
                }
                // The heal raises HP up to DamagePercent% of UnitData.Hp. For example, Hp 2000,
                // DamagePercent 60 and CurHp 300 give 1200 - 300 = 900.
                buffData.LastIntValue = 1;
                // 计算治疗量
                int value = (int)(buffData.Unit.UnitData.Hp *  buffData.DamagePercent.flt_value/100f - lifeComponent.CurHp);
                if (GlobalConstant.PrintBattleLog)
                {
                    buffData.BattleField.BattleInfo.AddLog("时空回流治愈 : " + value, buffData.Unit.IsEnemy);
                }
                // The heal is credited to FromUnit, and then the buff disposes itself.
                lifeComponent.DoCure(value, buffData.FromUnit, "None", false, buffData.GetSkillKind(), -1, buffData);
                buffData.Dispose();
            }
        }

        /// <summary>
        /// 从顶部添加buff
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void FromTopBuff(BuffData buffData, bool isAdd)
        {
            // The son buff goes to the resolved source unit, and the owner is passed as the second
            // argument.
            if (isAdd && buffData.SonBuffData != null)
            {
                // If FromUnit has a master, the master is used. If FromUnit is null or a castle,
                // the owner's master is used instead. Otherwise FromUnit itself stays as the
                // target.
                SubUnit castle = buffData.FromUnit;
                long masterId = 0;
                if (castle != null && castle.MasterID > 0)
                {
                    // 赋值主人ID
                    masterId = castle.MasterID;
                }
                else if(castle == null || castle.IsCastle)
                {
                    if (buffData.Unit.MasterID > 0)
                    {
                        // 赋值主人ID
                        masterId = buffData.Unit.MasterID;
                    }
                }
                  
                // A master id swaps the target for that master unit. If FromUnit is null and the
                // owner has no master, the target stays null and nothing is added.
                if (masterId > 0)
                {
                    castle = buffData.BattleField.GetUnit(masterId);
                }
                if (castle != null && !castle.IsDie)
                {
                    AddBuff(buffData.SonBuffData, castle, buffData.Unit);
                }
            }
        }

        /// <summary>
        /// Applies or reverts the DamageDeepEx increase on the owner, scaled by the number of
        /// stacks involved in this call.
        /// </summary>
        void DamageDeepEx(BuffData buffData, bool isAdd)
        {
            // Both the owner and FromUnit must be alive, on add and on removal alike.
            if (buffData.Unit == null || buffData.Unit.IsDie || buffData.FromUnit == null || buffData.FromUnit.IsDie)
            {
                return;
            }
            // On add the change is OnceCount stacks. On removal it is the negative of the total:
            // RefCount when IsReuse is set, otherwise OnceCount.
            int layer = 1;
            if (!isAdd)
            {
                layer = buffData.IsReuse ? -buffData.RefCounter.RefCount : -buffData.OnceCount;
            }
            else
            {
                layer = buffData.OnceCount;
            }
            // value is Value times layer, halved for bosses, minus FromUnit's DamageDeepEx buff
            // value when that value is positive. For example, Value 10, OnceCount 2, a boss and a
            // reduction of 3 give 20, then 10, then 7.
            Fix64 value = buffData.Value * layer;
            if (buffData.Unit.IsBoss)
            {
                // Boss处理
                value /= 2;
            }

            // BOSS 敢死队减伤
            var buffValue = buffData.FromUnit.UnitData.GetBuffValue((int)BuffValueType.DamageDeepEx);
            // UpdateBuff receives value/100, so a result of 7 becomes 0.07 on BeDamageDeep.
            if (buffValue > 0)
            {
                value -= buffValue;
            }

            // 更新伤害增加
            buffData.Unit.BattleUnitData.UpdateBuff(InfluenceType.BeDamageDeep, value / 100, false);
        }

        /// <summary>
        /// 科学献身
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void Dedicate(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                // FromUnit must be alive with more than 1 HP, because its HP is what becomes the
                // shield.
                if(buffData.Unit == null || buffData.FromUnit == null || buffData.FromUnit.IsDie || buffData.FromUnit.Hp <= 1)
                {
                    return;
                }
                // 血量转换成护盾
                Fix64 per = buffData.Value/100;
                // 计算护盾值
                int shield = (buffData.FromUnit.Hp * per).int_value;
                // The shield is FromUnit.Hp times Value/100, truncated. For example, Hp 5000 with
                // Value 40 gives 2000. It is computed before FixHp(1) is applied to the source.
                if (GlobalConstant.PrintBattleLog)
                {
                    buffData.BattleField.BattleInfo.AddLog($"科学献身 : [血量:{buffData.FromUnit.Hp}] * [转换比例:{per.Format()}]] = [护盾值:{shield}]", buffData.Unit.IsEnemy);
                }
                buffData.FromUnit.LifeComponent?.FixHp(1);
                // The shield is applied through UpdateShield. Then the owner's buff whose id is
                // held in MaxCount is removed.
                UpdateShield(buffData, true, shield);
                buffData.Unit?.BuffComponent?.RemoveBuff(buffData.MaxCount);
            }
            else
            {
                // On removal with a positive DamagePercent, the owner is healed by DamagePercent%
                // of the shield still left under this buff id. For example, 800 left at 50 heals
                // 400.
                if (buffData.DamagePercent > Fix64.zero && buffData.Unit != null )
                {
                    // The heal is credited to FromUnit only when its UnitData is still present,
                    // otherwise to null.
                    SubUnit attacker = buffData.FromUnit?.UnitData != null ? buffData.FromUnit : null;
                    int shield = buffData.Unit.UnitData.Shield.GetShield(buffData.Id);
                    // 计算回血值
                    int add = ( buffData.DamagePercent / 100 * shield).int_value;
                    int cure = buffData.Unit.LifeComponent?.DoCure(add, attacker, "None", false, buffData.GetSkillKind(), -1, buffData) ?? 0;
                    if (GlobalConstant.PrintBattleLog)
                    {
                        buffData.BattleField.BattleInfo.AddLog($"科学献身护盾回血 : [回血:{add}] = [剩余伤害:{shield}] x [护盾加成:{buffData.DamagePercent}%]", buffData.Unit.IsEnemy);
                    }
                }
                // The shield is always cleared on removal, whether or not a heal happened.
                UpdateShield(buffData, false, 0);
            }
            
        }

        /// <summary>
        /// 暴击回血
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        public static void CritCure(BuffData buffData, bool isAdd)
        {
            // Static, unlike the other handlers, and does nothing on removal.
            if(buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }
            if (isAdd)
            {
                // The heal is MaxHp/100 times Value. For example, MaxHp 3000 with Value 5 gives
                // 150. cure holds what DoCure actually restored, and the log shows it.
                int value = (buffData.Unit.MaxHp / Fix64.hundred * buffData.Value).int_value;
                int cure = buffData.Unit.LifeComponent.DoCure(value, buffData.FromUnit, "None", false, buffData.GetSkillKind(), -1, buffData);
                if (GlobalConstant.PrintBattleLog)
                {
                    buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}暴击回血 : {value} = {buffData.Unit.MaxHp} * {(buffData.Value/100).Format()}, 实际回血{cure}", buffData.Unit.IsEnemy);
                }
            }
        }

        /// <summary>
        /// 过量治疗
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void OverCure(BuffData buffData, bool isAdd)
        {
            if(buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }
            // Value is a pool of pending overflow healing. An empty pool disposes the buff on any
            // call, including removal.
            if(buffData.Value <= 0)
            {
                buffData.Dispose();
                return;
            }
            if (isAdd)
            {
                int value = buffData.Value.int_value;
                // GetRealCure returns the part of the pool that can be applied now. The rest is
                // written back as the new pool. For example, a pool of 500 with 200 usable leaves
                // 300.
                int real = buffData.Unit.LifeComponent.GetRealCure(value, buffData.FromUnit, "None");
                // 剩余过量
                value -= real;
                buffData.Value = Fix64.New(value);
                // This is the only DoCure call in this file that passes true as the fourth
                // argument.
                buffData.Unit.LifeComponent.DoCure(real, buffData.FromUnit, "None", true, buffData.GetSkillKind(), -1, buffData);
                if (GlobalConstant.PrintBattleLog)
                {
                    buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)}过量治疗回血 : {value}, 实际回血{real}", buffData.Unit.IsEnemy);
                }
                // Once the pool reaches zero the buff disposes itself. Otherwise the leftover is
                // applied on later adds.
                if (value <= 0)
                {
                    buffData.Dispose();
                }
            }
        }

        /// <summary>
        /// 范围伤害
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void AreaDamage(BuffData buffData, bool isAdd)
        {
            // There is no isAdd check, so the area hit happens on removal as well as on add.
            if(buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }
            // Gathers every enemy-camp unit from all skill sites relative to the owner. A null
            // result ends the call before any audio.
            LongArray units = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.EnemyCamp, SkillSite.All, buffData.Unit);
            if(units == null)
            {
                return;
            }
            for (int index = 0; index < units.Length; index++)
            {
                SubUnit unit = buffData.BattleField.GetUnit(units[index]);
                if (unit == null  || unit.IsDie )
                {
                    continue;
                }
                // 投射者拥有者挂掉
                if (buffData.Unit == null || buffData.Unit.IsDie)
                {
                    // The owner is rechecked on every iteration. Once it is null or dead, the
                    // remaining enemies are skipped, but the audio still plays.
                    break;
                }
                // 范围内部
                bool isInner = SkillHelper.Instance.CheckInUnitArea(SkillScope.Area, buffData.Area, unit.Position, buffData.Unit, unit.Forward);
                // Membership is tested with buffData.Area around the owner, using each target's
                // position and Forward.
                if (isInner)
                {
                    // The owner's GetDamage gets DamagePercent as a ratio, for example 0.5 for 50,
                    // and the result is dealt to the target credited to the owner.
                    int damage = buffData.Unit.GetDamage(unit.Id, buffData.DamagePercent / 100);
                    unit.Damage(damage, false, buffData.Unit.Id, 50, 0, buffData);
                }
            }
            // The audio plays after the sweep whether or not any unit was inside the area.
            buffData.PlayAudio();
            units.Dispose();
        }

        /// <summary>
        /// 附带当前生命百分比伤害
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void AtkHpDamage(BuffData buffData, bool isAdd)
        {
            // Needs a living TargetUnit with a life component, and only acts on add.
            if (isAdd && buffData.TargetUnit != null && !buffData.TargetUnit.IsDie && buffData.TargetUnit.LifeComponent != null)
            {
                int curHp = buffData.TargetUnit.LifeComponent.CurHp;
                // Damage is the target's current HP times DamagePercent/100. For example, CurHp
                // 1200 at 10 gives 120. The damage shrinks as the target loses HP.
                int damage = (curHp * buffData.DamagePercent / 100).int_value;
                buffData.TargetUnit.Damage(damage, false, buffData.Unit.Id, 50, 0, buffData);
                if (GlobalConstant.PrintBattleLog)
                {
                    buffData.BattleField.BattleInfo.AddLog($"附带当前生命百分比伤害: {damage} = {curHp} * {(buffData.DamagePercent/100).Format()}", buffData.Unit.IsEnemy, true);
                }
                // When MaxCount is above 1 and the reference count has reached it, the current
                // frame time goes into LastFixValue. Otherwise LastFixValue is zeroed.
                if (buffData.MaxCount > 1 && buffData.RefCounter.RefCount >= buffData.MaxCount)
                {
                    buffData.LastFixValue = buffData.Unit.BattleField.FrameTimer.FixedTime;
                }
                else
                {
                    buffData.LastFixValue = 0;
                }
            }
        }

        /// <summary>
        /// 普攻降低主技能冷却时间
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void AtkDownMainCD(BuffData buffData, bool isAdd)
        {
            if (isAdd && buffData.Unit != null && !buffData.Unit.IsDie)
            {
                // Nothing happens until the attack counter reaches MaxCount. Below that,
                // LastFixValue is cleared.
                if (buffData.RefCounter.RefCount >= buffData.MaxCount)
                {
                    // With no main skill, a skill already off cooldown or a skill being released,
                    // one count is handed back through Release(1) and the cooldown is left alone.
                    SkillData mainSkill = buffData.Unit.SkillComponent?.MainSkill;
                    // 施放状态和冷却未完成
                    if (mainSkill == null || mainSkill.PassTime >= mainSkill.CoolTime || mainSkill.IsRelease)
                    {
                        // 引用计数重置
                        buffData.RefCounter.Release(1);
                        return;
                    }
                    // ResetTime is given PassTime + Value, which advances the elapsed time by
                    // Value. For example, PassTime 3 with Value 2 becomes 5 out of CoolTime.
                    if (GlobalConstant.PrintBattleLog)
                    {
                        buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} 普攻[{buffData.RefCounter.RefCount}/{buffData.MaxCount}]" 
                                    + $"减少主技能[{buffData.Value}]秒", buffData.Unit.IsEnemy);
                    }
                    // 重置技能冷却
                    mainSkill.ResetTime(mainSkill.PassTime + buffData.Value);
                    // With a positive CheckTime the count is kept and the frame time is stamped.
                    // Otherwise the counter is reset to 0 so counting starts over.
                    if(buffData.Config.CheckTime > 0)
                    {
                        buffData.LastFixValue = buffData.Unit.BattleField.FrameTimer.FixedTime;
                    }
                    else
                    {
                        // 重置连击次数
                        buffData.RefCounter.Reset(0);
                    }
                }
                else
                {
                    buffData.LastFixValue = 0;
                }
            }
        }

        /// <summary>
        /// 普攻额外伤害
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void AtkExtDamage(BuffData buffData, bool isAdd)
        {
            // The bonus is Damage times DamagePercent/100 in float, truncated. For example, Damage
            // 400 at 30 gives 120, credited to the owner.
            if (isAdd && buffData.TargetUnit != null && !buffData.TargetUnit.IsDie)
            {
                buffData.TargetUnit.Damage((int)(buffData.Damage * buffData.DamagePercent.flt_value/100), false, buffData.Unit.Id, 50, 0, buffData);
            }
        }

        /// <summary>
        /// 持续存在
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void KeepAlive(BuffData buffData, bool isAdd)
        {
        }

        /// <summary>
        /// 无敌状态
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void Invincible(BuffData buffData, bool isAdd)
        {
            // Acts only on removal. It first heals DamagePercent% of MaxHp when that value is
            // positive, then adds the buff id read from Other "Buff" to the owner.
            if(buffData.Unit != null && !buffData.Unit.IsDie && !isAdd)
            {
                if(buffData.DamagePercent > 0)
                {
                    buffData.Unit.LifeComponent.DoCure((buffData.DamagePercent/100 * buffData.Unit.LifeComponent.MaxHp).int_value, buffData.FromUnit, "None", false, buffData.GetSkillKind(), -1, buffData);
                }
                int buffId = buffData.Other.QueryInt("Buff");
                buffData.Unit.BuffComponent.AddBuff(buffId, buffData.Unit, true);
            }
        }

        /// <summary>
        /// 嘲讽造成额外伤害
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void RidiculeDamage(BuffData buffData, bool isAdd)
        {
            if (isAdd && buffData.TargetUnit != null && !buffData.TargetUnit.IsDie)
            {
                // The extra hit applies only when the target's fight distance record has a
                // ForceTargetId equal to Value.int_value. The amount is computed as in
                // AtkExtDamage.
                FightDistance distance = buffData.BattleField.FightComponent.GetFightDistance(buffData.TargetUnit.Id);
                if (distance != null && distance.ForceTargetId == buffData.Value.int_value)
                {
                    buffData.TargetUnit.Damage((int)(buffData.Damage * buffData.DamagePercent.flt_value / 100), false, buffData.Unit.Id, 50, 0, buffData);
                }
            }
        }

        /// <summary>
        /// 大招暴击强化
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void WarCritStrengthen(BuffData buffData, bool isAdd)
        {
            if (isAdd && buffData.FromUnit != null && buffData.Unit != null)
            {
                // The value is FromUnit's WarCritStrengthen buff value. A positive value creates
                // the son buff named by Other "Buff", with Value set to that value times 100.
                Fix64 value = buffData.FromUnit.UnitData.GetBuffValue((int)BuffValueType.WarCritStrengthen);
                if(value > 0)
                {
                    var buffId = buffData.Other.QueryInt("Buff");
                    UnitBuffConfig buffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
                    BuffData sonBuffData = BuffData.Create(buffConfig, buffData.Unit.BuffComponent, true);
                    sonBuffData.SetUnit(buffData.Unit, buffData.TargetUnit);
                    sonBuffData.Value = value * 100;
                    // isAdd is always true at this point, so the son buff is added with true as
                    // its second argument.
                    buffData.Unit.BuffComponent.AddBuff(sonBuffData, isAdd, true);
                }
            }
        }

        /// <summary>
        /// 重伤加深
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void ArchorHurtDeep(BuffData buffData, bool isAdd)
        {
            if (isAdd && buffData.FromUnit != null && buffData.Unit != null)
            {
                // Like WarCritStrengthen, but the son copies this buff's LastTime and is added
                // with false as the second argument.
                Fix64 value = buffData.FromUnit.UnitData.GetBuffValue((int)BuffValueType.ArchorHurtDeep);
                if (value > 0)
                {
                    var buffId = buffData.Other.QueryInt("Buff");
                    UnitBuffConfig buffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
                    BuffData sonBuffData = BuffData.Create(buffConfig, buffData.Unit.BuffComponent, true);
                    sonBuffData.SetUnit(buffData.Unit, buffData.TargetUnit);
                    sonBuffData.LastTime = buffData.LastTime;
                    sonBuffData.Value = value * 100;
                    buffData.Unit.BuffComponent.AddBuff(sonBuffData, false, true);
                }
            }
        }

        /// <summary>
        /// 队长技能CD
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void LeaderSkillCDUp(BuffData buffData, bool isAdd)
        {
            if (isAdd && buffData.FromUnit != null && buffData.Unit != null)
            {
                // Only units flagged IsCharger receive the buff named by Other "Buff".
                if (!buffData.Unit.UnitData.IsCharger)
                {
                    return;
                }
                int buffId = buffData.Other.QueryInt("Buff");
                buffData.Unit.BuffComponent.AddBuff(buffId, buffData.Unit, true);
            }
        }

        /// <summary>
        /// 巨大怪
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void VolumeMonster(BuffData buffData, bool isAdd)
        {
            if (isAdd && buffData.FromUnit != null && buffData.Unit != null)
            {
                // Bosses and non-monsters are excluded. Otherwise the unit's AI is turned off and
                // it is made unselectable before the delayed kill.
                if(buffData.Unit.IsBoss || !buffData.Unit.UnitData.IsMonster)
                {
                    return;
                }
                // 先关闭AI
                buffData.Unit.RefreshCustomeAI();
                // 添加不可选中
                buffData.Unit.AddCanSelect();
                // 2秒后击杀
                buffData.Unit.BattleField.FrameTimer.Delay(2000, () => {
                    // 修改状态
                    buffData.Unit.ReleaseCanSelect();
                    // 恢复AI
                    buffData.Unit.RefreshCustomeAI(false);
                    // 强制死亡
                    buffData.Unit.ForceDead(buffData.FromUnit.Id, 9999999);
                });
            }
        }

        /// <summary>
        /// 攻击骰子攻击力提高
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void AtkComponentAtkUp(BuffData buffData, bool isAdd)
        {
            if (isAdd && buffData.FromUnit != null && buffData.Unit != null)
            {
                // Targets FromUnit's own camp at the Comp site. Only units with IsAttackComp get
                // the buff.
                var units = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.FromUnit.UnitData.BattleCamp, SkillSite.Comp, buffData.FromUnit);
                int buffId = buffData.Other.QueryInt("Buff");
                // The config is looked up once. Its DelayTime goes through FixHelper.MicroSec and
                // is used as the delay for every unit.
                UnitBuffConfig buffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
                for (int i = 0; i < units.Length; i++)
                {
                    SubUnit unit = buffData.BattleField.GetUnit(units[i]);
                    if(unit == null || unit.UnitData.IsAttackComp == false)
                    {
                        continue;
                    }
                    buffData.Unit.BattleField.FrameTimer.Delay(FixHelper.MicroSec(buffConfig.DelayTime), () =>
                    {
                        // Each delayed add rechecks the captured unit, because it may have died or
                        // lost its buff component while the timer ran.
                        if (unit.IsDie || unit.BuffComponent == null)
                        {
                            return;
                        }
                       unit.BuffComponent.AddBuff(buffId, buffData.Unit, true);
                    });
                }
                units.Dispose();
            }
        }

        /// <summary>
        /// 分享攻击
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void ShareAttack(BuffData buffData, bool isAdd)
        {
            // The shared total is the owner's attack times Value/100, split among FromUnit's
            // guard-site Summoner units.
            if(isAdd && buffData.FromUnit != null && buffData.Unit != null)
            {
                // 分享攻击力
                Fix64 atk = buffData.Unit.UnitData.Attack * buffData.Value/100;
                // 召唤物
                LongArray units = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.FromUnit.UnitData.BattleCamp, SkillSite.Guard, buffData.FromUnit);
                // Null, dead and non-Summoner entries are set to 0 and Refresh runs before Length
                // is read again. The second loop uses each unit without a null check.
                bool isDirty = false;
                for (int i = 0; i < units.Length; i++)
                {
                    SubUnit unit = buffData.BattleField.GetUnit(units[i]);
                    if(unit == null || unit.IsDie ||unit.UnitData.UnitJob != UnitJob.Summoner)
                    {
                        units[i] = 0;
                        isDirty = true;
                    }
                }
                if (isDirty)
                {
                    units.Refresh();
                }
                // Each summoner gets atk divided by the count, truncated. For example, attack 900
                // at 50 gives 450, and 3 summoners get 150 each.
                if(units.Length > 0)
                {
                    // 均分攻击力
                    int atkPer = (atk / units.Length).int_value;
                    for (int i = 0; i < units.Length; i++)
                    {
                        SubUnit unit = buffData.BattleField.GetUnit(units[i]);
                        // The attack is written into an attribute group keyed by
                        // AllAttrControlType and this buff's BuffId.
                        unit.UnitData.Groups.Refresh(AttrType.BuildKey(AttrType.AllAttrControlType, buffData.BuffId),group =>
                        {
                            group.AddAttr(UnitAttr.Atn, atkPer);
                        });
                    }
                }
                units.Dispose();
            }
        }

        /// <summary>
        /// 全体技能冷却减少(公司BUFF)
        /// </summary>
        /// <param name="buffData"></param>
        /// <param name="isAdd"></param>
        void AllSkillCDDesc(BuffData buffData, bool isAdd)
        {
            if (isAdd && buffData.FromUnit != null && buffData.Unit != null)
            {
                // Only Ladder battles are affected. In every other battle type the handler returns
                // at once.
                if(buffData.BattleType != BattleType.Ladder)
                {
                    return;
                }
                // 大招减少技能CD
                LongArray units = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.FromUnit.UnitData.EnemyCamp, SkillSite.Hero, buffData.FromUnit);
                // For each enemy hero of FromUnit with an active skill, Config.Value is added to
                // the main skill's BaseSkillCD, and each change is logged at error level.
                for (int i = 0; i < units.Length; i++)
                {
                    SubUnit targetUnit = buffData.BattleField.GetUnit(units[i]);
                    if (targetUnit == null || targetUnit.IsDie || targetUnit.SkillComponent == null || !targetUnit.SkillComponent.ExistActive)
                    {
                        continue;
                    }
                    Fix64 basecd = targetUnit.SkillComponent.MainSkill.BaseSkillCD;
                    basecd += buffData.Config.Value;
                    targetUnit.SkillComponent.MainSkill.BaseSkillCD = basecd;
                    Log.Error($"增加单位冷却时间：{targetUnit.SkillComponent.MainSkill.Config.Id}--{targetUnit.SkillComponent.MainSkill.BaseSkillCD}");
                }
                units.Dispose();
            }
        }
    }
}

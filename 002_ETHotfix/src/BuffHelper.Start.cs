/*
 * Holds battle buff handlers that run when a buff is added or removed, plus helpers that resolve
 * which unit a generic trigger buff should act on. Most handlers do work only when isAdd is true.
 * A handler reads its tuning from the buff's Value, DamagePercent and named fields in Other, then
 * applies the effect in one of a few ways: it changes the holder's battle data directly, creates
 * and adds child buffs through AddBuff, fires bullets, or releases skills. Some handlers subscribe
 * to battlefield events and act later inside the callback. Others count triggers on
 * buffData.RefCounter and act only once a configured count is reached, then reset the counter.
 * TriggerSkill and TriggerBuff first ask GetTarget for a single unit and, if it returns none, fall
 * back to the unit list from GetTargetArray.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public partial class BuffHelper : SingleComponent<BuffHelper>
    {
        /// <summary>
        /// On add, subscribes to the summoning castle's "SummonUnit" event, so the check runs for
        /// every unit summoned afterwards rather than only once.
        /// </summary>
        private void ControlSummoner(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                if (buffData.FromUnit != null
                    && buffData.Unit != null) 
                {
                    // The castle is captured in a local so the callback keeps using the same
                    // castle even if buffData changes later.
                    SubUnit castle = buffData.FromUnit.Castle; 
                    castle.Subscribe("SummonUnit", (long id) => 
                    {
                        this.ControlSummoner_SommonUnit(castle, id);
                    },true);
                }
            }    
        }

        private void ControlSummoner_SommonUnit(SubUnit castle, long id)
        {
            // Ignores summons that are missing, disposed or already dead, and any summon that
            // belongs to the castle's own camp.
            SubUnit sub = castle.BattleField.GetUnit(id);
            if (sub == null || sub.IsDisposed || sub.IsDie)
            {
                return;
            }
            if (sub.UnitData.RealCamp == castle.UnitData.RealCamp)
            {
                return;
            }
            // Buff value 470 holds the config id of the unit to take control of; a value of 1 or
            // less means none has been chosen yet.
            Fix64 unitId = castle.UnitData.GetBuffValue(470);
            if (unitId.int_value <= 1)
            {
                // The first enemy summon seen after that becomes the recorded unit, and the value
                // is read back so the comparison below uses the stored number.
                castle.BattleUnitData.UpdateBuff(470, sub.UnitId);
                unitId = castle.BattleUnitData.GetBuffValue(470);
                Log.Error($"记录全局操控单位：{unitId.int_value}");
            }
            // Only summons whose config id matches the recorded one are set to switch sides, and
            // they are credited to this castle.
            if (sub.UnitId == unitId.int_value)
            {
                castle.BattleField.BattleUnit.SetMutinyUnit(id, 9999, castle.Id);
                Log.Error("设置倒戈单位：" + SingleComponent<UnitHelper>.Instance.GetName(castle.UnitId));
            }
        }

        /// <summary>
        /// Applies the configured "Buff" to enemy units for a duration equal to this buff's Value,
        /// with this buff's unit set as the source.
        /// </summary>
        private void LionDazy(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                if (buffData.FromUnit != null
                    && buffData.Unit != null)
                {
                    BattleUnitComponent unitComponent = buffData.BattleField.BattleUnit;
                    // Queries every skill site of the enemy camp relative to the source unit; the
                    // returned LongArray is disposed after the loop.
                    LongArray units = unitComponent.GetUnitBySkillSite(buffData.FromUnit.UnitData.EnemyCamp, SkillSite.All, buffData.FromUnit);
                    int buffId = buffData.Other.QueryInt("Buff");
                    for (int i = 0; i < units.Length; i++)
                    {
                        SubUnit tempUnit = buffData.BattleField.GetUnit(units[i]);
                        // Castles and armor units are skipped. Non-heroes are also skipped when
                        // they stand at site 2; heroes pass regardless of site.
                        if (tempUnit != null && !tempUnit.IsCastle && !tempUnit.UnitData.IsArmor)
                        {
                            if (tempUnit.RefData.IsHero || tempUnit.UnitData.Site != 2)
                            {
                                // A fresh BuffData is created for each target so that no two units
                                // share one buff instance.
                                UnitBuffConfig buffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
                                BuffData tempBuff = BuffData.Create(buffConfig, this);
                                tempBuff.LastTime = buffData.Value;
                                tempBuff.SetUnit(tempUnit, buffData.Unit, 0L);
                                tempUnit.BuffComponent.AddBuff(tempBuff);
                            }
                        }
                    }
                    units.Dispose();
                    units = null;
                }
            }
        }

        /// <summary>
        /// Subscribes once to "UnitDie". Whenever a summon from the holder's camp dies, each living
        /// summon whose master is the holder receives the buff whose id is this buff's Value.
        /// </summary>
        private void SummonDie(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                if (buffData.Unit != null && !buffData.Unit.IsDie
                    && buffData.LastIntValue == 0)  //只加载一次
                {
                    // LastIntValue works as a one-shot flag: if the handler runs again, the second
                    // call does not subscribe a duplicate callback.
                    buffData.LastIntValue = 1;
                    buffData.Subscribe<long>("UnitDie", (long id) =>
                    {
                        // The callback can outlive the buff or its holder, so it does nothing once
                        // either is gone or dead.
                        if (buffData.IsDisposed || buffData.Unit == null
                            || buffData.Unit.IsDie)
                        {
                            return;
                        }
                        SubUnit deadUnit = buffData.BattleField.GetUnit(id);
                        if (deadUnit != null && deadUnit.IsDie && deadUnit.UnitData.IsSummon
                            && buffData.Unit.UnitData.RealCamp == deadUnit.UnitData.RealCamp)
                        {
                            var group = deadUnit.BattleField?.BattleUnit?.GetUnitsByCamp(deadUnit.UnitData.RealCamp);
                            if (group != null)
                            {
                                // Walks every site group of the dead summon's camp. A summon
                                // qualifies only when its MasterID resolves to the buff holder
                                // itself.
                                group.Foreach((site, unitIds) =>
                                {
                                    if (unitIds != null && unitIds.Length > 0)
                                    {
                                        for (int i = 0, len = unitIds.Length; i < len; i++)
                                        {
                                            SubUnit tempUnit = buffData.BattleField.GetUnit(unitIds[i]);
                                            if (tempUnit != null && !tempUnit.IsDisposed
                                                && !tempUnit.IsDie && tempUnit.UnitData.IsSummon)
                                            {
                                                SubUnit masterUnit = buffData.BattleField?.GetUnit(tempUnit.MasterID);
                                                if (masterUnit != null && masterUnit.Id == buffData.Unit.Id)
                                                {
                                                    int buffId = buffData.Value.int_value;
                                                    AddBuff(buffId, tempUnit);
                                                }
                                            }
                                        }
                                    }
                                });
                            }
                            if (Define.IsEditorMode && GlobalConstant.PrintBattleLog
                                && buffData.BattleField.EnableLog)
                            {
                                Log.Info($"[{SingleComponent<UnitHelper>.Instance.GetName(buffData.Unit.UnitData.RefData.Id)}] 收到死亡召唤物增强");
                            }
                        }
                    }, true);
                }
            }
        }
        
        /// <summary>
        /// Gives the configured "Buff" to every living hero on the holder's floor of its team,
        /// including the holder when it is a hero.
        /// </summary>
        private void GuardianFloorHp(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                if (buffData.Unit == null || buffData.Unit.IsDisposed
                    || buffData.Unit.IsDie)
                {
                    return;
                }
                List<long> tempFloorUnits = buffData.Unit.TeamData.GetFloorUnits(buffData.Unit.UnitData.Floor);
                if (tempFloorUnits != null)
                {
                    if (tempFloorUnits.Count > 0)
                    {
                        foreach (long unitId in tempFloorUnits)
                        {
                            SubUnit tempUnit = buffData.BattleField.GetUnit(unitId);
                            if (tempUnit != null && !tempUnit.IsDisposed && !tempUnit.IsDie 
                                && tempUnit.UnitData.IsHero)
                            {
                                int buffId = buffData.Other.QueryInt("Buff");
                                AddBuff(buffId, tempUnit);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the living guardian heroes in the holder's camp and, once at least "Count" of
        /// them exist, summons a random boss whose Hp and attack are percentages of those
        /// guardians' summed MaxHp and Attack.
        /// </summary>
        private void SummonRandomBoss(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                int desHpPercent = buffData.Other.QueryInt("Hp");
                int desAtkPercent = buffData.Other.QueryInt("Atk");
                int limitCount = buffData.Other.QueryInt("Count");           
                // These totals are summed inside the Foreach callback, so they must be declared
                // outside it.
                int desHp = 0, desAtk = 0;
                int guardianCount = 0;
                var unitCompnent = buffData.BattleField.BattleUnit;
                var castle = buffData.Unit.Castle;
                var group = unitCompnent.GetUnitsByCamp(buffData.Unit.UnitData.RealCamp);
                group.Foreach((site, units) =>
                {
                    if (group != null && units.Length > 0)
                    {
                        for (int i = 0, len = units.Length; i < len; i++)
                        {
                            SubUnit tempUnit = buffData.BattleField.GetUnit(units[i]);
                            if (tempUnit != null && !tempUnit.IsDisposed && !tempUnit.IsDie
                                && tempUnit.UnitData.IsHero && tempUnit.UnitData.UnitJob == UnitJob.Guardian)
                            {
                                guardianCount++;
                                desHp += tempUnit.MaxHp;
                                desAtk += tempUnit.UnitData.Attack;
                            }
                        }
                    }
                });
                // With "Count" set to 3 and only two guardians alive, no boss is summoned.
                if (guardianCount < limitCount)
                {
                    return;
                }
                // Boss candidates of the AbyssTotems and Wall races are dropped, as are those
                // flagged CantSummoned in their config.
                List<int> unitIds = UnitConfigCategory.Instance.GetMonsters(MonsterType.Boss);              
                List<int> unFlitters = new List<int>();   
                foreach (int unitId in unitIds)
                {
                    UnitConfig config = UnitConfigCategory.Instance.Get(unitId);
                    if (config != null)
                    {
                        switch (config.UnitRace)
                        {
                            case UnitRace.AbyssTotems:
                            case UnitRace.Wall:
                                continue;
                        }
                        if (config.Other.QueryBoolean("CantSummoned", false))
                        {
                            continue;
                        }
                        unFlitters.Add(unitId);
                    }
                }
                // The unit's own RandomX picks the boss, so the choice comes from the battle's
                // random source rather than an unrelated one.
                int randConfigId = unFlitters[buffData.Unit.Random.Next(unFlitters.Count)];
                UnitConfig unitConfig = UnitConfigCategory.Instance.Get(randConfigId);
                UnitData data = buffData.BattleField.BattleUnit.CreateUnitData(buffData.Unit.TeamData, unitConfig.Id, 1, 0);                
                // Example: guardians with MaxHp 1000 and 1500 and "Hp" 50 give 2500 * 50 / 100 =
                // 1250 Hp.
                data.BattleData.SetSpecialAttr("Hp", (Fix64.New(desHp * desHpPercent / 100.0f)).int_value);
                // The attack share is written to "Atn" for physical bosses and to "Int" for magic
                // bosses; any other attack type keeps its configured attack.
                switch (data.AtkType)
                {
                    case AtkType.Physical:
                        data.BattleData.SetSpecialAttr("Atn", (Fix64.New(desAtk * desAtkPercent / 100.0f)).int_value);
                        break;
                    case AtkType.Magic:
                        data.BattleData.SetSpecialAttr("Int", (Fix64.New(desAtk * desAtkPercent / 100.0f)).int_value);
                        break;
                }
                // The summon appears at the castle position. Attack, path and move components are
                // added so it can act on its own.
                SubUnit shootUnit = UnitFactory.CreateSummon(data, castle.Position);
                shootUnit.Logic.AddComponent<AttackComponent>();
                shootUnit.Logic.AddComponent<UnitPathComponent>();
                shootUnit.Logic.AddComponent<UnitMoveComponent>();
            }
        }

        /// <summary>
        /// Grants the holder a shield equal to Value percent of its MaxHp, then adds the child buff
        /// to the holder as well.
        /// </summary>
        private void ChargerShield(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                if (buffData.Unit == null || buffData.Unit.IsDisposed
                    || buffData.Unit.IsDie)
                {
                    return;
                }
                BuffData shieldBuff = this.GetShield();
                // The shield reuses this buff's config id.
                shieldBuff.Id = buffData.Config.Id;
                // Example: Value 20 on a unit with MaxHp 5000 gives a 1000-point shield.
                shieldBuff.Value = buffData.Value * buffData.Unit.MaxHp / 100;
                int oldValue = buffData.Unit.UnitData.Shield.TotalRemainShield;
                AddBuff(shieldBuff, buffData.Unit, buffData.Unit, false);
                if (buffData.SonBuffData != null)
                {
                    AddBuff(buffData.SonBuffData, buffData.Unit, buffData.Unit, false);
                }
            }
        }

        /// <summary>
        /// Once the holder's total remaining shield falls to 1 or less, removes the child buff and
        /// this buff, then adds the configured "Buff" to the holder.
        /// </summary>
        private void CheckChargerShield(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                int shieldValue = buffData.Unit.UnitData.Shield.TotalRemainShield;
                if (shieldValue <= 1)
                {
                    int buffId = buffData.Other.QueryInt("Buff");
                    // The unit is captured before the two removals, and that captured reference is
                    // the one given the follow-up buff.
                    SubUnit unit = buffData.Unit;
                    buffData.Unit.BuffComponent.RemoveBuff(buffData.SonBuffData.Id);
                    buffData.Unit.BuffComponent.RemoveBuff(buffData.Id);
                    AddBuff(buffId, unit, null, 0L);
                }
            }
        }


        /// <summary>
        /// Gives the configured "Buff" to the unit with the highest Attack in the holder's own
        /// camp, which can be the holder itself.
        /// </summary>
        private void SkillCountShoot(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                var group = buffData.BattleField.BattleUnit.GetUnitsByCamp(buffData.Unit.UnitData.RealCamp);
                int maxAtk = 0;
                SubUnit target = null;
                group.Foreach((site, unitIds) =>
                {
                    for (int i = 0, len = unitIds.Length; i < len; i++)
                    {
                        SubUnit tempUnit = buffData.BattleField.GetUnit(unitIds[i]);
                        // The comparison is strictly greater, so the first unit found keeps a tie,
                        // and a unit whose Attack is not above 0 is never chosen.
                        if (tempUnit != null && tempUnit.UnitData.Attack > maxAtk)
                        {
                            target = tempUnit;
                            maxAtk = tempUnit.UnitData.Attack;
                        }
                    }
                });
                if (target == null)
                {
                    return;
                }
                int buffId = buffData.Other.QueryInt("Buff");
                AddBuff(buffId, target);
                if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
                {
                    Log.Info("添加到：" + SingleComponent<UnitHelper>.Instance.GetName(target.UnitId));
                }
            }
        }

        /// <summary>
        /// After RefCounter reaches "Count", picks one enemy site group by shoot distance and fires
        /// normal bullets at up to "Count" of its units in random order, then resets the counter.
        /// </summary>
        private void SkillCountShootEx(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                int count = buffData.Other.QueryInt("Count");
                int ejection = buffData.Other.QueryInt("Ejection");
                int damageFloat = buffData.Other.QueryInt("Damage");
                int resDamage = (int)(buffData.Unit.UnitData.Attack * damageFloat / 100.0f);
                RandomX random = buffData.Unit.Random;
                long unitId = buffData.Unit.Id;    
                // Example: with "Count" 3, the volley fires on the third counted trigger and
                // later, until Reset sets the count back.
                if (buffData.RefCounter.RefCount < count)
                {
                    return;
                }

                var unitCom = buffData.BattleField.BattleUnit;
                var group = unitCom.GetUnitsByCamp(buffData.Unit.UnitData.EnemyCamp);
                ArrayX<long> goodUnitIds = null;
                // "Ejection" 0 keeps the site group that holds the shortest shoot distance below
                // the starting bound of 40000. "Ejection" 1 keeps the group that holds the longest
                // distance above 0.
                int maxDis = 40000;
                int maxDes = 0;
                group.Foreach((site, unitIds) =>
                {
                    if (unitIds.Length > 0)
                    {
                        for (int i = 0; i < unitIds.Length; i++)
                        {
                            if (unitIds[i] == unitId)
                            {
                                continue;
                            }
                            SubUnit unit = buffData.BattleField.GetUnit(unitIds[i]);
                            if (unit == null)
                            {
                                continue;
                            }
                            // Each candidate's shoot data comes from that unit's own attack
                            // component, drawn with the holder's random source.
                            var shootData = unit.AtkComponent.GetShootData(false, random);
                            if (shootData == null)
                            {
                                continue;
                            }
                            switch (ejection)
                            {
                                case 0:
                                    if (shootData.Distance < maxDis)
                                    {
                                        goodUnitIds = unitIds;
                                        maxDis = shootData.Distance;
                                    }
                                    break;
                                case 1:
                                    if (shootData.Distance > maxDes)
                                    {
                                        goodUnitIds = unitIds;
                                        maxDes = shootData.Distance;
                                    }
                                    break;
                            }
                        }
                    }
                });
                if(goodUnitIds != null)
                {
                    // The winning site's whole id list is shuffled. The loop stops at the smaller
                    // of the unused count and "Count".
                    RandomList<long> randmList = new RandomList<long>(goodUnitIds, random);
                    for (int i = 0; i < randmList.UnUseCount && i < count; i++)
                    {

                        SubUnit unit = buffData.BattleField.GetUnit(randmList[i]);
                        if (unit == null)
                        {
                            continue;
                        }
                        BulletFactory.ShootNormal(buffData.Unit, unit, false, 0.5f);
                    }
                    // The counter is reset only when a group was found, so without any valid
                    // target the count keeps building.
                    buffData.RefCounter.Reset();
                }
            }
        }

        /// <summary>
        /// Heals the living holder by its full MaxHp and then applies the configured "Buff", in
        /// that order, inside the same life-component check.
        /// </summary>
        private void FightTheDeath(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                SubUnit sub = buffData.Unit;
                if (sub == null || sub.IsDisposed || sub.IsDie)
                {
                    return;
                }
                var lifeCom = sub.LifeComponent;
                if (lifeCom != null)
                {
                    lifeCom.DoCure(buffData.Unit.MaxHp, buffData.FromUnit, "None", false, buffData.GetSkillKind(), -1, buffData);
                    int buffId = buffData.Other.QueryInt("Buff");
                    AddBuff(buffId, buffData.Unit);
                }
            }
        }

        /// <summary>
        /// Passes the full cool time as the pass time, in the same way DownMainCD passes PassTime +
        /// desTime to ResetTime, so the main skill lands at the end of its cooldown.
        /// </summary>
        private void SkillCDReset(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                SubUnit sub = buffData.Unit;
                if (sub == null || sub.IsDisposed || sub.IsDie)
                {
                    return;
                }
                var skillCom = sub.SkillComponent;
                if (skillCom != null)
                {
                    var mainSkill = skillCom.MainSkill;
                    if (mainSkill != null)
                    {
                        mainSkill.ResetTime((Fix64)mainSkill.CoolTime.flt_value);
                    }
                }
            }
        }

        /// <summary>
        /// On add, only removes this buff's child buff from the holder.
        /// </summary>
        private void OnceSkillUp(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                buffData.Unit.BuffComponent.RemoveBuff(buffData.SonBuffData.Id);               
            }
        }

        /// <summary>
        /// Turns the holder's last heal into a shield through UpdateShield. Example: a last cure of
        /// 400 with Value 25 gives a 100-point shield.
        /// </summary>
        private void CureGetShield(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                if (buffData.Unit == null || buffData.Unit.IsDisposed
                    || buffData.Unit.IsDie)
                {
                    return;
                }
                int lastCureHp = buffData.Unit.LifeComponent.LastCureHp;
                int shieldValue = (lastCureHp * buffData.Value / 100).int_value;
                UpdateShield(buffData, true, shieldValue);
            }            
        }

        /// <summary>
        /// Runs on both add and remove. The hp line comes from "LowHpLine", and the bonus is Value
        /// / 100 scaled by the count from GetOnceCount.
        /// </summary>
        private void LowHpExtDamage(BuffData buffData, bool isAdd)
        {
            int count = buffData.GetOnceCount(isAdd);
            Fix64 lowHpLine = buffData.Other.QueryFix64("LowHpLine");
            buffData.Unit.UnitData.BattleData.UpdateLowHpDamage(lowHpLine.int_value, buffData.Value / 100 * count);
        }

        /// <summary>
        /// Same shape as the low-hp version and reads the same "LowHpLine" key, but feeds
        /// UpdateHighHpDamage.
        /// </summary>
        private void HighHpExtDamage(BuffData buffData, bool isAdd)
        {
            int count = buffData.GetOnceCount(isAdd);
            Fix64 lowHpLine = buffData.Other.QueryFix64("LowHpLine");
            buffData.Unit.UnitData.BattleData.UpdateHighHpDamage(lowHpLine.int_value, buffData.Value / 100 * count);
        }

        /// <summary>
        /// Turns Value percent of the holder's last hp cost into a per-time amount for buff config
        /// 1412, spread over that buff's LastTime.
        /// </summary>
        private void ArcherDamageDelay(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                SubUnit sub = buffData.Unit;
                if (sub == null || sub.IsDisposed || sub.IsDie)
                {
                    return;
                }
                int lastCostHp = buffData.Unit.LifeComponent.LastCostHp;
                int buffId = 1412;
                UnitBuffConfig buffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
                BuffData tempBuff = BuffData.Create(buffConfig);
                // Example: a last hp cost of 600, Value 50 and LastTime 3 give 600 * 50 / 100 / 3
                // = 100.
                tempBuff.Value = lastCostHp * buffData.Value / 100 / tempBuff.LastTime;
                this.AddBuff(tempBuff, buffData.Unit, buffData.Unit, false);                
            }
        }

        /// <summary>
        /// Keeps buff 1409 on the holder only while its current attack target equals the last unit
        /// it attacked; otherwise the buff is removed.
        /// </summary>
        private void SameTargerAtkSpeed(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                SubUnit sub = buffData.Unit;
                if (sub == null || sub.IsDisposed || sub.IsDie)
                {
                    return;
                }
                long lastTargetId = buffData.Unit.UnitData.LastAttackIID;
                // A LastAttackIID of 0 or less means no previous target is known, so the holder
                // takes the removal branch.
                if (lastTargetId > 0 && buffData.Unit.AtkComponent.TargetId == lastTargetId)
                {
                    int buffId = 1409;
                    UnitBuffConfig buffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
                    BuffData tempBuff = BuffData.Create(buffConfig);
                    tempBuff.Id = buffConfig.Id;
                    tempBuff.Value = buffData.Value;
                    this.AddBuff(tempBuff, buffData.Unit, buffData.Unit, false);
                }
                else
                {
                    buffData.Unit.BuffComponent.RemoveBuff(1409L);
                }
            }
        }

        /// <summary>
        /// Adds Value / 100 to the castle's OnceCastleSkill multiplier, at most MaxCount times, and
        /// counts the additions in LastIntValue.
        /// </summary>
        private void OnceCastleSkill(BuffData buffData, bool isAdd)
        {
            if (!isAdd)
            {
                return;
            }
            Fix64 before;
            SubUnit unit = buffData.Unit?.Castle;
            if (unit == null || unit.IsDie)
            {
                return;
            }
            before = unit.UnitData.BattleData.OnceCastleSkill;
            // When the castle's multiplier is back at zero, the local count also restarts, so the
            // stacks can build again.
            if (before == 0)
            {
                buffData.LastIntValue = 0;
            }
            // RefCounter is reset on every call, including calls that stop at the cap below.
            buffData.RefCounter.Reset();
            if (buffData.LastIntValue >= buffData.MaxCount)
            {
                return;
            }
            // Example: Value 20 adds 0.2 per application, so three applications take the
            // multiplier from 0 to 0.6.
            unit.UnitData.BattleData.OnceCastleSkill += buffData.Value / 100;
            buffData.LastIntValue++;          
            // Publishes so the UI can redraw this single buff with its new stack count.
            buffData.BattleField.MsgManager.Publish<long>("RefreshSingleBuff", buffData.Id);
            if (GlobalConstant.PrintBattleLog)
            {
                buffData.BattleField.BattleInfo.AddLog($"[{buffData.LastIntValue}]堡垒技能伤害增加至 : {(before * 100 + buffData.Value).Format()}%",
                  buffData.Unit.IsEnemy);
            }            
        }

        /// <summary>
        /// Fires one extra bullet at the buff's target, scaled by DamagePercent / 100 (60 gives
        /// 0.6), once CheckNeedBuff accepts that target.
        /// </summary>
        private void DoubleShoot(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                if (buffData.Unit != null
                    && buffData.TargetUnit != null)
                {
                    if (!this.CheckNeedBuff(buffData, buffData.TargetUnit))
                    {
                        return;
                    }                    
                    BulletFactory.ShootBulletEx(buffData.Unit, buffData.TargetUnit, false, buffData.DamagePercent / 100.0f);
                }
            }
        }

        /// <summary>
        /// Registers, or on remove unregisters, a target filter for the holder under this buff's id
        /// in the fight component. The filter is not added or removed on its own.
        /// </summary>
        private void PriorityAtk(BuffData buffData, bool isAdd)
        {
            if (buffData.Unit == null)
            {
                return;
            }
            // A Config.Attr of 0 keeps targets that carry the required buff type; any other Attr
            // keeps targets that lack it.
            bool isHave = buffData.Config.Attr == 0;
            int targetNeed = buffData.Other.QueryInt("TargetNeedBuffType");
            // A missing "TargetNeedBuffType" is logged as a config error, and no filter is
            // registered.
            if (targetNeed == 0)
            {
                Log.Error($"没有填写优先攻击目标必须带有的Buff类型: {buffData.Config.Id} - {buffData.Config.BuffType}");
                return;
            }
            buffData.BattleField.FightComponent.UpdateUnitCheck(buffData.Unit, isAdd, buffData.Id, (targetId) 
                => {
                    SubUnit sub = buffData.BattleField.GetUnit(targetId);
                    if (sub == null || sub.IsDie || sub.BuffComponent == null)
                    {
                        return false;
                    }
                    bool isMeet = sub.BuffComponent.ExistBuffEx(targetNeed);
                    if (!isHave)
                    {
                        return !isMeet;
                    }
                    return isMeet;
                });
        }

        /// <summary>
        /// Moves the main skill's elapsed cooldown by desTime. A positive value brings the skill
        /// closer to ready, and a negative value pushes it back.
        /// </summary>
        private void DownMainCD(BuffData buffData, bool isAdd)
        {
            if (isAdd && buffData.Unit != null && !buffData.Unit.IsDie)
            {
                SkillData data = buffData.Unit.SkillComponent?.MainSkill;
                if (data == null)
                {
                    return;
                }
                var cdTime = data.CoolTime;
                Fix64 desTime;
                // A nonzero DamagePercent makes the shift a percentage of the cool time; otherwise
                // Value is the shift in time units. Example: CoolTime 10 and DamagePercent 30 give
                // desTime 3.
                if (buffData.DamagePercent != Fix64.zero)
                {
                    desTime = cdTime / 100 * buffData.DamagePercent;
                }
                else
                {
                    desTime = buffData.Value;
                }
                // Skills with a locked cooldown accept only shifts that bring them closer to
                // ready.
                if (desTime < 0 && data.IsLockCD)
                {
                    return;
                }
                // While the skill is releasing, a positive shift is dropped. A negative one is
                // added to the release data's "InitPassTime" so that it takes effect after the
                // release.
                if (data.IsRelease)
                {
                    if (desTime < 0)
                    {
                        DData releaseData = data.GetReleaseData();
                        if (releaseData == null)
                        {
                            return;
                        }
                        releaseData.AddFix64("InitPassTime", desTime);
                    }
                    return;
                }
                // A positive shift on a skill that is already off cooldown does nothing.
                if (desTime >= 0 && data.PassTime >= cdTime)
                {
                    return;
                }
                if (GlobalConstant.PrintBattleLog)
                {
                    if (buffData.DamagePercent > 0)
                    {
                        buffData.BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitId)}减少主技能冷却： {cdTime.Format()} * {(buffData.DamagePercent / 100).Format()} = {desTime.Format()}",
                                buffData.Unit.IsEnemy);
                    }
                    else
                    {
                        buffData.BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitId)}减少主技能冷却： {desTime.Format()}",
                                 buffData.Unit.IsEnemy);                        
                    }
                }
                // Continuing the example: PassTime 4 with desTime 3 becomes 7.
                data.ResetTime(data.PassTime + desTime);               
            }
        }

        /// <summary>
        /// Runs on both add and remove, converts the "LowHpLine" field to an integer distance line,
        /// and scales Value / 100 by the GetOnceCount result.
        /// </summary>
        private void LowDistExtDamage(BuffData buffData, bool isAdd)
        {
            int count = buffData.GetOnceCount(isAdd);
            Fix64 lowDistLine = buffData.Other.QueryFix64("LowHpLine");
            buffData.Unit.UnitData.BattleData.UpdateLowDistDamane((Fix64)lowDistLine.int_value, buffData.Value / 100 * count);
        }

        /// <summary>
        /// Mirrors the low-distance handler; it also reads "LowHpLine" but feeds
        /// UpdateHighDistDamane.
        /// </summary>
        private void HighDistExtDamage(BuffData buffData, bool isAdd)
        {
            int count = buffData.GetOnceCount(isAdd);
            Fix64 lowDistLine = buffData.Other.QueryFix64("LowHpLine");
            buffData.Unit.UnitData.BattleData.UpdateHighDistDamane((Fix64)lowDistLine.int_value, buffData.Value / 100 * count);
        }

        /// <summary>
        /// After more than "Count" counted triggers, applies a one-stack copy of the configured
        /// "Buff" to the holder for "Time", then clears the counter.
        /// </summary>
        private void ElementAtkEffect(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                int count = buffData.Other.QueryInt("Count");
                // The check uses <=, so with "Count" 3 the effect fires on the fourth trigger.
                if (buffData.RefCounter.RefCount <= count)
                {
                    return;
                }
                int time = buffData.Other.QueryInt("Time");
                int buffId = buffData.Other.QueryInt("Buff");
                UnitBuffConfig buffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
                BuffData tempBuff = BuffData.Create(buffConfig);
                tempBuff.Value = buffData.Value;
                tempBuff.MaxCount = 1;
                // When the created buff has a child, the child gets the duration. For burning and
                // electrical children, the child's DamagePercent also takes this buff's Value.
                if (tempBuff.SonBuffData != null)
                {
                    switch (tempBuff.SonBuffData.Config.BuffType)
                    {
                        case BuffType.LastFire:
                        case BuffType.Electrical:
                            tempBuff.SonBuffData.DamagePercent = buffData.Value;
                            break;
                    }
                    tempBuff.SonBuffData.LastTime = time;
                }
                else
                {
                    tempBuff.LastTime = time;
                }          
                AddBuff(tempBuff, buffData.Unit, null, false);
                buffData.RefCounter.Clear();
            }
        }
          
        /// <summary>
        /// Gives each hero in the source unit's camp a fresh buff of the configured "Buff" type
        /// that carries this buff's Value, then disposes the unit list.
        /// </summary>
        private void ArmorDieBuff(BuffData buffData, bool isAdd)
        {
            if (isAdd)
            {
                int buffId = buffData.Other.QueryInt("Buff");
                UnitBuffConfig buffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
                BattleUnitComponent unitComponent = buffData.BattleField.BattleUnit;
                LongArray units = unitComponent.GetUnitBySkillSite(buffData.FromUnit.UnitData.RealCamp, SkillSite.Hero, buffData.FromUnit);
                for (int i = 0; i < units.Length; i++)
                {
                    SubUnit tempUnit = buffData.BattleField.GetUnit(units[i]);
                    if (tempUnit != null && tempUnit.RefData.IsHero)
                    {
                        BuffData tempBuff = BuffData.Create(buffConfig);
                        tempBuff.Value = buffData.Value;

                        if (Define.IsEditorMode && GlobalConstant.PrintBattleLog
                                && buffData.BattleField.EnableLog)
                        {
                            Log.Info($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(tempUnit.UnitId)}] ---{tempBuff.Value}");
                        }
                        AddBuff(tempBuff, tempUnit, null, false);
                    }
                }
                units.Dispose();
                units = null;
            }
        }

        /// <summary>
        /// Deals Damage to the holder, multiplied by the current stack count when the buff can
        /// stack, and may release a kill skill from the shooter where the target fell.
        /// </summary>
        private void PoisonSpit(BuffData buffData, bool isAdd)
        {
            if (!isAdd || buffData.Unit == null || buffData.Unit.IsDie)
            {
                return;
            }
            SubUnit shooter = buffData.FromUnit;
            int times = 1;
            // Example: Damage 10 with MaxCount 5 and RefCount 3 deals 30. When MaxCount is 1, the
            // stack count is ignored.
            if (buffData.MaxCount > 1)
            {
                times = UnityEngine.Mathf.Max(1, buffData.RefCounter.RefCount);
            }
            Fix64 damage = buffData.Damage * times;
            SubUnit target = buffData.Unit;
            int killSkillId = buffData.Other.QueryFix64("KillSkill").int_value;
            int tempHp = buffData.Unit.Damage(damage.int_value, false, buffData.TargetUnit.Id, 50L, 0, buffData, 0L);
            // The kill skill fires only when "KillSkill" is positive, the damage call returned a
            // positive value, and the target is dead afterwards.
            if (tempHp > 0 && target.IsDie && killSkillId > 0
                && shooter != null && shooter.SkillComponent != null)
            {
                shooter.SkillComponent.ReleaseSkill(killSkillId, target.Position);
            }
        }
       
        /// <summary>
        /// Adds one count to the target's thunderous mark, disposes the mark once its count reaches
        /// MaxCount, and then publishes a mark refresh for that target in either case.
        /// </summary>
        private void Thunderous(BuffData buffData, bool isAdd)
        {
            if (!isAdd)
            {
                return;
            }
            if (buffData.TargetUnit == null || buffData.TargetUnit.BuffComponent == null)
            {
                return;
            }
            BuffData thunderBuff = buffData.TargetUnit.BuffComponent.GetBuff(BuffType.ThunderousMark);
            if (thunderBuff == null)
            {
                return;
            }   
            thunderBuff.AddCounter();
            bool isMax = thunderBuff.RefCounter.RefCount >= thunderBuff.MaxCount;
            if (isMax)
            {
                thunderBuff.Dispose();
            }
            buffData.BattleField.MsgManager.Publish<long, bool>("RefresThunderousMark", buffData.TargetUnit.Id, false);
        }

        // 内置封装方法
        public SubUnit GetTarget(BuffData buffData)
        {
            // A nonzero "CustomTargetId" takes priority over "CustomTarget". "CustomTarget" 0 or 1
            // selects the holder, 2 the target, 3 the source, and 4 the holder's master when the
            // holder is a summon. Negative or other values give null.
            if ( buffData == null || buffData.BattleField == null)
            {
                return null;
            }
            long customTargetId = buffData.Other.QueryLong("CustomTargetId");
            if (customTargetId != 0)
            {
                return buffData.BattleField.GetUnit(customTargetId, false);
            }
            int customTargetType = buffData.Other.QueryInt("CustomTarget");
            if (customTargetType < 0)
            {
                return null;
            }
            switch(customTargetType)
            {
                case 0:
                case 1:
                    return buffData.Unit;
                case 2:
                    return buffData.TargetUnit;
                case 3:
                    return buffData.FromUnit;
                case 4:
                    if (buffData.Unit == null || !buffData.Unit.IsSummon)
                    {
                        return null;
                    }
                    return buffData.BattleField.GetUnit(buffData.Unit.UnitData.MasterID);
            }
            return null;
        }

        /// <summary>
        /// Only "CustomTarget" 6 yields a list: the summoned units of the holder's skill. That
        /// skill is looked up by DamagePercent when DamagePercent is positive, and is the main
        /// skill otherwise.
        /// </summary>
        public LongArray GetTargetArray(BuffData buffData)
        {
            if (buffData == null || buffData.IsDisposed)
            {
                return null;
            }
            LongArray result = null;
            int customTargetType = buffData.Other.QueryInt("CustomTarget");
            if (customTargetType == 6)
            {
                SkillData skillData = null;
                if (buffData.DamagePercent > 0)
                {
                    skillData = buffData.Unit.SkillComponent?.GetSkillData(buffData.DamagePercent.int_value);
                }
                else
                {
                    skillData= buffData.Unit.SkillComponent?.MainSkill;
                }
                return skillData?.SummonUnit;
            }
            return result;
        }

        /// <summary>
        /// Releases the skill named by Value on the unit from GetTarget. When GetTarget returns
        /// null, it does the same on each unit in GetTargetArray.
        /// </summary>
        private void TriggerSkill(BuffData buffData, bool isAdd)
        {
            if (!isAdd)
            {
                return;
            }
            SubUnit unit = this.GetTarget(buffData);
            if (unit == null)
            {
                var array = this.GetTargetArray(buffData);
                if (array != null)
                {
                    for (int i = 0; i < array.Count; i++)
                    {
                        // A triggered skill can end this buff or detach it, so the loop stops
                        // before it reads the battlefield again.
                        if (buffData.IsDisposed || buffData.BattleField == null)
                        {
                            break;
                        }
                        unit = buffData.BattleField.GetUnit(array[i]);
                        this.TriggerTargetSkill(buffData, unit);
                    }
                    return;
                }
            }
            else
            {
                this.TriggerTargetSkill(buffData, unit);
            }
        }
        /// <summary>
        /// Looks up the skill whose id is this buff's Value on the target and releases it, either
        /// directly or by building custom release data.
        /// </summary>
        private void TriggerTargetSkill(BuffData buffData, SubUnit target)
        {
            if (target == null || target.SkillComponent == null)
            {
                return;
            }
            int desSkillId = buffData.Value.int_value;
            SkillData skill = target.SkillComponent.GetSkillData(desSkillId);
            if (skill != null)
            {
                // 排除BUFF跟动作触发的技能， 目标原本释放的主动技能和主技能
                if (skill.IsRelease)
                {
                    if (skill.Config.SkillReleaseType == SkillReleaseType.Active
                        || skill.Config.AttackAnim > 0 || skill.Config.Other.QueryBoolean("IsExclusive"))
                    {
                        return;
                    }
                }
                // The deployer must accept a base trigger; otherwise nothing is released.
                if (!skill.Deployer.IsBaseTrigger())
                {
                    return;
                }
                Fix3 desPos = GlobalConstant.DefaultFix3;
                int posType = buffData.Other.QueryInt("CustomSkillPos");
                int sdType = buffData.Other.QueryInt("CustomSkillTarget");
                bool isAdd = buffData.Other.QueryBoolean("CustomSkillAdd");
                DData desArgs = buffData.Other.QueryData("CustomSkillArgs");
                // The plain path is used only when there is no "CustomSkillAdd" flag, no
                // "CustomSkillArgs" and no "CustomSkillTarget". Everything else goes through the
                // full release data.
                bool useFullData = isAdd || desArgs != null;                
                if (!useFullData && sdType == 0)
                {
                    // "CustomSkillPos" 0 releases with no position. 1 and 4 use the holder's
                    // position or head, 2 uses the target's position, and any other value passes
                    // the default position.
                    switch (posType)
                    {
                        case 0:
                            skill.ReleaseSkill();
                            return;
                        case 1:
                            desPos = buffData.Unit.Position;
                            break;
                        case 4:
                            desPos = buffData.Unit.HeadPos;
                            break;
                        case 2:
                            desPos = buffData.TargetUnit.Position;
                            break;                        
                    }
                    skill.ReleaseSkill(desPos);
                }
                else
                {
                    SubUnit fromer = null;
                    // The releasing unit for the custom data is the holder, target or source for
                    // values 1 to 3. For 4 it is the holder's master when the holder is a summon;
                    // otherwise it stays null.
                    switch (sdType)
                    {
                        case 1:
                            fromer = buffData.Unit;
                            break;
                        case 2:
                            fromer = buffData.TargetUnit;
                            break;
                        case 3:
                            fromer = buffData.FromUnit;
                            break;
                        case 4:
                            fromer = buffData.Unit.IsSummon ? buffData.BattleField.BattleUnit.Get(buffData.Unit.MasterID) 
                                : null;
                            break;
                    }                    
                    // Here an unlisted "CustomSkillPos" falls back to the skill's own position,
                    // and 3 uses the chosen releasing unit's position.
                    switch (posType)
                    {
                        default:
                            desPos = skill.GetPosition();
                            break;
                        case 1:
                            desPos = buffData.Unit.Position;
                            break;
                        case 4:
                            desPos = buffData.Unit.HeadPos;
                            break;
                        case 2:
                            desPos = buffData.TargetUnit.Position;
                            break;
                        case 3:
                            desPos = fromer.Position;
                            break;
                    }
                    // A fresh id keys the release data. The data must be filled before DeploySkill
                    // reads it by that same id, and "CustomSkillArgs" is copied last.
                    long id = buffData.BattleField.IDGenerater.Get();
                    DData flyData = skill.Deployer.CreateReleaseData(id, id, fromer);
                    flyData.Set("Position", desPos);
                    if (isAdd)
                    {
                        flyData.Set("Flag", isAdd);
                    }
                    if (desArgs != null)
                    {
                        flyData.Copy(desArgs);
                    }
                    skill.Deployer.DeploySkill(id);                    
                }
            }
        }

        /// <summary>
        /// Adds this buff's child buff, credited to the source unit, to the unit from GetTarget.
        /// When GetTarget returns null, it adds the child to each unit in GetTargetArray.
        /// </summary>
        private void TriggerBuff(BuffData buffData, bool isAdd)
        {
            if (!isAdd)
            {
                return;
            }
            SubUnit unit = this.GetTarget(buffData);
            if (unit == null)
            {
                var array = this.GetTargetArray(buffData);
                if (array != null)
                {
                    for (int i = 0; i < array.Count; i++)
                    {
                        unit = buffData.BattleField.GetUnit(array[i]);
                        this.AddBuff(buffData.SonBuffData, unit, buffData.FromUnit);
                    }
                    return;
                }
            }
            else
            {
                this.AddBuff(buffData.SonBuffData, unit, buffData.FromUnit);
            }
        }
    }
}

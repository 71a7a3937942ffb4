/*
 * Buff effect handlers for battle units, each taking a BuffData and an isAdd flag, plus the shared
 * entry points that add or refresh buffs and a reflection-based dispatcher for trial relic buffs.
 * The handlers keep their per-buff state in the BuffData fields LastIntValue, LastFixValue,
 * LastValue and LastPropertyValue, and use them as trigger counters, cooldown timestamps or busy
 * flags. Handlers that wait on the battle field's FrameTimer check again after each wait that the
 * unit is alive and that the buff id has not changed. InvokeTrial caches delegates in
 * m_MethodDict, so InitMethod must run before it; OnDisposed releases that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
	public partial class BuffHelper : SingleComponent<BuffHelper>
	{
		#region GroundRecover

		/// <summary>
		/// Triggers each time the HP lost plus HP healed crosses a new multiple of Value percent of
		/// MaxHp. The step count is kept in LastIntValue, so repeated calls at the same count do
		/// nothing, and each new count puts the unit underground once.
		/// </summary>
		private void GroundRecover(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
				return;
			var unit = buffData.Unit;
			if (unit == null)
				return;
			if (buffData.Value <= 0)
				return;
			var life = unit.LifeComponent;
			if (life == null)
				return;
			if (life.CurHp <= 0)
				return;
			var total = life.CostHp + life.CureHp;
			// Worked example: MaxHp 1000 and Value 20 give a step of 200, so a total of 450 gives
			// times 2, and the buff fires again only once the total reaches 600.
			int times = (total / (life.MaxHp / (float)100 * buffData.Value)).int_value;
			if (buffData.LastIntValue == times)
				return;
			buffData.LastIntValue = times;
			if (GlobalConstant.PrintBattleLog)
			{
				var dmgStr = $"[{UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitData.UnitId)}]触发虚空遁地[{times}]:[{total}]-[{life.MaxHp}]";
				buffData.BattleField.BattleInfo.AddLog(dmgStr, LogType.Unit);
			}

			// The ground component is created on demand, so the first trigger attaches it and
			// later triggers reuse it.
			var ground = unit.Logic.GetComponent<UnitGroundComponent>();
			if (ground == null)
				ground = unit.Logic.AddComponent<UnitGroundComponent>();
			// The first callback adds SonBuffData and the second removes it. Both run later, so
			// each checks again that the unit exists and is alive.
			ground.EnterGroundEx(() =>
			{
				if (buffData.Unit != null && !buffData.Unit.IsDie)
				{
					BuffHelper.Instance.AddBuff(buffData.SonBuffData, buffData.Unit, buffData.Unit);
				}
			},
				() =>
				{
					if (buffData.Unit != null && !buffData.Unit.IsDie)
					{
						var buf = buffData.Unit.BuffComponent;
						if (buf != null && buf.ExistBuff(buffData.SonBuffData.Id))
						{
							buf.RemoveBuff(buffData.SonBuffData.Id);
						}
					}
				}, 5).Coroutine();
		}

		#endregion
		
		#region SwallowSummon

		/// <summary>
		/// Only works against a summoned target. LastIntValue acts as a busy flag: it is set to 1
		/// here and cleared by DoSwallow only after the cooldown, so a second swallow cannot start
		/// while one is running.
		/// </summary>
		private void SwallowSummon(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
				return;
			var unit = buffData.Unit;
			if (unit == null)
				return;
			var targetUnit = buffData.TargetUnit;
			if (targetUnit == null)
				return;
			if (!targetUnit.UnitData.IsSummon)
				return;
			if (buffData.LastIntValue > 0)
				return;
			buffData.LastIntValue = 1;
			unit.UnitData.InterruptAttack = true;
			// The id is captured so that the delayed callbacks can tell when this BuffData has
			// since been reused for a different buff, and then do nothing.
			var buffID = buffData.Id;
			unit.SetUnitState(UnitState.Skill, () =>
			{
				if (buffID != buffData.Id || buffData.Unit == null)
					return;
				buffData.Unit.SetUnitState(UnitState.Idle);
			});
			DoSwallow(buffData,buffID).Coroutine();
		}

		/// <summary>
		/// Waits 300 frame-timer units, then slows the caster, switches its move motion and hides
		/// the target: tiny scale, far position, AI refreshed, AddCanSelect. It then damages the
		/// target once per 1000 units until either unit dies. If the caster dies first, its OnDead
		/// handler cancels the wait and puts the target back at the caster's position.
		/// </summary>
		private async ETVoid DoSwallow(BuffData buffData,long buffID)
		{
			var success = await buffData.BattleField.FrameTimer.WaitAsync(300);
			if (!success)
				return;
			if (buffData.Id != buffID || buffData.Unit == null || buffData.Unit.IsDie)
				return;
			var targetUnit = buffData.TargetUnit;
			if (targetUnit == null || targetUnit.IsDie)
				return;
			// Value 30 gives -0.3. The same value is applied with true here and with false after
			// the loop, so the slow is undone by a matching call.
			var val = -buffData.Value / 100;
			if(buffData.Unit == null || buffData.Unit.IsDie)
				return;
			buffData.Unit.MoveComponent?.RefreshBuffSpeed(val, true);
			buffData.Unit.UnitData.BattleData.SetOther("Motion_Move","Move2");
			SubUnit unit = buffData.Unit;
			SkillData refSkill = null;
			// The first skill whose config Buffs equals this BuffId is the one the damage is
			// credited to, through its ReleaseID.
			var componentSkillDatas = unit.SkillComponent?.SkillDatas;
			if (componentSkillDatas != null)
				for (var i = 0; i < componentSkillDatas.Count; i++)
				{
					var skillData = componentSkillDatas[i];
					if (skillData != null && skillData.Config != null && skillData.Config.Buffs == buffData.BuffId)
					{
						refSkill = skillData;
						break;
					}
				}

			// While the target is swallowed, its death action is routed through OnSwallowSummon.
			if (targetUnit.SpineBone != null)
				targetUnit.SpineBone.DieAction = OnSwallowSummon;
			targetUnit.AddCanSelect();
			targetUnit.RefreshCustomeAI(true,1);
			targetUnit.LocalScale = GlobalConstant.SmallFix3;
			targetUnit.Position = GlobalConstant.FarVec;
			targetUnit.RefreshPos();
			// The per-tick damage is fixed once, before the loop. For example, DamagePercent 20
			// and Hp 500 give 100 damage each tick.
			var total =  buffData.DamagePercent/100 * targetUnit.UnitData.Hp;
			var damage = total.int_value;
			var cancel = BattleComponent.Create<BattleCancellationTokenSource>(buffData.BattleField);
			unit.OnDead+=() =>
			{
				cancel?.Cancel();
				cancel = null;
				if (targetUnit != null && !targetUnit.IsDie)
				{
					targetUnit.Position = unit.Position;
					targetUnit.RefreshPos();
					targetUnit.LocalScale = (Fix3)(Vector3.one * targetUnit.RefData.Scale);
					targetUnit.SpineBone.DieAction = null;
					targetUnit.ReleaseCanSelect();
					targetUnit.RefreshCustomeAI(false,1);
				}
			};
			while(true)
			{
				if(targetUnit.IsDie)
					break;
				if(unit.IsDie)
					break;
				// The caster dying can also cancel the wait below, which is why the loop checks
				// both units before each hit.
				targetUnit.DamageEx(damage,false,unit.Id, refSkill?.ReleaseID??9999999);
				if (targetUnit.IsDie)
				{
					targetUnit = null;
					break;
				}
				// A cancelled or failed wait returns at once. The speed, motion and busy-flag
				// cleanup below runs only when the loop ends with a break.
				var success1 = await unit.BattleField.FrameTimer.WaitAsync(1000, cancel.Token);
				if(success1)
					continue;
				return;
			}
			cancel?.Dispose();
			cancel = null;
			unit.MoveComponent?.RefreshBuffSpeed(val, false);
			buffData.Unit.UnitData.BattleData.RemoveOther("Motion_Move");
			// The trigger interval acts as a cooldown: LastIntValue goes back to 0 only after it
			// has passed.
			success = await unit.BattleField.FrameTimer.WaitAsync(buffData.Config.TriggerInteval.MicroSec());
			if (!success)
				return;
			buffData.LastIntValue = 0;
		}
		
		/// <summary>
		/// Calls the given action unchanged and ignores the unit argument.
		/// </summary>
		private void OnSwallowSummon(SubUnit unit, System.Action action)
		{
			if (action != null)
			{
				action.Invoke();
			}
		}

		#endregion

		#region ShootSummon

		/// <summary>
		/// Fires Value bullets at enemy summons within the caster's AtkArea. The first pass gives
		/// one shot to each target in range, in list order, and records a target's id only if shots
		/// remain after its shot. The second pass spends the leftover shots on randomly chosen
		/// recorded ids, so with 5 shots and 3 targets in range, 3 shots go in order and 2 go at
		/// random.
		/// </summary>
		private void ExtShootSummon(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
				return;
			var unit = buffData.Unit;
			if (unit == null)
				return;
			var shootCount = buffData.Value.int_value;
			if(shootCount <=0)
				return;
			var unitIds = Pools.GetArray<long>(shootCount);
			int len = 0;
			// A DamagePercent of zero or less falls back to full damage, a factor of 1.
			var percent = buffData.DamagePercent > Fix64.zero ? buffData.DamagePercent / 100 : Fix64.one;
			var units = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.EnemyCamp, SkillSite.Summon, buffData.Unit);
			for (var i = 0; i < units.Count; i++)
			{
				var id = units[i]; 
				if (unit.IsDie)
					break;
				var _unit = buffData.BattleField.GetUnit(id);
				if (_unit != null && !_unit.IsDie && !_unit.CantSelected)
				{
					if (FixHelper.GetArea(_unit.Position, unit.Position) < unit.UnitData.AtkArea)
					{
						// The third argument is true only while the remaining count equals the
						// unit's AtkCount.
						BulletFactory.ShootBulletEx(unit, _unit, shootCount == unit.UnitData.AtkCount, percent);
						--shootCount;
						if (shootCount <= 0)
							break;
						else
							unitIds[len++] = id;
					}
				}
			}
			units.Dispose();
			units = null;
			// The random pass needs at least one recorded id, otherwise Random.Next(len) would
			// have nothing to pick from.
			if (shootCount > 0 && len > 0)
			{
				for (var i = 0; i < shootCount; i++)
				{
					if (unit.IsDie)
						break;
					var _unit = buffData.BattleField.GetUnit(unitIds[unit.Random.Next(len)]);
					if (_unit != null && !_unit.IsDie)
						BulletFactory.ShootBulletEx(unit, _unit, shootCount == unit.UnitData.AtkCount, percent);
				}
			}

			// The pooled array and the unit list are returned before leaving, and the fight infos
			// for the caster are released.
			Pools.Release(unitIds);
			buffData.BattleField.FightComponent.ReleaseFightInfos(unit.Id);
		}

		#endregion

		#region Angry

		/// <summary>
		/// Adds Value to Anger, keeps it within 0 to MaxCount and shows the ratio on the bar. When
		/// the bar is full, it grants an AtkPercent bonus of DamagePercent/100 through a single
		/// PropertyValue kept in LastPropertyValue. Example: MaxCount 100, Anger 90 and Value 20
		/// give 110, clamped to 100, so the ratio is 1 and DamagePercent 50 adds 0.5.
		/// </summary>
		private void Angry(BuffData buffData,bool isAdd)
		{
            if(!isAdd)
            {
                // On removal, the stored bonus is zeroed and the reference dropped, so the next
                // full bar creates a fresh one.
                if (buffData.LastPropertyValue != null)
                {
	                buffData.LastPropertyValue.Value = Fix64.zero;
	                buffData.LastPropertyValue = null;
                }	
                return;
            }
			if(buffData.Unit != null && !buffData.Unit.IsDie)
			{
				var add = isAdd ? buffData.Value.int_value : 0;
				var battleData = buffData.Unit.UnitData.BattleData;
                battleData.Anger += add;
				if(battleData.Anger > buffData.MaxCount)
					battleData.Anger = buffData.MaxCount;
				else if(battleData.Anger < 0)
					battleData.Anger =  0;
				var rage = battleData.Anger * Fix64.one / buffData.MaxCount;
				buffData.Unit.BarComponent.RefreshOther(rage.flt_value);
				if(battleData.Anger >= buffData.MaxCount)
				{
					// The null check keeps the bonus from being stacked while the bar stays full
					// over several calls.
					if (buffData.LastPropertyValue == null)
					{
						buffData.LastPropertyValue = PropertyValue.Create(buffData.DamagePercent / 100);
						buffData.Unit.UnitAttr.Refresh("AtkPercent",buffData.LastPropertyValue);
					}
				}
				else
				{
					if (buffData.LastPropertyValue != null)
					{
						buffData.LastPropertyValue.Value = Fix64.zero;
						buffData.LastPropertyValue = null;
					}	
				}
			}
		}

		/// <summary>
		/// Subtracts Value from Anger without clamping and without refreshing the bar. It then
		/// calls Angry with isAdd false on the unit's Angry buff, which only removes the full-anger
		/// attack bonus.
		/// </summary>
		private void CalmAngry(BuffData buffData,bool isAdd)
		{
			if(isAdd && buffData.Unit != null && !buffData.Unit.IsDie)
			{
				var del = -buffData.Value.int_value;
				buffData.Unit.UnitData.BattleData.Anger += del;
				var angry = buffData.Unit.BuffComponent.GetBuff(BuffType.Angry);
				if (angry != null)
				{
					Angry(angry,false);
				}
			}
		}

		/// <summary>
		/// Adds OnceCount times Value to the "FightMana" entry in BattleData, keeps it within 0 and
		/// AccumulateCount, and shows it on bar type 3. Example: OnceCount 2 and Value 5 add 10, so
		/// 25 becomes 35, clamped to 30, which counts as full. On removal the entry is deleted.
		/// </summary>
		private void FightMana(BuffData buffData,bool isAdd)
		{
			if (!isAdd)
			{
				buffData.Unit?.BattleData?.RemoveOther("FightMana");
				return;
			}
			if (buffData.Unit != null && !buffData.Unit.IsDie && isAdd)
			{
				var add = buffData.OnceCount * buffData.Value.int_value;
				var count = buffData.Other.QueryFix64("AccumulateCount").int_value;
				var data = buffData.Unit.UnitData.BattleData;
				var current = data.QueryInt("FightMana");
				current += add;
				var isMax = current>= count;
				if(isMax)
					current = count;
				else if(current < 0)
					current = 0;
				var rage = current * Fix64.one / count;
				buffData.Unit.BarComponent.SetOtherBar(3);
				buffData.Unit.BarComponent.RefreshOther(rage.flt_value);
				data.SetOther("FightMana", current);
				if (isMax)
				{
					// LastIntValue makes SonBuffData apply only the first time the bar fills;
					// later full readings add nothing.
					if (buffData.LastIntValue == 0)
					{
						buffData.LastIntValue = 1;
						if (buffData.SonBuffData != null)
						{
							BuffHelper.Instance.AddBuff(buffData.SonBuffData, buffData.Unit, buffData.FromUnit);
						}
					}
				}
			}
		}

		#endregion
		
		#region BreakShield
		private void BreakShield(BuffData buffData, bool isAdd)
		{
			// A unit-state trigger acts on the buff's own unit; any other trigger acts on the
			// target unit.
			var target = buffData.TriggerType == MethodTriggerType.UnitState ? buffData.Unit : buffData.TargetUnit;
			
			if (!isAdd || target == null || target.IsDie)
				return;
            
			//1、清除城墙
			if (target.IsCastleTarget)
			{
				var castle = target.Castle;
				if (castle != null && !castle.IsDie)
				{
					// A cleared shield's full remaining amount is recorded through DamageCount,
					// credited to the buff's unit, in the same way as the target's own shield
					// below.
					var castleShield = castle.UnitData.Shield.TotalRemainShield;
					if (castleShield > 0)
					{
						castle.UnitData.Shield.ClearShields(castle);
						castle.DamageCount(buffData.Unit, castleShield, 0, buffData.GetSkillKind());
					}
				}
			}
		
			//2、清除护盾
			var shield = target.UnitData.Shield.TotalRemainShield;
			if (shield > 0)
			{
				target.UnitData.Shield.ClearShields(target);
				target.DamageCount(buffData.Unit, shield, 0, buffData.GetSkillKind());
			}
		}

		#endregion
		
		#region SpiderSacrifice

		/// <summary>
		/// When the unit's HP percent is at or below Value/100, sacrifices the allied spider in
		/// site 1 with the lowest HP percent (on a tie, the first one found is kept). It adds that
		/// spider's Ability10040 buff to this unit, kills the spider and heals this unit.
		/// LastFixValue holds the trigger time, so nothing happens again until CheckTime has
		/// passed.
		/// </summary>
		private void SpiderSacrifice(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
				return;
			var unit = buffData.Unit;
			if (unit == null || unit.IsDie)
				return;
			var last = buffData.LastFixValue;
			// A LastFixValue of 0 means it has never triggered, so the cooldown check is skipped
			// the first time.
			if (last > 0 &&  unit.BattleField.FrameTimer.FixedTime - last < buffData.Config.CheckTime)
				return;
			if(unit.LifeComponent == null || unit.HpPercent > buffData.Value / 100)
				return;
			SubUnit sub = null;
			var arr = buffData.BattleField.BattleUnit.GetSiteUnitsByCamp(unit.RealCamp, 1);
			if (arr != null)
			{
				for (var i = 0; i < arr.Length; i++)
				{
					var _sub = buffData.BattleField.GetUnit(arr[i]);
					if (_sub != null && !_sub.IsDie && _sub.RefData.UnitRace == UnitRace.Spider)
					{
						if (sub == null || sub.HpPercent > _sub.HpPercent)
						{
							sub = _sub;
						}
					}
				}
			}
			if (sub != null)
			{
				var buff = sub.UnitData.Ability.GetAbilityValue(AbilityTag.Ability10040).int_value;
				if (buff > 0)
				{

					BuffHelper.Instance.AddBuff(buff, buffData.Unit);
				}

				sub.ForceDead();
				//刷新怪物死亡时间
				buffData.LastFixValue = buffData.Unit.BattleField.FrameTimer.FixedTime;
				//同时治愈自己
				var heal = (buffData.Unit.MaxHp / 100 * buffData.DamagePercent).int_value;
				var cureActual =  buffData.Unit.LifeComponent.DoCure(heal, buffData.FromUnit,"None",false,buffData.GetSkillKind(),-1,buffData);

				if (GlobalConstant.PrintBattleLog)
				{
					var dmgStr = $"[{UnitHelper.Instance.GetName(sub.UnitId)}]蜘蛛献祭: 增加BuffID-{buff} 治愈{heal} 实际治愈{cureActual}";
					buffData.BattleField.BattleInfo.AddLog(dmgStr, LogType.Unit);
				}
			}
		}
		#endregion
		
		#region IronWall

		/// <summary>
		/// 铁壁
		/// </summary>
		private void IronWall(BuffData buffData, bool isAdd)
		{
			// With the unit-state trigger, it applies Value as DamageReduce and sets the buff-type
			// flag to 1. Otherwise it adds incoming Damage to LastIntValue while LastValue is 0.
			// Once the total reaches LowHpLine percent of MaxHp, it switches to a vulnerable state
			// for Area seconds and then back to the wall state.
			if (!isAdd || buffData.Unit == null || buffData.Unit.IsDie)
				return;
			var attrType = AttrType.BuildKey(AttrType.SrcType.Buff, buffData.BuffId); ;
			//兼容旧配置铁壁被动
			if (buffData.TriggerType == MethodTriggerType.UnitState)
			{
				GlobalAttrHelper.Instance.Invoke(buffData.Unit.UnitData.BattleData, "DamageReduce", buffData.Value, attrType);
				buffData.Unit.BattleUnitData.UpdateBuff((int)buffData.Config.BuffType, Fix64.one);
				if (GlobalConstant.PrintBattleLog)
				{
					var dmgStr = $"[{UnitHelper.Instance.GetName(buffData.Unit.UnitData.RefData.Id)}] 进入铁壁状态";
					buffData.BattleField.BattleInfo.AddLog(dmgStr, LogType.Unit);
				}
			}
			else //新配置铁壁被集
			{
				if(buffData.LastValue == 0f)
				{
					buffData.LastIntValue += buffData.Damage;
					// Example: MaxHp 1000 and LowHpLine 30 switch state once the damage recorded
					// since the last switch adds up to 300.
					Fix64 nowHpPercent = buffData.LastIntValue * 1f / buffData.Unit.MaxHp;
					Fix64 LowHpLine = buffData.Other.QueryFix64("LowHpLine")/100;
					if (nowHpPercent >= LowHpLine)
					{
						// Only the field and the unit id are captured, so the delayed callback
						// looks the unit up again and does nothing if it has gone or died.
						var battleField = buffData.BattleField;
						var unitId = buffData.Unit.Id;
						// LastValue 1 stops further damage from building up until the delayed
						// callback sets it back to 0.
						buffData.LastValue = 1f;
						buffData.LastIntValue = 0;
						GlobalAttrHelper.Instance.Invoke(buffData.Unit.UnitData.BattleData, "Hurt", buffData.DamagePercent,attrType);
						GlobalAttrHelper.Instance.Invoke(buffData.Unit.UnitData.BattleData, "DamageReduce", -buffData.Value,attrType);
						buffData.Unit.BattleUnitData.UpdateBuff((int)buffData.Config.BuffType, Fix64.zero);
						if (GlobalConstant.PrintBattleLog)
						{
							var dmgStr = $"[{UnitHelper.Instance.GetName(buffData.Unit.UnitId)}] 进入破甲状态: 易伤{buffData.DamagePercent}%";
							buffData.BattleField.BattleInfo.AddLog(dmgStr, LogType.Unit);
						}
						battleField.FrameTimer.Delay(buffData.Area.MicroSec(), () =>
						{
							SubUnit unit = battleField.GetUnit(unitId);
							if (unit == null || unit.IsDie)
								return;
							// The callback resets RefCounter, clears the flag and applies its
							// attribute changes under the same key, attrType, then sets the
							// buff-type flag back to 1.
							buffData.RefCounter.Reset();
							buffData.LastValue = 0f;
							GlobalAttrHelper.Instance.Invoke(unit.BattleData, "Hurt", -buffData.Area,attrType);
							GlobalAttrHelper.Instance.Invoke(unit.BattleData, "DamageReduce", buffData.DamagePercent,attrType);
							unit.BattleUnitData.UpdateBuff((int)buffData.Config.BuffType, Fix64.one);
							if (GlobalConstant.PrintBattleLog)
							{
								var dmgStr = $"[{UnitHelper.Instance.GetName(unit.UnitId)}] 进入铁壁状态";
								battleField.BattleInfo.AddLog(dmgStr, LogType.Unit);
							}
						});
					}
				}
			}
		}

		#endregion
		
		#region Scavenge

		/// <summary>
		/// 食腐：在释放此技能期间，这个单位每击杀一个敌方单位，
		/// 恢复自身x%的生命值（可配置）
		/// </summary>
		private void Scavenge(BuffData buffData, bool isAdd)
		{
			// Subscribes to unit deaths. Each enemy death heals Value percent of UnitData.Hp, at
			// most maxCount times (read from the "LowHpLine" entry) and no more than once per
			// CheckTime. The counter is stored in the unit's BattleData under "ScavengeCount", not
			// on the buff. Example: Hp 800 and Value 5 heal 40.
			var maxCount = buffData.Other.QueryFix64("LowHpLine").int_value;
			if (buffData.Unit != null && !buffData.Unit.IsDie)
			{
				if (isAdd)
				{
					buffData.Subscribe<long>("UnitDie", (id) =>
					{
						// The handler can outlive the buff, so it checks disposal and the owner's
						// death on every event.
						if (buffData.IsDisposed || buffData.Unit.IsDie)
							return;
						var die = buffData.BattleField.GetUnit(id);
						if (die != null)
						{
							if (die.IsDie && buffData.Unit.UnitData.RealCamp != die.UnitData.RealCamp)
							{
								//一技能触发次数
								var count = buffData.Unit.BattleData.QueryInt("ScavengeCount");
								if(count >= maxCount)
									return;
								var last = buffData.LastFixValue;
								if (buffData.BattleField.FrameTimer.FixedTime - last < buffData.Config.CheckTime)
									return;
								count++;
								buffData.Unit.BattleData.SetOther("ScavengeCount", count);
								buffData.LastFixValue = buffData.Unit.BattleField.FrameTimer.FixedTime;
								var heal = (buffData.Unit.UnitData.Hp * buffData.Value / 100f).int_value;
								var cureActual = buffData.Unit.LifeComponent.DoCure(heal, buffData.FromUnit,"None",false,buffData.GetSkillKind(),-1, buffData);
								if (GlobalConstant.PrintBattleLog)
								{
									var dmgStr = $"[{UnitHelper.Instance.GetName(die.UnitData.RefData.Id)}] 食腐回血: {heal}, 实际回血 {cureActual} {count}/{maxCount}";
									die.BattleField.BattleInfo.AddLog(dmgStr, LogType.Unit);
								}
							}
						}
					}, true);
				}
			}
		}

		#endregion
		
		#region DieDread

		/// <summary>
		/// 死亡使周围友军恐惧
		/// </summary>
		private void DieDread(BuffData buffData, bool isAdd)
		{
			if (buffData.Unit != null && !buffData.Unit.IsDie)
			{
				if (isAdd)
				{
					// Reacts to the death of an enemy that is not a castle, at most once per
					// CheckTime. If Area is positive and TargetUnit is set, it adds SonBuffData to
					// each living unit of the dead unit's camp within Area of the body. The sound
					// plays only if at least one buff was newly added.
					buffData.Subscribe<long>("UnitDie", (id) =>
					{
						if (buffData.IsDisposed || buffData.Unit.IsDie)
							return;
						var die = buffData.BattleField.GetUnit(id);
						if (die != null)
						{
							if (die.IsDie && !die.UnitData.IsCastle && buffData.Unit.UnitData.RealCamp != die.UnitData.RealCamp)
							{
								
								var last = buffData.LastFixValue;
								if (buffData.Unit.BattleField.FrameTimer.FixedTime - last < buffData.Config.CheckTime)
									return;
								buffData.LastFixValue = buffData.Unit.BattleField.FrameTimer.FixedTime;
								//需要AOE友军
								LongArray arr = null;
								if (buffData.Area > 0 && buffData.TargetUnit != null)
								{
									arr = die.BattleField.BattleUnit.GetUnitBySkillSite(die.UnitData.RealCamp,
										SkillSite.All, die,false);
								}
								if(arr == null)
									return;
								
								int count = 0;
								for (var i = 0; i < arr.Length; i++)
								{
									var sub = buffData.BattleField.GetUnit(arr[i]);
									if (sub != null && !sub.IsDie && sub != die)
									{
										bool hasEffect = buffData.Area <= 0 || Fix3.Distance2(sub.Position, die.Position) <= buffData.Area;
										if(hasEffect)
											count+=BuffHelper.Instance.AddBuff(buffData.SonBuffData, sub, die);
									}
								}
								if (count > 0)
								{
									buffData.PlayAudio();
								}
								arr.Dispose();
								arr = null;
								if (GlobalConstant.PrintBattleLog)
								{
									var dmgStr = $"[{UnitHelper.Instance.GetName(die.UnitData.RefData.Id)}] 死亡使周围友军恐惧";
									buffData.BattleField.BattleInfo.AddLog(dmgStr, LogType.Unit);
								}
							}
						}
					}, true);
					// The child buff's duration is set from Value once, when the subscription is
					// made.
					buffData.SonBuffData.LastTime = buffData.Value;
				}
			}
		}

		#endregion
		
		#region DragonReverse
		/// <summary>
		/// Adds DamagePercent to AtkPercent on add and subtracts it on removal, keyed by buff id,
		/// so every add must be matched by one removal.
		/// </summary>
		private void DragonReverse(BuffData buffData, bool isAdd)
		{
			if(buffData.Unit == null || buffData.Unit.BattleData == null)
				return;
			var add = isAdd ? 1 : -1;
			var key = AttrType.BuildKey(AttrType.SrcType.Buff, buffData.BuffId);
			var battleData = buffData.Unit.BattleData;
			GlobalAttrHelper.Instance.Invoke(battleData, "AtkPercent", buffData.DamagePercent * add, key);
		}
		#endregion

		#region 试炼山谷遗物Buff
		/// <summary>
		/// Looks up a method named TrialBuff_ followed by the id (3303 maps to TrialBuff_3303) and
		/// binds it to this instance as an ExecuteTrialBuff. The result is cached under a lock, and
		/// a null result is cached too, so an unimplemented id logs an error on every call without
		/// reflecting again.
		/// </summary>
		public void InvokeTrial(TrialRemainsConfig config, int buffId, BattleData battleData)
		{
			Delegate tempDelegate;
			lock (m_MethodDict)
			{
				if (!m_MethodDict.TryGetValue(buffId, out tempDelegate))
				{
					//拼接方法名字
					var methodName = $"TrialBuff_{buffId}";
					//反射获取MethodInfo
					var method = this.GetType().GetMethod(methodName, CommonUtil.MethodStaticFlag);

					//将获取的MethodInfo存进字典避免下次继续反射影响性能
					if (null != method)
					{
						// CreateDelegate throws if the found method does not match the
						// ExecuteTrialBuff signature of a config and a BattleData.
						tempDelegate = Delegate.CreateDelegate(typeof(ExecuteTrialBuff), this, method);
					}
					else
					{
						tempDelegate = null;
					}
					m_MethodDict[buffId] = tempDelegate;
				}
			}

			if (tempDelegate == null)
			{
				Log.Error($"试炼山谷遗物自定义Buff[{buffId}]没有实现");
				return;
			}

			//执行Method
			(tempDelegate as ExecuteTrialBuff)(config, battleData);
		}

		#region 具体Buff实现
		#region 基础遗物实现
		/// <summary>
		/// Passes the first AttrValue as the heal amount to the hero buff.
		/// </summary>
		private void TrialBuff_3301(TrialRemainsConfig config, BattleData data)
		{
			var healId = 3301;
			//回复生命
			GlobalAttrHelper.Instance.AddHeroBuff(data, config.AttrValue[0], false, healId);
		}

		private void TrialBuff_3302(TrialRemainsConfig config, BattleData data)
		{
			var healId = 3302;
			//回复灵魂石
			GlobalAttrHelper.Instance.AddHeroBuff(data, 0, false, healId);
		}

		private void TrialBuff_3303(TrialRemainsConfig config, BattleData data)
		{
			// Adds the hero buff, then fetches it and overwrites its Value, its child's LastTime
			// and its Other data from AttrValue[1], AttrValue[2] and AttrValue[0]. The "LowHpLine"
			// key it writes is also read by the handlers above.
			var dieId = 3303;
			GlobalAttrHelper.Instance.AddHeroBuff(data, 0, false, dieId);
			var buff = data.Buffs.RefreshAllBuff(dieId);
			buff.Value = config.AttrValue[1];
			buff.SonBuffData.LastTime = config.AttrValue[2];
			buff.Other = new DData("LowHpLine", config.AttrValue[0]);
		}

		private void TrialBuff_3304(TrialRemainsConfig config, BattleData data)
		{
			var healId = 3304;
			//增加灵魂石缓存
			GlobalAttrHelper.Instance.AddHeroBuff(data, config.Id, false, healId);
		}

		private void TrialBuff_3305(TrialRemainsConfig config, BattleData data)
		{
			var healId = 3305;
			//血量上限
			GlobalAttrHelper.Instance.AddCastleBuff(data, config.Id, false, healId);
		}
		#endregion
		
		#endregion
		#endregion
		
		//初始化
		private void InitMethod()
		{
			// Both caches must exist before InvokeTrial runs; common buffs are set up right after.
			m_MethodDict = new Dictionary<int, Delegate>();
			m_CustomMethodDict = new Dictionary<string, Delegate>();
			InitCommonBuff();
		}

		/// <summary>
		/// Drops both caches and discards the common buffs after the base disposal.
		/// </summary>
		protected override void OnDisposed()
		{
			base.OnDisposed();
			m_MethodDict = null;
			m_CustomMethodDict = null;
			DiscardCommonBuff();
		}

		/// <summary>
		/// Returns the unit's buff with the same Id only if the unit is alive, has a buff component
		/// and the buff is not disposed; otherwise it returns null.
		/// </summary>
		public BuffData GetExistBuff(BuffData buffData,SubUnit unit)
		{
			if (buffData == null ||  unit == null || unit.IsDie || unit.BuffComponent == null)
				return null;
			var _exist = unit.BuffComponent.GetBuff(buffData.Id);
			if (_exist == null || _exist.IsDisposed)
				return null;
			return _exist;
		}
		
		/// <summary>
		/// Returns 1 only when a new buff is attached; every refresh path returns 0. An existing
		/// buff takes the new OnceCount and is retargeted to fromUnit. A reusable unit-state buff
		/// is reactivated; a non-triggering unit-state buff is left alone. Any other buff refreshes
		/// its skill state, then resets its counter, refills its shield or adds a stack.
		/// </summary>
		public int AddBuff(BuffData buffData, SubUnit unit, SubUnit fromUnit = null,bool ignoreDie = false)
		{
			if (buffData == null || unit?.BattleField == null || unit.BuffComponent == null)
				return 0;
			if (unit.BattleField.IsOver)
				return 0;
			if (unit.IsDie && !ignoreDie)
				return 0;
			var result = 0;
			BuffData exist = null;
			exist = unit.BuffComponent.GetBuff(buffData.Id);
			if (exist != null)
			{
				if (exist.IsDisposed)
					return 0;
				exist.OnceCount = buffData.OnceCount;
				if (fromUnit != null)
				{
					//如果存在相同的buff则更新一下fromUnit
					exist.TargetUnit = fromUnit;
				}
				// The "NoRefreshTime" entry keeps the duration timer from being restarted by any
				// refresh path.
				bool noRefreshTime = exist.Other.QueryBoolean("NoRefreshTime", false);
				//叠加的Buff触发获取的时候如果重复技能则刷新Buff
				if (exist.IsReuse && exist.TriggerType == MethodTriggerType.UnitState)
				{
					var last = exist.IsActive;
					var current = exist.ActiveBuff();
					if (exist.IsDisposed)
						return 0;
					if (current)
					{
						//如果刷新则刷新技能释放Buff状态(临时修复并发buff处理)
						SkillHelper.Instance.RefreshBuff(exist, buffData.FromSkillRelease, true);
					}
					unit.BuffComponent.InvokeBuff(exist, current);
					// The timer is restarted only if the buff was already active and still is
					// after reactivation.
					if(current && last && noRefreshTime==false)
						exist.RefreshTask();
					return 0;
				}
				else if (exist.TriggerType == MethodTriggerType.UnitState && !exist.IsTrigger)
				{
                    return 0;
				}
				else
				{
					//如果刷新则刷新技能释放Buff状态
					SkillHelper.Instance.RefreshBuff(exist, buffData.FromSkillRelease, true);
					if (exist.IsReuse)
					{
						exist.RefCounter.Reset();
					}
					else if(exist.ShieldBuff)
					{
						BuffHelper.Instance.FillShield(exist);
					}
					else
					{
						exist.AddCounter();
						unit.BuffComponent?.ShowEffect(true,exist);
					}
					if(noRefreshTime==false)
						exist.RefreshTask();
				}
			}
			else
			{
				// A new buff with no source is credited to the BuffData's own unit.
				if (fromUnit == null)
					fromUnit = buffData.Unit;

				if (buffData.Other.QueryBoolean("ForeverBuff", false))
				{
					unit.BattleData?.Buffs?.ForeverBuff(buffData);
				}
				// The "RandomId" entry is passed as the enforceSort flag.
				bool enforceSort = buffData.Other.QueryBoolean("RandomId", false);
				unit.BuffComponent.AddRefBuff(buffData, fromUnit, true, enforceSort);
				result++;
			}
			return result;
		}

		/// <summary>
		/// Same flow as the BuffData overload, but the buff is looked up by id when id is positive
		/// and by buffId otherwise, and the config must exist. Every non-triggering existing buff
		/// is skipped, stacks grow by OnceCount, and a new buff defaults its source to the target
		/// unit.
		/// </summary>
		public int AddBuff(int buffId, SubUnit unit,SubUnit fromUnit = null,long id = 0)
		{
			if(unit == null || unit.IsDie || unit.BuffComponent == null)
				return 0;
			var config = UnitBuffConfigCategory.Instance.Get(buffId);
			if(config == null)
				return 0;
			var result = 0;
			BuffData buffData = unit.BuffComponent.GetBuff(id > 0 ? id : buffId);
			if (buffData != null)
			{
				if (buffData.IsDisposed)
					return 0;
				bool noRefreshTime = buffData.Other.QueryBoolean("NoRefreshTime",false);
				//叠加的Buff触发获取的时候如果重复技能则刷新Buff
				if (buffData.IsReuse && buffData.TriggerType == MethodTriggerType.UnitState)
				{
					var last = buffData.IsActive;
					var current = buffData.ActiveBuff();
					if (buffData.IsDisposed)
						return 0;
					unit.BuffComponent.InvokeBuff(buffData, current);
					if (current && last && noRefreshTime==false)
						buffData.RefreshTask();
					return 0;
				}
				if (!buffData.IsTrigger)
					return 0;
				if (fromUnit != null)
				{
					//如果存在相同的buff则更新一下fromUnit
					buffData.TargetUnit = fromUnit;
				}
				if (buffData.IsReuse)
				{
					//如果存在相同的buff读条时重置一下
					buffData.RefCounter.Reset();
				}
				else if(buffData.ShieldBuff)
				{
					BuffHelper.Instance.FillShield(buffData);
				}
				else
				{
					buffData.AddCounter(buffData.OnceCount);
					unit.BuffComponent?.ShowEffect(true,buffData);
				}
				if(noRefreshTime==false)
					buffData.RefreshTask();
			}
			else
			{
				if (fromUnit == null)
					fromUnit = unit;
				unit.BuffComponent.AddBuffEx(buffId, fromUnit,true, id);
				result++;
			}
			return result;
		}

		/// <summary>
		/// Starts from 1 plus the unit's ShieldPercent and adds the source's ShieldTarget
		/// attribute, Ability10001 and four positive buff values. When the source is the unit
		/// itself, ShieldSelfDec is subtracted. Example: 1 + 0.1 + 0.2 gives 1.3.
		/// </summary>
		public Fix64 GetShieldPercent(BuffData buffData)
		{
			var percent = Fix64.one + buffData.Unit.UnitData.ShieldPercent;
			if (buffData.FromUnit.UnitData != null)
			{
				percent += buffData.FromUnit.UnitAttr.Get("ShieldTarget");
				percent += buffData.FromUnit.UnitData.Ability.GetAbilityValue(AbilityTag.Ability10001);
				var addBuff = buffData.FromUnit.UnitData.GetBuffValue(513);
				if (addBuff > 0)
					percent += addBuff; //如果有机关加成buff
				var addBuff3 = buffData.FromUnit.UnitData.GetBuffValue(506);
				if (addBuff3 > 0)
					percent += addBuff3; //如果有神之力buff
				var addBuff4 = buffData.FromUnit.UnitData.GetBuffValue(507);
				if (addBuff4 > 0)
					percent += addBuff4; //如果有神之力buff
				var addBuff5 = buffData.FromUnit.UnitData.GetBuffValue(505);
				if (addBuff5 > 0)
					percent += addBuff5; //如果有圣水
				if (buffData.FromUnit == buffData.Unit)
				{
					percent -= buffData.Unit.UnitAttr.Get("ShieldSelfDec");
				}
			}
			return percent;
		}

		/// <summary>
		/// Returns the unit's ShieldDec unchanged.
		/// </summary>
		public Fix64 GetShieldDec(BuffData buffData)
		{
			var dec = buffData.Unit.UnitData.ShieldDec;
			return dec;
		}
	}
}

/*
 * Applies a timed area effect for a skill. It registers a per-unit callback with the battle
 * message manager; on each call the callback checks whether the unit is inside the area, applies
 * or removes the configured buffs on their own delay schedules, deals repeated damage spaced by
 * CheckInteval, and plays knockback or pull. Per-unit progress lives in four pooled dictionaries,
 * keyed by unit id, that the callback captures. Execute then waits frame by frame until the
 * duration ends or is aborted; with no duration and a target, it waits instead until that target
 * dies. endAction strips the remaining buffs, unregisters the callback and only then returns the
 * dictionaries to the pool.
 */
using System;
using System.Collections.Generic;
using ETModel;
using NPBehave;
using Action = System.Action;

namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("区域更新")]
	public class NPAreaUpdate : NPImpactData
	{
		[CustomLabel("数据")]
		public AreaUpdateData Data = new AreaUpdateData();

		[CustomLabel("是否绑定目标")]
		public bool BindTarget;
		[CustomLabel("是否允许外部中止")]
		public bool AllowAbort;
		
		[SerializeReference, Reference]
		public NPGetSkillTarget SelectData = new NPGetSkillTarget();

		/// <summary>
		/// Registers every buff of the configured list with the runtime tree before execution; a
		/// missing list is skipped.
		/// </summary>
		protected override void OnInit()
		{
			var list = this.Data.BuffList?.List;
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					var buff = list[i];
					SingleComponent<SkillHelper>.Instance.InitBuffId(this.RuntimeTree, buff);
				}
			}
		}

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
	        // An unbound area runs once with a null target, whatever the target list holds; a
	        // bound one defers to the base implementation with the targets.
	        if (!this.BindTarget)
	        {
				return await this.DoTarget(battleField, releaseID, null);	
	        }
	        
	        return await base.DoArray(battleField, releaseID, targets);
        }
        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			// A bound area is centred on its target, so with no living target there is nothing to
			// do; returning true still counts as success.
			if (this.BindTarget)
			{
				if (target == null || target.IsDie)
				{
					return true;
				}
			}
			ETRuntimeTree runtimeTree = this.OwnerRuntimeTree as ETRuntimeTree;
			Fix3 position = runtimeTree.DData.QueryFix3(TreeDataConstant.Position);
			var releaseData = battleField.SkillRelease.Get(releaseID);
			SkillData skillData = releaseData.Query<SkillData>(SkillConstant.SkillData);
			Fix64 skillDamage = releaseData.QueryFix64(SkillConstant.SkillDamage);
			// A positive DamagePercent replaces the release's stored damage with one the skill
			// scales.
			Fix64 releaseDamage = this.Data.DamagePercent > 0 ? skillData.GetDamage(this.Data.DamagePercent) : releaseData.QueryFix64(SkillConstant.ReleaseDamage);
			Fix64 lastTime = this.Data.LastTime;
			// An unbound area with zero duration would end at once, so it is rejected as a
			// configuration error.
			if (lastTime == Fix64.zero && !this.BindTarget)
			{
				Log.Error($"{skillData.SkillID}配置了错误的AreaUpdate: 持续时间为{lastTime}");
				return true;
			}
			// unitDamages accumulates time since the unit's last hit and unitCount counts its
			// hits. buffLastTimes and buffCurTimes hold the previous and current buff timer. A
			// previous value of 1 marks a unit that is new or has left the area and must restart
			// its buff schedule.
			var unitDamages = Pools.GetDict<long, Fix64>();
			var unitCount = Pools.GetDict<long, int>();
			var buffLastTimes = Pools.GetDict<long, Fix64>();
			var buffCurTimes = Pools.GetDict<long, Fix64>();
			// Caps hits per unit. For example, lastTime 3 and CheckInteval 0.5 give 6. A duration
			// shorter than the interval floors to 0, which the hit check treats as unlimited, and
			// no interval means a single hit.
			int maxCount = this.Data.CheckInteval > 0 ? Fix64.Floor(lastTime / this.Data.CheckInteval).int_value : 1;
			Fix64 startTime = battleField.FrameTimer.FixedTime;
			Fix64 area = skillData.GetArea(this.Data.Area);
			Fix64 hitback = skillData.GetHitBack(this.Data.HitBack);
			Fix64 adsorb = this.Data.Adsorb;
			SkillScope skillScope = (SkillScope)this.SelectData.SkillScope;
			if (this.SelectData.IsConfig)
			{
				skillScope = skillData.Config.SkillScope;
			}
			if(GlobalConstant.PrintBattleLog)
			{
				Fix64 printArea = area;
				// Scopes below Card log half of area, shown as a radius.
				if (skillScope < SkillScope.Card)
				{
					printArea /= 2;
				}
				string printLastHp = (this.Data.LastDamagePercent > 0) ? $" (持续伤害比例|{(this.Data.LastDamagePercent*skillDamage)}%)" : string.Empty;
				battleField.BattleInfo.AddLog($"技能[{skillData.SkillID}]：(半径范围|{printArea}) (伤害比例|{(releaseDamage*skillDamage)}%){printLastHp}持续时间：{lastTime}秒", skillData.Unit.IsEnemy);
			}
			var actionId = battleField.IDGenerater.Get();
			battleField.MsgManager.Publish("AddBattleUpdateAction", actionId, new Action<SubUnit>(unit =>
			{
				if (skillData.Unit?.UnitData == null)
				{
					return;
				}
				// A unit the selector now excludes loses this area's buffs, and its timer resets
				// to 1 so its schedule restarts if it becomes selectable again.
				if (this.SelectData.IsUnitDisable(runtimeTree, unit))
				{
					if (buffLastTimes.ContainsKey(unit.Id) && buffLastTimes[unit.Id] >= 0)
					{
						buffLastTimes[unit.Id] = 1;
						SingleComponent<SkillHelper>.Instance.RemoveBuffs(unit, this.Data.BuffList.List, true);
						releaseData.SetBoolean(SkillConstant.IsAdd, true);
						skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.Buff, releaseID, unit, null);
					}
					return;
				}
				
				if (this.BindTarget)
				{
					// The captured position is overwritten on every call, so the pull below also
					// uses the target's latest position.
					position = target.Position;
				}
				bool inArea = SingleComponent<SkillHelper>.Instance.CheckInUnitArea(skillScope, area, position, unit, skillData.Forward, true);
				if (inArea)
				{
					SingleComponent<SkillHelper>.Instance.BeforeUnitAttacked(skillData, unit);
					if(unit.CantSelected)
					{
						return;
					}
					// Hits on a unit already tracked, or any hit once more than 0.1 has passed
					// since start, count as updates that may use LastDamagePercent.
					bool isUpdate = unitDamages.ContainsKey(unit.Id) || battleField.FrameTimer.FixedTime - startTime > 0.1f;
					if (!unitDamages.ContainsKey(unit.Id))
					{
						// When the selector limits the target count, new units beyond it are
						// ignored, while units already tracked keep being hit.
						if (this.SelectData != null && SelectData.GetSkillCount(runtimeTree) > 0 && unitDamages.Count >= SelectData.GetSkillCount(runtimeTree))
						{
							return;
						}
						unitDamages[unit.Id] = Fix64.zero;	
					}
					if (!unitCount.ContainsKey(unit.Id))
					{
						unitCount[unit.Id] = 0;
					}
					if (!buffLastTimes.ContainsKey(unit.Id))
					{
						buffLastTimes[unit.Id] = 1;
					}
					if (buffLastTimes[unit.Id] == 1)
					{
						buffCurTimes[unit.Id] = 0;
					}
					// On each call the current timer becomes the previous one and the current
					// grows by 0.2, so each buff checks the window (last, cur]. A DelayTime up to
					// 0 applies on entry. A delay up to 100 applies once, when cur crosses it. A
					// delay between 100 and 200 applies on entry and then repeats with a period of
					// delay minus 100. For example, 101 gives period 1 and fires when last 0.8 and
					// cur 1.0 floor to 0 and 1.
					if (buffCurTimes[unit.Id] != buffLastTimes[unit.Id])
					{
						for (int i = 0; i < this.Data.BuffList.List.Count; i++)
						{
							SingleBuffData data = this.Data.BuffList.List[i];
							Fix64 delayTime = this.Data.DelayTime.List.Count > i
									  ? (Fix64)this.Data.DelayTime.List[i]
									  : Fix64.zero;
							bool buff = false;
							if (delayTime <= Fix64.zero)
							{
								buff = buffCurTimes[unit.Id] == 0;
							}
							else if (delayTime <= 100)
							{
								buff = buffLastTimes[unit.Id] < delayTime && buffCurTimes[unit.Id] >= delayTime;
							}
							else if (delayTime <= 200)
							{
								delayTime -= 100;
								buff = buffCurTimes[unit.Id] == 0;
								if (!buff)
								{
									int last = (buffLastTimes[unit.Id] / delayTime).int_value;
									int cur = (buffCurTimes[unit.Id] / delayTime).int_value;
									buff = cur > last;
								}
							}

							if (buff)
							{
								SingleComponent<SkillHelper>.Instance.AddBuff(runtimeTree, skillData, unit, data, target);	
							}
						}

						// Only the first call after entry fires the Buff trigger with IsAdd false;
						// the removal paths set it to true.
						if (buffCurTimes[unit.Id] == 0)
						{
							releaseData.SetBoolean(SkillConstant.IsAdd, false);
							skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.Buff, releaseID, unit);
						}
					}
					buffLastTimes[unit.Id] = buffCurTimes[unit.Id];
					buffCurTimes[unit.Id] += 0.2f;

					// A hit happens on entry (accumulator 0) or once the accumulator reaches
					// CheckInteval, within maxCount. After a hit the accumulator resets to 0 and
					// gains 0.2 at the end of the call, so an interval of 1 hits every fifth call.
					if ((unitDamages[unit.Id] == 0 || unitDamages[unit.Id] >= this.Data.CheckInteval)
					    && (maxCount == 0 || unitCount[unit.Id] < maxCount))
					{
						Fix64 damagePercent;
						if (unitDamages[unit.Id] == 0)
						{
							damagePercent = releaseDamage;
						}
						else
						{
							if (isUpdate && this.Data.LastDamagePercent > 0)
							{
								damagePercent = skillData.GetDamage(this.Data.LastDamagePercent);
							}
							else
							{
								damagePercent = releaseDamage;
							}
						}
						unitDamages[unit.Id] = 0;
						unitCount[unit.Id]++;
						if (damagePercent > 0)
						{
							Fix64 damage = (damagePercent * skillDamage);
							if (this.Data.TimeDamagePercent > 0)
							{
								// Adds damage that grows with the number of intervals elapsed
								// since the area started.
								damage += 100 * (skillData.BattleField.FrameTimer.FixedTime - startTime) / this.Data.CheckInteval * this.Data.TimeDamagePercent;
							}
							bool isCrit = SingleComponent<SkillHelper>.Instance.GetIsCrit(skillData, unit, releaseID);
							// damage is a percentage, hence the division by 100 before the
							// extra-damage multiplier.
							Fix64 extDamage = (damage/100) * SingleComponent<SkillHelper>.Instance.GetExtDamage(skillData, unit, releaseID);
							var hurtValue = unit.Damage(skillData.Unit.GetDamage(unit.Id, extDamage, isCrit, releaseID), isCrit, skillData.Unit.Id, releaseID);
							SingleComponent<SkillHelper>.Instance.AfterDamage(runtimeTree, unit, hurtValue);

						}

						if (!unit.IsDie && unit.MoveComponent != null)
						{
							if (hitback > 0)
							{
								if (target != null)
								{
									unit.MoveComponent.PlayHitBack(hitback,  target.Position, skillData.UnitIID);
								}
								else
								{
									unit.MoveComponent.PlayHitBack(hitback, 0, skillData.UnitIID);
								}
							}
							else if (adsorb > 0)
							{
								// The pull is capped at the unit's distance to the centre, and its
								// speed factor never drops below inverse_1_5.
								Fix64 setAdsorb = adsorb;
								Fix64 distance = (position - unit.Position).magnitude2;
								if (setAdsorb > distance)
								{
									setAdsorb = distance;
								}
								Fix64 multi = Fix64.Max(Fix64.inverse_1_5, this.Data.CheckInteval);
								unit.MoveComponent.PlayAdsorb(multi, setAdsorb, position, skillData.UnitIID);
							}
						}
						skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.UpdateTarget, releaseID, unit);
						skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.SkillTarget, releaseID, unit);
					}
				}
				else if (buffLastTimes.ContainsKey(unit.Id) && buffLastTimes[unit.Id] >= 0)
				{
					buffLastTimes[unit.Id] = 1;
					SingleComponent<SkillHelper>.Instance.RemoveBuffs(unit, this.Data.BuffList.List, true);
					releaseData.SetBoolean(SkillConstant.IsAdd, true);
					skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.Buff, releaseID, unit);
				}

				// The accumulator grows for every tracked unit, even outside the area, so a
				// returning unit can be hit on its first call back.
				if (unitDamages.ContainsKey(unit.Id))
				{
					unitDamages[unit.Id] += 0.2f;
				}
			}));
			// Keeps skillData counted as in use until endAction releases it.
			skillData.RetainCounter();
			if (lastTime > 0)
			{
				Fix64 passTime = battleField.FrameTimer.FixedTime + lastTime;
				// Polls once per frame and ends early if the node is unavailable, the bound target
				// died, or AllowAbort is set and the tree flag is raised.
				while (battleField.FrameTimer.FixedTime < passTime)
				{
					await battleField.FrameTimer.WaitAsync(1);
					if(this.UnAvailable || (BindTarget && target.IsDie))
					{
						break;
					}
					var treeData = runtimeTree.DData;
					bool abort = treeData.QueryBoolean("AreaUpdateAbort", false);
					if (AllowAbort && abort)
					{
						break;
					}
				}	
			}
			Action endAction = ()=>
			{
				if (!skillData.IsDisposed && !battleField.IsDisposed)
				{
					// Units whose timer is above zero lose their buffs; this is skipped once the
					// skill or battlefield is disposed.
					buffLastTimes.Foreach((key, value) =>
					{
						if (value <= 0)
						{
							return false;
						}
						var unit = battleField.GetUnit(key);
						if (unit != null)
						{
							SingleComponent<SkillHelper>.Instance.RemoveBuffs(unit, this.Data.BuffList.List, true);
							releaseData.SetBoolean(SkillConstant.IsAdd, true);
							skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.Buff, releaseID, unit);
						}
						return false;
					});	
				}
				skillData.ReleaseCounter();
				// The callback captures the dictionaries, so it is unregistered before they return
				// to the pool.
				battleField.MsgManager?.Publish("RemoveBattleUpdateAction", actionId);
				Pools.Release(unitDamages);
				Pools.Release(unitCount);
				Pools.Release(buffLastTimes);
				Pools.Release(buffCurTimes);
			};

			// With no duration and a living target, the area lasts until that target dies. The
			// release retain and the tree's task count are raised here and undone in the OnDead
			// handler after endAction.
			if (lastTime <= Fix64.zero && target != null && !this.UnAvailable)
			{
				runtimeTree.DData.AddInt(BTConstant.TraverseTaskCount, 1);
				battleField.SkillRelease.RefRetain(releaseID, 1);
				skillData.SetDieTrigger(true);
				target.OnDead += () =>
				{
					endAction();
					battleField.SkillRelease.RefRelease(releaseID);
					if (!runtimeTree.IsDisposed)
					{
						runtimeTree.DData.AddInt(BTConstant.TraverseTaskCount, -1);
					}
				};
			}
			else
			{
				endAction();
			}
			
			return true;
		}

		public override List<string> GetAllModels()
		{
			var list = new List<string>();
			if (this.Data != null)
			{
				list.Add(this.Data.Effect);
				list.Add(this.Data.HitEffect);
				if (this.Data.BuffList != null)
				{
					foreach (var buff in this.Data.BuffList)
					{
						list.AddRange(buff.GetAllModels(buff));	
					}
				}
			}
			return list;
		}

		public override List<string> GetSkins()
		{
			var list = new List<string>();
			if (this.Data?.BuffList != null)
			{
				foreach (var buff in this.Data?.BuffList)
				{
					list.AddRange(buff.GetSkins(buff));	
				}
			}
			return list;
		}
	}	
}

/*
 * Applies skill damage from a behaviour-tree impact node to its targets, then knockback and
 * after-damage hooks. DoArray chooses the targets and stores their count in m_TargetNum. The
 * targets are either the ids cached in the tree's DData under CacheTargets, or the incoming array
 * passed to the base class. Execute reads the release's DData and turns DamagePercent into a raw
 * damage value according to Type. It then scales that value by HP-threshold, shield and crit
 * modifiers, clamps it in CheckDamage and hands it to target.Damage. A raw damage of -100 skips
 * damage and applies only knockback.
 */
using System;
using System.Linq;
using ETModel;
using NPBehave;

namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("造成伤害")]
	public class NPDamage : NPImpactData
	{
		//伤害类型
		[Popup("GetDamageType", true)]
		[CustomLabel("伤害类型")]
		public int Type;

		//伤害类型比例
		[Conditional("GetTypeValue", BoolTest.ShowIfTrue)]
		[CustomLabel("伤害类型系数")]
		public float TypeValue = 0.0f;

		//技能伤害比例
		[CustomLabel("伤害比例")]
		public float DamagePercent = 0.0f;
		/// <summary>
		/// When set, ResolveSkillDamage uses the main skill's damage snapshot instead of this
		/// release's SkillDamage, but only while the main skill's own release is still live.
		/// </summary>
		[CustomLabel("继承主技能伤害倍率")]
		public bool InheritMainSkillDamage = false;

		//后退距离
		[CustomLabel("击退距离")]
		public float HitBack = 0.0f;

		//后退距离
		[CustomLabel("范围击退距离")]
		public float AreaHitBack = 0.0f;

		//血量低于
		[CustomLabel("血量低于X%，伤害加深")]
		public float DeepDamage = 0.0f;

		//血量下增幅
		[CustomLabel("伤害加深值")]
		public float DeepDamageValue = 0.0f;

		/// <summary>
		/// When above zero, lost HP is counted down from this percent instead of 100%. If
		/// DeepDamage is not set, a target at or below this percent also gains DeepDamageValue.
		/// </summary>
		[CustomLabel("血量损失阈值")]
		public float LostDamageLimit = 0.0f;

		//血量损失百分比
		[CustomLabel("血量每损失X%，伤害加深")]
		public float LostDamage = 0.0f;

		//每损失血量比例
		[CustomLabel("损失伤害加深值")]
		public float LostDamageValue = 0.0f;

		//损失血量伤害上限
		[CustomLabel("损失伤害加深上限")]
		public float LostDamageUpper = 0.0f;

		//血量高于
		[CustomLabel("血量高于X%，伤害加深")]
		public float HighDamage = 0.0f;
		//血量高于增幅
		[CustomLabel("伤害高于加深值")]
		public float HighDamageValue = 0.0f;
		//有护盾伤害增幅
		[CustomLabel("存在护盾伤害加深")]
		public float ExistShieldDamage = 0.0f;

		/// <summary>
		/// Turns on the cap in CheckDamage through GetExistLimit. Averaging and several Type values
		/// turn it on too.
		/// </summary>
		[CustomLabel("伤害限制")]
		public bool IsDamageLimit = false;

		/// <summary>
		/// 1 bases the cap on the unit found by CheckTriggerId, 2 on the unit found by
		/// CheckTargetId. Any other value, or a lookup that finds no unit, uses the tree's own
		/// unit.
		/// </summary>
		[Popup("GetDamageLimitUnit", true)]
		[CustomLabel("伤害限制单位")]
		public int DamageLimitUnit = 0;

		//不致死
		[CustomLabel("不致死")]
		public bool NoDead;

		//平摊伤害
		[CustomLabel("平摊伤害")]
		public bool IsAverage = false;

		//波数
		[Conditional("GetExistAvg", BoolTest.ShowIfTrue)]
		[CustomLabel("平摊伤害波数")]
		public float AverageWave = 0.0f;

		[Conditional("GetExistAvg", BoolTest.ShowIfTrue)]
		[CustomLabel("平摊伤害上限")]
		public float AverageDamageUpper = 0.0f;
		
		//是否记录
		[CustomLabel("记录命中单位")]
		public bool IsRecord = false;

		//是否记录
		[CustomLabel("记录具体死亡单位")]
		public bool IsRecordDie = false;

		/// <summary>
		/// When set, DoArray ignores the passed targets and damages the ids stored in the tree's
		/// DData under CacheTargets.
		/// </summary>
		[CustomLabel("是否缓存目标")]
		public bool CacheTargets = false;
		
		[Conditional("GetExistLimit", BoolTest.ShowIfTrue)]
		[CustomLabel("伤害上限比例-攻击")]
		public float DamageLimit = 0.0f;

		/// <summary>
		/// If both this and DamageLimit are above zero, this HP-based cap replaces the attack-based
		/// one.
		/// </summary>
		[Conditional("GetExistLimit", BoolTest.ShowIfTrue)]
		[CustomLabel("伤害上限比例-血量")]
		public float HpDamageLimit = 0.0f;

		[Conditional("GetCostHp", BoolTest.ShowIfTrue)]
		[CustomLabel("每减少生命值比例%")]
		public float CostHpPercent = 0.0f;

		[Conditional("GetCostHp", BoolTest.ShowIfTrue)]
		[CustomLabel("每减少生命值伤害增加比例%")]
		public float CostHpDamagePercent = 0.0f;

		/// <summary>
		/// When above zero, this value is passed to target.Damage as the damage kind in place of
		/// the release id.
		/// </summary>
		[Popup("GetDamageKind", true)]
		[CustomLabel("伤害种类")]
		public int DamageKind;

		/// <summary>
		/// Written by DoArray before any target is hit and read by ResolveAverageCount, so averaged
		/// damage is split by the size of the current batch.
		/// </summary>
		private int m_TargetNum;

		public PopupValues<int> GetDamageType => BehaviourHelper.DamageType;

		public bool GetTypeValue => Type == 1031;

		public PopupValues<int> GetDamageLimitUnit => BehaviourHelper.DamageLimitUnit;

		public bool GetExistAvg => IsAverage;

		/// <summary>
		/// Also decides whether a crit scales the cap, because Execute computes critAddition only
		/// when this is true.
		/// </summary>
		public bool GetExistLimit => IsDamageLimit || IsAverage || Type == 1020 || Type == 1021 || Type == 1024 || Type == 1025 || Type == 1026 || Type == 1028 || Type == 1029;

		public bool GetCostHp => Type == 1027;

		public PopupValues<int> GetDamageKind => BehaviourHelper.DamageKind;

		/// <summary>
		/// Hook for subclasses. Execute multiplies by the result only when it differs from one.
		/// </summary>
		protected virtual Fix64 ResolveDamageBonus(SubUnit target) => Fix64.one;

		/// <summary>
		/// Returns the main release's MainSkillDamageSnapshot only when all three flags allow it.
		/// Otherwise it returns this release's SkillDamage, or one when releaseData is null.
		/// </summary>
		public static Fix64 ResolveInheritedMainSkillDamage(
			DData releaseData,
			bool inheritMainSkillDamage,
			bool mainReleaseAvailable,
			DData mainReleaseData)
		{
			Fix64 fallback = releaseData?.QueryFix64("SkillDamage") ?? Fix64.one;
			bool hasMainReleaseData = mainReleaseData?.ContainsKey("MainSkillDamageSnapshot") == true;
			if (!inheritMainSkillDamage || !mainReleaseAvailable || !hasMainReleaseData)
			{
				return fallback;
			}
			return mainReleaseData.QueryFix64("MainSkillDamageSnapshot");
		}

		private Fix64 ResolveSkillDamage(BaseBattleField battleField, ETRuntimeTree runtimeTree, SkillData skillData, DData releaseData)
		{
			Fix64 fallback = releaseData.QueryFix64("SkillDamage");
			if (!InheritMainSkillDamage)
			{
				return fallback;
			}

			// A missing main skill, or this node belonging to the main skill itself, keeps the
			// release's own value.
			SkillData mainSkill = runtimeTree.SubUnit.SkillComponent?.MainSkill;
			if (mainSkill == null || ReferenceEquals(mainSkill, skillData))
			{
				return fallback;
			}

			long mainReleaseId = mainSkill.GetReleaseData(false).QueryLong("InReleaseId");
			bool mainReleaseAvailable = mainReleaseId > 0 && !battleField.UnAvailableSkill(mainReleaseId);
			DData mainReleaseData = mainReleaseAvailable ? battleField.SkillRelease.Get(mainReleaseId) : null;
			// The record stored under the main release id must still hold the main skill's
			// SkillData. A null record also fails this test and drops back to the fallback.
			if (mainReleaseData?.Query<SkillData>("SkillData") != mainSkill)
			{
				mainReleaseAvailable = false;
			}

			return ResolveInheritedMainSkillDamage(
				releaseData,
				InheritMainSkillDamage,
				mainReleaseAvailable,
				mainReleaseData);
		}

		/// <summary>
		/// Returns how many shares averaged damage is split into, capped at the target count.
		/// Example: 5 targets, damagePercent 300, upper 100 gives 3. With upper 50 it gives 6,
		/// which is capped to 5. A non-positive upper or percent gives the target count.
		/// </summary>
		public static Fix64 CalculateAverageCount(int targetNum, float damagePercent, float averageDamageUpper)
		{
			Fix64 count = Fix64.New(targetNum);
			if (averageDamageUpper <= 0.0f || damagePercent <= 0.0f)
			{
				return count;
			}

			Fix64 averageCount = Fix64.New(damagePercent) / averageDamageUpper;
			return averageCount > count ? count : averageCount;
		}

		private Fix64 ResolveAverageCount(float damagePercent)
		{
			return CalculateAverageCount(m_TargetNum, damagePercent, AverageDamageUpper);
		}

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
			// Reset on every call so a batch never inherits the previous batch's count.
			m_TargetNum = 1;

			// The cached path returns true even when the cache is empty. It never reaches the base
			// call or the KillAny trigger, and it stops at the first target that fails.
			if (CacheTargets)
			{
				var cacheArray = RuntimeTree.DData.Query<LongArray>("CacheTargets");
				if (cacheArray != null && cacheArray.Count > 0)
				{
					var len = cacheArray.Length;
					m_TargetNum = len;
					for (var i = 0; i < len; i++)
					{
						if (!await DoTarget(battleField, releaseID, battleField.GetUnit(cacheArray[i])))
						{
							return false;
						}
					}
				}
				return true;
			}
			
			// Targets count for averaging only when the tree is not flagged ImpactTarget.
			if (!runtimeTree.DData.QueryBoolean("ImpactTarget", false) && targets != null && targets.Count > 0)
			{
				m_TargetNum = targets.Count;
			}
			var r = await base.DoArray(battleField, releaseID, targets);
			if (r)
			{
				if (targets != null && targets.Length > 0)
				{
					// KillAny fires at most once per batch, driven by the tree's KillTarget flag
					// rather than by each hit.
					var killTarget = runtimeTree.DData.QueryBoolean("KillTarget");
					if (killTarget)
					{
						runtimeTree.SubUnit.SkillComponent.OnTriggerSkill(RefTriggerType.KillAny, releaseID);
					}
				}
			}
			return r;
		}

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (battleField == null || UnAvailable || battleField.UnAvailableSkill(releaseID))
			{
				return false;
			}

			var releaseData = battleField != null && !battleField.UnAvailableSkill(releaseID) ? battleField.SkillRelease.Get(releaseID) : null;
			// Cleared before any early return, so a stale crit flag from an earlier hit never
			// survives a miss.
			releaseData?.SetBoolean("LastDamageIsCrit", false);

			//跳过已经死亡的对象
			if (target == null || target.IsDie)
			{
				// Dead or missing targets report success so the batch goes on.
				return true;
			}
			var runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
			if (releaseData == null)
			{
				return false;
			}
			var skillData = releaseData.Query<SkillData>("SkillData");
			var realDPercent = DamagePercent;
			// A positive DamagePercent asks the skill for its damage; otherwise the release's
			// precomputed ReleaseDamage is used.
			Fix64 damage = realDPercent > 0.0f ?
				skillData.GetDamage((Fix64)realDPercent) :
				releaseData.QueryFix64("ReleaseDamage");
			// -100 is the value that selects the knockback-only branch further down.
			if (damage == 0 && realDPercent == -100.0f)
			{
				damage = -100f;
			}
			var position = runtimeTree.DData.QueryFix3("Position");
			var subType = (SkillSubType)Type;
			long damageKind = DamageKind > 0 ? DamageKind : releaseID;
			// Runs for every living target, even when no damage follows.
			SingleComponent<SkillHelper>.Instance.BeforeUnitAttacked(runtimeTree.SubUnit, target);
			if (damage > 0)
			{
				damage += runtimeTree.DData.QueryFix64("FixDamageValue");
				var extDamage = 1 + runtimeTree.DData.QueryFix64("ExtDamage");
				if (skillData.IsMainSkill || skillData.IsMainRefSkill)
				{
					extDamage += runtimeTree.SubUnit.UnitData.GetCustomBuffValue(target, AbnormalType.AddDamageMainSkill);
				}

				var skillBonus = ResolveSkillDamage(battleField, runtimeTree, skillData, releaseData);
				var allDamagePercent = skillBonus * extDamage;
				// Example: damage 150, FixDamageValue 10, ExtDamage 0.2 and skillBonus 1 give 160
				// × 1.2 = 192.
				var addValue = damage * allDamagePercent;
				Fix64 damageCount = 1;
				// Example: addValue 192 with damageCount 3 gives 64. AverageWave 2 then gives 32.
				if (Type == (int)SkillSubType.Damage_Average || IsAverage)
				{
					damageCount = ResolveAverageCount(realDPercent);
					addValue /= damageCount;
					//是否有波数要求
					if (AverageWave > 0.0)
					{
						addValue /= AverageWave;
					}
				}
				var damageBonus = ResolveDamageBonus(target);
				if (damageBonus != Fix64.one)
				{
					addValue *= damageBonus;
				}
				if (runtimeTree.SkillConfig.Other.QueryBoolean("InAbnormalDouble") && target.UnitData.InAbnormalCount > 0)
				{
					addValue *= 2;
				}
				var addDamage = 0;
				var attackUnit = runtimeTree.SubUnit;
				// The trigger unit, when it can be found, replaces the attacker for the crit roll
				// and the default damage branch.
				if (subType == SkillSubType.Damage_TriggerUnit)
				{
					var checkTriggerId = releaseData.QueryLong("CheckTriggerId");
					var checkTrigger = battleField.GetUnit(checkTriggerId);
					if (checkTrigger != null)
					{
						attackUnit = checkTrigger;
					}
				}
				bool isCrit = runtimeTree.DData.QueryBoolean("IsCrit") || SingleComponent<SkillHelper>.Instance.GetIsCrit(attackUnit, skillData.Config, target, releaseID);
				Fix64 critAddition = Fix64.one;
				if (isCrit && GetExistLimit)
				{
					critAddition = runtimeTree.SubUnit.GetCritAddition(target);
				}
				var hitBackValue = skillData.GetHitBack((Fix64)HitBack);
				var rangeHitBackValue = skillData.GetHitBack((Fix64)AreaHitBack);
				// A zero skill knockback falls back to the config distance. Range knockback falls
				// back only for Shoot skills.
				if (hitBackValue == 0)
				{
					hitBackValue = runtimeTree.SkillConfig.HitBackDist;
				}
				if (rangeHitBackValue == 0)
				{
					rangeHitBackValue = runtimeTree.SkillConfig.SkillType == SkillType.Shoot ? runtimeTree.SkillConfig.RangeHitBack : 0;
				}

				hitBackValue = skillData.Unit.UnitData.GetHitBackValue(hitBackValue);
				rangeHitBackValue = skillData.Unit.UnitData.GetHitBackValue(rangeHitBackValue);

				// In these percent branches addValue is a percent. For example, 192 means 1.92 ×
				// the base (here the target's MaxHp), truncated to int.
				if (subType == SkillSubType.Damage_HpPercent)
				{
					var percentValue = addValue / 100;
					addDamage = (target.MaxHp * percentValue).int_value;
				}
				else if (subType == SkillSubType.Damage_SelfHpPercent)
				{
					var percentValue = addValue / 100;
					addDamage = (runtimeTree.SubUnit.MaxHp * percentValue).int_value;
				}
				else if (subType == SkillSubType.Damage_Value)
				{
					addDamage = addValue.int_value;
				}
				else if (subType == SkillSubType.Damage_LastHurt)
				{
					var percentValue = addValue / 100;
					addDamage = (runtimeTree.SubUnit.LastDamage * percentValue).int_value;
				}
				else if (subType == SkillSubType.Damage_Record)
				{
					var percentValue = addValue / 100;
					addDamage = (runtimeTree.DData.QueryFix64("RecordDamageValue") * percentValue).int_value;
				}
				else if (subType == SkillSubType.Damage_CostHp)
				{
					var percentValue = addValue / 100;
					addDamage = (target.LifeComponent.CostHp * percentValue).int_value;
				}
				else if (subType == SkillSubType.Damage_CostHpPercent)
				{
					var percentValue = addValue / 100 * SingleComponent<SkillHelper>.Instance.GetExtDamage(skillData, target, releaseID);
					// Example: CostHp 300 and MaxHp 1000 give 30. CostHpPercent 10 turns that into
					// 3 steps. CostHpDamagePercent 20 gives 3 × 0.2 = 0.6, so percentValue is
					// multiplied by 1.6.
					Fix64 pValue = (Fix64.New(target.LifeComponent.CostHp) / Fix64.New(target.MaxHp)) * 100;
					//一次增加
					pValue /= CostHpPercent;
					pValue = Fix64.Floor(pValue);
					Fix64 addChValue = CostHpDamagePercent / Fix64.hundred;
					Fix64 chAddTimes = pValue * addChValue;
					percentValue = (chAddTimes + Fix64.one) * percentValue;
					addDamage = runtimeTree.SubUnit.GetDamage(target.Id, percentValue, isCrit, releaseID);
				}
				else if (subType == SkillSubType.Damage_Cure)
				{
					var percentValue = addValue / 100;
					addDamage = (releaseData.QueryInt("CauseCure") * percentValue).int_value;
				}
				else if (subType == SkillSubType.Damage_IgnoreDef)
				{
					var percentValue = addValue / 100 * SingleComponent<SkillHelper>.Instance.GetExtDamage(skillData, target, releaseID);
					// Example: TypeValue 30 gives 0.7. Values at or outside 0..100 give zero.
					var defPercent = TypeValue <= 0.0f || TypeValue >= 100.0f ? Fix64.zero : (Fix64.hundred - TypeValue) / Fix64.hundred;
					addDamage = runtimeTree.SubUnit.GetDamage(target.Id, percentValue, isCrit, releaseID, 1, defPercent);
				}
				else if (subType == SkillSubType.Damage_Behead)
				{
					// Deals the target's current HP regardless of addValue, but still passes
					// through the modifiers and CheckDamage below.
					addDamage = target.Hp;
					damageKind = 502;
				}
				else if (subType == SkillSubType.Damage_AtkPercent)
				{
					var percentValue = addValue / 100;
					addDamage = (runtimeTree.SubUnit.UnitData.Attack * percentValue).int_value;
				}
				else
				{
					var percentValue = addValue / 100 * SingleComponent<SkillHelper>.Instance.GetExtDamage(skillData, target, releaseID);
					addDamage = attackUnit.GetDamage(target.Id, percentValue, isCrit, releaseID);
				}

				//伤害增幅
				var addPercent = Fix64.zero;
				// Example: LostDamageLimit 0 keeps p at 1. HpPercent 0.55 leaves 0.45 lost, and
				// LostDamage 10 gives floor(4.5) = 4 steps. LostDamageValue 5 makes that 20, and
				// an upper of 15 caps it, so addPercent becomes 0.15.
				if (LostDamage > 0.0f)
				{
					var p = Fix64.one;
					if (LostDamageLimit > 0.0f)
					{
						p = LostDamageLimit / Fix64.hundred;
						if (DeepDamage <= 0.0 && target.HpPercent <= p)
						{
							addPercent += DeepDamageValue / Fix64.hundred;
						}
					}
					p = p - target.HpPercent;
					Fix64 lp = p <= 0.0f ? 0 : Fix64.Floor(p / (Fix64.New(LostDamage) / 100));
					if (lp > 0)
					{
						Fix64 c = lp * Fix64.New(LostDamageValue);
						if (LostDamageUpper > 0.0f)
						{
							if (c > (Fix64)LostDamageUpper)
							{
								c = (Fix64)LostDamageUpper;
							}
						}
						addPercent += c / 100;
					}

					if (addPercent > 0.0f)
					{
						// Applied at once unless both DeepDamage and LostDamageLimit are set. In
						// that case it is kept and added to the DeepDamage bonus, so both scale
						// damage in a single multiplication.
						if (DeepDamage <= 0.0 || LostDamageLimit <= 0.0)
						{
							//如果不存在血量限制
							addDamage = (int)(addDamage * (Fix64.one + addPercent));
							addPercent = 0;
						}
					}
				}

				//血量加深
				if (DeepDamage > 0.0f && target.HpPercent <= DeepDamage / Fix64.hundred)
				{
					addPercent += DeepDamageValue / Fix64.hundred;
				}
				if (addPercent > 0.0f)
				{
					addDamage = (int)(addDamage * (Fix64.one + addPercent));
				}
				// High-HP and shield bonuses each multiply separately, so they compound.
				if (HighDamage > 0.0f && target.HpPercent >= HighDamage / Fix64.hundred)
				{
					addDamage = (int)(addDamage * (Fix64.one + HighDamageValue / Fix64.hundred));
				}
				if (ExistShieldDamage > 0.0f)
				{
					if (target.UnitData?.Shield != null && target.UnitData.Shield.TotalRemainShield > 0)
					{
						addDamage = (int)(addDamage * (Fix64.one + ExistShieldDamage / Fix64.hundred));
					}
				}

				addDamage = CheckDamage(battleField, releaseData, addDamage, target, critAddition);
				// realDamage is what the target actually took, and it drives the crit flag,
				// recording and hit triggers.
				var realDamage = target.Damage(addDamage, isCrit, runtimeTree.SubUnit.Id, damageKind, 0, null, releaseID);
				releaseData.SetBoolean("LastDamageIsCrit", IsResolvedCriticalDamage(isCrit, realDamage));
				if (realDamage > 0 && IsRecord)
				{
					RecordUnit(target, true);
					runtimeTree.SubUnit.SkillComponent?.OnTriggerSkill(RefTriggerType.HitTarget, releaseID, target, (data) => { data.SetBoolean("IsCrit", isCrit); });
				}

				if (hitBackValue > 0)
				{
					// Melee knockback pushes +1 when the attacker is at or left of the target,
					// otherwise -1. Range knockback pushes away from the tree's stored Position.
					target.MoveComponent?.PlayHitBack(hitBackValue, runtimeTree.SubUnit.Position.x <= target.Position.x ? 1 : -1, runtimeTree.SubUnit.Id);
				}
				else if (rangeHitBackValue > 0)
				{
					target.MoveComponent?.PlayHitBack(rangeHitBackValue, position, runtimeTree.SubUnit.Id);
				}
				SingleComponent<SkillHelper>.Instance.AfterDamage(runtimeTree, target, realDamage, IsRecordDie);
			}
			else if (damage == -100)
			{
				var hitBackValue = skillData.GetHitBack((Fix64)HitBack);
				var rangeHitBackValue = skillData.GetHitBack((Fix64)AreaHitBack);
				if (hitBackValue == 0)
				{
					hitBackValue = runtimeTree.SkillConfig.HitBackDist;
				}
				if (rangeHitBackValue == 0)
				{
					rangeHitBackValue = runtimeTree.SkillConfig.SkillType == SkillType.Shoot ? runtimeTree.SkillConfig.RangeHitBack : 0;
				}

				hitBackValue = skillData.Unit.UnitData.GetHitBackValue(hitBackValue);
				rangeHitBackValue = skillData.Unit.UnitData.GetHitBackValue(rangeHitBackValue);

				if (hitBackValue > 0)
				{
					target.MoveComponent?.PlayHitBack(hitBackValue, runtimeTree.SubUnit.Position.x <= target.Position.x ? 1 : -1, runtimeTree.SubUnit.Id);
				}
				else if (rangeHitBackValue > Fix64.zero)
				{
					target.MoveComponent?.PlayHitBack(rangeHitBackValue, position, runtimeTree.SubUnit.Id);
				}
			}
			return true;
		}

		public static bool IsResolvedCriticalDamage(bool isCrit, int actualDamage)
		{
			// A crit counts only if damage actually landed.
			return isCrit && actualDamage > 0;
		}

		/// <summary>
		/// Caps damage when GetExistLimit holds, raises the result to at least 1, then applies
		/// NoDead.
		/// </summary>
		private int CheckDamage(BaseBattleField battleField, DData releaseData, int damage, SubUnit target, Fix64 limitPercent)
		{
			int curDamage = damage;
			if (GetExistLimit)
			{
				SubUnit attackUnit = null;
	
				switch (DamageLimitUnit)
				{
					case 1:
						var checkTriggerId = releaseData.QueryLong("CheckTriggerId");
						attackUnit = battleField.GetUnit(checkTriggerId);
						break;
					case 2:
						var checkTargetId = releaseData.QueryLong("CheckTargetId");
						attackUnit = battleField.GetUnit(checkTargetId);
						break;
					default:
						attackUnit = RuntimeTree.SubUnit;
						break;
				}

				if (attackUnit == null)
				{
					attackUnit = RuntimeTree.SubUnit;
				}
				var limitDamage = curDamage;
				if (DamageLimit > 0.0f)
				{
					// Example: BaseAttack 1000 with DamageLimit 150 caps at 1500. A crit addition
					// of 1.5 then raises it to 2250. With neither cap set, the limit is the damage
					// itself times limitPercent.
					limitDamage = (attackUnit.UnitData.BaseAttack * DamageLimit / Fix64.hundred).int_value;
				}
				if (HpDamageLimit > 0)
				{
					limitDamage = (attackUnit.MaxHp * HpDamageLimit / Fix64.hundred).int_value;
				}
				limitDamage = Fix64.Floor(limitDamage * limitPercent).int_value;
				curDamage = Math.Min(limitDamage, curDamage);
			}
			if (curDamage <= 0)
			{
				curDamage = 1;
			}
			if (NoDead)
			{
				// Leaves the target with at least 1 point across HP and shield combined.
				int limitHp = target.LifeComponent.CurHp + target.UnitData.Shield.TotalRemainShield - 1;
				curDamage = Math.Min(limitHp, curDamage);
			}
			return curDamage;
		}
	}
}

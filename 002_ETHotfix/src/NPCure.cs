/*
 * Heals units for a skill. DoArray picks who is healed and how many units share the heal. Execute
 * derives each heal from a percentage, applies several multipliers and a base value chosen by
 * Type, and heals in one or more waves. m_TargetNum carries the target count from DoArray to
 * Execute for averaged heals, so Execute relies on DoArray having run first. Each wave's actual
 * heal is added to the release's CauseCure total, and any amount above the target's lost HP is
 * recorded in tree data.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("治疗目标")]
	public class NPCure : NPImpactData
	{
		/// <summary>
		/// Lets the editor's Conditional attribute show AverageWave only while IsAverage is set.
		/// </summary>
		public bool GetExistAvg
		{
			get
			{
				return this.IsAverage;
			}
		}


		/// <summary>
		/// Supplies the options for the AttrType popup.
		/// </summary>
		public PopupValues<string> GetAttrTypes
		{
			get
			{
				return BehaviourHelper.AttrType;
			}
		}
		
		[CustomLabel("是否释放者")]
		public bool IsSelf;
		
		/// <summary>
		/// Stored as an int code; Execute casts it to SkillSubType to pick the base value.
		/// </summary>
		[Popup(new []{0,1005,1001,1002,1003,1004, 1000}, new []{"针对目标回血（根据攻击力比例）","针对目标回血（根据目标攻击力比例）","针对目标回血（根据释放者血量百分比）","针对目标回血（根据目标血量百分比）","针对目标回血（根据目标已损失血量百分比）","针对目标回血（根据技能伤害）","针对自己回血（根据技能伤害）"})]
		[CustomLabel("治疗类型")]
		public int Type;
		
		/// <summary>
		/// Hidden in the editor when IsRecordValue is set, but Execute still uses Value first
		/// whenever it is positive.
		/// </summary>
		[Conditional("IsRecordValue", BoolTest.ShowIfFalse)]
		[CustomLabel("治疗比例%")]
		public float Value;
		[CustomLabel("持续治疗比例%")]
		public float LastValue;
		[CustomLabel("治疗波数")]
		public int Wave;
		[CustomLabel("治疗波数间隔")]
		public float WaveInteval = 1;
		[CustomLabel("每损失血量比例")]
		public float CostHpLine;
		[CustomLabel("每损失血量比例增加治疗")]
		public float CostHpPercent;
		[CustomLabel("每损失血量比例增加治疗上限")]
		public float CostHpLimit;
		[CustomLabel("血量低于比例增强界限")]
		public float LowLine;
		[CustomLabel("血量低于比例增强效果")]
		public float LowLineValue;
		[CustomLabel("平摊伤害")]
		public bool IsAverage;

		[Conditional("GetExistAvg", BoolTest.ShowIfTrue)]
		[CustomLabel("平摊伤害波数")]
		public float AverageWave;

		[CustomLabel("是否使用属性限制")]
		public bool IsAttrLimit;
		[CustomLabel("是否使用记录值")]
		public bool IsRecordValue;

		[CustomLabel("给缓存目标治疗")]
		public bool CacheTargets;
		
		[Popup("GetAttrTypes", true), Conditional("IsAttrLimit", BoolTest.ShowIfTrue)]
		[CustomLabel("限制属性类型")]
		public string AttrType;

		[Conditional("IsAttrLimit", BoolTest.ShowIfTrue)]
		[CustomLabel("限制属性比例%")]
		public float LimitAttrPercent;

		/// <summary>
		/// Divisor for averaged heals, written by DoArray on every call.
		/// </summary>
		private int m_TargetNum;

		protected override void OnInit()
		{
			// Copies IsSelf onto the base class's IsSelfTarget flag.
			this.IsSelfTarget = this.IsSelf;
		}

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
	        var runtimeTree = this.OwnerRuntimeTree as ETRuntimeTree;
	        var releaseData = battleField.SkillRelease.Get(releaseID);
	        SkillData treeSkillData = releaseData.Query<SkillData>(SkillConstant.SkillData);
	        // Defaults to 1; the list length is used only when the tree's ImpactTarget flag is
	        // false and the list is non-empty.
	        m_TargetNum = 1;
	        if (!runtimeTree.DData.QueryBoolean(BTConstant.ImpactTarget) && targets != null && targets.Count > 0)
	        {
		        m_TargetNum = targets.Count;
	        }

	        // This type heals the caster once, whatever the list holds.
	        if (this.Type == (int)SkillSubType.Cure_TargetInSelf)
	        {
		        return await DoTarget(battleField, releaseID, treeSkillData.Unit);
	        }

	        // Heals each cached unit and returns false at the first failed heal; with no cache
	        // nothing is healed and true is returned.
	        if (!this.IsSelf && this.CacheTargets)
	        {
		        var cacheArray = RuntimeTree.DData.Query<LongArray>(TreeDataConstant.CacheTargets);
		        if (cacheArray != null && cacheArray.Count > 0)
		        {
			        var len = cacheArray.Length;
			        m_TargetNum = len;
			        for (var i = 0; i < len; i++)
			        {
				        var result = await DoTarget(battleField, releaseID, battleField.GetUnit(cacheArray[i]));
				        if (!result)
				        {
					        return false;
				        }
			        }
		        }

		        return true;
	        }
	        
	        return await base.DoArray(battleField, releaseID, targets);
        }
        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			// A missing or dead target counts as success, while an unavailable node fails.
			if (target == null || target.IsDie)
			{
				return true;
			}
			if (this.UnAvailable)
			{
				return false;
			}
			var releaseData = battleField.SkillRelease.Get(releaseID);
			SkillData skillData = releaseData.Query<SkillData>(SkillConstant.SkillData);
			SubUnit self = skillData.Unit;
			Fix64 lastPercent = Fix64.zero;
			Fix64 curePercent;
			// A positive Value brings its own later-wave percent, LastValue. Recorded or
			// configured percents have none, so later waves fall back to the first-wave percent.
			if (this.Value > 0)
			{
				curePercent = this.Value;
				lastPercent = this.LastValue;
			}
			else
			{
				if (this.IsRecordValue)
				{
					curePercent = RuntimeTree.DData.QueryFix64("RecordCureValue");
				}
				else
				{
					curePercent = skillData.Config.Other.QueryFix64(SkillConstant.CurePercent);	
				}
			}

			if (curePercent <= Fix64.zero)
			{
				return true;
			}

			if (lastPercent <= Fix64.zero)
			{
				lastPercent = curePercent;
			}
			
			// For example, 30 shared by 3 targets with AverageWave 2 gives 5, which becomes 0.05
			// after the division by 100.
			if (this.IsAverage)
			{
				curePercent /= this.m_TargetNum;
				lastPercent /= this.m_TargetNum;
				if (AverageWave > 0)
				{
					curePercent /= AverageWave;
					lastPercent /= AverageWave;	
				}
			}
			curePercent /= 100;
			lastPercent /= 100;

			var cureType = (SkillSubType) this.Type;
			Fix64 extPercent = Fix64.one;
			// Multiplies the effect value and, for main skills, one plus the caster's Cure
			// ability; an ability of 0.2 gives ×1.2.
			extPercent *= SingleComponent<SkillHelper>.Instance.GetEffectValue(battleField, releaseID);
			if (skillData.IsMainSkill || skillData.IsMainRefSkill)
			{	
				extPercent *= Fix64.one + self.UnitData.Ability.GetAbilityValue(AbilityTag.Cure);
			}

			Fix64 causeSkillDamage = releaseData.QueryFix64(TreeDataConstant.CauseSkillDamage);
			Fix64 value = Fix64.zero;
			// Waves happen only when both the count and the interval are positive; otherwise there
			// is a single heal.
			int repeatTimes = Wave > 0 && this.WaveInteval > 0 ? Wave : 1;
			for (int i = 0; i < repeatTimes; i++)
			{
				if (target != null && target.IsDie || self.UnitData == null)
				{
					break;
				}
				Fix64 multi = extPercent;
				// LowLine is a percentage compared with HpPercent as a fraction. With LowLine 30
				// and LowLineValue 50, the heal is ×1.5 at or below 30% HP.
				if (this.LowLine > 0 && target.HpPercent <= this.LowLine/100)
				{
					multi *= (Fix64.one + this.LowLineValue/100);
				}
				Fix64 curValue = i == 0 ? curePercent : lastPercent;
				// Adds CostHpPercent for each full CostHpLine of lost HP, capped at CostHpLimit.
				// For example, at 55% HP with a line of 10 and a percent of 5, floor(4.5)=4 steps
				// give 20, capped to 15 by a limit of 15, adding 0.15.
				if (this.CostHpLine > 0)
				{
					Fix64 moreHp = this.CostHpPercent * ((1 - target.HpPercent) * 100/ this.CostHpLine).int_value;
					if (moreHp > this.CostHpLimit)
					{
						moreHp = this.CostHpLimit;
					}
					curValue += moreHp/100;
				}
				
				curValue *= multi;
				// Scales the percentage by caster attack, target attack, the damage the skill
				// caused, caster max HP, target max HP or target lost HP.
				switch (cureType)
				{
					case SkillSubType.None:
						value = curValue * self.UnitData.Attack;
						break;
					case SkillSubType.Cure_TargetAtk:
						value = curValue * target.UnitData.Attack;
						break;
					case SkillSubType.Cure_SkillDamage:
					case SkillSubType.Cure_TargetDamage:
						value = curValue * causeSkillDamage;
						break;
					case SkillSubType.Cure_SelfHpPercent:
						value = curValue * self.MaxHp;
						break;
					case SkillSubType.Cure_TargetHpPercent:
						value = curValue * target.MaxHp;
						break;
					case SkillSubType.Cure_TargetCostHpPercent:
						value = curValue * (target.MaxHp - target.Hp);
						break;
				}


				// Caps the heal at a percentage of the caster's base attribute; a zero base
				// attribute means no cap.
				if (this.IsAttrLimit)
				{
					Fix64 per = this.LimitAttrPercent/100;
					Fix64 baseAttr = self.GetBaseAttr(this.AttrType);
					if (baseAttr != Fix64.zero)
					{
						baseAttr *= per;
						value = Fix64.Min(value, baseAttr);	
					}
				}

				// The part of the real heal beyond the target's lost HP (CostHp) is saved to the
				// tree when positive.
				var realCure = target.LifeComponent.GetRealCure(value.int_value, skillData.Unit, sourceReleaseId: releaseID);
				var overCure = Math.Max(realCure - target.LifeComponent.CostHp, 0);
				if (overCure > 0)
				{
					RuntimeTree.DData.SetInt(TreeDataConstant.OverCure, overCure);
				}
				int cureValue = target.LifeComponent?.DoCure(realCure, skillData.Unit, "None", true, skillData.GetSkillKind(), releaseID) ?? 0;
				// CauseCure sums the amount DoCure reports, not the requested value.
				if (!this.UnAvailable)
				{
					releaseData.AddInt(TreeDataConstant.CauseCure, cureValue);
				}

				if (GlobalConstant.PrintBattleLog)
				{
					if (cureType == SkillSubType.Cure_SkillDamage || cureType == SkillSubType.Cure_TargetDamage)
					{
						skillData.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}]技能伤害回血: {value.int_value} = {curValue.Format(4, false)} * {causeSkillDamage}  [实际回血:{cureValue}]", target.IsEnemy);	
					}
					else if (cureType == SkillSubType.Cure_SelfHpPercent)
					{
						skillData.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}]释放者血量百分比回血: {value.int_value} = {curValue.Format(4, false)} * {skillData.Unit.MaxHp} [实际回血:{cureValue}]", target.IsEnemy);
					}
					else if (cureType == SkillSubType.Cure_TargetHpPercent)
					{
						skillData.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}]目标血量百分比回血: {value.int_value} = {curValue.Format(4, false)} * {target.MaxHp} [实际回血:{cureValue}]", target.IsEnemy);
					}
					else if (cureType == SkillSubType.Cure_TargetCostHpPercent)
					{
						skillData.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}]目标已损失血量百分比回血: {value.int_value} = {curValue.Format(4, false)} * {target.MaxHp - (target.Hp-cureValue)} [实际回血:{cureValue}]", target.IsEnemy);
					}
					else if (cureType == SkillSubType.Cure_TargetAtk)
					{
						skillData.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}]目标攻击百分比回血: {value.int_value} = {curValue.Format(4, false)} * {target.UnitData.Attack} [实际回血:{cureValue}]", target.IsEnemy);
					}
					else if (cureType == SkillSubType.None)
					{
						skillData.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}]攻击比例: {value.int_value} = {curValue.Format(4, false)} * {skillData.Unit.UnitData.Attack} [实际回血:{cureValue}]", target.IsEnemy);
					}
				}

				// The last wave ends without waiting.
				if (i == repeatTimes - 1)
				{
					break;
				}
				if (this.WaveInteval > 0)
				{
					// Waits the interval converted by FixHelper.MicroSec; a failed wait or an
					// unavailable node returns false and skips the remaining waves.
					var result = await battleField.FrameTimer.WaitAsync(FixHelper.MicroSec(this.WaveInteval));
					if (!result)
					{
						return false;
					}
					if (this.UnAvailable)
					{
						return false;
					}	
				}
			}
			await ETTask.CompletedTask;
			return true;
		}
	}
}

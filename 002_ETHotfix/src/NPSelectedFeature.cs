/*
 * Filters targets by comparing a value read from each unit against a configured number. When
 * ImpactTarget is set, DoArray checks only the single stored target and clears ImpactTarget and
 * Targets if it fails. Otherwise it writes 0 into the slots of failing targets and refreshes the
 * array once. FilterFeature can scale the configured number by the max HP of the team or the enemy
 * team. It then compares an ability value, a global attribute (per skill group or as a base value)
 * or a battle-data key, and on a pass it can subtract the number from that key.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	[System.Serializable]
	[NodeMenuLabel("2_筛选目标/筛选属性")]
	public class NPSelectedFeature : NPImpactData
	{
		[CustomLabel("属性名")]
		public string Key;
		[Popup(new int[] { 0, 10001 }, new string[] { "无", "攻击位置" })]
		[CustomLabel("可选能力")]
		public int SelectAbility;
		[CustomLabel("子ID")]
		public int SubKey;
		[CustomLabel("技能ID")]
		public int SkillId;
		[Popup(new int[] { 0, 1, 2 }, new string[] { "无", "队伍最大血量", "敌方队伍最大血量" })]
		[CustomLabel("值类型")]
		public int CompareType;
		[Conditional("GetIsCompare", BoolTest.ShowIfTrue)]
		[CustomLabel("是否移除对应值")]
		public bool IsRemove;
		[Popup("GetConditionOpTypes", true)]
		[CustomLabel("比较")]
		public string Operator = "Equal";
		[CustomLabel("是否整型")]
		public bool IsInt;
		[CustomLabel("是否浮点数")]
		public bool IsFloat;

		[Conditional("GetIsInt", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值整型")]
		public int Value;
		[Conditional("GetIsFloat", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值浮点数")]
		public float FloatValue;

		public PopupValues<string> GetConditionOpTypes { get { return BehaviourHelper.ConditionOpTypes; } }
		public bool GetIsCompare { get { return CompareType > 0; } }
		public bool GetIsInt { get { return IsInt; } }
		public bool GetIsFloat { get { return IsFloat; } }


		public override bool IsArray { get { return true; } }

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			ETRuntimeTree selfCache = OwnerRuntimeTree as ETRuntimeTree;

			// Single-target mode returns before the targets array is looked at.
			if (selfCache.DData.QueryBoolean("ImpactTarget", false))
            {
				var targetId = selfCache.DData.QueryLong(DataTags.Target);
				SubUnit subUnit = battleField.GetUnit(targetId);
				var success = FilterFeature(subUnit);
				if (!success)
                {
					selfCache.DData.SetBoolean("ImpactTarget", false);
					selfCache.DData.Set("Targets", null);
				}
				return true;
            }

			if (targets == null || targets.Length <= 0) return true;

			// A slot is dropped by writing 0 into it; Refresh runs once after the loop.
			for (int i = 0; i < targets.Count; i++)
			{
				var targetId = targets[i];
				SubUnit subUnit = battleField.GetUnit(targetId);
                if (subUnit == null)
                {
					targets[i] = 0;
					continue;
                }
				var success = FilterFeature(subUnit);
				if (!success)
                {
					targets[i] = 0;
				}
			}
			targets.Refresh();

			return true;
		}

		private bool FilterFeature(SubUnit target)
        {
			// IsInt wins over IsFloat; if neither flag is set, FloatValue is used.
			Fix64 value = IsInt ? Value : FloatValue;
			switch (CompareType)
			{
				case 1:
					// Example: FloatValue 0.5 with a team max HP of 10000 gives 5000, with
					// fractions dropped; a missing team gives 0.
					value = (Fix64)(value * (target.TeamData?.MaxHp ?? 0)).int_value;
					break;
				case 2:
					value = (Fix64)(value * (target.EnemyTeamData?.MaxHp ?? 0)).int_value;
					break;
			}
			var success = false;
			// SelectAbility takes priority over Key, and a positive SubKey selects the sub-entry.
			if (SelectAbility > 0)
            {
				Fix64 abilityValue;
				if (SubKey > 0)
					abilityValue = target.UnitData.Ability.GetAbilityValue((AbilityTag)SelectAbility, SubKey);
				else
					abilityValue = target.UnitData.Ability.GetAbilityValue((AbilityTag)SelectAbility);
				success = CheckValue(Operator, abilityValue, value);
			}
			else if (SingleComponent<GlobalAttrHelper>.Instance.ExistKey(Key))
			{
                // Skill-scoped keys are read from the group built from 100 and SkillId, and only
                // the float path is allowed.
                if (SkillId > 0)
                {
                    if (IsInt)
                    {
                        Log.Error("有技能的属性值判断不能为int");
                        success = false;
                    }
                    else
                    {
                        var config = AttrConfigCategory.Instance.GetConfig(Key);
                        var needRead = config?.IsValue ?? false;
                        var skillGroup = AttrType.BuildKey(100, SkillId);
						// When the config's IsValue is false, the stored value is multiplied by
						// 100 before the comparison; a missing group compares as zero.
						var baseValue = target.BattleData?.Groups?.GetGroup(skillGroup)?.GetValue(Key) * (needRead ? 1 : 100);
						Fix64 finalBase = baseValue ?? Fix64.zero;
                        success = CheckValue(Operator, finalBase, value);
                    }
                }
                else if (IsInt)
                {
                    // For keys of type 15001 or more, the enum derived from SubKey is prefixed to
                    // the key before the base value is read.
                    if (AttrType.GetType(Key) >= 15001)
                    {
						var attrType = AttrType.GetEnum((ExtAttrType)SubKey);
						var finalAttr = ((Charater)target.UnitData.UnitAttr).GetIntBaseValue(attrType + Key);
						success = CheckIntValue(Operator, finalAttr, value.int_value);
					}
                    else
					    success = CheckIntValue(Operator, ((Charater)target.UnitData.UnitAttr).GetIntBaseValue(Key), value.int_value);
                }
				else if (IsFloat)
				{
					if (AttrType.GetType(Key) >= 15001)
					{
						var attrType = AttrType.GetEnum((ExtAttrType)SubKey);
						var finalAttr = ((Charater)target.UnitData.UnitAttr).GetBaseValue(attrType + Key);
						success = CheckValue(Operator, finalAttr, value);
					}
					else
						success = CheckValue(Operator, ((Charater)target.UnitData.UnitAttr).GetBaseValue(Key), value);
				}
			}
			else
			{
				// For battle-data keys, a missing key is compared as 0, and nothing is ever
				// removed in that case.
				success = target.UnitData.BattleData.ExistKey(Key);
				if (success)
				{
					var attrValue = target.UnitData.BattleData.QueryFix64(Key);
					// If neither IsInt nor IsFloat is set, any key that exists passes.
					if (IsInt)
					{
						success = CheckIntValue(Operator, attrValue.int_value, value.int_value);
					}
					else if (IsFloat)
					{
						success = CheckValue(Operator, attrValue, value);
					}
					if (success && IsRemove)
                    {
						// Example: stored 5 and value 3, with IsRemove set and a passing check,
						// leaves 2.
						target.UnitData.BattleData.SetOther(Key, attrValue - value);
                    }
				}
				else
				{
					if (IsInt)
					{
						success = CheckIntValue(Operator, 0, value.int_value);
					}
					else if (IsFloat)
                    {
						success = CheckValue(Operator, Fix64.zero, value);
					}
				}
			}
			return success;
		}
	}
}

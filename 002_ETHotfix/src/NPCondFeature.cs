/*
 * Checks a configured value on the target unit against a reference number, and can subtract that
 * number from the stored value when the check passes. The reference is Value or FloatValue, scaled
 * to a share of the team's or the enemy team's max HP when CompareType asks for it. The compared
 * value comes from one of three sources, tried in order: an ability tag with an optional sub id, a
 * global attribute (read from the skill's attribute group when SkillId is set, otherwise from the
 * unit's base attributes), or a plain key in the unit's battle data.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	//属性条件判断
	[Serializable]
	[NodeMenuLabel("拥有属性")]
	public class NPCondFeature : NPBaseCondition
	{
		[CustomLabel("属性名")]
		public string Key;

		[CustomLabel("可选能力")]
		[Popup(new int[] { 0, 10001 }, new string[] { "无", "攻击位置" })]
		public int SelectAbility;

		[CustomLabel("子ID")]
		public int SubKey;

		[CustomLabel("技能ID")]
		public int SkillId;

		[CustomLabel("值类型")]
		[Popup(new int[] { 0, 1, 2 }, new string[] { "无", "队伍最大血量", "敌方队伍最大血量" })]
		public int CompareType;

		[CustomLabel("是否移除对应值")]
		[Conditional("GetIsCompare", BoolTest.ShowIfTrue)]
		public bool IsRemove;

		[CustomLabel("是否整型")]
		public bool IsInt;
		[CustomLabel("是否浮点数")]
		public bool IsFloat;

		[CustomLabel("目标值整型")]
		[Conditional("GetIsInt", BoolTest.ShowIfTrue)]
		public int Value;

		[CustomLabel("目标值浮点数")]
		[Conditional("GetIsFloat", BoolTest.ShowIfTrue)]
		public float FloatValue;

		public bool GetIsCompare { get => CompareType > 0; }

		public bool GetIsInt { get => IsInt; }
		public bool GetIsFloat { get => IsFloat || SelectAbility > 0; }

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null || target.UnitData == null) 
			{
				return false;
			}

			// IsInt selects Value as the reference; otherwise FloatValue is used, even when
			// IsFloat is off.
			Fix64 refValue = (Fix64)(IsInt ? Value : FloatValue);
			switch (CompareType) 
			{
				case 1:
					// The reference is a percentage of team max HP, truncated to its int_value.
					// For example, MaxHp 5000 and a reference of 20 give 5000 / 100 * 20 = 1000. A
					// missing team gives 0.
					refValue = (Fix64)((target.TeamData?.MaxHp ?? 0) / 100f * refValue).int_value;
					break;
				case 2:
					refValue = (Fix64)((target.EnemyTeamData?.MaxHp ?? 0) / 100f * refValue).int_value;
					break;
			}

			bool isTarget = false;
			if (SelectAbility > 0)
			{
				Fix64 abilityVal;
				// A positive SubKey queries the ability under that sub id; otherwise the untagged
				// ability value is read.
				if (SubKey > 0)
				{
					abilityVal = target.UnitData.Ability.GetAbilityValue((AbilityTag)SelectAbility, SubKey);
				}
				else
				{
					abilityVal = target.UnitData.Ability.GetAbilityValue((AbilityTag)SelectAbility);
				}
				isTarget = CheckValue(abilityVal, refValue);
			}
			else if (SingleComponent<GlobalAttrHelper>.Instance.ExistKey(Key))
			{
				if (this.SkillId > 0)
				{
					if (this.IsInt)
					{
						Log.Error("有技能的属性值判断不能为int");
						isTarget = false;
					}
					else
					{
						var invalue = target.BattleData?.Groups?.GetGroup(AttrType.BuildKey(100, this.SkillId))?.GetValue(Key);
						var config = AttrConfigCategory.Instance.GetConfig(Key);
						// Config entries with IsValue are compared as stored, and all other
						// entries are multiplied by 100. A missing group or key makes invalue
						// null, so val falls back to zero.
						var p = (config?.IsValue ?? false) ? Fix64.one : Fix64.hundred;
						var val = p * invalue ?? Fix64.zero;
						isTarget = CheckValue(val, refValue);
					}
				}
				else if (IsInt)
				{
					// Keys whose AttrType is 15001 or above are read under a composite name, made
					// from the ExtAttrType enum chosen by SubKey followed by Key.
					if (AttrType.GetType(Key) >= 15001)
					{
						var type = AttrType.GetEnum((ExtAttrType)this.SubKey);
						isTarget = CheckIntValue(target.UnitData.UnitAttr.GetIntBaseValue($"{type}{Key}"), refValue.int_value);
					}
					else
					{
						isTarget = CheckIntValue(target.UnitData.UnitAttr.GetIntBaseValue(Key), refValue.int_value);
					}
				}
				else if (IsFloat)
				{
					if (AttrType.GetType(Key) >= 15001)
					{
						var type = AttrType.GetEnum((ExtAttrType)this.SubKey);
						isTarget = CheckValue(target.UnitData.UnitAttr.GetBaseValue($"{type}{Key}"), refValue);
					}
					else
					{
						isTarget = CheckValue(target.UnitData.UnitAttr.GetBaseValue(Key), refValue);
					}
				}
			}
			else
			{
				// The key is not a global attribute, so it is looked up in the unit's battle data.
				// If neither IsInt nor IsFloat is set, finding the key is enough to pass.
				isTarget = target.UnitData.BattleData.ExistKey(Key);
				if (isTarget)
				{
					var value = target.UnitData.BattleData.QueryFix64(Key);
					if (IsInt)
					{
						isTarget = CheckIntValue(value.int_value, refValue.int_value);
					}
					else if (IsFloat)
					{
						isTarget = CheckValue(value, refValue);
					}

					if (isTarget && IsRemove)
					{
						// The subtraction only happens after a successful check, whatever
						// CompareType is. For example, a stored 50 and a reference of 30 leave 20.
						target.UnitData.BattleData.SetOther(Key, value - refValue);
					}
				}
				else
				{
					// A key that has never been stored compares as zero; with neither type flag
					// set, the check fails.
					if (IsInt)
					{
						isTarget = CheckIntValue(0, refValue.int_value);
					}
					else if (IsFloat)
					{
						isTarget = CheckValue(Fix64.zero, refValue);
					}
				}
			}
			
			return isTarget;
		}
	}
}

/*
 * Compares a value stored on the skill's release tree, selected by Key, with a target value. The
 * Key fixes the type. AtkIndex and ActionDataExcuteCount are read as ints, RemoveShieldBuffId as a
 * long and ReleaseTime as Fix64, and every other key is read as a bool. ReleaseTime is read from
 * the skill's main release data; all other keys come from the tree found by releaseID.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	// 技能(行为树)属性判断
	[Serializable]
	[NodeMenuLabel("技能属性")]
	public class NPCondSkillValue : NPBaseCondition
	{
		[CustomLabel("属性")]
		[Popup(new string[] { "", "IsAdd", "RemoveShieldBuffId", "AtkIndex", "Flag", "IsInterrupt", "ActionDataExcuteCount", "ReleaseTime", "IsCrit", "LastDamageIsCrit" }, new string[] { "无", "是否移除Buff", "移除Buff唯一Id", "攻击（射击）次数", "标记位", "蓄力被打断", "技能执行次数", "释放时间", "技能是否暴击", "最近一次实际伤害是否暴击" })]
		public string Key;
		[CustomLabel("目标值")]
		[Conditional("IsBool", BoolTest.ShowIfTrue)]
		public bool Value;
		[CustomLabel("目标值")]
		[Conditional("IsInt", BoolTest.ShowIfTrue)]
		public int IntValue;
		[CustomLabel("目标值")]
		[Conditional("IsFloat", BoolTest.ShowIfTrue)]
		public int FloatValue;
		[CustomLabel("目标值")]
		[Conditional("IsLong", BoolTest.ShowIfTrue)]
		public long LongValue;

		public bool IsBool { get => !IsInt && !IsLong && !IsFloat; }
		public bool IsInt { get => Key == "AtkIndex" || Key == "ActionDataExcuteCount"; }
		public bool IsFloat { get => Key == "ReleaseTime"; }
		public bool IsLong { get => Key == "RemoveShieldBuffId"; }


		protected override bool GetShowSelf { get => false; }
		public override bool IsArray => true;

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			// tKey marks the one key that is compared as elapsed time instead of as a stored
			// value.
			var tKey = "ReleaseTime";
            if (string.IsNullOrEmpty(this.Key))
            {
                return false;
            }

            var rTree = battleField.SkillRelease.Get(releaseID);
			if (this.Key == "ReleaseTime")
			{
				var skillData = rTree.Query<SkillData>("SkillData");
				// The release tree is replaced with the skill's main release data, which can be
				// null; the check that follows covers that case.
				rTree = skillData.GetReleaseData(false);
			}

			if (rTree == null)
			{
				return false;
			}

			var isTarget = false;
			if (IsBool)
			{
				var val = false;
				switch (Key)
				{
					default:
						val = rTree.QueryBoolean(Key);
						break;
				}
				isTarget = CheckBoolValue(val, Value);
			}
			else if (IsInt)
			{
				isTarget = CheckIntValue(rTree.QueryInt(Key), IntValue);
			}
			else if (IsLong)
			{
				isTarget = CheckLongValue(rTree.QueryLong(Key), LongValue);
			}
			else
			{
				var rKey = rTree.QueryFix64(Key);
				var cKey = (Fix64)FloatValue;
				if (tKey == Key)
				{
					// For ReleaseTime the two operands are swapped, so the stored release time is
					// compared with the current time minus FloatValue. For example, a current time
					// of 10 and a FloatValue of 3 compare the release time against 7.
					cKey = battleField.FrameTimer.FixedTime - (Fix64)FloatValue;
					var temp = cKey;
					cKey = rKey;
					rKey = temp;
				}
				isTarget = CheckValue(rKey, cKey);
			}

			return isTarget;
		}
	}
}

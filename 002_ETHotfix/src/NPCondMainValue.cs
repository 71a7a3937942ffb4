/*
 * Looks up the release tree for releaseID and takes the skill's main release data from its
 * SkillData. It then compares a boolean read under Key with Value. An empty Key, UnAvailable or
 * missing release data makes the node fail.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	// 有父行为树的值
	[Serializable]
	[NodeMenuLabel("技能主属性")]
	public class NPCondMainValue : NPBaseCondition
	{ 
		[CustomLabel("属性")]
		[Popup(new string[] { "", "InReleaseId" }, new string[] { "无", "正在执行本技能" })]
		public string Key;
		[Conditional("IsBool", BoolTest.ShowIfTrue)] 
		[CustomLabel("目标值")] 
		public bool Value; 
		[Conditional("IsInt", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值")]
		public int IntValue;

		public bool IsBool { get => !IsInt; }
		public bool IsInt { get => false; }

		public override bool IsArray => true;

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			if (string.IsNullOrEmpty(this.Key))
			{
				return false;
			}

			if (UnAvailable)
			{
				return false;
			}

			var rTree = battleField.SkillRelease.Get(releaseID);
			var skillData = rTree.Query<SkillData>("SkillData");
			var mainData = skillData.GetReleaseData(false);
			if (mainData == null)
			{
				return false;
			}

			var isTarget = false;
			if (IsBool)
			{
				var val = false;
				switch (Key)
				{
					case "InReleaseId":
						// InReleaseId stores a release id instead of a flag, so it counts as true
						// only when it equals the current releaseID.
						val = mainData.QueryLong(Key) == releaseID;
						break;
					default:
						val = mainData.QueryBoolean(Key);
						break;
				}
				isTarget = CheckBoolValue(val, Value);
			}
			else if (IsInt)
			{
				isTarget = CheckIntValue(mainData.QueryInt(Key), IntValue);
			}
			return isTarget;
		}
	}
}

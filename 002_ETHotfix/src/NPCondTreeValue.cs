/*
 * Reads a value by Key, or by CustomKey when that is set, from one of three data stores and
 * compares it with a target value. The store is the tree's own DData by default, its MainData with
 * IsMain, or the root tree's DData with IsRoot; IsMain takes precedence when both are set. A
 * missing key or store makes the node fail.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	// 有父行为树的值
	[Serializable]
	[NodeMenuLabel("行为树属性")]
	public class NPCondTreeValue : NPBaseCondition
	{
		[CustomLabel("自定义键")]
		public string CustomKey = "";
		[CustomLabel("属性")]
		[Popup(new string[] { "", "TargetsCount", "CacheTargetsCount", "TraverseCountDone", "TraverseTaskCount", "LoopCount", "ExtLoopCount", "ChildWaitCount", "TreeValue", "IsSkillGuard", "OverCure" }, new string[] { "无", "目标数量", "缓存目标数量", "遍历完成", "不存在异步遍历任务", "循环次数", "额外循环次数", "完成子树", "计数器", "以英灵为目标", "溢出治疗量" })]
		public string Key;
		[CustomLabel("目标值")]
		[Conditional("IsBool", BoolTest.ShowIfTrue)]
		public bool Value;
		[CustomLabel("目标Int值")]
		[Conditional("IsInt", BoolTest.ShowIfTrue)]
		public int IntValue;
		[CustomLabel("目标Float值")]
		[Conditional("IsFloat", BoolTest.ShowIfTrue)]
		public int FloatValue;

		[CustomLabel("是否父节点树")]
		public bool IsMain;

		[CustomLabel("是否根节点树")]
		public bool IsRoot;

		/// <summary>
		/// The value type is chosen from Key. A CustomKey makes the value a float unless Key names
		/// a bool entry, in which case the bool branch reads the CustomKey.
		/// </summary>
		public bool IsCustom { get => !string.IsNullOrEmpty(this.CustomKey); }
		public bool IsBool
		{
			// TraverseCountDone, ChildWaitCount and IsSkillGuard are bool entries; every other
			// preset key, including the empty one, is read as an int.
			get => Key == "TraverseCountDone" || Key == "ChildWaitCount" || Key == "IsSkillGuard";
		}

		public bool IsInt { get => !IsCustom && !IsBool; }
		public bool IsFloat { get => IsCustom; }

		protected override bool GetShowSelf { get => false; }
		public override bool IsArray => true;

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			var key = this.Key;
			if (!string.IsNullOrEmpty(this.CustomKey))
			{
				key = this.CustomKey;
			}

			if (string.IsNullOrEmpty(key))
			{
				return false;
			}

			var rTree = this.OwnerRuntimeTree as ETRuntimeTree;
			var mainData = rTree.DData;
			if (IsMain)
			{
				mainData = rTree.MainData;
			}
			else if (IsRoot)
			{
				mainData = rTree.Root.DData;
			}

			if (mainData == null)
			{
				return false;
			}

			var isTarget = false;
			if (IsBool)
			{
				var val = false;
				switch (key)
				{
					case "ChildWaitCount":
						// ChildWaitCount is stored as a count, so it counts as true only when no
						// child trees are still pending, that is when it is zero.
						val = mainData.QueryInt(key) == 0;
						break;
					default:
						val = mainData.QueryBoolean(key);
						break;
				}
				isTarget = CheckBoolValue(val, Value);
			}
			else if (IsInt)
			{
				var val = 0;
				switch (key)
				{
					case "TargetsCount":
						// TargetsCount comes from the running tree whichever store IsMain or
						// IsRoot selects.
						val = rTree.GetTargetsNum();
						break;
					case "CacheTargetsCount":
						var arr = mainData.Query<LongArray>("CacheTargets");
						// CacheTargetsCount counts the cached target array in the selected store,
						// and a missing array counts as 0.
						val = arr?.Count ?? 0;
						break;
					default:
						val = mainData.QueryInt(key);
						break;
				}
				isTarget = CheckIntValue(val, IntValue);
			}
			else if (IsFloat)
			{
				var val = mainData.QueryFix64(key);
				isTarget = CheckValue(val, FloatValue);
			}
			return isTarget;
		}
	}
}

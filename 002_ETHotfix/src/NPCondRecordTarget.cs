/*
 * Checks what a skill's release data has recorded about the target. IsMain chooses between the
 * main skill's data and this tree's own. With IsNum, an int counter stored under "R_" plus the
 * target's Id2Key is compared with Num. Otherwise the node tests whether the target's Id is in the
 * RecordUnits set. UnAvailable makes it fail.
 */
using System;
using System.Collections.Generic;
using ETModel;
using NPBehave;

namespace ETHotfix
{
	/// 次数判断
	[Serializable]
	[NodeMenuLabel("是否记录单位")]
	public class NPCondRecordTarget : NPBaseCondition
	{
		[CustomLabel("是否主技能记录")]
		public bool IsMain;
		[CustomLabel("是否次数")]
		public bool IsNum;
		[CustomLabel("次数")]
		[Conditional("IsInt", BoolTest.ShowIfTrue)]
		public int Num;

		public bool IsInt { get => IsNum; }

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (UnAvailable)
			{
				return false;
			}

			if (IsNum)
			{
				var mainData = this.RuntimeTree.GetReleaseData(IsMain);
				if (mainData != null)
				{
					var curVal = mainData.QueryInt($"R_{target.Id2Key}");
					return CheckIntValue(curVal, Num);
				}
				return false;
			}

			var isRecord = false;
			if (target != null)
			{
				var mainData = this.RuntimeTree.GetReleaseData(IsMain);
				// A null target, missing release data or missing set all count as not recorded,
				// and that result still goes through CheckBoolValue against true.
				isRecord = mainData?.Query<HashSet<long>>("RecordUnits")?.Contains(target.Id) ?? false;
			}
			var condVal = CheckBoolValue(isRecord, true);

			return condVal;
		}
	}
}

/*
 * Counts living targets and compares that count with Value. When ImpactTarget is set on the owning
 * tree, only its current Target is counted; otherwise each id in the target array is counted. Ids
 * that GetUnit cannot resolve count as not alive, and a null array counts as zero.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	// 次数判断
	[Serializable]
	[NodeMenuLabel("目标存活数量")]
	public class NPCondTargetsAllDie : NPBaseCondition
	{
		[CustomLabel("目标值")]
		public int Value;

		public override bool IsArray => true;

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			int num = 0;
			var runtimeTree = this.OwnerRuntimeTree as ETRuntimeTree;
			if (runtimeTree.DData.QueryBoolean("ImpactTarget"))
			{
				var curTarget = runtimeTree.DData.QueryLong("Target");
				var unit = battleField.GetUnit(curTarget);
				if (unit != null && !unit.IsDie)
				{
					num++;
				}
			}
			else if (targets != null)
			{
				for (int i = 0; i < targets.Count; i++)
				{
					var unit = battleField.GetUnit(targets[i]);
					if (unit != null && !unit.IsDie)
					{
						num++;
					}
				}
			}

			return CheckIntValue(num, Value);
		}
	}
}

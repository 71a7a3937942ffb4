/*
 * Compares the target's floor with a reference floor. The target's floor is its real floor when
 * IsReal is set, otherwise its unit-data floor. Dead or null targets fail.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
	// 单位层级
	[Serializable]
	[NodeMenuLabel("单位层数")]
	public class NPCondFloor : NPBaseCondition
	{
		[CustomLabel("是否实际层数")]
		public bool IsReal;
		[CustomLabel("和释放者比较")]
		public bool IsRelease;
		[CustomLabel("比较值")]
		public int Value;

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null || target.IsDie)
			{
				return false;
			}

			int curfloor = this.IsReal ? target.BattleUnitData.RealFloor : target.UnitData.Floor;
			// With IsRelease, the reference is the floor of the unit that owns this tree, or 0
			// when that unit or its data is missing.
			int refValue = this.IsRelease ? (this.RuntimeTree.SubUnit?.UnitData?.Floor ?? 0) : this.Value;
			return CheckIntValue(curfloor, refValue);
		}
	}
}

/*
 * SkipNullTargets is false, so null targets still reach Execute and count as dead, as do targets
 * whose IsDie is set. The result goes through CheckBoolValue against true.
 */
using ETModel;
using System;

namespace ETHotfix
{
	[Serializable]
	[NPBehave.NodeMenuLabel("目标死亡")]
	public class NPCondTargetIsDead : NPBaseCondition
	{
		protected override bool SkipNullTargets { get => false; }

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			var isTarget = target == null || target.IsDie;
			var condVal = CheckBoolValue(isTarget, true);

			return condVal;
		}
	}
}

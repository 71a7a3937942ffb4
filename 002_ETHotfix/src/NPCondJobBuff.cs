/*
 * Passes when the target's UnitJob, cast to int, equals the configured UnitJob. The editor popup
 * takes its choices from BehaviourHelper.s_UnitJobType. This is a direct equality test, with no
 * CheckBoolValue step, and a null target fails.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	// 战斗筛选器
	[Serializable]
	[NodeMenuLabel("职业筛选")]
	public class NPCondJobBuff : NPBaseCondition
	{
		[CustomLabel("职业")]
		[Popup("GetUnitJobTypes", true)]
		public int UnitJob;

		public PopupValues<int> GetUnitJobTypes { get => BehaviourHelper.s_UnitJobType; }

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
            if (target == null)
            {
                return false;
            }

            var condVal = (int)target.UnitData.UnitJob == UnitJob;

            return condVal;
		}
	}
}

/*
 * Passes when the target's Race, cast to int, equals the configured UnitRace. The popup choices
 * come from BehaviourHelper.s_UnitRaceType. A null target fails, and the node fails whenever it
 * runs without a target.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	// 战斗筛选器
	[Serializable]
	[NodeMenuLabel("种族筛选")]
	public class NPCondRaceBuff : NPBaseCondition
	{
		[CustomLabel("种族")]
		[Popup("GetUnitRaceTypes", true)]
		public int UnitRace;

		public PopupValues<int> GetUnitRaceTypes { get => BehaviourHelper.s_UnitRaceType; }

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null)
			{
				return false;
			}

			var condVal = (int)target.UnitData.Race == UnitRace;

			return condVal;
		}
	}
}

/*
 * Runs per target and reports whether a camp has lost the battle. IsEnemyCamp chooses which camp
 * GetBattleCamp returns for the target. The result goes through CheckBoolValue against true, and
 * the node returns false when the target is null or UnAvailable is set.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	//判断是否战斗失败
	[Serializable]
	[NodeMenuLabel("是否失败")]
	public class NPCondIsLose : NPBaseCondition
	{
		[CustomLabel("敌方阵营")]
		public bool IsEnemyCamp;

		public override bool IsArray => true;

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null)
			{
				return false;
			}

			if (UnAvailable)
			{
				return false;
			}

			BattleCamp campA = target.GetBattleCamp(IsEnemyCamp);
			var isLose = battleField.IsCampLose(campA); 
			var condVal = CheckBoolValue(isLose, true);
			return condVal;
		}
	}
}

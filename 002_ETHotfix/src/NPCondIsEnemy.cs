/*
 * Compares the camp of the unit that owns the tree with the target's camp, passing the camps as
 * ints to CheckIntValue. A null target fails.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("是否己方阵营")]
	public class NPCondIsEnemy : NPBaseCondition
	{
		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null)
			{
				return false;
			}

			BattleCamp campA = RuntimeTree.SubUnit.BattleCamp;
			BattleCamp campB = target.BattleCamp;
			return CheckIntValue((int)campA, (int)campB);
		}
	}
}

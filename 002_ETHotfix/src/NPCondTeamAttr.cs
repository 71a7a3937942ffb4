/*
 * Compares the target's team HP with the enemy team's HP as longs. TeamAttrType chooses current HP
 * (1) or max HP (2). A missing team counts as 0, and an unknown type falls back to current HP.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("队伍属性")]
	public class NPCondTeamAttr : NPBaseCondition
	{
		[CustomLabel("属性类型")]
		[Popup(new int[] { 1, 2 }, new string[] { "当前血量", "最大血量" })]
		public int TeamAttrType = 1;

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null)
			{
				return false;
			}

			var val1 = GetTeamAttrValue(target.TeamData);
			var val2 = GetTeamAttrValue(target.EnemyTeamData);
			return CheckLongValue(val1, val2);
		}

		private long GetTeamAttrValue(TeamData teamData)
		{
			if (teamData == null)
			{
				return 0;
			}

			// GetHp returns both values together; the switch then chooses between them.
			var (curHp, maxHp) = teamData.GetHp();
			switch (this.TeamAttrType)
			{
				case 1:
					return curHp;
				case 2:
					return maxHp;
			}

			return curHp;
		}
	}
}

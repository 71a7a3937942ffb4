/*
 * Reads the root tree's KillTarget flag. When IsTargets is set, the node also requires that one of
 * the units in KillTargets is a locked target. If ImpactTarget is set, only the current Target is
 * checked; otherwise any unit in the target array counts.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("击杀敌人")]
	public class NPCondKillEnemy : NPBaseCondition
	{
		[CustomLabel("击杀锁定敌人")]
		public bool IsTargets;

		protected override bool GetShowSelf { get => false; }
		protected override bool GetShowOpt { get => false; }
		public override bool IsArray => true;

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			var rTree = this.OwnerRuntimeTree as ETRuntimeTree;
			var isKill = rTree.Root.DData.QueryBoolean("KillTarget");

			if (isKill && this.IsTargets)
			{
				// The flag is cleared first, so a missing KillTargets list makes the node fail.
				isKill = false;
				var killTargets = rTree.Root.DData.Query<LongArray>("KillTargets");

				if (killTargets != null)
				{
					if (rTree.DData.QueryBoolean("ImpactTarget"))
					{
						var curTarget = rTree.DData.QueryLong("Target");
						isKill = killTargets.Contains(curTarget); 
					}
					else
					{
						for (int i = 0; i < targets.Length; i++)
						{
							if (killTargets.Contains(targets[i]))
							{
								isKill = true;
								break;
							}
						}
					}
				}
			}

            return isKill;
		}
	}
}

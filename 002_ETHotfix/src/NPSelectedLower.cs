/*
 * Raises the target list to at least Num entries by cycling through the current targets. Example:
 * targets A and B with Num 5 produce A, B, A, which are passed to SetSkillTargets. An empty list,
 * or one that already has enough entries, is left alone.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	[System.Serializable]
	[NodeMenuLabel("2_筛选目标/目标下限")]
	public class NPSelectedLower : NPImpactData
	{
		[CustomLabel("最小数量")]
		public int Num;

		public override bool IsArray { get { return true; } }

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			if (targets == null || targets.Length <= 0) return true;
			var needNum = Num - targets.Length;
			if (needNum <= 0) return true;
			var index = 0;
			var newArray = LongArray.Create(needNum, true);
			for (; needNum > 0; needNum--)
			{
				if (index >= targets.Length)
					index = 0;
				newArray.Add(targets[index++]);
			}

			SetSkillTargets(newArray, true, true);

			return true;
		}
	}
}

/*
 * Truncates the target list to its first Num entries by zeroing the rest and refreshing; a Num of
 * 0 or less keeps every target.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	[System.Serializable]
	[NodeMenuLabel("2_筛选目标/目标数量")]
	public class NPSelectedNum : NPImpactData
	{
		[CustomLabel("数量")]
		public int Num;

		public override bool IsArray { get { return true; } }

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			if (targets == null || Num <= 0 || targets.Count <= 0)
			{
				return true;
			}
			// Example: Num 2 with 5 targets zeroes slots 2 to 4.
			for (int i = Num; i < targets.Count; i++)
			{
				targets[i] = 0;
			}
			targets.Refresh();

			return true;
		}
	}
}

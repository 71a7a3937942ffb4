/*
 * Adds the tree's own unit to the targets, or removes it. Removal zeroes the first matching slot
 * and refreshes only when a match was found. Adding passes a one-element array to SetSkillTargets
 * when the unit is absent, including when the list is null or empty.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	[System.Serializable]
	[NodeMenuLabel("2_筛选目标/自身")]
	public class NPSelectedSelf : NPImpactData
	{
		[CustomLabel("是否增加(默认移除）")]
		public bool IsAdd;

		public override bool IsArray { get { return true; } }

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			long releaseId = RuntimeTree.SubUnit.Id;
			if (targets == null || targets.Count <= 0)
			{
				if (IsAdd)
				{
					LongArray array = LongArray.Create(1, true);
					array.Add(releaseId);
					SetSkillTargets(array, true, false);
				}
				return true;
			}
			var find = false;
			for (int i = 0; i < targets.Count; i++)
			{
				var targetId = targets[i];
				if (targetId == releaseId)
				{
					if (!IsAdd)
						targets[i] = 0;
					find = true;
					// Only the first match is handled; later duplicates stay.
					break;
				}
			}

			if (IsAdd)
			{
				if (!find)
				{
					LongArray array = LongArray.Create(1, true);
					array.Add(releaseId);
					SetSkillTargets(array, true, false);
				}
			}
			else
			{
				if (find) targets.Refresh();
			}

			return true;
		}
	}
}

/*
 * Keeps or drops targets by job. With IsRemove false, only units whose job equals Job stay; with
 * IsRemove true, those units are the ones removed. Ids with no unit are always cleared. Rejected
 * slots are set to 0, and the array is refreshed once after the loop.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	[System.Serializable]
	[NodeMenuLabel("2_筛选目标/目标职业")]
	public class NPSelectedJob : NPImpactData
	{
		[Popup("GetUnitJobTypes", true)]
		[CustomLabel("职业")]
		public int Job = (int)UnitJobType.Genetor;
		[CustomLabel("是否排除")]
		public bool IsRemove;

		public PopupValues<int> GetUnitJobTypes { get { return BehaviourHelper.s_UnitJobType; } }

		public override bool IsArray { get { return true; } }

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			if (targets == null) return true;
			if (targets.Count <= 0) return true;
			for (int i = 0; i < targets.Count; i++)
			{
				var targetId = targets[i];
				SubUnit subUnit = battleField.GetUnit(targetId);
				if (subUnit == null)
				{
					targets[i] = 0;
					continue;
				}
				var isFindJob = (int)subUnit.RefData.UnitJob == Job;
				if (IsRemove)
				{
					if (isFindJob)
						targets[i] = 0;
				}
				else
				{
					if (!isFindJob)
						targets[i] = 0;
				}
			}
			targets.Refresh();

			return true;
		}
	}
}

/*
 * Keeps or drops targets by race. With IsRemove false, only units whose race equals Race stay;
 * with IsRemove true, those units are the ones removed. Ids with no unit are always cleared.
 * Rejected slots are set to 0, and the array is refreshed once after the loop.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	[System.Serializable]
	[NodeMenuLabel("2_筛选目标/目标阵营")]
	public class NPSelectedRace : NPImpactData
	{
		[Popup("GetUnitRaces", true)]
		[CustomLabel("阵营")]
		public int Race = (int)UnitRace.Animal;
		[CustomLabel("是否排除")]
		public bool IsRemove;

		public PopupValues<int> GetUnitRaces { get { return BehaviourHelper.GetUnitRaces(); } }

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
				var isFindRace = (int)subUnit.RefData.UnitRace == Race;
				if (IsRemove)
				{
					if (isFindRace)
						targets[i] = 0;
				}
				else
				{
					if (!isFindRace)
						targets[i] = 0;
				}
			}
			targets.Refresh();

			return true;
		}
	}
}

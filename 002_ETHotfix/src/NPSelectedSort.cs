/*
 * Orders the targets through SortAI, using the selection mode, the secondary sort, the tree's own
 * unit and its stored position. SpecialSort 22 then runs CheckTargetsBuff with SpecialValue on the
 * sorted array. SpecialValue is shown in the editor only for that mode.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	[System.Serializable]
	[NodeMenuLabel("2_筛选目标/排序")]
	public class NPSelectedSort : NPImpactData
	{
		[Popup("GetSkillAIs", true)]
		[CustomLabel("选择方式")]
		public int SkillAI;
		[Popup("GetSkillSorts", true)]
		[CustomLabel("二段排序")]
		public int SkillSort;
		[Popup(new int[] { 0, 22 }, new string[] { "无", "包含Buff优先" })]
		[CustomLabel("特殊排序")]
		public int SpecialSort;
		[Conditional("GetIsIntRequire", BoolTest.ShowIfTrue)]
		[CustomLabel("特殊排序需求值")]
		public int SpecialValue;

		public PopupValues<int> GetSkillAIs { get { return BehaviourHelper.GetSkillAIs(); } }
		public PopupValues<int> GetSkillSorts { get { return BehaviourHelper.GetSkillSorts(); } }
		public bool GetIsIntRequire { get { return SpecialSort == 22; } }

		public override bool IsArray { get { return true; } }

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			if (targets == null) return true;
			var selfCache = RuntimeTree;
			var position = selfCache.DData.QueryFix3(DataTags.Position);
			// SortAI runs before the buff check, so the buff step sees the sorted order.
			SingleComponent<SkillHelper>.Instance.SortAI(targets, (UnitAI)SkillAI, (SkillSort)SkillSort, selfCache.SubUnit, position);

			if (SpecialSort == 22)  //Buff
			{
				SingleComponent<SkillHelper>.Instance.CheckTargetsBuff(targets, selfCache.SubUnit, SpecialValue);
			}
			return true;
		}
	}
}

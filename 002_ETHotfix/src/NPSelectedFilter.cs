/*
 * Filters targets by a SkillRequire condition, which SkillHelper checks against the tree's own
 * unit. In single-target mode it tests the stored target and clears ImpactTarget and Targets on
 * failure. Otherwise Require 22 goes to CheckTargetsBuff with RequireValue, and any other
 * requirement goes to CheckTargetRequire followed by AfterCheckTargetRequire.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	[System.Serializable]
	[NodeMenuLabel("2_筛选目标/筛选")]
	public class NPSelectedFilter : NPImpactData
	{
		[Popup("GetSkillRequire", true)]
		[CustomLabel("目标需求")]
		public int Require;
		[Conditional("GetIsIntRequire", BoolTest.ShowIfTrue)]
		[CustomLabel("目标需求值")]
		public int RequireValue;

		public PopupValues<int> GetSkillRequire { get { return BehaviourHelper.GetSkillRequire(); } }
		/// <summary>
		/// Only these requirement values show the RequireValue field in the editor.
		/// </summary>
		public bool GetIsIntRequire { get { return Require == 22 || Require == 23 || Require == 30 || Require == 9 || Require == 39; } }

		public override bool IsArray { get { return true; } }

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			ETRuntimeTree selfCache = OwnerRuntimeTree as ETRuntimeTree;

			if (selfCache.DData.QueryBoolean("ImpactTarget", false))
			{
				var targetId = selfCache.DData.QueryLong(DataTags.Target);
				SubUnit subUnit = battleField.GetUnit(targetId);
				if (!SingleComponent<SkillHelper>.Instance.IsSatisfyRequire(subUnit, selfCache.SubUnit, (SkillRequire)Require, RequireValue))
				{
					selfCache.DData.SetBoolean("ImpactTarget", false);
					selfCache.DData.Set("Targets", null);
				}
				return true;
			}

			if (targets == null) return true;
			if (Require == 22)  //Buff
			{
				SingleComponent<SkillHelper>.Instance.CheckTargetsBuff(targets, selfCache.SubUnit, RequireValue);
			}
			else
			{
				// Both calls work on the same array in this order; the second takes RequireValue
				// and the requirement in swapped positions.
				SingleComponent<SkillHelper>.Instance.CheckTargetRequire(targets, selfCache.SubUnit, (SkillRequire)Require, RequireValue);

				SingleComponent<SkillHelper>.Instance.AfterCheckTargetRequire(targets, selfCache.SubUnit, RequireValue, (SkillRequire)Require);
			}
			return true;
		}
	}
}

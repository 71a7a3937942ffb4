/*
 * Behaviour-tree action that puts a skill release into its finished state. With IsFirst set it
 * does this at wave 1, attack index 1; otherwise it waits for the last wave and last attack index.
 * At that point it retains the release, fires LastAfter, calls AfterRelease and sets IsEnd, so
 * later calls return Success without repeating any of it.
 */
using System;
using ETModel;
using NPBehave;
using Action = NPBehave.Action;

namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("技能进入冷却")]
	public class NPEndRelease : NPImpactData
	{
		[CustomLabel("是否第一个结束")]
		public bool IsFirst = false;
		public override Func<bool, Action.Result> GetFunc2ToBeDone()
		{
			Func2 = OnFunc2;
			return Func2;
		}
		
		private Action.Result OnFunc2(bool isStop)
		{
			if (isStop)
			{
				return Action.Result.Success;
			}

			if (UnAvailable)
			{
				return SetResult(Action.Result.Failed, true);
			}
			
			var runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
			var battleField = runtimeTree.BattleField;
			long releaseID = runtimeTree.ReleaseId;
			var data = battleField.SkillRelease.Get(releaseID);
			
			var isEnd = data.QueryBoolean("IsEnd");
			if (isEnd)
			{
				return Action.Result.Success;
			}

			var skillData = data.Query<SkillData>("SkillData");
			var wave = data.QueryInt("Wave");
			var max_wave = data.QueryInt("MaxWave");
			var curIndex = data.QueryInt("AtkIndex");
			var maxIndex = data.QueryInt("MaxAtkIndex");
			
			//全部结束的时候才进入冷却
			var isAllOver = false;
			if (IsFirst)
			{
				isAllOver = (wave == 1 && curIndex == 1);
			}
			else
			{
				isAllOver = (wave == max_wave && curIndex == maxIndex);
			}

			if (isAllOver)
			{
				// Retained before the trigger and AfterRelease so the release record stays
				// available while they run.
				battleField.SkillRelease.RefRetain(releaseID, 1);
				skillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.LastAfter, releaseID);
				
				skillData.AfterRelease(releaseID);
				//禁止结束
				data.SetBoolean("IsEnd", true);
			}

			return Action.Result.Success;
		}
	}
}
